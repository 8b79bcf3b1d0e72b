/*
 * Draws edging lines as smooth curves on a transparent view laid over a plan view, with handle
 * squares, a selection ring and length labels. Points holds every line in one list, with (-1,-1)
 * entries splitting it into runs. OnDraw splits the list and passes each run to createSplinePath,
 * keeping the returned samples in runSplinePoints for measuring. What is shown depends on the draw
 * mode, pattern mode, selection index and edging point list, all read from the PlanViewFragment on
 * each draw, plus the app's text, scale and metric settings. AddPoints swaps in a new list, which
 * the next draw picks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Android.Views;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
    public class EdgingLinePolygon : ImageView
    {
        /// <summary>
        /// Every vertex of every edging run in one list, where a (-1,-1) entry marks the break
        /// between runs; OnDraw reads it directly, so changes show on the next draw.
        /// </summary>
        List<Android.Graphics.Point> Points;
        /// <summary>
        /// Source of the draw mode, pattern mode, selection index and edgingPoints; only the
        /// four-argument constructor sets it.
        /// </summary>
        PlanViewFragment _pvf;
        Context _context;
        /// <summary>
        /// lastSplinePoints holds the spline samples of the last run built, and runSplinePoints
        /// holds those samples for every run.
        /// </summary>
        List<Android.Graphics.Point> lastSplinePoints;
        List<List<Android.Graphics.Point>> runSplinePoints;
        public float Radius
        {
            get;
            set;
        }

        /// <summary>
        /// Sizes the view to the parent's width and height as they are at this moment, adds itself
        /// to the parent and shifts by the fragment's view offsets. The points list is held by
        /// reference, not copied.
        /// </summary>
        public EdgingLinePolygon(Context context, List<Android.Graphics.Point> points, LayerRelativePlanView parentView, PlanViewFragment pvf) : base(context)
        {
            _context = context;
            _pvf = pvf;
            Points = points;
            SetAdjustViewBounds(true);
            this.SetBackgroundColor(Android.Graphics.Color.Transparent);
            DrawingCacheEnabled = true;
            LayoutParameters = new RelativeLayout.LayoutParams(parentView.Width, parentView.Height);
            parentView.AddView(this);
            SetX(pvf.nViewXOffset);
            SetY(pvf.nViewYOffset);
            lastSplinePoints = new List<Android.Graphics.Point>();
            runSplinePoints = new List<List<Android.Graphics.Point>>();
        }

        /// <summary>
        /// The layout constructors set only the context, leaving _pvf, Points and both spline lists
        /// null.
        /// </summary>
        public EdgingLinePolygon(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
        }

        public EdgingLinePolygon(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            _context = context;
        }

        /// <summary>
        /// Replaces the list by reference; nothing here requests a redraw, so the new points appear
        /// after the next invalidation.
        /// </summary>
        public void AddPoints(List<Android.Graphics.Point> pnts)
        {
            Points = pnts;
        }

        /// <summary>
        /// Builds a curve through pnts using precision-1 samples between each pair of neighbouring
        /// points, plus the points themselves. The samples are returned in splinePoints for
        /// measuring. No point or one point gives an empty path. Two points give a straight
        /// segment, and splinePoints is then the same list as the copy.
        /// </summary>
        public Path createSplinePath(int precision, List<Android.Graphics.Point> pnts, out List<Android.Graphics.Point> splinePoints)
        {
            // Works on a copy so that the end-point duplication below never changes the caller's
            // list.
            List<Android.Graphics.Point> points = new List<Android.Graphics.Point>();
            for (int i = 0; i < pnts.Count; i++)
                points.Add(pnts[i]);
            splinePoints = new List<Android.Graphics.Point>();
            if (points.Count < 3)
            {
                Path path = new Path();
                if (points.Count > 1)
                {
                    path.MoveTo(points[0].X, points[0].Y);
                    path.LineTo(points[1].X, points[1].Y);
                    splinePoints = points;
                    return path;
                }
                return path;
            }
            else
            {
                Path path = new Path();
                // Repeating the first and last points gives the end segments the control points
                // they need, so the curve still passes through both ends.
                points.Insert(0, points[0]);
                points.Add(points[points.Count - 1]);
                path.MoveTo(points[0].X, points[0].Y);
                splinePoints.Add(points[0]);
                // For n inputs there are now n+2 points, so i runs from 1 to n-1. Each pass draws
                // the segment from points[i] to points[i+1], using the neighbours on either side
                // to shape the tangents.
                for (int i = 1; i < points.Count - 2; i++)
                {
                    var p0 = points[i - 1];
                    var p1 = points[i];
                    var p2 = points[i + 1];
                    var p3 = points[i + 2];

                    //The Catmull-Rom Spline algorithm:
                    //t runs from 0.0f to 1.0f
                    for (int t = 1; t < precision; t++)
                    {
                        // Example: at t = 1 with precision 20, tx = 0.05, tSqx = 0.0025 and tCux =
                        // 0.000125.
                        float tx = t * (1.0f / precision);
                        float tSqx = tx * tx;
                        float tCux = tSqx * tx;

                        PointF pos = new PointF(0, 0);
                        pos.X = 0.5f * ((2.0f * p1.X) + (p2.X - p0.X) * tx
                            + (2.0f * p0.X - 5.0f * p1.X + 4 * p2.X - p3.X) * tSqx
                            + (3.0f * p1.X - p0.X - 3.0f * p2.X + p3.X) * tCux);
                        pos.Y = 0.5f * ((2 * p1.Y) + (p2.Y - p0.Y) * tx
                            + (2 * p0.Y - 5 * p1.Y + 4 * p2.Y - p3.Y) * tSqx
                            + (3 * p1.Y - p0.Y - 3 * p2.Y + p3.Y) * tCux);
                        // Samples are cast to int, truncating toward zero, so the path and the
                        // samples share the same whole-pixel positions.
                        path.LineTo((int)pos.X, (int)pos.Y);
                        var pnt = new Android.Graphics.Point((int)pos.X, (int)pos.Y);
                        splinePoints.Add(pnt);
                    }
                    path.LineTo(p2.X, p2.Y);
                    splinePoints.Add(p2);
                }
                // The last entry of points is the duplicated end, so this repeats the final input
                // point already added as p2, giving one zero-length step.
                path.LineTo(points[points.Count - 1].X, points[points.Count - 1].Y);
                splinePoints.Add(points[points.Count - 1]);
                return path;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            Path path = new Path();
            if (Points != null && Points.Count > 0)
            {
                // Splits Points into runs at each (-1,-1) entry; an entry with only one coordinate
                // equal to -1 matches neither branch and is dropped.
                List<PointArray> pa = new List<PointArray>();
                PointArray pointArray = new PointArray();
                for (int i = 0; i < Points.Count; i++)
                {
                    if (Points[i].X == -1 && Points[i].Y == -1)
                    {
                        // A separator that is the very last entry is not handled here; the final
                        // branch below adds the pending run instead.
                        if (i < Points.Count - 1)
                        {
                            PointArray p = new PointArray();
                            // The run is copied before the shared pointArray is cleared, so each
                            // stored run keeps its own points.
                            for (int j = 0; j < pointArray.Points.Count; j++)
                                p.Points.Add(pointArray.Points[j]);
                            pa.Add(p);
                            pointArray.Points.RemoveRange(0, pointArray.Points.Count);
                        }
                    }
                    else if (Points[i].X != -1 && Points[i].Y != -1)
                    {
                        pointArray.Points.Add(Points[i]);
                    }
                    // The pending run is always added at the end, even when it is empty after a
                    // trailing separator; createSplinePath returns an empty path for it.
                    if (i==Points.Count-1)
                    {
                        pa.Add(pointArray);
                    }
                }
                // runSplinePoints is rebuilt on every draw, so it always matches the current
                // Points.
                runSplinePoints.Clear();
                for (int j = 0; j < pa.Count; j++)
                {
                    // The out argument overwrites lastSplinePoints on each pass, leaving the last
                    // run's samples there once the loop ends.
                    Path p = createSplinePath(20, pa[j].Points, out lastSplinePoints);
                    path.AddPath(p);
                    runSplinePoints.Add(lastSplinePoints);
                    
                }
            }
            // The curve is drawn first as a 2-pixel, round-jointed brown stroke; the same Paint is
            // then reset for the handles and labels.
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Android.Graphics.Color.Argb(255, 151, 117, 83);
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeJoin = Paint.Join.Round;
            paint.StrokeCap = Paint.Cap.Round;
            paint.StrokeWidth = 2f;
            canvas.DrawPath(path, paint);
            paint.AntiAlias = false;
            paint.StrokeWidth = 1f;
            paint.StrokeJoin = Paint.Join.Miter;
            paint.StrokeCap = Paint.Cap.Square;
            // Handles are half-transparent black, or half-transparent green while edging is being
            // edited.
            paint.Color = Android.Graphics.Color.Argb(127, 0, 0, 0);
            if (_pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT)
                paint.Color = Android.Graphics.Color.Argb(127, 0, 100, 0);
            if (_pvf.bPatternMode && (_pvf.nDrawMode == (int)Constants.DrawModes.EDGING || _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT))
            {
                // Each real vertex gets a filled 16-pixel square with a 20-pixel outline around
                // it.
                for (int i = 0; i < this.Points.Count; i++)
                {
                    if (Points[i].X != -1 && Points[i].Y != -1)
                    {
                        Rect rectCrop = new Rect(Points[i].X - 8, Points[i].Y - 8, Points[i].X + 8, Points[i].Y + 8);
                        paint.SetStyle(Paint.Style.FillAndStroke);
                        canvas.DrawRect(rectCrop, paint);
                        rectCrop.Left -= 2;
                        rectCrop.Top -= 2;
                        rectCrop.Right += 2;
                        rectCrop.Bottom += 2;
                        paint.SetStyle(Paint.Style.Stroke);
                        canvas.DrawRect(rectCrop, paint);
                    }
                }
            }
            // The ring is drawn only when nSelectIndex falls inside Points and does not land on a
            // separator.
            if (_pvf.nSelectIndex >= 0)
            {
                if (_pvf.bPatternMode && (_pvf.nDrawMode == (int)Constants.DrawModes.EDGING || _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT))
                {
                    if (_pvf.nSelectIndex >= 0 && _pvf.nSelectIndex <= Points.Count - 1)
                    {
                        if (Points[_pvf.nSelectIndex].X != -1 && Points[_pvf.nSelectIndex].Y != -1)
                        {
                            paint.SetStyle(Paint.Style.Stroke);
                            paint.StrokeWidth = 2;
                            canvas.DrawCircle(Points[_pvf.nSelectIndex].X, Points[_pvf.nSelectIndex].Y, 40, paint);
                        }
                    }
                }
            }

            // lastSplinePoints here is the sample list of the last run, so runs are labelled only
            // when that run has at least two samples.
            if ((_pvf.bPatternMode || ProPresenter.App.Settings.ShowText) && (_pvf.nDrawMode == (int)Constants.DrawModes.EDGING || _pvf.nDrawMode == (int)Constants.DrawModes.EDGINGEDIT || ProPresenter.App.Settings.ShowText) && _pvf.edgingPoints != null && _pvf.edgingPoints.Count > 1 && lastSplinePoints != null && lastSplinePoints.Count > 1 && runSplinePoints != null && runSplinePoints.Count > 0)
            {
                paint.Color = Android.Graphics.Color.Argb(200, 0, 0, 0);
                paint.TextSize = 26;

                // Each run is measured by summing the straight distances between its consecutive
                // samples, so the figure follows the curve rather than only the vertices.
                for (int j = 0; j < runSplinePoints.Count; j++)
                {
                    float totalDist = 0;
                    for (int i = 0; i < runSplinePoints[j].Count - 1; i++)
                    {
                        var pp1 = runSplinePoints[j][i];
                        if (pp1.X == -1 && pp1.Y == -1)
                            continue;
                        var pp2 = runSplinePoints[j][i + 1];
                        if (pp2.X == -1 && pp2.Y == -1)
                            continue;
                        float dx = pp1.X - pp2.X;
                        float dy = pp1.Y - pp2.Y;

                        var dist = (float)Math.Sqrt(dx * dx + dy * dy);
                        totalDist += dist;
                    }
                    // Runs of 50 pixels or less stay unlabelled. The pixel length is divided by a
                    // pixels-per-foot scale from settings: 12 by default, 24 for Scale1, 6 for
                    // Scale3 and 3 for Scale4. Example: 240 pixels at 12 gives "20'"; with
                    // ShowMetric, 20 × 0.3048 = 6.096 rounds to "6.1m".
                    if (totalDist > 50)
                    {
                        float scale = 12;
                        if (ProPresenter.App.Settings.Scale1)
                            scale = 24;
                        else if (ProPresenter.App.Settings.Scale3)
                            scale = 6;
                        else if (ProPresenter.App.Settings.Scale4)
                            scale = 3;
                        var fDist = totalDist / scale;
                        var fValue = (float)Math.Round(fDist, 1);
                        string distStr = fValue.ToString() + "'";
                        if (ProPresenter.App.Settings.ShowMetric)
                        {
                            fDist *= 0.3048f;
                            fValue = (float)Math.Round(fDist, 1);
                            distStr = fValue.ToString() + "m";
                        }
                        // The label sits near the run's middle sample, 20 pixels to the left and
                        // 30 pixels above it.
                        var midPoint = runSplinePoints[j][runSplinePoints[j].Count/2];
                        canvas.DrawText(distStr, midPoint.X - 20, midPoint.Y - 20 - 10, paint);
                    }
                    
                }
            }
        }
    }    
}

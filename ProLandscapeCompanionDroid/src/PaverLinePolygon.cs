/*
 * Draws paver areas as closed, pattern-filled polygons on a transparent view laid over a plan
 * view, with vertex handles, edit midpoints, a selection ring and side lengths. Points holds all
 * the areas in one list separated by (-1,-1) entries. OnDraw turns each area into a closed
 * subpath, outlines and fills the combined path, then draws overlays chosen by the
 * PlanViewFragment's draw mode, pattern mode and selection index. Length labels come not from
 * Points but from the fragment's Vpa, which OnDraw rebuilds through BuildPaverArray just before
 * reading it.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
    public class PaverLinePolygon : ImageView
    {
        /// <summary>
        /// All vertices of all paver areas in one list, with a (-1,-1) entry ending each area.
        /// </summary>
        List<Android.Graphics.Point> Points;
        PlanViewFragment _pvf;
        Context _context;
        public float Radius
        {
            get;
            set;
        }

        /// <summary>
        /// Sizes the view to the parent's current width and height, adds itself to the parent and
        /// shifts by the fragment's view offsets; the points list is kept by reference.
        /// </summary>
        public PaverLinePolygon(Context context, List<Android.Graphics.Point> points, LayerRelativePlanView parentView, PlanViewFragment pvf) : base(context)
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
        }

        /// <summary>
        /// The layout constructors set only the context, leaving _pvf and Points null.
        /// </summary>
        public PaverLinePolygon(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
        }

        public PaverLinePolygon(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            _context = context;
        }

        /// <summary>
        /// Replaces the list by reference; a redraw is needed before the new points show.
        /// </summary>
        public void AddPoints(List<Android.Graphics.Point> pnts)
        {
            Points = pnts;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            Path path = new Path();
            Path path2 = new Path();

            // path2 collects the area being built and path gathers the finished areas.
            for (int i = 0; i < Points.Count; i++)
            {
                if (Points[i].X == -1 && Points[i].Y == -1)
                {
                    // At a separator, the area so far is closed and moved into path, and path2
                    // restarts at the next entry. A separator that is the last entry is left to
                    // the close after the loop.
                    if (i<Points.Count-1)
                    {
                        path2.Close();
                        path.AddPath(path2);
                        path2.Reset();
                        path2.MoveTo(Points[i + 1].X, Points[i + 1].Y);
                    }
                }
                else if (i==0 && Points[i].X != -1 && Points[i].Y != -1)
                {
                    path2.MoveTo(Points[i].X,Points[i].Y);
                }
                else if (Points[i].X != -1 && Points[i].Y != -1)
                {
                    path2.LineTo(Points[i].X, Points[i].Y);
                }
            }
            // Closes and adds the final area, which needs no trailing separator.
            path2.Close();
            path.AddPath(path2);
            // The outline is drawn first as a 1-pixel black stroke, then the same path is filled.
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Android.Graphics.Color.Argb(255, 0, 0, 0);
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeJoin = Paint.Join.Miter;
            paint.StrokeCap = Paint.Cap.Square;
            paint.StrokeWidth = 1f;
            canvas.DrawPath(path, paint);
            paint.AntiAlias = false;
            paint.SetStyle(Paint.Style.Fill);
            paint.Color = Android.Graphics.Color.Argb(75, 0, 0, 0);
            // The fill tiles the launcher mipmap in both directions under a paint of alpha 75; the
            // shader is cleared afterwards so later shapes are drawn plain.
            Bitmap bitmap = BitmapFactory.DecodeResource(_context.Resources, Resource.Mipmap.ic_launcher);
            BitmapShader shader = new BitmapShader(bitmap, Shader.TileMode.Repeat, Shader.TileMode.Repeat);
            paint.SetShader(shader);
            canvas.DrawPath(path, paint);
            paint.SetShader(null);

            paint.SetStyle(Paint.Style.Stroke);
            paint.Color = Android.Graphics.Color.Argb(127, 0, 0, 0);
            if (_pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                paint.Color = Android.Graphics.Color.Argb(127, 0, 100, 0);
            if (_pvf.bPatternMode && (_pvf.nDrawMode == (int)Constants.DrawModes.PAVER || _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT))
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
            // In PAVEREDIT with pattern mode, each entry of paverMidPoints gets an empty 12-pixel
            // square.
            if (_pvf.paverMidPoints != null && _pvf.paverMidPoints.Count > 0 && _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
            {
                if (_pvf.bPatternMode && _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT)
                {
                    for (int i = 0; i < _pvf.paverMidPoints.Count; i++)
                    {
                        Rect rectCrop = new Rect(_pvf.paverMidPoints[i].X-6, _pvf.paverMidPoints[i].Y - 6, _pvf.paverMidPoints[i].X + 6, _pvf.paverMidPoints[i].Y + 6);
                        paint.SetStyle(Paint.Style.Stroke);
                        canvas.DrawRect(rectCrop, paint);
                    }
                }
            }
            if (_pvf.nSelectIndex >= 0 )
            {
                if (_pvf.bPatternMode && (_pvf.nDrawMode == (int)Constants.DrawModes.PAVER || _pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT))
                {
                    // The ring is drawn only when nSelectIndex lies inside Points and does not
                    // land on a separator.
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

            if (_pvf.paverPoints != null && _pvf.paverPoints.Count > 0 && (_pvf.nDrawMode == (int)Constants.DrawModes.PAVEREDIT || _pvf.nDrawMode == (int)Constants.DrawModes.PAVER || _pvf.bPatternMode || ProPresenter.App.Settings.ShowText))
            {
                paint.Color = Android.Graphics.Color.Argb(200, 0, 0, 0);
                paint.TextSize = 26;
                // Vpa is rebuilt right before it is read, so the labels follow the fragment's
                // current paver data rather than Points.
                _pvf.BuildPaverArray(false);
                if (_pvf.Vpa != null && _pvf.Vpa.Count > 0)
                {
                    for (int j = 0; j < _pvf.Vpa.Count; j++)
                    {
                        for (int i = 0; i < _pvf.Vpa[j].Points.Count; i++)
                        {
                            // Each side between consecutive vertices longer than 50 pixels is
                            // labelled at its integer midpoint. The scale is pixels per foot from
                            // settings: 12 by default, and 24, 6 or 3 for Scale1, Scale3 and
                            // Scale4. Example: (0,0) to (150,0) gives 150 / 12 = 12.5, shown as
                            // "12.5'"; with ShowMetric, 12.5 × 0.3048 = 3.81 rounds to "3.8m".
                            if (i < _pvf.Vpa[j].Points.Count - 1)
                            {
                                var pp1 = _pvf.Vpa[j].Points[i];
                                var pp2 = _pvf.Vpa[j].Points[i + 1];
                                float dx = pp1.X - pp2.X;
                                float dy = pp1.Y - pp2.Y;
                                var dist = (float)System.Math.Sqrt(dx * dx + dy * dy);
                                if (dist > 50)
                                {
                                    float scale = 12;
                                    if (ProPresenter.App.Settings.Scale1)
                                        scale = 24;
                                    else if (ProPresenter.App.Settings.Scale3)
                                        scale = 6;
                                    else if (ProPresenter.App.Settings.Scale4)
                                        scale = 3;
                                    var fDist = dist / scale;
                                    var fValue = (float)System.Math.Round(fDist, 1);
                                    string distStr = fValue.ToString() + "'";
                                    if (ProPresenter.App.Settings.ShowMetric)
                                    {
                                        fDist *= 0.3048f;
                                        fValue = (float)System.Math.Round(fDist, 1);
                                        distStr = fValue.ToString() + "m";
                                    }
                                    // The label goes 20 pixels to the left of the midpoint and 30
                                    // pixels above it.
                                    var midPoint = new Android.Graphics.Point((pp1.X + pp2.X) / 2, (pp1.Y + pp2.Y) / 2);
                                    canvas.DrawText(distStr, midPoint.X - 20, midPoint.Y - 20 - 10, paint);
                                }
                            }
                            // On the last vertex, the closing side back to vertex 0 is measured as
                            // well but labelled only above 100 pixels. With a single vertex this
                            // compares the vertex with itself, so the distance is 0 and nothing is
                            // drawn.
                            if (i == _pvf.Vpa[j].Points.Count - 1)
                            {
                                bool isClosed = true;
                                var pp1 = _pvf.Vpa[j].Points[0];
                                var pp2 = _pvf.Vpa[j].Points[i];
                                float dx = pp1.X - pp2.X;
                                float dy = pp1.Y - pp2.Y;
                                var dist = (float)System.Math.Sqrt(dx * dx + dy * dy);
                                if (dist > 100 && isClosed)
                                {
                                    float scale = 12;
                                    if (ProPresenter.App.Settings.Scale1)
                                        scale = 24;
                                    else if (ProPresenter.App.Settings.Scale3)
                                        scale = 6;
                                    else if (ProPresenter.App.Settings.Scale4)
                                        scale = 3;
                                    var fDist = dist / scale;
                                    var fValue = (float)System.Math.Round(fDist, 1);
                                    string distStr = fValue.ToString() + "'";
                                    if (ProPresenter.App.Settings.ShowMetric)
                                    {
                                        fDist *= 0.3048f;
                                        fValue = (float)System.Math.Round(fDist, 1);
                                        distStr = fValue.ToString() + "m";
                                    }
                                    var midPoint = new Android.Graphics.Point((pp1.X + pp2.X) / 2, (pp1.Y + pp2.Y) / 2);
                                    canvas.DrawText(distStr, midPoint.X - 20, midPoint.Y - 20 - 10, paint);
                                }
                            }
                        }
                    }
                }
            }
        }
    }    
}

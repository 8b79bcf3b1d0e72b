/*
 * Draws a house outline as a transparent overlay view stacked on a plan view, along with editing
 * handles and length labels. The four-argument constructor sizes the view to its parent, adds it
 * to that parent and moves it by the fragment's offsets. AddPoints swaps in a new vertex list.
 * OnDraw builds an Android Path from Points, where a point at (-1,-1) separates shapes, and
 * strokes it in black. It then reads draw mode, pattern mode, selection index and midpoints from
 * the shared PlanViewFragment to choose which handles to draw. Length labels are measured from the
 * fragment's housePoints, or from its Hpa array for closed shapes, not from this view's own
 * Points.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProPresenter;
using System;

namespace ProLandscapeCompanion.Droid
{
	//Subclass of ImageView for house lines
	public class HouseLinePolygon : ImageView 
	{
	    /// <summary>
	    /// Vertices in view pixels. A point at exactly (-1,-1) marks a break between separate
	    /// shapes, and a point with either coordinate equal to -1 is never drawn as a vertex or
	    /// handle.
	    /// </summary>
	    private List<Point> Points;
        /// <summary>
        /// Shared fragment state read on every draw: draw mode, pattern mode, selected index,
        /// midpoints, house points and view offsets. Only the four-argument constructor sets it.
        /// </summary>
        private PlanViewFragment _pvf;
        private Context _context;

		public float Radius { get; set; }

        /// <summary>
        /// Creates and attaches the overlay in one step: the view takes the parent's current width
        /// and height, adds itself to parentView and is moved by the fragment's offsets, so callers
        /// must not add it to a parent again, since a view can have only one parent.
        /// </summary>
        public HouseLinePolygon(Context context, List<Point> points, LayerRelativePlanView parentView, PlanViewFragment pvf) : base(context)
		{
		    _context = context;
            _pvf = pvf;
		    Points = points;

            SetAdjustViewBounds(true);
            // A transparent background lets the plan and other layers show through everywhere
            // except the drawn lines.
            this.SetBackgroundColor(Color.Transparent);
            this.DrawingCacheEnabled = true;
            
            this.LayoutParameters = new RelativeLayout.LayoutParams(parentView.Width, parentView.Height);

		    parentView.AddView(this);
            // Position is copied from the fragment's offsets at construction; later changes to
            // those offsets are not picked up here.
            this.SetX(pvf.nViewXOffset);
            this.SetY(pvf.nViewYOffset);
		}

        /// <summary>
        /// Inflation constructor that stores only the context, leaving Points and _pvf unset.
        /// </summary>
        public HouseLinePolygon(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		    _context = context;
		}

        public HouseLinePolygon(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
            _context = context;
        }
	    
	    /// <summary>
	    /// Replaces the list reference without copying it and without requesting a redraw, so later
	    /// changes to pnts appear on the next draw, and a caller that needs an immediate update
	    /// must invalidate the view.
	    /// </summary>
	    public void AddPoints(List<Point> pnts )
	    {
            Points = pnts;
	    }

		protected override void OnDraw(Canvas canvas)
		{
            base.OnDraw(canvas);

		    Path path = new Path();

		    // Open mode: every shape between breaks becomes an unclosed polyline inside the single
		    // Path.
		    if (!App.Settings.CloseShape)
		    {
                for (int i = 0; i < Points.Count; i++)
                {
                    // A break moves the pen to the point after it, so no segment joins two shapes;
                    // a break at the end of the list falls through and draws nothing. Example: A,
                    // B, (-1,-1), C, D gives MoveTo A, LineTo B, MoveTo C, LineTo C, LineTo D.
                    if (Points[i].X == -1 && Points[i].Y == -1)
                    {
                        if (i < (Points.Count - 1))
                        {
                            path.MoveTo(Points[i + 1].X, Points[i + 1].Y);
                            continue;
                        }
                    }

                    // Only index 0 starts with MoveTo; every later valid point, including the one
                    // just after a break, is joined with LineTo.
                    if (i == 0 && Points[i].X != -1 && Points[i].Y != -1)
                    {
                        path.MoveTo(Points[i].X, Points[i].Y);
                    }
                    else if (Points[i].X != -1 && Points[i].Y != -1)
                    {
                        path.LineTo(Points[i].X, Points[i].Y);
                    }
                }
            }
            else
		    {
                // Closed mode: each shape is collected in tempPath, closed back to its first
                // point, appended to path, and tempPath is then reset for the next shape. Example:
                // A, B, C, (-1,-1), D, E, F gives two separate triangles, ABC and DEF.
                Path tempPath = new Path();

                for (int i = 0; i < Points.Count; i++)
                {
                    if (Points[i].X == -1 && Points[i].Y == -1)
                    {
                        if (i < (Points.Count - 1))
                        {
                            tempPath.Close();
                            path.AddPath(tempPath);
                            tempPath.Reset();
                            tempPath.MoveTo(Points[i + 1].X, Points[i + 1].Y);
                            continue;
                        }
                    }

                    if (i == 0 && Points[i].X != -1 && Points[i].Y != -1)
                    {
                        tempPath.MoveTo(Points[i].X, Points[i].Y);
                    }
                    else if (Points[i].X != -1 && Points[i].Y != -1)
                    {
                        tempPath.LineTo(Points[i].X, Points[i].Y);
                    }
                }

                // The last shape has no trailing break, so it is closed and appended here; an
                // empty list adds an empty path.
                tempPath.Close();
                path.AddPath(tempPath);
            }




            // The outline is stroked 4 px wide in opaque black with anti-aliasing. The same Paint
            // is then reused, thinner and without anti-aliasing, for handles and labels.
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Argb(255, 0, 0, 0);
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeJoin = Paint.Join.Miter;
            paint.StrokeCap = Paint.Cap.Square;
            paint.StrokeWidth = 4;
            canvas.DrawPath(path, paint);
            paint.AntiAlias = false;
            paint.StrokeWidth = 1;
            
            //Color Indicators
            paint.Color = Color.Argb(127, 0, 0, 0);
		    // Handles are half-transparent black, or half-transparent dark green while house lines
		    // are being edited.
		    if (_pvf.nDrawMode == (int) Constants.DrawModes.HOUSELINEEDIT)
		        paint.Color = Color.Argb(127, 0, 100, 0);

		    // Vertex handles appear only in pattern mode with a house-line draw mode: a filled 16
		    // px square on each point, plus a 20 px outline around it drawn after the box grows by
		    // 2 px on every side.
		    if (_pvf.bPatternMode && (_pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINE ||
		                              _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT))
		    {
                for (int i = 0; i < Points.Count; i++)
                {
                    if (Points[i].X != -1 && Points[i].Y != -1)
                    {
                        Rect box = new Rect(Points[i].X - 8, Points[i].Y - 8, Points[i].X + 8, Points[i].Y + 8);
                        paint.SetStyle(Paint.Style.FillAndStroke);
                        canvas.DrawRect(box, paint);
                        box.Left = box.Left - 2;
                        box.Top = box.Top - 2;
                        box.Right = box.Right + 2;
                        box.Bottom = box.Bottom + 2;
                        paint.SetStyle(Paint.Style.Stroke);
                        canvas.DrawRect(box, paint);
                    }
                }
            }

		    // Midpoint handles are smaller 12 px outlines taken from the fragment's
		    // houseMidPoints, drawn only in house-line edit mode with pattern mode on.
		    if (_pvf.houseMidPoints != null && _pvf.houseMidPoints.Count > 0 && _pvf.nDrawMode == (int) Constants.DrawModes.HOUSELINEEDIT)
		    {
		        if (_pvf.bPatternMode &&
		            _pvf.nDrawMode == (int) Constants.DrawModes.HOUSELINEEDIT)
		        {
                    for (int ii = 0; ii < _pvf.houseMidPoints.Count; ii++)
                    {
                        Rect box = new Rect(_pvf.houseMidPoints[ii].X - 6, _pvf.houseMidPoints[ii].Y - 6, _pvf.houseMidPoints[ii].X + 6, _pvf.houseMidPoints[ii].Y + 6);
                        paint.SetStyle(Paint.Style.Stroke);
                        canvas.DrawRect(box, paint);
                    }
                }
		    }

		    // The selected vertex gets a ring of radius 40 px. The index refers to this view's
		    // Points, so it is range-checked against Points.Count and skipped when it lands on a
		    // break.
		    if (_pvf.nSelectIndex >= 0)
		    {
		        if (_pvf.bPatternMode && (_pvf.nDrawMode == (int) Constants.DrawModes.HOUSELINE ||
		                                  _pvf.nDrawMode == (int) Constants.DrawModes.HOUSELINEEDIT))
		        {
		            if (_pvf.nSelectIndex >= 0 && _pvf.nSelectIndex <= Points.Count - 1)
		            {
		                if (Points[_pvf.nSelectIndex].X != -1 && Points[_pvf.nSelectIndex].Y != -1)
		                {
		                    paint.SetStyle(Paint.Style.Stroke);
		                    paint.StrokeWidth = 2;
		                    canvas.DrawCircle(Points[_pvf.nSelectIndex].X, Points[_pvf.nSelectIndex].Y, 40f, paint);
		                }
		            }
		        }
		    }

            //Draw House Line distances
			if (_pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINE || _pvf.nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT || _pvf.bPatternMode || App.Settings.ShowText)
            {
                // Labels need at least one housePoint; the text is 26 px at alpha 200 and reuses
                // whatever style the earlier steps left on the paint.
                if (_pvf.housePoints != null && _pvf.housePoints.Count > 0)
                {
                    paint.Color = Color.Argb(200, 0, 0, 0);
                    paint.TextSize = 26.0f;
                    if (!App.Settings.CloseShape)
                    {
                        // Open mode labels each consecutive pair, skipping any pair that touches a
                        // break and any segment 50 px long or shorter.
                        for (int i = 0; i < _pvf.housePoints.Count - 1; i++)
                        {
                            Point ptot = _pvf.housePoints[i];
                            if (ptot.X == -1 && ptot.Y == -1)
                                continue;
                            Point ptot1 = _pvf.housePoints[i + 1];
                            if (ptot1.X == -1 && ptot1.Y == -1)
                                continue;
                            float distx = ptot.X - ptot1.X;
                            float disty = ptot.Y - ptot1.Y;
                            float dist = (float) Math.Sqrt(distx * distx + disty * disty);
                            if (dist <= 50.0f)
                                continue;
                            // Pixels per foot: 12 by default, 24 with Scale1, 6 with Scale3 and 3
                            // with Scale4, with the first true flag winning. Example: a 120 px
                            // segment reads 10.0' by default, 5.0' with Scale1 and 40.0' with
                            // Scale4.
                            float distf = 12.0f;
                            if (App.Settings.Scale1)
                                distf *= 2.0f;
                            else if (App.Settings.Scale3)
                                distf /= 2.0f;
                            else if (App.Settings.Scale4)
                                distf /= 4.0f;
                            float pdist = dist / distf;
                            // Rounds to one decimal place. ToString uses the current culture, so
                            // the decimal mark follows the device locale.
                            float pdistch = (float) Math.Round(pdist, 1);
                            string pst = pdistch.ToString() + "'";
                            if (App.Settings.ShowMetric)
                            {
                                // Metric converts feet to metres by 0.3048: 10 ft becomes 3.048,
                                // which is shown as 3.0m.
                                pdist *= 0.3048f;
                                pdistch = (float) Math.Round(pdist, 1);
                                pst = pdistch.ToString() + "m";
                            }

                            // Integer midpoint of the segment; the text starts 20 px left of it
                            // and 30 px above it. Example: (100,40) and (221,40) give a midpoint
                            // of (160,40) and text at (140,10).
                            Point mid = new Point((ptot.X + ptot1.X) / 2, (ptot.Y + ptot1.Y) / 2);
                            canvas.DrawText(pst, mid.X - 20, mid.Y - 20 - 10, paint);
                        }
                    }
                    else
                    {
                        // BuildHouseArray(false) is called on every closed-mode draw before Hpa is
                        // read. Each Hpa entry's Points is then treated as one closed shape, with
                        // no check for break markers.
                        _pvf.BuildHouseArray(false);
                        if (_pvf.Hpa != null && _pvf.Hpa.Count > 0)
                        {
                            for (int i = 0; i < _pvf.Hpa.Count; i++)
                            {
                                for (int j = 0; j < _pvf.Hpa[i].Points.Count; j++)
                                {
                                    // Edges between consecutive points use the same 50 px cutoff
                                    // and the same scale and unit rules as open mode.
                                    if (j < (_pvf.Hpa[i].Points.Count - 1))
                                    {
                                        Point ptot = _pvf.Hpa[i].Points[j];

                                        Point ptot1 = _pvf.Hpa[i].Points[j + 1];

                                        float distx = ptot.X - ptot1.X;
                                        float disty = ptot.Y - ptot1.Y;
                                        float dist = (float) Math.Sqrt(distx * distx + disty * disty);
                                        if (dist <= 50.0f)
                                            continue;
                                        float distf = 12.0f;
                                        if (App.Settings.Scale1)
                                            distf *= 2.0f;
                                        else if (App.Settings.Scale3)
                                            distf /= 2.0f;
                                        else if (App.Settings.Scale4)
                                            distf /= 4.0f;
                                        float pdist = dist / distf;
                                        float pdistch = (float) Math.Round(pdist, 1);
                                        string pst = pdistch.ToString() + "'";
                                        if (App.Settings.ShowMetric)
                                        {
                                            pdist *= 0.3048f;
                                            pdistch = (float) Math.Round(pdist, 1);
                                            pst = pdistch.ToString() + "m";
                                        }

                                        Point mid = new Point((ptot.X + ptot1.X) / 2, (ptot.Y + ptot1.Y) / 2);
                                        canvas.DrawText(pst, mid.X - 20, mid.Y - 20 - 10, paint);
                                    }

                                    // On the last point, the closing edge back to Points[0] is
                                    // labelled, but only when it is longer than 100 px; a
                                    // one-point shape measures 0 here and gets no label.
                                    if (j == _pvf.Hpa[i].Points.Count - 1)
                                    {
                                        bool last_to_first = true;
                                        Point ptot = _pvf.Hpa[i].Points[0];

                                        Point ptot1 = _pvf.Hpa[i].Points[j];

                                        float distx = ptot.X - ptot1.X;
                                        float disty = ptot.Y - ptot1.Y;
                                        float dist = (float) Math.Sqrt(distx * distx + disty * disty);
                                        if (dist > 100.0f && last_to_first)
                                        {
                                            float distf = 12.0f;
                                            if (App.Settings.Scale1)
                                                distf *= 2.0f;
                                            else if (App.Settings.Scale3)
                                                distf /= 2.0f;
                                            else if (App.Settings.Scale4)
                                                distf /= 4.0f;
                                            float pdist = dist / distf;
                                            float pdistch = (float) Math.Round(pdist, 1);
                                            string pst = pdistch.ToString() + "'";
                                            if (App.Settings.ShowMetric)
                                            {
                                                pdist *= 0.3048f;
                                                pdistch = (float) Math.Round(pdist, 1);
                                                pst = pdistch.ToString() + "m";
                                            }

                                            Point mid = new Point((ptot.X + ptot1.X) / 2, (ptot.Y + ptot1.Y) / 2);
                                            canvas.DrawText(pst, mid.X - 20, mid.Y - 20 - 10, paint);
                                        }

                                    }
                                }
                            }
                        }
                    }

                }
            }
        }
	}
}

/*
 * Draws property boundaries as a transparent overlay view on a plan view, with dashed red lines,
 * editing handles and length labels. Construction attaches the view to its parent at the parent's
 * size and moves it by the fragment's offsets, and AddPoints swaps the vertex list. OnDraw turns
 * Points into one Path, using (-1,-1) entries as separators between shapes, and closes each shape
 * when the CloseShape setting is on. Handle visibility and colour depend on the PlanViewFragment's
 * draw mode, pattern mode, selected index and propertyMidPoints. Labels are measured from the
 * fragment's propertyPoints, or from its Ppa array for closed shapes, rather than from this view's
 * own Points.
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
	//Subclass of ImageView for property lines
	public class PropertyLinePolygon : ImageView
	{
	    /// <summary>
	    /// Vertices in view pixels. An entry of exactly (-1,-1) splits the list into separate
	    /// shapes, and an entry with either coordinate at -1 never becomes a drawn vertex or
	    /// handle.
	    /// </summary>
	    private List<Point> Points;
        /// <summary>
        /// Fragment whose fields drive every draw decision here: mode flags, selection, midpoints,
        /// property points and offsets. It is set only by the four-argument constructor.
        /// </summary>
        private PlanViewFragment _pvf;
        private Context _context;

		public float Radius { get; set; }

        /// <summary>
        /// Builds the overlay and attaches it immediately: the layout size is the parent's current
        /// Width and Height, the view is added to parentView, and its position is moved by the
        /// fragment's offsets. Adding it to another parent afterwards would fail, because an
        /// Android view can belong to only one parent.
        /// </summary>
        public PropertyLinePolygon(Context context, List<Point> points, LayerRelativePlanView parentView, PlanViewFragment pvf) : base(context)
		{
		    _context = context;
            _pvf = pvf;
		    Points = points;

            SetAdjustViewBounds(true);
            // The background is cleared so that only the dashed lines and handles cover the layers
            // beneath.
            this.SetBackgroundColor(Color.Transparent);
            this.DrawingCacheEnabled = true;
            
            this.LayoutParameters = new RelativeLayout.LayoutParams(parentView.Width, parentView.Height);

		    parentView.AddView(this);
            // The offsets are read once here; the view does not track later changes to
            // nViewXOffset or nViewYOffset.
            this.SetX(pvf.nViewXOffset);
            this.SetY(pvf.nViewYOffset);
		}
        /// <summary>
        /// Constructor used for inflation; only the context is kept, and Points and _pvf remain
        /// unset.
        /// </summary>
        public PropertyLinePolygon(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		    _context = context;
		}

        public PropertyLinePolygon(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
            _context = context;
        }
	    
	    /// <summary>
	    /// Stores the caller's list itself rather than a copy, and does not trigger a redraw, so
	    /// the caller must invalidate the view to see the new points immediately.
	    /// </summary>
	    public void AddPoints(List<Point> pnts )
	    {
            Points = pnts;
	    }

		protected override void OnDraw(Canvas canvas)
		{
            base.OnDraw(canvas);

		    Path path = new Path();

		    // Without CloseShape, the shapes are separate open polylines held in one Path.
		    if (!App.Settings.CloseShape)
		    {
                for (int i = 0; i < Points.Count; i++)
                {
                    // At a separator the pen jumps to the next entry, so consecutive shapes are
                    // not connected; a separator at the very end draws nothing. Example: P, Q,
                    // (-1,-1), R, S yields MoveTo P, LineTo Q, MoveTo R, LineTo R, LineTo S.
                    if (Points[i].X == -1 && Points[i].Y == -1)
                    {
                        if (i < (Points.Count - 1))
                        {
                            path.MoveTo(Points[i + 1].X, Points[i + 1].Y);
                            continue;
                        }
                    }

                    // MoveTo is used only for index 0; any other drawable point is reached with
                    // LineTo.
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
                // With CloseShape, each shape is built in tempPath, closed with an edge back to
                // its start, appended to path, and tempPath is then cleared for the next shape.
                // Example: P, Q, R, (-1,-1), S, T, U draws triangles PQR and STU.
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

                // The final shape has no separator after it, so it is closed and appended after
                // the loop; an empty list contributes an empty path.
                tempPath.Close();
                path.AddPath(tempPath);
            }




            // set paint options
            Paint paint = new Paint();
            paint.AntiAlias = true;
            // The outline is a 1 px opaque red stroke.
            paint.Color = Color.Argb(255, 200, 0, 0);
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeJoin = Paint.Join.Miter;
            paint.StrokeCap = Paint.Cap.Square;
            paint.StrokeWidth = 1;
            // The dash array lists alternating on and off lengths (5 on, 10 off, 15 on, 20 off),
            // so the pattern repeats every 50 px starting at phase 0.
            paint.SetPathEffect(new DashPathEffect(new float[] { 5, 10, 15, 20 }, 0));
            canvas.DrawPath(path, paint);
            // The dash effect is removed, and anti-aliasing is turned off, so that the handles
            // drawn next are solid.
            paint.SetPathEffect(null);
            paint.AntiAlias = false;
            
            //Color Indicators
            paint.Color = Color.Argb(127, 0, 0, 0);
		    // Handles are half-transparent black, or half-transparent dark green while property
		    // lines are being edited.
		    if (_pvf.nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
		        paint.Color = Color.Argb(127, 0, 100, 0);

		    // Vertex handles appear only in pattern mode with a property-line draw mode: each
		    // point gets a filled 16 px square and then a 20 px outline made by widening the same
		    // Rect by 2 px per side.
		    if (_pvf.bPatternMode && (_pvf.nDrawMode == (int) Constants.DrawModes.PROPERTYLINE ||
		                              _pvf.nDrawMode == (int) Constants.DrawModes.PROPERTYLINEEDIT))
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

		    // Midpoint handles are 12 px outline squares taken from propertyMidPoints, drawn only
		    // in property-line edit mode with pattern mode on.
		    if (_pvf.propertyMidPoints != null && _pvf.propertyMidPoints.Count > 0 &&
		        _pvf.nDrawMode == (int) Constants.DrawModes.PROPERTYLINEEDIT)
		    {
		        if (_pvf.bPatternMode &&
		            _pvf.nDrawMode == (int) Constants.DrawModes.PROPERTYLINEEDIT)
		        {
                    for (int ii = 0; ii < _pvf.propertyMidPoints.Count; ii++)
                    {
                        Rect box = new Rect(_pvf.propertyMidPoints[ii].X - 6, _pvf.propertyMidPoints[ii].Y - 6, _pvf.propertyMidPoints[ii].X + 6, _pvf.propertyMidPoints[ii].Y + 6);
                        paint.SetStyle(Paint.Style.Stroke);
                        canvas.DrawRect(box, paint);
                    }
                }
		    }

		    // The selected vertex is circled with a 40 px radius at a 2 px stroke width. The index
		    // refers to this view's Points, so it is bounds-checked and ignored when it falls on a
		    // separator.
		    if (_pvf.nSelectIndex >= 0)
		    {
		        if (_pvf.bPatternMode && (_pvf.nDrawMode == (int) Constants.DrawModes.PROPERTYLINE ||
		                                  _pvf.nDrawMode == (int) Constants.DrawModes.PROPERTYLINEEDIT))
		        {
		            if (_pvf.nSelectIndex >= 0 && _pvf.nSelectIndex <= Points.Count - 1)
		            {
		                if (Points[_pvf.nSelectIndex].X != -1 && Points[_pvf.nSelectIndex].Y != -1)
		                {
		                    paint.SetStyle(Paint.Style.Stroke);
		                    paint.StrokeWidth = 2;
		                    canvas.DrawCircle(Points[_pvf.nSelectIndex].X, Points[_pvf.nSelectIndex].Y, 40f,
		                        paint);
		                }
		            }
		        }
		    }

            //Draw Property Line distances
			if (_pvf.nDrawMode == (int) Constants.DrawModes.PROPERTYLINE ||
		                              _pvf.nDrawMode == (int) Constants.DrawModes.PROPERTYLINEEDIT || _pvf.bPatternMode || App.Settings.ShowText)
            {
                // Labels are drawn only when propertyPoints has entries; the text is 26 px with
                // alpha 200.
                if (_pvf.propertyPoints != null && _pvf.propertyPoints.Count > 0)
                {
                    paint.Color = Color.Argb(200, 0, 0, 0);
                    paint.TextSize = 26.0f;
                    if (!App.Settings.CloseShape)
                    {

                        // In open mode, consecutive pairs are labelled, except pairs that include
                        // a separator and segments of 50 px or less.
                        for (int i = 0; i < _pvf.propertyPoints.Count - 1; i++)
                        {
                            Point ptot = _pvf.propertyPoints[i];
                            if (ptot.X == -1 && ptot.Y == -1)
                                continue;
                            Point ptot1 = _pvf.propertyPoints[i + 1];
                            if (ptot1.X == -1 && ptot1.Y == -1)
                                continue;
                            float distx = ptot.X - ptot1.X;
                            float disty = ptot.Y - ptot1.Y;
                            float dist = (float) Math.Sqrt(distx * distx + disty * disty);
                            if (dist <= 50.0f)
                                continue;
                            // Pixels per foot: 12 by default, 24 with Scale1, 6 with Scale3 and 3
                            // with Scale4; the flags are checked in that order. Example: a 240 px
                            // edge reads 20.0' by default and 10.0' with Scale1.
                            float distf = 12.0f;
                            if (App.Settings.Scale1)
                                distf *= 2.0f;
                            else if (App.Settings.Scale3)
                                distf /= 2.0f;
                            else if (App.Settings.Scale4)
                                distf /= 4.0f;
                            float pdist = dist / distf;
                            // Rounds to one decimal place. ToString follows the current culture,
                            // so the decimal separator can be a comma on some devices.
                            float pdistch = (float) Math.Round(pdist, 1);
                            string pst = pdistch.ToString() + "'";
                            if (App.Settings.ShowMetric)
                            {
                                // Metric multiplies feet by 0.3048: 20 ft becomes 6.096, which is
                                // displayed as 6.1m.
                                pdist *= 0.3048f;
                                pdistch = (float) Math.Round(pdist, 1);
                                pst = pdistch.ToString() + "m";
                            }

                            // Integer midpoint of the two ends; the text is placed 20 px left of
                            // it and 30 px above it. Example: (0,100) and (0,341) give a midpoint
                            // of (0,220) and text at (-20,190).
                            Point mid = new Point((ptot.X + ptot1.X) / 2, (ptot.Y + ptot1.Y) / 2);
                            canvas.DrawText(pst, mid.X - 20, mid.Y - 20 - 10, paint);

                        }
                    }
                    else
                    {
                        // BuildPropertyArray(false) runs on every closed-mode draw before Ppa is
                        // read. Each Ppa entry's Points is then treated as one closed shape, with
                        // no separator checks.
                        _pvf.BuildPropertyArray(false);
                        if (_pvf.Ppa != null && _pvf.Ppa.Count > 0)
                        {
                            for (int i = 0; i < _pvf.Ppa.Count; i++)
                            {
                                for (int j = 0; j < _pvf.Ppa[i].Points.Count; j++)
                                {
                                    // Inner edges use the same 50 px cutoff and the same scale and
                                    // unit conversion as open mode.
                                    if (j < (_pvf.Ppa[i].Points.Count - 1))
                                    {
                                        Point ptot = _pvf.Ppa[i].Points[j];

                                        Point ptot1 = _pvf.Ppa[i].Points[j + 1];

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

                                    // At the last point, the closing edge back to Points[0] is
                                    // labelled, but only when it exceeds 100 px; a shape with a
                                    // single point measures 0 and is skipped.
                                    if (j == _pvf.Ppa[i].Points.Count - 1)
                                    {
                                        bool last_to_first = true;
                                        Point ptot = _pvf.Ppa[i].Points[0];

                                        Point ptot1 = _pvf.Ppa[i].Points[j];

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

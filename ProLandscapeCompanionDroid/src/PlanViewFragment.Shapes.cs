/*
 * Closes and starts shapes in the plan's point lists, where a point of (-1,-1) marks the break
 * between one shape and the next inside a single list. CloseShape works on the property or house
 * list picked by the mode: it adds the closing vertex to each shape, rebuilds the midpoint list
 * for long segments, then rebuilds the matching array and redraws the polygon view. AddNewShape
 * switches nDrawMode out of edit mode and adds a separator so the next touch begins a new shape,
 * for property, house, paver and edging lines. The remaining methods reset zoom, show or hide the
 * plant popup on the UI thread, report selection state, and flatten the back image and polygon
 * layers into one bitmap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using MonoCross.Droid;
using Point = Android.Graphics.Point;
using Button = Android.Widget.Button;
using Color = Android.Graphics.Color;
using Android.Dialog;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        /// <summary>
        /// Only the property and house lists are handled here, and each block runs only when the
        /// mode is that shape's draw or edit mode. A list with fewer than two points, or with no
        /// polygon view, gets the "nothing to close" toast instead.
        /// </summary>
        public void CloseShape(int mode)
        {
            // Filled only in the separator branch and then copied back over the point list.
            List<Point> tempPoints = new List<Point>();

            // Property block: close, rebuild midpoints, rebuild the array, redraw.
            if ((propertyPoints != null) && (propertyPoints.Count > 1) && (propertyPolygon != null) && ((mode == (int)Constants.DrawModes.PROPERTYLINE) || (mode == (int)Constants.DrawModes.PROPERTYLINEEDIT)))
            {
                //close it only at the end of last shape
                if (propertyPoints[0] != propertyPoints[propertyPoints.Count - 1])
                {
                    // A list that already ends on its own first point counts as closed and skips
                    // this step. A list ending in a separator (as left by AddNewShape) does not.
                    bool bHasSeparator = false;

                    //added final point back in on revert if any inner shapes are present
                    for (int x = 0; x < propertyPoints.Count; x++)
                    {
                        if ((propertyPoints[x].X == -1) && (propertyPoints[x].Y == -1))
                            bHasSeparator = true;
                    }

                    // Single shape: closing just repeats the first point at the end, e.g. A,B,C
                    // becomes A,B,C,A.
                    if (!bHasSeparator)
                    { 
                        propertyPoints.Add(propertyPoints[0]);
                        propertyPolygon.AddPoints(propertyPoints);
                    }
                    else
                    {
                        // previous holds the first point of the shape being walked, so it can be
                        // added back as that shape's closing vertex. Trace for A,B,C,S,D,E,F with
                        // S the separator: A,B,C copied; at S, C differs from A so A is added,
                        // previous becomes D, S copied; D,E copied; F is last, so F and then D are
                        // added. Result: A,B,C,A,S,D,E,F,D.
                        Point previous = propertyPoints[0];
                        for (int x = 0; x < propertyPoints.Count; x++)
                        {
                            if ((propertyPoints[x].X != -1) && (propertyPoints[x].Y != -1))
                            {
                                if (x == (propertyPoints.Count - 1))
                                {
                                    tempPoints.Add(propertyPoints[x]);
                                    if (propertyPoints[x] != previous)
                                        tempPoints.Add(previous);
                                }
                                else
                                    tempPoints.Add(propertyPoints[x]);
                            }
                            else if ((propertyPoints[x].X == -1) && (propertyPoints[x].Y == -1))
                            {
                                // Adds the closing vertex only when the shape does not already end
                                // on its first point, so calling CloseShape again adds no
                                // duplicate.
                                if (propertyPoints[x - 1] != previous)
                                {
                                    tempPoints.Add(previous);
                                }
                                // The point after the separator is the first point of the next
                                // shape. A trailing separator leaves previous unchanged.
                                if (x < propertyPoints.Count - 1)
                                    previous = propertyPoints[x + 1];

                                tempPoints.Add(propertyPoints[x]);
                            }
                        }

                        // Rewrites the existing list in place, so any other holder of this list
                        // object sees the closed shapes.
                        propertyPoints.Clear();
                        for (int x = 0; x < tempPoints.Count; x++)
                            propertyPoints.Add(tempPoints[x]);

                        propertyPolygon.AddPoints(propertyPoints);
                    }
                }

                //build middle point list 
                if (propertyPoints.Count > 1)
                {
                    //clear the middle points
                    if (propertyMidPoints != null)
                    {
                        // The old midpoint list is emptied and dropped, then replaced by a new
                        // list built from the closed points.
                        propertyMidPoints.RemoveRange(0, propertyMidPoints.Count);
                        propertyMidPoints.Clear();
                        propertyMidPoints = null;
                    }

                    //make a copy of the points
                    propertyMidPoints = new List<Point>();

                    // Walks each neighbouring pair. Pairs that touch a separator are skipped, so
                    // no midpoint lies between two shapes.
                    for (int i = 0; i < propertyPoints.Count - 1; i++)
                    {
                        Point p1 = propertyPoints[i];
                        if ((p1.X == -1) && (p1.Y == -1))
                            continue;

                        Point p2 = propertyPoints[i + 1];
                        if ((p2.X == -1) && (p2.Y == -1))
                            continue;

                        float x1 = (float)(p1.X - p2.X);
                        float y1 = (float)(p1.Y - p2.Y);
                        // Euclidean length in pixels, e.g. (0,0) to (120,50) gives 130.
                        float distpixels = (float)(Math.Sqrt(Math.Abs(x1 * x1 + y1 * y1)));

                        // Only segments longer than 100 pixels get a midpoint. In the example the
                        // midpoint is (60,25), and integer division truncates odd sums.
                        if (distpixels > 100.0f)
                        {
                            propertyMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                        }
                    }     

                    // Runs after the points and midpoints are final, so the rebuilt array reflects
                    // the closed shape.
                    BuildPropertyArray(ProPresenter.App.Settings.CloseShape);
                }

                propertyPolygon.Invalidate();
                // Shown whether or not a closing point was actually added.
                Toast.MakeText(View.Context, "Property line points closed", ToastLength.Short).Show();
            }
            else if ((mode == (int)Constants.DrawModes.PROPERTYLINE) || (mode == (int)Constants.DrawModes.PROPERTYLINEEDIT))
                Toast.MakeText(View.Context, "No property lines to close", ToastLength.Short).Show();

            //BUILDING SHELL
            if ((housePoints != null) && (housePoints.Count > 1) && (housePolygon != null) && ((mode == (int)Constants.DrawModes.HOUSELINE) || (mode == (int)Constants.DrawModes.HOUSELINEEDIT)))
            {
                //close it only at the end of last shape
                if (housePoints[0] != housePoints[housePoints.Count - 1])
                {
                    // As for property lines, a list already ending on its first point is left as
                    // is.
                    bool bHasSeparator = false;

                    //added final point back in on revert if any inner shapes are present
                    for (int x = 0; x < housePoints.Count; x++)
                    {
                        if ((housePoints[x].X == -1) && (housePoints[x].Y == -1))
                            bHasSeparator = true;
                    }

                    if (!bHasSeparator)
                    { 
                        housePoints.Add(housePoints[0]);
                        housePolygon.AddPoints(housePoints);
                    }
                    else
                    {
                        // Same closing walk as the property block: previous tracks each shape's
                        // first point, which is added after that shape's last point when it
                        // differs.
                        Point previous = housePoints[0];
                        for (int x = 0; x < housePoints.Count; x++)
                        {
                            if ((housePoints[x].X != -1) && (housePoints[x].Y != -1))
                            {
                                if (x == (housePoints.Count - 1))
                                {
                                    tempPoints.Add(housePoints[x]);
                                    if (housePoints[x] != previous)
                                        tempPoints.Add(previous);
                                }
                                else
                                    tempPoints.Add(housePoints[x]);
                            }
                            else if ((housePoints[x].X == -1) && (housePoints[x].Y == -1))
                            {
                                // Skips the closing vertex when the shape already ends on its own
                                // first point.
                                if (housePoints[x - 1] != previous)
                                {
                                    tempPoints.Add(previous);
                                }
                                if (x < housePoints.Count - 1)
                                    previous = housePoints[x + 1];

                                tempPoints.Add(housePoints[x]);
                            }
                        }

                        housePoints.Clear();
                        for (int x = 0; x < tempPoints.Count; x++)
                            housePoints.Add(tempPoints[x]);

                        housePolygon.AddPoints(housePoints);
                    }
                }

                //build middle point list 
                if (housePoints.Count > 1)
                {
                    //clear the middle points
                    if (houseMidPoints != null)
                    {
                        // Discards the old midpoint list before rebuilding it from the closed
                        // house points.
                        houseMidPoints.RemoveRange(0, houseMidPoints.Count);
                        houseMidPoints.Clear();
                        houseMidPoints = null;
                    }

                    //make a copy of the points
                    houseMidPoints = new List<Point>();

                    // Only pairs that both lie in one shape, and are more than 100 pixels apart,
                    // get a midpoint.
                    for (int i = 0; i < housePoints.Count - 1; i++)
                    {
                        Point p1 = housePoints[i];
                        if ((p1.X == -1) && (p1.Y == -1))
                            continue;

                        Point p2 = housePoints[i + 1];
                        if ((p2.X == -1) && (p2.Y == -1))
                            continue;

                        float x1 = (float)(p1.X - p2.X);
                        float y1 = (float)(p1.Y - p2.Y);
                        float distpixels = (float)(Math.Sqrt(Math.Abs(x1 * x1 + y1 * y1)));

                        if (distpixels > 100.0f)
                        {
                            houseMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                        }
                    }

                    // Rebuilds the house array only after the points and midpoints are updated.
                    BuildHouseArray(ProPresenter.App.Settings.CloseShape);
                }

                housePolygon.Invalidate();
                Toast.MakeText(View.Context, "House line points closed", ToastLength.Short).Show();
            }
            else if ((mode == (int)Constants.DrawModes.HOUSELINE) || (mode == (int)Constants.DrawModes.HOUSELINEEDIT))
                Toast.MakeText(View.Context, "No house lines to close", ToastLength.Short).Show();
        }

        /// <summary>
        /// Edit modes are mapped back to their plain draw mode so touches add points again. When
        /// the list has two or more points, a separator is added so the next touch starts a
        /// separate shape. Otherwise only the mode changes and the user is prompted to start
        /// drawing.
        /// </summary>
        public void AddNewShape(int mode)
        {
            if ((propertyPoints != null) && (propertyPoints.Count > 1) && (propertyPolygon != null) && ((mode == (int)Constants.DrawModes.PROPERTYLINE) || (mode == (int)Constants.DrawModes.PROPERTYLINEEDIT)))
            {
                // Property block.
                nDrawMode = (int)Constants.DrawModes.PROPERTYLINE;
                // Redraws so the new nDrawMode is in place for touch events.
                View.Invalidate(); //redraw to get nDrawMode set for touch events
                
                //add an empty point to start a new shape
                if ((propertyPoints[propertyPoints.Count - 1].X != -1) && (propertyPoints[propertyPoints.Count - 1].Y != -1))
                {
                    // The separator is added only when the list does not already end in one, so
                    // repeated calls never stack separators.
                    propertyPoints.Add(new Point(-1, -1));
                    propertyPolygon.AddPoints(propertyPoints);
                }
                propertyPolygon.Invalidate();
                Toast.MakeText(View.Context, "Touch to start a new property line", ToastLength.Short).Show();
            }
            else if ((mode == (int)Constants.DrawModes.PROPERTYLINE) || (mode == (int)Constants.DrawModes.PROPERTYLINEEDIT))
            {
                // Too few points to hold a shape, so no separator is needed; only the draw mode is
                // set.
                nDrawMode = (int)Constants.DrawModes.PROPERTYLINE;
                View.Invalidate();
                Toast.MakeText(View.Context, "Start a new property line", ToastLength.Short).Show();
            }


            //BUILDING SHELL
            if ((housePoints != null) && (housePoints.Count > 1) && (housePolygon != null) && ((mode == (int)Constants.DrawModes.HOUSELINE) || (mode == (int)Constants.DrawModes.HOUSELINEEDIT)))
            {
                // House block: same steps with the house list and polygon.
                nDrawMode = (int)Constants.DrawModes.HOUSELINE;
                View.Invalidate(); //redraw to get nDrawMode set for touch events

                //add an empty point to start a new shape
                if ((housePoints[housePoints.Count - 1].X != -1) && (housePoints[housePoints.Count - 1].Y != -1))
                {
                    // Added only if the last point is not already a separator.
                    housePoints.Add(new Point(-1, -1));
                    housePolygon.AddPoints(housePoints);
                }
                housePolygon.Invalidate();
                Toast.MakeText(View.Context, "Touch to start a new house shell", ToastLength.Short).Show();
            }
            else if ((mode == (int)Constants.DrawModes.HOUSELINE) || (mode == (int)Constants.DrawModes.HOUSELINEEDIT))
            {
                nDrawMode = (int)Constants.DrawModes.HOUSELINE;
                View.Invalidate();
                Toast.MakeText(View.Context, "Start a new house shell", ToastLength.Short).Show();
            }

            //PAVING
            if ((paverPoints != null) && (paverPoints.Count > 1) && (paverPolygon != null) && ((mode == (int)Constants.DrawModes.PAVER) || (mode == (int)Constants.DrawModes.PAVEREDIT)))
            {
                // Paver block: same steps with the paver list and polygon.
                nDrawMode = (int)Constants.DrawModes.PAVER;
                View.Invalidate(); //redraw to get nDrawMode set for touch events

                //add an empty point to start a new shape
                if ((paverPoints[paverPoints.Count - 1].X != -1) && (paverPoints[paverPoints.Count - 1].Y != -1))
                {
                    // Added only if the last point is not already a separator.
                    paverPoints.Add(new Point(-1, -1));
                    paverPolygon.AddPoints(paverPoints);
                }
                paverPolygon.Invalidate();
                Toast.MakeText(View.Context, "Touch to start a new paver line", ToastLength.Short).Show();
            }
            else if ((mode == (int)Constants.DrawModes.PAVER) || (mode == (int)Constants.DrawModes.PAVEREDIT))
            {
                nDrawMode = (int)Constants.DrawModes.PAVER;
                View.Invalidate();
                Toast.MakeText(View.Context, "Start a new paver line", ToastLength.Short).Show();
            }

            //EDGING
            if ((edgingPoints != null) && (edgingPoints.Count > 1) && (edgingPolygon != null) && ((mode == (int)Constants.DrawModes.EDGING) || (mode == (int)Constants.DrawModes.EDGINGEDIT)))
            {
                // Edging block: same steps with the edging list and polygon.
                nDrawMode = (int)Constants.DrawModes.EDGING;
                View.Invalidate(); //redraw to get nDrawMode set for touch events

                //add an empty point to start a new shape
                if ((edgingPoints[edgingPoints.Count - 1].X != -1) && (edgingPoints[edgingPoints.Count - 1].Y != -1))
                {
                    // Added only if the last point is not already a separator.
                    edgingPoints.Add(new Point(-1, -1));
                    edgingPolygon.AddPoints(edgingPoints);
                }
                edgingPolygon.Invalidate();
                Toast.MakeText(View.Context, "Touch to start a new edging line", ToastLength.Short).Show();
            }
            else if ((mode == (int)Constants.DrawModes.EDGING) || (mode == (int)Constants.DrawModes.EDGINGEDIT))
            {
                nDrawMode = (int)Constants.DrawModes.EDGING;
                View.Invalidate();
                Toast.MakeText(View.Context, "Start a new edging line", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Resets the scroll view's pan and zoom. Any exception is swallowed, including one from
        /// the cast when View is null or not an HVScrollView.
        /// </summary>
        public void ResetZoom()
        {
			try
			{
				((HVScrollView)View).ResetView();
			} catch {}
		}

        /// <summary>
        /// Marshalled to the UI thread so it can be called from any thread. The popup is shrunk to
        /// 1 by 1 pixel at the same position rather than dismissed, so ShowPlantTools can restore
        /// it.
        /// </summary>
        public void HidePlantTools()
        {
			Activity.RunOnUiThread(() => {
                // Checked inside the lambda because the fragment's view may be gone by the time
                // the UI thread runs it.
                if (this.popPlant != null && this.View != null)
                {
                    this.popPlant.Update(nPopWidth, nPopY, 1, 1, false);
                    popPlant.ContentView.ClearFocus(); //for layer popwindow to kill the layer list who absorbs alot of ram
                }
            });
        }

        public void ShowPlantTools()
        {
			Activity.RunOnUiThread(() => {
                if (this.popPlant != null && this.View != null)
                {
                    // Restores the full size first, then shows the popup at the same offset
                    // relative to the fragment's view.
                    this.popPlant.Update(nPopWidth, nPopY, nPopWidth, nPopHeight, true);
                    this.popPlant.ShowAtLocation(this.View, GravityFlags.NoGravity, nPopWidth, nPopY);
                }
            });
        }

        /// <summary>
        /// Returns false when no plant exists, so callers need no null check.
        /// </summary>
        public bool IsPlantSelected()
        {
            if (ePlant == null)
                return false;
            else
                return ePlant.IsSelected;
        }

        /// <summary>
        /// Returns false when no paver line exists.
        /// </summary>
        public bool IsPaverSelected()
        {
            if (ePaverLine == null)
                return false;
            else
                return ePaverLine.IsSelected;
        }

        /// <summary>
        /// Returns false when no edging line exists.
        /// </summary>
        public bool IsEdgingSelected()
        {
            if (eEdgingLine == null)
                return false;
            else
                return eEdgingLine.IsSelected;
        }

        /// <summary>
        /// Returns null on any failure, including an unexpected view layout or any exception, so
        /// callers must check for null. The bitmap takes the back image's size and uses RGB565,
        /// which has no alpha channel.
        /// </summary>
        public Bitmap BuildPlanImage()
        {
            try
            {
                //get the root view from the scroll view
                View vRoot = ((HVScrollView)View).GetChildAt(0); //should be a RelativeLayout
                // The type tests use exact type equality, so a subclass of LayerRelativePlanView
                // or BackImageView does not match and the method returns null.
                if ((vRoot != null) && (vRoot.GetType() == typeof(LayerRelativePlanView)) && (((LayerRelativePlanView)vRoot).ChildCount > 0))
                {
                    View backimage = ((LayerRelativePlanView)vRoot).GetChildAt(0);
                    if ((backimage != null) && (backimage.GetType() == typeof(BackImageView)) && (backimage.Width > 0) && (backimage.Height > 0))
                    {
                        //convert the layer and back image to a drawing canvas - backimage should be the first child
                        Bitmap planimage = Bitmap.CreateBitmap(backimage.Width, backimage.Height, Bitmap.Config.Rgb565);
                        if (planimage != null && planimage.Width > 0 && planimage.Height > 0)
                        {
                            Canvas canvas = new Canvas(planimage);
                            if (canvas == null)
                                return null;

                            //draw all the childs of the root view - should be just the back image and all the polygons
                            backimage.Draw(canvas); //start with background 
                            // Draws the children in their order in the layout over the background,
                            // so later layers paint on top. Only the five polygon types are drawn
                            // and any other child is skipped.
                            for (int i = 1; i < ((LayerRelativePlanView)vRoot).ChildCount; i++) //skip 0 which should be the back image
                            {
                                View childview = ((LayerRelativePlanView)vRoot).GetChildAt(i);
                                if ((childview != null) && ((childview.GetType() == typeof(PropertyLinePolygon)) || 
                                                            (childview.GetType() == typeof(HouseLinePolygon)) || 
                                                            (childview.GetType() == typeof(PlantLayerPolygon)) || 
                                                            (childview.GetType() == typeof(PaverLinePolygon)) || 
                                                            (childview.GetType() == typeof(EdgingLinePolygon))))
                                {
                                    childview.Draw(canvas);
                                }
                            }

                            // The caller receives the new bitmap and is responsible for it.
                            return planimage;
                        }
                        else
                            return null;
                    }
                    return null;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

    }
}

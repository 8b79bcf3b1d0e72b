/*
 * Deletes plan drawing input: single points from the property, house, paver and edging point lists
 * or a single plant symbol, and, after a Yes/Cancel dialog, a whole selected shape or every plant
 * symbol. Each point list can hold several shapes in one list, with a (-1,-1) entry between them,
 * and the shared nSelectIndex marks the selected entry. After a point deletion the matching
 * polygon view gets the edited list, midpoints are rebuilt for property, house and paver lists,
 * and the views are invalidated so they redraw. Shape deletion calls the matching Build…Array,
 * searches Ppa, Hpa, Vpa or Epa for the group holding the selected point, drops it and flattens
 * the rest back into the list with separators. When no group is left, the polygon view is removed
 * and draw mode resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MonoCross.Navigation;
using System.IO;
using MonoCross.Droid;

using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	public partial class PlanViewFragment : MXFragmentView<ProPresenter.InteractivePlan>
	{
        /// <summary>
        /// The mode argument picks which of the five blocks can run. Each block deletes only when
        /// its list and polygon exist and nSelectIndex is inside that list; otherwise, if the mode
        /// belongs to that block, a toast says nothing is selected. The fragment view is
        /// invalidated at the end whatever the mode.
        /// </summary>
        public void CancelLastPoint(int mode)
        {
            // The range check on nSelectIndex keeps the RemoveRange index below valid, and the
            // polygon must exist because it is handed the edited list.
            if (propertyPoints != null && propertyPoints.Count > 0 && propertyPolygon != null &&
                    (mode == (int)Constants.DrawModes.PROPERTYLINE || mode == (int)Constants.DrawModes.PROPERTYLINEEDIT) && nSelectIndex >= 0 && nSelectIndex < propertyPoints.Count)
            {
                propertyPoints.RemoveRange(nSelectIndex, 1);
                // Selection moves to the last remaining entry, not to a neighbour of the deleted
                // one. If the list is now empty, the index becomes -1, so later guards that need
                // nSelectIndex >= 0 fail until a point is selected again.
                nSelectIndex = propertyPoints.Count - 1;
                if (propertyPoints.Count > 0 && (nSelectIndex < 0)) nSelectIndex = 0;

                if (propertyPoints.Count > 0)
                {
                    // A trailing (-1,-1) separator would end the list with an empty shape, so it
                    // is dropped and the index moved back. Example: [A, B, sep, C] with C selected
                    // (index 3) becomes [A, B, sep] with index 2, then [A, B] with index 1.
                    if ((propertyPoints[propertyPoints.Count - 1].X == -1) && propertyPoints[propertyPoints.Count - 1].Y == -1)
                    {
                        propertyPoints.RemoveRange(propertyPoints.Count - 1, 1);
                        nSelectIndex--;
                    }
                }

                // The polygon gets the edited list before the midpoints are rebuilt, so its points
                // are current even when fewer than two remain.
                propertyPolygon.AddPoints(propertyPoints);

                // With zero or one point left there is no segment, so the midpoint list is not
                // rebuilt and keeps its previous contents.
                if (propertyPoints.Count > 1)
                {
                    if (propertyMidPoints != null)
                    {
                        propertyMidPoints.RemoveRange(0, propertyMidPoints.Count);
                        propertyMidPoints.Clear();
                        propertyMidPoints = null;
                    }
                    propertyMidPoints = new List<Point>();
                    // Walks each pair of neighbouring entries. A pair with a separator on either
                    // side is skipped, so no midpoint is made across two shapes or onto a (-1,-1)
                    // entry.
                    for (int n = 0; n < propertyPoints.Count - 1; n++)
                    {
                        Point p1 = propertyPoints[n];
                        if (p1.X == -1 && p1.Y == -1) continue;
                        Point p2 = propertyPoints[n + 1];
                        if (p2.X == -1 && p2.Y == -1) continue;
                        float x = p1.X - p2.X;
                        float y = p1.Y - p2.Y;
                        float len = (float)Math.Sqrt(x * x + y * y);
                        // Only segments longer than 100 units get a midpoint. Example: (0,0) to
                        // (300,400) has length 500 and gets one; (0,0) to (60,80) has length 100
                        // and gets none.
                        if (len > 100)
                        {
                            // Integer division truncates, so (0,0) and (301,0) give (150,0).
                            propertyMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                        }
                    }

                    // Rebuilds using the user's close-shape setting. It runs only when two or more
                    // points remain.
                    BuildPropertyArray(App.Settings.CloseShape);
                }
                propertyPolygon.Invalidate();

                Toast.MakeText(View.Context, "Property line point deleted", ToastLength.Short).Show();
            }
            else if (mode == (int)Constants.DrawModes.PROPERTYLINE || mode == (int)Constants.DrawModes.PROPERTYLINEEDIT)
                Toast.MakeText(View.Context, "No property line point selected to delete", ToastLength.Short).Show();

            // Same steps as the property block, applied to housePoints, houseMidPoints and
            // housePolygon.
            if (housePoints != null && housePoints.Count > 0 && housePolygon != null &&
                (mode == (int)Constants.DrawModes.HOUSELINE || mode == (int)Constants.DrawModes.HOUSELINEEDIT) && nSelectIndex >= 0 && nSelectIndex < housePoints.Count)
            {
                housePoints.RemoveRange(nSelectIndex, 1);
                // As above, the selection moves to the last house entry and becomes -1 when the
                // list is emptied.
                nSelectIndex = housePoints.Count - 1;
                if (housePoints.Count > 0 && (nSelectIndex < 0)) nSelectIndex = 0;

                if (housePoints.Count > 0)
                {
                    // Drops a trailing separator so the list does not end on an empty shape, and
                    // keeps nSelectIndex on the new last entry.
                    if ((housePoints[housePoints.Count - 1].X == -1) && housePoints[housePoints.Count - 1].Y == -1)
                    {
                        housePoints.RemoveRange(housePoints.Count - 1, 1);
                        nSelectIndex--;
                    }
                }

                housePolygon.AddPoints(housePoints);

                // House midpoints are rebuilt only when at least two points remain; otherwise the
                // old list stays.
                if (housePoints.Count > 1)
                {
                    if (houseMidPoints != null)
                    {
                        houseMidPoints.RemoveRange(0, houseMidPoints.Count);
                        houseMidPoints.Clear();
                        houseMidPoints = null;
                    }
                    houseMidPoints = new List<Point>();
                    // Pairs that touch a (-1,-1) separator are skipped, so midpoints stay inside
                    // one house shape.
                    for (int n = 0; n < housePoints.Count - 1; n++)
                    {
                        Point p1 = housePoints[n];
                        if (p1.X == -1 && p1.Y == -1) continue;
                        Point p2 = housePoints[n + 1];
                        if (p2.X == -1 && p2.Y == -1) continue;
                        float x = p1.X - p2.X;
                        float y = p1.Y - p2.Y;
                        float len = (float)Math.Sqrt(x * x + y * y);
                        // Same 100-unit threshold as for property lines: a 150-unit segment gets a
                        // midpoint, a 90-unit one does not.
                        if (len > 100)
                        {
                            houseMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                        }
                    }

                    // BuildHouseArray uses the close-shape setting, as for the other line kinds.
                    BuildHouseArray(App.Settings.CloseShape);
                }
                housePolygon.Invalidate();

                Toast.MakeText(View.Context, "House line point deleted", ToastLength.Short).Show();

            }
            else if (mode == (int)Constants.DrawModes.HOUSELINE || mode == (int)Constants.DrawModes.HOUSELINEEDIT)
                Toast.MakeText(View.Context, "No house line point selected to delete", ToastLength.Short).Show();

            // Plant symbols are kept as parallel lists inside plantArray. Points sets the count
            // and the index range, and the other lists are trimmed at the same index.
            if (plantArray != null && plantArray.Points != null && plantArray.Points.Count > 0 && plantPolygon != null &&
                (mode == (int)Constants.DrawModes.PLANT || mode == (int)Constants.DrawModes.PLANTEDIT) && nSelectIndex >= 0 && nSelectIndex < plantArray.Points.Count)
            {
                // The point is removed first. The companion lists follow at the same index so each
                // symbol's type, name, ids and colour stay aligned with its point.
                plantArray.Points.RemoveRange(nSelectIndex, 1);
                // Each companion list is trimmed only if it is long enough to hold the index; a
                // shorter list is left as it is, not treated as an error.
                if (nSelectIndex < plantArray.Type.Count) plantArray.Type.RemoveRange(nSelectIndex, 1);
                if (nSelectIndex < plantArray.Name.Count) plantArray.Name.RemoveRange(nSelectIndex, 1);
                if (nSelectIndex < plantArray.ObjectID.Count) plantArray.ObjectID.RemoveRange(nSelectIndex, 1);
                if (nSelectIndex < plantArray.ColorID.Count) plantArray.ColorID.RemoveRange(nSelectIndex, 1);
                if (nSelectIndex < plantArray.SymbolID.Count) plantArray.SymbolID.RemoveRange(nSelectIndex, 1);

                // As in the line blocks, the selection moves to the last symbol, or to -1 when
                // none remain.
                nSelectIndex = plantArray.Points.Count - 1;
                if (plantArray.Points.Count > 0 && (nSelectIndex < 0)) nSelectIndex = 0;
                if (plantArray.Points.Count > 0)
                {
                    // A trailing separator point is removed together with the last entry of every
                    // companion list. These removals have no count checks, so each list must hold
                    // at least one entry here.
                    if (plantArray.Points[plantArray.Points.Count - 1].X == -1 && plantArray.Points[plantArray.Points.Count - 1].Y == -1)
                    {
                        plantArray.Points.RemoveRange(plantArray.Points.Count - 1, 1);
                        plantArray.Type.RemoveRange(plantArray.Type.Count - 1, 1);
                        plantArray.Name.RemoveRange(plantArray.Name.Count - 1, 1);
                        plantArray.ObjectID.RemoveRange(plantArray.ObjectID.Count - 1, 1);
                        plantArray.ColorID.RemoveRange(plantArray.ColorID.Count - 1, 1);
                        plantArray.SymbolID.RemoveRange(plantArray.SymbolID.Count - 1, 1);
                        nSelectIndex--;
                    }
                }

                // The whole array is passed back to the polygon. Plant symbols have no midpoints
                // and no Build…Array call.
                plantPolygon.AddPointArray(plantArray);

                plantPolygon.Invalidate();

                Toast.MakeText(View.Context, "Plant symbol deleted", ToastLength.Short).Show();

            }
            else if (mode == (int)Constants.DrawModes.PLANT || mode == (int)Constants.DrawModes.PLANTEDIT)
                Toast.MakeText(View.Context, "No plant symbol selected to delete", ToastLength.Short).Show();

            // Same steps as the property block, applied to paverPoints, paverMidPoints and
            // paverPolygon.
            if (paverPoints != null && paverPoints.Count > 0 && paverPolygon != null &&
                (mode == (int)Constants.DrawModes.PAVER || mode == (int)Constants.DrawModes.PAVEREDIT) && nSelectIndex >= 0 && nSelectIndex < paverPoints.Count)
            {
                paverPoints.RemoveRange(nSelectIndex, 1);
                // The selection moves to the last paver entry, or to -1 when the list is emptied.
                nSelectIndex = paverPoints.Count - 1;
                if (paverPoints.Count > 0 && (nSelectIndex < 0)) nSelectIndex = 0;

                if (paverPoints.Count > 0)
                {
                    // Drops a trailing separator so the paver list does not end on an empty shape.
                    if ((paverPoints[paverPoints.Count - 1].X == -1) && paverPoints[paverPoints.Count - 1].Y == -1)
                    {
                        paverPoints.RemoveRange(paverPoints.Count - 1, 1);
                        nSelectIndex--;
                    }
                }

                paverPolygon.AddPoints(paverPoints);

                // Paver midpoints are rebuilt only when at least two points remain.
                if (paverPoints.Count > 1)
                {
                    if (paverMidPoints != null)
                    {
                        paverMidPoints.RemoveRange(0, paverMidPoints.Count);
                        paverMidPoints.Clear();
                        paverMidPoints = null;
                    }
                    paverMidPoints = new List<Point>();
                    // Pairs that touch a separator are skipped, and only segments longer than 100
                    // units get a truncated integer midpoint.
                    for (int n = 0; n < paverPoints.Count - 1; n++)
                    {
                        Point p1 = paverPoints[n];
                        if (p1.X == -1 && p1.Y == -1) continue;
                        Point p2 = paverPoints[n + 1];
                        if (p2.X == -1 && p2.Y == -1) continue;
                        float x = p1.X - p2.X;
                        float y = p1.Y - p2.Y;
                        float len = (float)Math.Sqrt(x * x + y * y);
                        if (len > 100)
                        {
                            paverMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                        }
                    }

                    // Rebuilds the paver groups with the close-shape setting after the midpoints
                    // are refreshed.
                    BuildPaverArray(App.Settings.CloseShape);
                }
                paverPolygon.Invalidate();

                Toast.MakeText(View.Context, "Paver line point deleted", ToastLength.Short).Show();

            }
            else if (mode == (int)Constants.DrawModes.PAVER || mode == (int)Constants.DrawModes.PAVEREDIT)
                Toast.MakeText(View.Context, "No paver line point selected to delete", ToastLength.Short).Show();

            // Edging uses the same deletion, selection and trailing-separator steps as the other
            // line kinds.
            if (edgingPoints != null && edgingPoints.Count > 0 && edgingPolygon != null &&
                (mode == (int)Constants.DrawModes.EDGING || mode == (int)Constants.DrawModes.EDGINGEDIT) && nSelectIndex >= 0 && nSelectIndex < edgingPoints.Count)
            {
                edgingPoints.RemoveRange(nSelectIndex, 1);
                nSelectIndex = edgingPoints.Count - 1;
                if (edgingPoints.Count > 0 && (nSelectIndex < 0)) nSelectIndex = 0;

                if (edgingPoints.Count > 0)
                {
                    if ((edgingPoints[edgingPoints.Count - 1].X == -1) && edgingPoints[edgingPoints.Count - 1].Y == -1)
                    {
                        edgingPoints.RemoveRange(edgingPoints.Count - 1, 1);
                        nSelectIndex--;
                    }
                }

                // Unlike the other lines, edging has no midpoint list and no BuildEdgeArray call
                // here; only the polygon's points are replaced.
                edgingPolygon.AddPoints(edgingPoints);

                edgingPolygon.Invalidate();

                Toast.MakeText(View.Context, "Edging line point deleted", ToastLength.Short).Show();

            }
            else if (mode == (int)Constants.DrawModes.EDGING || mode == (int)Constants.DrawModes.EDGINGEDIT)
                Toast.MakeText(View.Context, "No edging line point selected to delete", ToastLength.Short).Show();

            // Redraws the whole fragment view after any of the blocks, including when only a toast
            // was shown.
            View.Invalidate();
        }

        /// <summary>
        /// Checks nDrawMode, not a parameter, and needs a valid selected point. The deletion runs
        /// only inside the Yes callback, so opening the dialog changes nothing.
        /// </summary>
        public void CancelPropertyLine()
        {
            if (propertyPoints != null && propertyPoints.Count > 0 && propertyPolygon != null &&
                (nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT) && nSelectIndex >= 0 && nSelectIndex < propertyPoints.Count)
            {

                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this.View.Context);

                // This callback runs when Yes is tapped. propertyPoints, nSelectIndex and Ppa are
                // read at that time, not when the dialog was opened.
                builder.SetPositiveButton("Yes", (sender, e) => {

                    // The build runs with false before Ppa is searched. Every later call in this
                    // callback passes the close-shape setting.
                    BuildPropertyArray(false);

                    if (Ppa != null && Ppa.Count > 0)
                    {
                        // The selected point is compared against every point of every group, and
                        // the group holding a match is removed.
                        Point p = propertyPoints[nSelectIndex];
                        for (int n = 0; n < Ppa.Count; n++)
                        {
                            for (int m = 0; m < Ppa[n].Points.Count; m++)
                            {
                                Point p1 = Ppa[n].Points[m];
                                if (p == p1)
                                {
                                    // The matched group is emptied and removed, then
                                    // propertyPoints is rebuilt from scratch out of the remaining
                                    // groups in their order.
                                    Ppa[n].Points.Clear();
                                    Ppa.RemoveAt(n);

                                    propertyPoints.Clear();
                                    if (Ppa.Count > 0)
                                    {
                                        for (int i = 0; i < Ppa.Count; i++)
                                        {
                                            for (int j = 0; j < Ppa[i].Points.Count; j++)
                                            {
                                                propertyPoints.Add(Ppa[i].Points[j]);
                                            }
                                            // A separator goes between groups but not after the
                                            // last one, and not when the list already ends in one.
                                            // Example: groups [A,B], [C,D], [E] flatten to A, B,
                                            // sep, C, D, sep, E.
                                            if (Ppa.Count > 0 && i < Ppa.Count - 1 && propertyPoints.Count > 0)
                                            {
                                                if (propertyPoints[propertyPoints.Count - 1].X != -1 && propertyPoints[propertyPoints.Count - 1].Y != -1)
                                                    propertyPoints.Add(new Point(-1, -1));
                                            }
                                        }
                                    }

                                    // Leaves only the loop over this group's points. The outer
                                    // loop goes on over the remaining groups, whose indexes moved
                                    // down by one after RemoveAt.
                                    break;
                                }
                            }
                        }
                    }

                    // When no shape is left, the list, midpoints and groups are released. The
                    // polygon view is then taken off the plan view and drawing restarts in mode
                    // 1 with the draw and edit icons reset.
                    if (propertyPolygon != null && (Ppa == null || Ppa.Count < 1))
                    {
                        if (propertyPoints != null)
                        {
                            propertyPoints.RemoveRange(0, propertyPoints.Count);
                            propertyPoints.Clear();
                            propertyPoints = null;
                        }
                        if (propertyMidPoints != null)
                        {
                            propertyMidPoints.RemoveRange(0, propertyMidPoints.Count);
                            propertyMidPoints.Clear();
                            propertyMidPoints = null;
                        }
                        if (Ppa != null)
                        {
                            Ppa.Clear();
                            Ppa = null;
                        }

                        // Runs after the property lists and Ppa have been set to null, so the
                        // build sees no property shapes.
                        BuildPropertyArray(App.Settings.CloseShape);

                        // The polygon is invalidated and then detached. Its Parent is cast to
                        // ViewGroup, so the polygon must still be attached to a ViewGroup at this
                        // point.
                        propertyPolygon.Invalidate();
                        ((ViewGroup)propertyPolygon.Parent).RemoveView(propertyPolygon);
                        // Setting the field to null makes the rebuild check just below false, so
                        // no rebuild runs on the detached view.
                        propertyPolygon = null;
                        nDrawMode = (int)Constants.DrawModes.PROPERTYLINE;
                        // The action bar icons show draw mode on and edit mode off, matching the
                        // reset nDrawMode.
                        MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                    }
                    // Reached with the polygon still present when groups remain. The list was
                    // flattened again above, so the shape is rebuilt with the close-shape setting
                    // and redrawn.
                    if (propertyPolygon != null)
                    {
                        BuildPropertyArray(App.Settings.CloseShape);
                        propertyPolygon.Invalidate();
                    }

                    this.View.Invalidate();
                });
                // Cancel does nothing. SetCancelable(true) also lets the dialog be dismissed
                // without deleting anything.
                builder.SetNegativeButton("Cancel", (sender, e) => { });

                string msg = "Are you sure you want to delete selected property shape?";
                string title = "Delete Selected Property Shape";
                builder.SetTitle(title);
                builder.SetMessage(msg);
                builder.SetCancelable(true);
                builder.Create().Show();
            }
            else
                Toast.MakeText(View.Context, "No property shape selected to delete.\nSelect a point on the shape to delete first.", ToastLength.Short).Show();
        }

        /// <summary>
        /// Same confirm-then-delete flow as CancelPropertyLine, using housePoints, Hpa and
        /// housePolygon. It is gated by nDrawMode and a valid nSelectIndex.
        /// </summary>
        public void CancelHouseLine()
        {
            if (housePoints != null && housePoints.Count > 0 && housePolygon != null &&
                (nDrawMode == (int)Constants.DrawModes.HOUSELINE || nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT) && nSelectIndex >= 0 && nSelectIndex < housePoints.Count)
            {

                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this.View.Context);

                builder.SetPositiveButton("Yes", (sender, e) => {

                    // BuildHouseArray(false) runs first; Hpa is then searched for the group
                    // holding the selected house point.
                    BuildHouseArray(false);

                    if (Hpa != null && Hpa.Count > 0)
                    {
                        // The point is read when Yes is tapped, so nSelectIndex must still be
                        // inside housePoints at that moment.
                        Point p = housePoints[nSelectIndex];
                        for (int n = 0; n < Hpa.Count; n++)
                        {
                            for (int m = 0; m < Hpa[n].Points.Count; m++)
                            {
                                Point p1 = Hpa[n].Points[m];
                                if (p == p1)
                                {
                                    Hpa[n].Points.Clear();
                                    // The matched group is removed and housePoints is rebuilt from
                                    // the remaining groups, with a single (-1,-1) between
                                    // neighbours.
                                    Hpa.RemoveAt(n);

                                    housePoints.Clear();
                                    if (Hpa.Count > 0)
                                    {
                                        for (int i = 0; i < Hpa.Count; i++)
                                        {
                                            for (int j = 0; j < Hpa[i].Points.Count; j++)
                                            {
                                                housePoints.Add(Hpa[i].Points[j]);
                                            }
                                            if (Hpa.Count > 0 && i < Hpa.Count - 1 && housePoints.Count > 0)
                                            {
                                                if (housePoints[housePoints.Count - 1].X != -1 && housePoints[housePoints.Count - 1].Y != -1)
                                                    housePoints.Add(new Point(-1, -1));
                                            }
                                        }
                                    }

                                    // Only the inner point loop ends here; the outer loop keeps
                                    // going over the shifted Hpa.
                                    break;
                                }
                            }
                        }
                    }

                    // With no house groups left, the house lists and Hpa are set to null, the
                    // polygon is detached, and drawing returns to house line mode.
                    if (housePolygon != null && (Hpa == null || Hpa.Count < 1))
                    {
                        if (housePoints != null)
                        {
                            housePoints.RemoveRange(0, housePoints.Count);
                            housePoints.Clear();
                            housePoints = null;
                        }
                        if (houseMidPoints != null)
                        {
                            houseMidPoints.RemoveRange(0, houseMidPoints.Count);
                            houseMidPoints.Clear();
                            houseMidPoints = null;
                        }
                        if (Hpa != null)
                        {
                            Hpa.Clear();
                            Hpa = null;
                        }

                        // The build runs after the lists are set to null, so it sees no house
                        // shapes.
                        BuildHouseArray(App.Settings.CloseShape);

                        housePolygon.Invalidate();
                        ((ViewGroup)housePolygon.Parent).RemoveView(housePolygon);
                        housePolygon = null;
                        // After the polygon is removed, house drawing starts again with the draw
                        // icon on and the edit icon off.
                        nDrawMode = (int)Constants.DrawModes.HOUSELINE;
                        MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                    }
                    if (housePolygon != null)
                    {
                        // With groups left, the flattened list is rebuilt using the close-shape
                        // setting and redrawn.
                        BuildHouseArray(App.Settings.CloseShape);
                        housePolygon.Invalidate();
                    }

                    this.View.Invalidate();

                });
                builder.SetNegativeButton("Cancel", (sender, e) => { });

                string msg = "Are you sure you want to delete selected house shape?";
                string title = "Delete Selected House Shape";
                builder.SetTitle(title);
                builder.SetMessage(msg);
                builder.SetCancelable(true);
                builder.Create().Show();
            }
            else
                Toast.MakeText(View.Context, "No house shape selected to delete.\nSelect a point on the house shape to delete first.", ToastLength.Short).Show();
        }

        /// <summary>
        /// Same confirm-then-delete flow for pavers, using paverPoints, Vpa and paverPolygon, gated
        /// by nDrawMode and a valid selection.
        /// </summary>
        public void CancelPaverLine()
        {
            if (paverPoints != null && paverPoints.Count > 0 && paverPolygon != null &&
                    (nDrawMode == (int)Constants.DrawModes.PAVER || nDrawMode == (int)Constants.DrawModes.PAVEREDIT) && nSelectIndex >= 0 && nSelectIndex < paverPoints.Count)
            {
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this.View.Context);

                builder.SetPositiveButton("Yes", (sender, e) => {

                    // Vpa is searched after BuildPaverArray(false); the group that holds the
                    // selected paver point is the one removed.
                    BuildPaverArray(false);

                    if (Vpa != null && Vpa.Count > 0)
                    {
                        Point p = paverPoints[nSelectIndex];
                        for (int n = 0; n < Vpa.Count; n++)
                        {
                            for (int m = 0; m < Vpa[n].Points.Count; m++)
                            {
                                Point p1 = Vpa[n].Points[m];
                                if (p == p1)
                                {
                                    Vpa[n].Points.Clear();
                                    // The remaining Vpa groups are flattened back into paverPoints
                                    // in order, with separators only between groups.
                                    Vpa.RemoveAt(n);
                                    paverPoints.Clear();
                                    if (Vpa.Count > 0)
                                    {
                                        for (int i = 0; i < Vpa.Count; i++)
                                        {
                                            for (int j = 0; j < Vpa[i].Points.Count; j++)
                                            {
                                                paverPoints.Add(Vpa[i].Points[j]);
                                            }
                                            if (Vpa.Count > 0 && i < Vpa.Count - 1 && paverPoints.Count > 0)
                                            {
                                                if (paverPoints[paverPoints.Count - 1].X != -1 && paverPoints[paverPoints.Count - 1].Y != -1)
                                                    paverPoints.Add(new Point(-1, -1));
                                            }
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                    }

                    // When no paver groups remain, the lists and Vpa are set to null and the paver
                    // polygon is detached from its parent.
                    if (paverPolygon != null && (Vpa == null || Vpa.Count < 1))
                    {
                        if (paverPoints != null)
                        {
                            paverPoints.RemoveRange(0, paverPoints.Count);
                            paverPoints.Clear();
                            paverPoints = null;
                        }
                        if (paverMidPoints != null)
                        {
                            paverMidPoints.RemoveRange(0, paverMidPoints.Count);
                            paverMidPoints.Clear();
                            paverMidPoints = null;
                        }
                        if (Vpa != null)
                        {
                            Vpa.Clear();
                            Vpa = null;
                        }

                        BuildPaverArray(App.Settings.CloseShape);

                        paverPolygon.Invalidate();
                        ((ViewGroup)paverPolygon.Parent).RemoveView(paverPolygon);
                        paverPolygon = null;
                        // Paver drawing restarts in paver mode, and the bar icons are set to draw
                        // on and edit off.
                        nDrawMode = (int)Constants.DrawModes.PAVER;
                        MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                    }
                    if (paverPolygon != null)
                    {
                        // With paver groups left, the list is rebuilt with the close-shape setting
                        // before the redraw.
                        BuildPaverArray(App.Settings.CloseShape);
                        paverPolygon.Invalidate();
                    }

                    this.View.Invalidate();
                });
                builder.SetNegativeButton("Cancel", (sender, e) => { });

                string msg = "Are you sure you want to delete selected paver shape?";
                string title = "Delete Selected Paver shape";
                builder.SetTitle(title);
                builder.SetMessage(msg);
                builder.SetCancelable(true);
                builder.Create().Show();
            }
            else
                Toast.MakeText(View.Context, "No paver shape selected to delete.\nSelect a point on the paver shape to delete first.", ToastLength.Short).Show();
        }
        /// <summary>
        /// Same confirm-then-delete flow for edging, using edgingPoints, Epa and edgingPolygon.
        /// </summary>
        public void CancelEdgingLine()
        {
            if (edgingPoints != null && edgingPoints.Count > 0 && edgingPolygon != null &&
                (nDrawMode == (int)Constants.DrawModes.EDGING || nDrawMode == (int)Constants.DrawModes.EDGINGEDIT) && nSelectIndex >= 0 && nSelectIndex < edgingPoints.Count)
            {
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this.View.Context);

                builder.SetPositiveButton("Yes", (sender, e) => {

                    // BuildEdgeArray takes no close-shape argument, so the same call is used
                    // before the search and for the rebuilds.
                    BuildEdgeArray();

                    if (Epa != null && Epa.Count > 0)
                    {
                        Point p = edgingPoints[nSelectIndex];
                        for (int n = 0; n < Epa.Count; n++)
                        {
                            for (int m = 0; m < Epa[n].Points.Count; m++)
                            {
                                Point p1 = Epa[n].Points[m];
                                if (p == p1)
                                {
                                    Epa[n].Points.Clear();
                                    // The matched edging group is removed and the others are
                                    // flattened back with (-1,-1) between them.
                                    Epa.RemoveAt(n);

                                    edgingPoints.Clear();

                                    if (Epa.Count > 0)
                                    {
                                        for (int i = 0; i < Epa.Count; i++)
                                        {
                                            for (int j = 0; j < Epa[i].Points.Count; j++)
                                            {
                                                edgingPoints.Add(Epa[i].Points[j]);
                                            }
                                            if (Epa.Count > 0 && i < Epa.Count - 1 && edgingPoints.Count > 0)
                                            {
                                                if (edgingPoints[edgingPoints.Count - 1].X != -1 && edgingPoints[edgingPoints.Count - 1].Y != -1)
                                                    edgingPoints.Add(new Point(-1, -1));
                                            }
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                    }

                    // Edging has no midpoint list, so only edgingPoints and Epa are set to null
                    // before the polygon is detached.
                    if (edgingPolygon != null && (Epa == null || Epa.Count < 1))
                    {
                        if (edgingPoints != null)
                        {
                            edgingPoints.RemoveRange(0, edgingPoints.Count);
                            edgingPoints.Clear();
                            edgingPoints = null;
                        }
                        if (Epa != null)
                        {
                            Epa.Clear();
                            Epa = null;
                        }

                        BuildEdgeArray();
                        
                        edgingPolygon.Invalidate();
                        ((ViewGroup)edgingPolygon.Parent).RemoveView(edgingPolygon);
                        edgingPolygon = null;
                        // Edging drawing restarts in edging mode, with the draw icon on and the
                        // edit icon off.
                        nDrawMode = (int)Constants.DrawModes.EDGING;
                        MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                        MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                    }
                    if (edgingPolygon != null)
                    {
                        // With edging groups left, the flattened list is rebuilt and the polygon
                        // redrawn.
                        BuildEdgeArray();
                        edgingPolygon.Invalidate();
                    }
                    this.View.Invalidate();
                });
                builder.SetNegativeButton("Cancel", (sender, e) => { });

                string msg = "Are you sure you want to delete selected edging shape?";
                string title = "Delete Selected Edging shape";
                builder.SetTitle(title);
                builder.SetMessage(msg);
                builder.SetCancelable(true);
                builder.Create().Show();
            }
            else
                Toast.MakeText(View.Context, "No edging shape selected to delete.\nSelect a point on the edging shape to delete first.", ToastLength.Short).Show();
        }

        /// <summary>
        /// Removes every plant symbol, not a selected one, so nSelectIndex is not checked.
        /// plantArray, its Points list and plantPolygon must exist, Points must be non-empty, and
        /// nDrawMode must be a plant mode.
        /// </summary>
        public void CancelPlantLine()
        {
            if (plantArray != null && (plantArray.Points != null && plantPolygon != null) && plantArray.Points.Count > 0 &&
                    (nDrawMode == (int)Constants.DrawModes.PLANT || nDrawMode == (int)Constants.DrawModes.PLANTEDIT))
            {
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this.View.Context);

                builder.SetPositiveButton("Yes", (sender, e) => {

                    // Yes empties all six parallel lists together, so they stay the same length
                    // (zero). The plantArray object itself is kept.
                    if (plantArray != null)
                    {
                        plantArray.ColorID.Clear();
                        plantArray.Name.Clear();
                        plantArray.ObjectID.Clear();
                        plantArray.Points.Clear();
                        plantArray.Type.Clear();
                        plantArray.SymbolID.Clear();
                    }

                    if (plantPolygon != null)
                    {
                        // The polygon's point and symbol arrays are cleared and it is redrawn. It
                        // stays attached, and nDrawMode and nSelectIndex are left unchanged.
                        plantPolygon.ClearPointArray();
                        plantPolygon.ClearSymbolArray();
                        plantPolygon.Invalidate();
                    }
                });
                // Cancel or dismissing the dialog leaves every plant symbol in place.
                builder.SetNegativeButton("Cancel", (sender, e) => { });

                string msg = "Are you sure you want to all plant symbols?";
                string title = "Delete All Plant Symbols";
                builder.SetTitle(title);
                builder.SetMessage(msg);
                builder.SetCancelable(true);
                builder.Create().Show();
            }
            else
                Toast.MakeText(View.Context, "No edging shape selected to delete.\nSelect a point on the edging shape to delete first.", ToastLength.Short).Show();
        }
	}
}

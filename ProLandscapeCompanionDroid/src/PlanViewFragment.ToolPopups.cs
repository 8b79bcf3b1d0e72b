/*
 * Builds and shows the plan view's two floating tool strips when the fragment starts, then resets
 * the drawing state and starts background work. The first strip holds five layer toggles (property
 * line, house, plant, paver, edging) plus open, save, share and settings buttons. The layer
 * toggles are kept mutually exclusive, and each one writes the fragment fields nDrawMode,
 * bPatternMode, nSelectIndex and bSelect. The second strip holds plant-only tools and sits beside
 * the first. Both PopupWindow objects are created only while their fields are null, so later
 * starts reuse them and only show them again, after a delay because they anchor to this.View.
 */
using System;
using System.Linq;

using MonoCross;
using MonoCross.Droid;
using ProPresenter;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Runtime;
using Android.Content;

using MonoCross.Navigation;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Dialog;
using Android.Graphics.Drawables;
using Android.Net;


using Rebex.Net;


namespace ProLandscapeCompanion.Droid
{
	public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
	{
		/// <summary>
		/// Runs each time the fragment starts. Building the popups is guarded by null checks, but
		/// showing them, resetting the draw state, the tip dialog, the symbol preload and the trial
		/// check run on every call.
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();

			// Publishes this instance through a static field on MainActivity so activity-level
			// code can reach the current plan view; whichever fragment started last overwrites it.
			MainActivity.planView = this;

			//get help bar ready
			MainActivity.SetHelpPlanViewBar();

			//Load the settings
            App.Settings.Read();

            //Set popup menu size and location
            int nButWidth = (int)((float)Resources.DisplayMetrics.WidthPixels * 0.042);
            // Sizes scale with the screen width in pixels. On a 1280 px wide screen, nButWidth =
            // (int)(1280 × 0.042) = 53, so ntWidth, the popup width, is 63, which leaves 10 px
            // beyond the button.
            int ntWidth = nButWidth + 10;
            int nYOffset = (int)((float)Resources.DisplayMetrics.WidthPixels * 0.0086);
            int nX = (int)((float)Resources.DisplayMetrics.WidthPixels * 0.02);
            // nY starts at 0 and becomes the status bar height inside whichever popup-building
            // block runs. It is the vertical offset added below the action bar.
            int nY = 0;
            int nAdd = 0;
            // Small, dense screens (height ≤ 720 px and density ≥ 2) get 10 px trimmed from every
            // button's width and height, so 53 becomes 43. The popup width ntWidth is not reduced.
            if (Resources.DisplayMetrics.HeightPixels <= 720 && Resources.DisplayMetrics.Density >= 2)
                nAdd = 10;

            //assign buttons for plan menu
            if (pop == null)
            {
                // Create some elements
                Section planSection = new Section();

                // Buttons are square: both dimensions use the same trimmed width.
                int ntButWidth = nButWidth - nAdd;
                int ntButHeight = nButWidth - nAdd;
                ImageView bt = new ImageView(this.View.Context);
                bt.SetImageResource(Resource.Drawable.propertyline);
                // The layer elements are kept in fields because every layer handler reads and
                // clears all five of them. The handlers depend on all five existing, which holds
                // once this block has finished.
                ePropertyLine = new ImageElement(bt, ntButWidth, ntButHeight, null);
                planSection.Add(ePropertyLine);
                // Each layer toggle follows the same sequence. It clears any object selection,
                // flips this layer on or off and keeps at most one layer on. It then picks draw or
                // edit mode from whether the layer already has shapes, and syncs the action-bar
                // icons, the help bar and the toast. Finally it refreshes on the UI thread.
                ePropertyLine.Click += delegate
                {
                    // nSelectIndex of -1 with bSelect false means no object is selected. Resetting
                    // them on every layer click means a selection made in one layer does not carry
                    // over into another.
                    nSelectIndex = -1;
                    bSelect = false;

                    if (ePropertyLine.IsSelected == false)
                    {
                        ePropertyLine.IsSelected = true;

                        ePropertyLine.SelectButton();

                        // Every other layer that is currently on is turned off, so only one layer
                        // stays selected.
                        if (eHouseLine.IsSelected == true)
                        {
                            eHouseLine.IsSelected = false;

                            eHouseLine.UnSelectButton();
                        }
                        if (ePlant.IsSelected == true)
                        {
                            ePlant.IsSelected = false;

                            ePlant.UnSelectButton();
                        }
                        if (ePaverLine.IsSelected == true)
                        {
                            ePaverLine.IsSelected = false;

                            ePaverLine.UnSelectButton();
                        }
                        if (eEdgingLine.IsSelected == true)
                        {
                            eEdgingLine.IsSelected = false;

                            eEdgingLine.UnSelectButton();
                        }
                        // Draw mode is the default. An existing property outline switches to the
                        // edit variant, so with 4 stored points the layer opens in
                        // PROPERTYLINEEDIT rather than PROPERTYLINE. A null point list counts as
                        // empty.
                        nDrawMode = (int)Constants.DrawModes.PROPERTYLINE;
                        if (propertyPoints != null && propertyPoints.Count > 0)//property exists so select edit
                        {
                            nDrawMode = (int)Constants.DrawModes.PROPERTYLINEEDIT;
                            // The action-bar icons mirror the mode: the "_off" art marks whichever
                            // of draw and edit mode is inactive.
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        }
                        else //none, so select draw icon
                        {
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        }
                        // bPatternMode true marks that a layer is active. The popup is refreshed
                        // and the plan-view toolbar replaces the help bar.
                        bPatternMode = true;
                        pop.Update();

                        MainActivity.SetPlanViewBar();

                        // The toast repeats the same points check, so its text matches the mode
                        // chosen above.
                        if (propertyPoints != null && propertyPoints.Count > 0)
                            Toast.MakeText(this.View.Context, "Edit mode selected\nSelect the draw mode icon to add property lines", ToastLength.Short).Show();
                        else
                            Toast.MakeText(this.View.Context, "Touch canvas to draw or edit a property line\nSelect icon again to exit property line layer", ToastLength.Short).Show();
                    }
                    else
                    {
                        // Pressing the layer that is already selected turns it off, returns to
                        // NONE and restores the help bar, leaving no layer active.
                        ePropertyLine.IsSelected = false;

                        ePropertyLine.UnSelectButton();

                        nDrawMode = (int)Constants.DrawModes.NONE;

                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        Toast.MakeText(this.View.Context, "Property line layer unselected", ToastLength.Short).Show();
                    }

                    // This common tail runs in both branches. The plant strip is shown only while
                    // the plant layer is on, the popup drops focus, and the drawn layers are
                    // redrawn.
                    Activity.RunOnUiThread(() =>
                    {
                        if (ePlant.IsSelected)
                            ShowPlantTools();
                        else
                            HidePlantTools();

                        pop.ContentView.ClearFocus();

                        // A polygon is invalidated only when its point list is non-empty. The
                        // plant polygon is the exception: it is invalidated whenever it exists.
                        if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
                        {
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null && housePoints != null && housePoints.Count > 0)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                        {
                            edgingPolygon.Invalidate();
                        }

                        if (plantPolygon != null)
                            plantPolygon.Invalidate();
                    });
                };

                bt = new ImageView(this.View.Context);
                bt.SetImageResource(Resource.Drawable.houseline);
                eHouseLine = new ImageElement(bt, ntButWidth, ntButHeight, null);
                planSection.Add(eHouseLine);
                // Same toggle sequence as the property line, applied to the house shell layer and
                // its HOUSELINE and HOUSELINEEDIT modes.
                eHouseLine.Click += delegate
                {
                    nSelectIndex = -1;
                    bSelect = false;
                    if (eHouseLine.IsSelected == false)
                    {
                        eHouseLine.IsSelected = true;

                        eHouseLine.SelectButton();

                        if (ePropertyLine.IsSelected == true)
                        {
                            ePropertyLine.IsSelected = false;

                            ePropertyLine.UnSelectButton();
                        }
                        if (ePlant.IsSelected == true)
                        {
                            ePlant.IsSelected = false;

                            ePlant.UnSelectButton();
                        }
                        if (ePaverLine.IsSelected == true)
                        {
                            ePaverLine.IsSelected = false;

                            ePaverLine.UnSelectButton();
                        }
                        if (eEdgingLine.IsSelected == true)
                        {
                            eEdgingLine.IsSelected = false;

                            eEdgingLine.UnSelectButton();
                        }
                        // Edit mode is chosen when housePoints holds any points; a null list
                        // counts as empty, which leaves draw mode.
                        nDrawMode = (int)Constants.DrawModes.HOUSELINE;
                        if (housePoints != null && housePoints.Count > 0)//house exists so select edit
                        {
                            nDrawMode = (int)Constants.DrawModes.HOUSELINEEDIT;
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        }
                        else //none, so select draw icon
                        {
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        }
                        bPatternMode = true;
                        pop.Update();

                        MainActivity.SetPlanViewBar();

                        if (housePoints != null && housePoints.Count > 0)
                            Toast.MakeText(this.View.Context, "Edit mode selected\nSelect the draw mode icon to add house shapes", ToastLength.Short).Show();
                        else
                            Toast.MakeText(this.View.Context, "Touch canvas to draw or edit a house shell\nSelect icon again to exit house shell layer", ToastLength.Short).Show();
                    }
                    else
                    {
                        eHouseLine.IsSelected = false;

                        eHouseLine.UnSelectButton();

                        nDrawMode = (int)Constants.DrawModes.NONE;

                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        Toast.MakeText(this.View.Context, "House shell layer unselected", ToastLength.Short).Show();
                    }

                    // Same refresh tail as the property handler. Because the layers are exclusive,
                    // selecting the house layer always hides the plant strip.
                    Activity.RunOnUiThread(() =>
                    {
                        if (ePlant.IsSelected)
                            ShowPlantTools();
                        else
                            HidePlantTools();

                        pop.ContentView.ClearFocus();

                        if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
                        {
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null && housePoints != null && housePoints.Count > 0)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                        {
                            edgingPolygon.Invalidate();
                        }

                        if (plantPolygon != null)
                            plantPolygon.Invalidate();
                    });
                };

                bt = new ImageView(this.View.Context);
                bt.SetImageResource(Resource.Drawable.plant);
                ePlant = new ImageElement(bt, ntButWidth, ntButHeight, null);
                planSection.Add(ePlant);
                // The plant toggle differs from the line layers in two ways: how it tests for
                // existing objects, and making sure a drawing symbol is set before draw mode.
                ePlant.Click += delegate
                {
                    nSelectIndex = -1;
                    bSelect = false;
                    if (ePlant.IsSelected == false)
                    {
                        ePlant.IsSelected = true;

                        ePlant.SelectButton();

                        if (ePropertyLine.IsSelected == true)
                        {
                            ePropertyLine.IsSelected = false;

                            ePropertyLine.UnSelectButton();
                        }
                        if (eHouseLine.IsSelected == true)
                        {
                            eHouseLine.IsSelected = false;

                            eHouseLine.UnSelectButton();
                        }
                        if (ePaverLine.IsSelected == true)
                        {
                            ePaverLine.IsSelected = false;

                            ePaverLine.UnSelectButton();
                        }
                        if (eEdgingLine.IsSelected == true)
                        {
                            eEdgingLine.IsSelected = false;

                            eEdgingLine.UnSelectButton();
                        }

                        nDrawMode = (int)Constants.DrawModes.PLANT;
                        // This check needs both plantPolygon and plantArray and counts
                        // plantArray.Points. If plantPolygon is null, the layer opens in PLANT
                        // draw mode even when points are stored.
                        if (plantPolygon != null && plantArray != null && plantArray.Points.Count > 0)//plants exist so select edit
                        {
                            nDrawMode = (int)Constants.DrawModes.PLANTEDIT;
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        }
                        else //none, so select draw icon
                        {
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                            //verify plant symbol selected for drawing
                            if (App.Settings.CurrentID < 1)
                            {
                                App.Settings.DrawType = (int)CategoryID.trees;
                                App.Settings.CurrentName = "Apple Serviceberry";
							    App.Settings.CurrentID = 1;
                                App.Settings.CurrentSymbolID = Resource.Drawable.Tree;
                                App.Settings.Write();
                            }
                        }
                        bPatternMode = true;
                        pop.Update();

                        MainActivity.SetPlanViewBar();

                        if (plantPolygon != null && plantArray != null && plantArray.Points.Count > 0)
                            Toast.MakeText(this.View.Context, "Edit mode selected\nSelect the draw mode icon to add plant symbols", ToastLength.Short).Show();
                        else
                            Toast.MakeText(this.View.Context, "Touch canvas to draw or edit a plant object\nSelect icon again to exit plant layer", ToastLength.Short).Show();
                    }
                    else
                    {
                        ePlant.IsSelected = false;

                        ePlant.UnSelectButton();

                        nDrawMode = (int)Constants.DrawModes.NONE;

                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        Toast.MakeText(this.View.Context, "Plant layer unselected", ToastLength.Short).Show();
                    }

                    // Here ePlant.IsSelected decides the result: turning the plant layer on shows
                    // the plant strip, and turning it off hides it.
                    Activity.RunOnUiThread(() =>
                    {
                        if (ePlant.IsSelected)
                            ShowPlantTools();
                        else
                            HidePlantTools();

                        pop.ContentView.ClearFocus();

                        if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
                        {
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null && housePoints != null && housePoints.Count > 0)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                        {
                            edgingPolygon.Invalidate();
                        }

                        if (plantPolygon != null)
                            plantPolygon.Invalidate();
                    });
                };

                bt = new ImageView(this.View.Context);
                bt.SetImageResource(Resource.Drawable.pavingline);
                ePaverLine = new ImageElement(bt, ntButWidth, ntButHeight, null);
                planSection.Add(ePaverLine);
                // Paver toggle, the same sequence with PAVER and PAVEREDIT, keyed on paverPoints.
                ePaverLine.Click += delegate
                {
                    nSelectIndex = -1;
                    bSelect = false;
                    if (ePaverLine.IsSelected == false)
                    {
                        ePaverLine.IsSelected = true;

                        ePaverLine.SelectButton();

                        if (ePropertyLine.IsSelected == true)
                        {
                            ePropertyLine.IsSelected = false;

                            ePropertyLine.UnSelectButton();
                        }
                        if (eHouseLine.IsSelected == true)
                        {
                            eHouseLine.IsSelected = false;

                            eHouseLine.UnSelectButton();
                        }
                        if (ePlant.IsSelected == true)
                        {
                            ePlant.IsSelected = false;

                            ePlant.UnSelectButton();
                        }
                        if (eEdgingLine.IsSelected == true)
                        {
                            eEdgingLine.IsSelected = false;

                            eEdgingLine.UnSelectButton();
                        }
                        nDrawMode = (int)Constants.DrawModes.PAVER;
                        // With a null or empty paverPoints the mode stays PAVER and the draw icon
                        // is lit.
                        if (paverPoints != null && paverPoints.Count > 0)//hardscape shape exists so select edit
                        {
                            nDrawMode = (int)Constants.DrawModes.PAVEREDIT;
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        }
                        else //none, so select draw icon
                        {
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        }
                        bPatternMode = true;
                        pop.Update();

                        MainActivity.SetPlanViewBar();

                        if (paverPoints != null && paverPoints.Count > 0)
                            Toast.MakeText(this.View.Context, "Edit mode selected\nSelect the draw mode icon to add paver shapes", ToastLength.Short).Show();
                        else
                            Toast.MakeText(this.View.Context, "Touch canvas to draw or edit a paver line\nSelect icon again to exit paver layer", ToastLength.Short).Show();
                    }
                    else
                    {
                        ePaverLine.IsSelected = false;

                        ePaverLine.UnSelectButton();

                        nDrawMode = (int)Constants.DrawModes.NONE;

                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        Toast.MakeText(this.View.Context, "Paver layer unselected", ToastLength.Short).Show();
                    }

                    // Same tail as the other layers. The paver polygon redraws only when
                    // paverPoints is non-empty.
                    Activity.RunOnUiThread(() =>
                    {
                        if (ePlant.IsSelected)
                            ShowPlantTools();
                        else
                            HidePlantTools();

                        pop.ContentView.ClearFocus();

                        if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
                        {
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null && housePoints != null && housePoints.Count > 0)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                        {
                            edgingPolygon.Invalidate();
                        }

                        if (plantPolygon != null)
                            plantPolygon.Invalidate();
                    });
                };

                bt = new ImageView(this.View.Context);
                bt.SetImageResource(Resource.Drawable.edgingline);
                eEdgingLine = new ImageElement(bt, ntButWidth, ntButHeight, null);
                planSection.Add(eEdgingLine);
                // Edging toggle, the last of the five exclusive layers. Each handler lists the
                // other four by hand, so a new layer has to be added to every handler's deselect
                // list and to the settings handler.
                eEdgingLine.Click += delegate
                {
                    nSelectIndex = -1;
                    bSelect = false;
                    if (eEdgingLine.IsSelected == false)
                    {
                        eEdgingLine.IsSelected = true;

                        eEdgingLine.SelectButton();

                        if (ePropertyLine.IsSelected == true)
                        {
                            ePropertyLine.IsSelected = false;

                            ePropertyLine.UnSelectButton();
                        }
                        if (eHouseLine.IsSelected == true)
                        {
                            eHouseLine.IsSelected = false;

                            eHouseLine.UnSelectButton();
                        }
                        if (ePlant.IsSelected == true)
                        {
                            ePlant.IsSelected = false;

                            ePlant.UnSelectButton();
                        }
                        if (ePaverLine.IsSelected == true)
                        {
                            ePaverLine.IsSelected = false;

                            ePaverLine.UnSelectButton();
                        }

                        // EDGING or EDGINGEDIT is chosen from edgingPoints in the same way as the
                        // other line layers.
                        nDrawMode = (int)Constants.DrawModes.EDGING;
                        if (edgingPoints != null && edgingPoints.Count > 0)//edging shapes exist so select edit
                        {
                            nDrawMode = (int)Constants.DrawModes.EDGINGEDIT;
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_off);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_on);
                        }
                        else//none, so select draw icon
                        {
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_drawmode_mi, Resource.Drawable.drawmode_on);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_editmode_mi, Resource.Drawable.editmode_off);
                        }
                        bPatternMode = true;
                        pop.Update();

                        MainActivity.SetPlanViewBar();

                        if (edgingPoints != null && edgingPoints.Count > 0)
                            Toast.MakeText(this.View.Context, "Edit mode selected\nSelect the draw mode icon to add edging lines", ToastLength.Short).Show();
                        else
                            Toast.MakeText(this.View.Context, "Touch canvas to draw or edit a Edging line\nSelect icon again to exit edging layer", ToastLength.Short).Show();
                    }
                    else
                    {
                        eEdgingLine.IsSelected = false;

                        eEdgingLine.UnSelectButton();

                        nDrawMode = (int)Constants.DrawModes.NONE;

                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        Toast.MakeText(this.View.Context, "Edging layer unselected", ToastLength.Short).Show();
                    }

                    // Same refresh tail. The plant strip is hidden here because the plant layer
                    // was deselected above.
                    Activity.RunOnUiThread(() =>
                    {
                        if (ePlant.IsSelected)
                            ShowPlantTools();
                        else
                            HidePlantTools();

                        pop.ContentView.ClearFocus();

                        if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
                        {
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null && housePoints != null && housePoints.Count > 0)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                        {
                            edgingPolygon.Invalidate();
                        }

                        if (plantPolygon != null)
                            plantPolygon.Invalidate();
                    });
                };

                bt = new ImageView(this.View.Context);
                bt.SetImageResource(Resource.Drawable.upload);
                ImageElement eUpload = new ImageElement(bt, ntButWidth, ntButHeight, null);
                planSection.Add(eUpload);

                bt = new ImageView(this.View.Context);
                bt.SetImageResource(Resource.Drawable.open);
                ImageElement eOpen = new ImageElement(bt, ntButWidth, ntButHeight, null);
                planSection.Add(eOpen);
                // Open clears the layer selection, requires registration level 1 and, if the
                // current plan has unsaved changes, asks before opening.
                eOpen.Click += delegate
                {
                    //clear selected buttons
                    Activity.RunOnUiThread(() =>
                    {
                        ClearSelectedButtons();
                    });

                    // IsPlanRegistered gates the action, and the handler stops when it returns
                    // false. The second argument is 1 for open and save and 2 for share.
                    if (!MainActivity.IsPlanRegistered(this.View, 1))
                        return;
                    else
                    {
                        // With unsaved changes, "Yes" calls SaveAsPlanXml and does not go on to
                        // OpenXmlDialog from here, while "No" opens the file dialog. The dialog is
                        // cancelable, so dismissing it runs neither.
                        if (bIsDirty)
                        {
                            var builder = new Android.App.AlertDialog.Builder(this.View.Context);

                            // Set up the buttons
                            builder.SetPositiveButton("Yes - Save Existing First", delegate
                            {
                                builder.Dispose();
                                SaveAsPlanXml();
                            });

                            builder.SetNegativeButton("No - Continue To Open", delegate
                            {
                                builder.Dispose();
                                OpenXmlDialog();
                            });

                            string title = "Save work on existing Plan before opening another Plan?";
                            string message = "";

                            builder.SetTitle(title);
                            builder.SetMessage(message);
                            builder.SetCancelable(true);
                            builder.Create().Show();
                        }
                        // Show() returns at once. When the plan is dirty, this second check is
                        // false and the dialog alone decides; when it is clean, the open dialog
                        // appears directly.
                        if (!bIsDirty)
                            OpenXmlDialog();
                    }
                };

                bt = new ImageView(this.View.Context);
                bt.SetImageResource(Resource.Drawable.save);
                ImageElement eSave = new ImageElement(bt, ntButWidth, ntButHeight, null);
                planSection.Add(eSave);
                // Save clears the layer selection, checks registration level 1, then writes the
                // plan through SaveAsPlanXml.
                eSave.Click += delegate
                {
                    //clear selected buttons
                    Activity.RunOnUiThread(() =>
                    {
                        ClearSelectedButtons();
                    });

                    if (!MainActivity.IsPlanRegistered(this.View, 1))
                        return;

					SaveAsPlanXml();
				};

                bt = new ImageView(this.View.Context);
                bt.SetImageResource(Resource.Drawable.share);
                ImageElement eShare = new ImageElement(bt, ntButWidth, ntButHeight, null);
                planSection.Add(eShare);
                eShare.Click += delegate
                {
                    //clear selected buttons
                    Activity.RunOnUiThread(() =>
                    {
                        ClearSelectedButtons();
                    });

                    // Share uses registration level 2, unlike open and save, before
                    // ShowSendPlanDialog.
                    if (!MainActivity.IsPlanRegistered(this.View, 2))
						return;

                    ShowSendPlanDialog();
                };

                bt = new ImageView(this.View.Context);
                bt.SetImageResource(Resource.Drawable.settings);
                ImageElement eSettings = new ImageElement(bt, ntButWidth, ntButHeight, null);
                // Settings fully resets the layer state before opening the settings dialog. It
                // clears all five layers directly rather than through ClearSelectedButtons, then
                // applies the same NONE mode and help bar as turning a layer off.
                eSettings.Click += delegate
                {
                    Activity.RunOnUiThread(() =>
                    {
                        ePropertyLine.IsSelected = false;
                        ePropertyLine.UnSelectButton();

                        eHouseLine.IsSelected = false;
                        eHouseLine.UnSelectButton();

                        ePlant.IsSelected = false;
                        ePlant.UnSelectButton();

                        ePaverLine.IsSelected = false;
                        ePaverLine.UnSelectButton();

                        eEdgingLine.IsSelected = false;
                        eEdgingLine.UnSelectButton();

                        // Every layer was just deselected, so this always takes the HidePlantTools
                        // branch.
                        if (ePlant.IsSelected)
                            ShowPlantTools();
                        else
                            HidePlantTools();

                        nDrawMode = (int)Constants.DrawModes.NONE;

                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        pop.ContentView.ClearFocus();

                        //get rid of drag lines on screen
                        if (propertyPolygon != null)
                            propertyPolygon.Invalidate();
                        // Unlike the layer handlers, these lines invalidate each polygon whenever
                        // it exists, without checking its point list.
                        if (housePolygon != null)
                            housePolygon.Invalidate();
                        if (paverPolygon != null)
                            paverPolygon.Invalidate();
                        if (edgingPolygon != null)
                            edgingPolygon.Invalidate();
                        if (plantPolygon != null)
                            plantPolygon.Invalidate();
                    });

                    // PlanSettingsDialog is called from the click handler itself, after the reset
                    // has been handed to RunOnUiThread.
                    PlanSettingsDialog();
                };
                // Settings is added last, so the strip holds, in adding order, the five layers,
                // upload, open, save, share and settings.
                planSection.Add(eSettings);

                /* frame for buttons */
                RootElement root = new RootElement("");
                // The section sits under an empty-caption RootElement, and DialogAdapter presents
                // its image elements as rows of the ListView.
                root.Add(planSection);
                DialogAdapter dialogAdapter = new DialogAdapter(this.View.Context, root);

                //Create list and insert the adapter
                ListView listView = new ListView(this.View.Context);
                listView.Adapter = dialogAdapter;

                //Color the list
                listView.SetBackgroundColor(Color.Argb(200, 70, 70, 70));
                // ItemsCanFocus lets views inside the rows take focus themselves rather than the
                // whole row.
                listView.Focusable = true;
                listView.ItemsCanFocus = true;
                listView.Adapter = dialogAdapter;

                if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density > 2)
                    nYOffset = nYOffset + 6;

                // Popup height is MainActivity.nViewHeight when positive, otherwise screen height
                // minus status bar minus action bar. For example, a 1920 px screen with a 72 px
                // status bar and a 112 px bar gives 1736. If the status_bar_height dimension is
                // not found, nAvailHeight stays 0 and the result is minus the bar height.
                int nPopupHeight = MainActivity.nViewHeight;
                if (nPopupHeight <= 0)
                {
                    int nStatusHeight = 0;
                    int nScreenHeight = 0;
                    int nAvailHeight = 0;
                    int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                    if (resourceId > 0)
                    {
                        nStatusHeight = Resources.GetDimensionPixelSize(resourceId);
                        nScreenHeight = Resources.DisplayMetrics.HeightPixels;
                        nAvailHeight = nScreenHeight - nStatusHeight;
                    }
                    nPopupHeight = (int)((float)nAvailHeight - (float)MainActivity._legacybar.Height);
                }

                // nY is still 0 on this path, so it always becomes the status bar height, or 0 if
                // the dimension is not found.
                if (nY <= 0)
                {
                    int nResult = 0;
                    int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                    if (resourceId > 0)
                    {
                        nResult = Resources.GetDimensionPixelSize(resourceId);
                    }
                    nY = nResult;
                }

                // The popup is ntWidth by nPopupHeight. It is not focusable, so it does not take
                // window focus and touches outside it reach the plan view beneath. Split touch
                // lets one pointer land in the popup while another goes elsewhere.
                pop = new PopupWindow(listView, ntWidth, nPopupHeight);
                pop.OutsideTouchable = false;
                pop.SplitTouchEnabled = true;
                pop.Touchable = true;
                pop.Focusable = false;
            }

            //assign buttons for plant menu
            if (popPlant == null)
            {
                int nPlantPopHeight = MainActivity.nViewHeight;
                if (nPlantPopHeight <= 0)
                {
                    int nStatusHeight = 0;
                    int nScreenHeight = 0;
                    int nAvailHeight = 0;
                    int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                    if (resourceId > 0)
                    {
                        nStatusHeight = Resources.GetDimensionPixelSize(resourceId);
                        nScreenHeight = Resources.DisplayMetrics.HeightPixels;
                        nAvailHeight = nScreenHeight - nStatusHeight;
                    }
                    nPlantPopHeight = (int)((float)nAvailHeight - (float)MainActivity._legacybar.Height);
                }

                // If the plan block ran in this same call, nY is already positive and this step is
                // skipped.
                if (nY <= 0)
                {
                    int nResult = 0;
                    int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                    if (resourceId > 0)
                    {
                        nResult = Resources.GetDimensionPixelSize(resourceId);
                    }
                    nY = nResult;
                }

                Section plantSection = new Section();

                //create section 1
                ImageView btSec1 = new ImageView(this.View.Context);
                btSec1.SetImageResource(Resource.Drawable.upload);
                ImageElement eSec1 = new ImageElement(btSec1, nButWidth - nAdd, nButWidth - nAdd, null);
                plantSection.Add(eSec1);

                //create a section 2
                ImageView btSec2 = new ImageView(this.View.Context);
                btSec2.SetImageResource(Resource.Drawable.upload);
                ImageElement eSec2 = new ImageElement(btSec2, nButWidth - nAdd, nButWidth - nAdd, null);
                plantSection.Add(eSec2);

                //create the symbol gallery button
                ImageView btSymbol = new ImageView(this.View.Context);
                btSymbol.SetImageResource(Resource.Drawable.symbolgallery);
                eSymbol = new ImageElement(btSymbol, nButWidth - nAdd, nButWidth - nAdd, null);
                plantSection.Add(eSymbol);
                // If no symbols are loaded yet (dbArray null or its SymbolID list empty), the
                // gallery button loads them with GetSymbolsFromDatabase(true); otherwise it opens
                // the gallery directly.
                eSymbol.Click += delegate
                {
                    if (dbArray == null || dbArray.SymbolID.Count < 1)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(this.View.Context, "Gathering Symbols, please wait...", ToastLength.Long).Show();
                        });

                        // The toast is queued first and the work is posted to run 500 ms later.
                        // The lambda is async, so only the try/catch inside it sees failures from
                        // the awaited load.
                        this.View.PostDelayed(new Action(async () =>
                        {
                            try
                            {
                                await GetSymbolsFromDatabase(true);
                            }
                            catch
                            {
                                Toast.MakeText(this.View.Context, "Couldn't open symbol gallery...", ToastLength.Long).Show();
                            }
                        }), 500);

                    }
                    else
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(this.View.Context, "Opening Symbol Gallery, please wait...", ToastLength.Long).Show();
                        });
                        this.View.PostDelayed(new Action(async () =>
                        {
                            await AsyncShowSymbolGallery();
                        }), 500);
                    }
                };

                //Create the plant database edit button
                ImageView btEdit = new ImageView(this.View.Context);
                btEdit.SetImageResource(Resource.Drawable.edit);
                eEditSymbol = new ImageElement(btEdit, nButWidth - nAdd, nButWidth - nAdd, null);
                plantSection.Add(eEditSymbol);
                // The plant database editor opens with the same toast-then-500 ms pattern.
                eEditSymbol.Click += delegate
                {
                    Activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(this.View.Context, "Opening Plant Database Dialog, please wait...", ToastLength.Long).Show();
                    });
                    this.View.PostDelayed(new Action(async () =>
                    {
                        await AsyncPlantDatabaseDialog();
                    }), 500);
                };

                //Create the current symbol indicator button
                ImageView btSym = new ImageView(this.View.Context);
                btSym.SetImageResource(Resource.Drawable.info);
                eCurrentSymbol = new ImageElement(btSym, nButWidth - nAdd, nButWidth - nAdd, null);
                plantSection.Add(eCurrentSymbol);
                // Always toasts the current drawing symbol's name, or a hint when none is set.
                // When a plant object is selected while the plant layer is active, it also shows a
                // dialog with that plant's name and category.
                eCurrentSymbol.Click += delegate
                {
                    string msg = "Current Drawing Symbol:\n" + App.Settings.CurrentName;
                    if (String.IsNullOrEmpty(App.Settings.CurrentName))
                    {
                        msg = "No Current Symbol Selected to Draw\nSelect an object from the Favorites symbol gallery";
                        Toast.MakeText(this.View.Context, msg, ToastLength.Long).Show();

                    }
                    else
                    {
                        Toast.MakeText(this.View.Context, "Current Drawing Symbol:\n" + App.Settings.CurrentName, ToastLength.Long).Show();
                    }

                    if (plantArray != null && plantArray.Points != null && plantArray.Points.Count > 0)
                    {
                        if (nSelectIndex >= 0)
                        {
                            if (bPatternMode == true)
                            {
                                if (nDrawMode == (int)Constants.DrawModes.PLANT || nDrawMode == (int)Constants.DrawModes.PLANTEDIT)//plant symbols
                                {
                                    // nSelectIndex is checked against the Points count. Name and
                                    // Type are then read at the same index, so they need at least
                                    // as many entries as Points.
                                    if (nSelectIndex >= 0 && nSelectIndex <= plantArray.Points.Count - 1)
                                    {
                                        string name = plantArray.Name[nSelectIndex];
                                        int nType = plantArray.Type[nSelectIndex];

                                        var builder = new Android.App.AlertDialog.Builder(this.View.Context);

                                        // Set up the buttons
                                        builder.SetPositiveButton("OK", delegate
                                        {
                                            builder.Dispose();
                                        });

                                        string title = "Symbol: " + name;

                                        msg = "Selected Symbol: " + name;
                                        // Only three categories get a line: trees, tall shrubs and
                                        // perennials, shown as Tree, Shrub and Flower. Any other
                                        // type value leaves the message without a category.
                                        if (nType == (int)CategoryID.trees)
                                            msg = msg + "\nCategory: " + "Tree";
                                        else if (nType == (int)CategoryID.tall_shrubs)
                                            msg = msg + "\nCategory: " + "Shrub";
                                        else if (nType == (int)CategoryID.perennials)
                                            msg = msg + "\nCategory: " + "Flower";

                                        builder.SetTitle(title);
                                        builder.SetMessage(msg);
                                        // The dialog is not cancelable, so its OK button is the
                                        // only way to close it.
                                        builder.SetCancelable(false);
                                        builder.Create().Show();
                                    }
                                }
                            }
                        }
                    }
                };

                //create the price quote button
                ImageView btQuote = new ImageView(this.View.Context);
                btQuote.SetImageResource(Resource.Drawable.estimate2);
                ePriceQuote = new ImageElement(btQuote, nButWidth - nAdd, nButWidth - nAdd, null);
                plantSection.Add(ePriceQuote);
                // Price quote shows a toast, then runs AsyncShowInstantProposal 500 ms later.
                ePriceQuote.Click += delegate
                {
                    Activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(this.View.Context, "Generating price quote, please wait...", ToastLength.Long).Show();
                    });

                    this.View.PostDelayed(new Action(async () =>
                    {
                        await AsyncShowInstantProposal();
                    }), 500);
                };

                /* frame for buttons */
                RootElement rootPlant = new RootElement("");
                rootPlant.Add(plantSection);
                DialogAdapter dialogAdapterPlant = new DialogAdapter(this.View.Context, rootPlant);

                //Create list and insert the adapter
                ListView listViewPlant = new ListView(this.View.Context);
                listViewPlant.Adapter = dialogAdapterPlant;

                //Color the list
                listViewPlant.SetBackgroundColor(Color.Argb(200, 70, 70, 70));
                listViewPlant.Focusable = true;
                listViewPlant.ItemsCanFocus = true;
                listViewPlant.Adapter = dialogAdapterPlant;

                //create the popupwindow for plant edit menu
                popPlant = new Android.Widget.PopupWindow(listViewPlant, ntWidth, nPlantPopHeight);
                nPopHeight = nPlantPopHeight;
            }

            // Show the popupwindow
            try
            {
                // Showing is posted 200 ms later and re-checks this.View inside the action. The
                // try/catch covers only the posting; exceptions thrown when the delayed action
                // runs happen later, outside this try.
                if (this.View != null)
                    this.View.PostDelayed(new Action(() =>
                    {
                        // The plan strip sits at the left edge, x = 0, at y = action bar height +
                        // nY, for example 112 + 72 = 184 px.
                        nX = 0;
                        if (pop != null)
                        {
                            if (this.View != null)
                                pop.ShowAtLocation(this.View, GravityFlags.NoGravity, nX, MainActivity._legacybar.Height + nY);
                        }
                        if (popPlant != null)
                        {
                            if (this.View != null)
                            {
                                // The plant strip is placed to the right of the plan strip (x =
                                // ntWidth, e.g. 63) at the same y. It is then shrunk at once to 1
                                // by 1 px, so after a start only the plan strip shows at full
                                // size.
                                popPlant.ShowAtLocation(this.View, GravityFlags.NoGravity, ntWidth, MainActivity._legacybar.Height + nY);
                                popPlant.Update(ntWidth, MainActivity._legacybar.Height + nY, 1, 1, false);
                            }
                        }
                    }), 200);
            }
            catch
            {
                nX = 0;
            }

            //get current popup width and heights
            nPopWidth = ntWidth;
            // These fields record the strip width and the shared top offset computed above.
            nPopY = MainActivity._legacybar.Height + nY;

            // The initial scroll runs only while bDoInitialZoom is set. It scrolls to a quarter of
            // the view's width and height plus the bar height, so a 1280 × 1600 view with a 112 px
            // bar scrolls to (320, 512). Any failure there is ignored.
            if (bDoInitialZoom == true)
            {
                bDoInitialZoom = false;
                if (this.View != null)
                {
                    this.View.PostDelayed(new Action(() =>
                    {
                        try
                        {
                            this.View.ScrollTo(this.View.Width / 4, this.View.Height / 4 + MainActivity._legacybar.Height);
                        }
                        catch { }
                    }), 200);
                }
            }
            // The flag is cleared unconditionally, so even when this.View was null the initial
            // scroll is not tried again.
            bDoInitialZoom = false;

            //start all settings
            nSelectIndex = -1;
            bSelect = false;
            nDrawMode = (int)Constants.DrawModes.NONE;
            bPatternMode = false;

            // The tip is shown only while the TipPlanView setting is on, through
            // App.ShowTipMessage with App._lastcontext.
            if (App.Settings.TipPlanView)
            {
                string title = "PRO Landscape Contractor Plan View";
                string message = "To start a drawing use the left toolbar and select a drawing layer.";
                message = message + System.Environment.NewLine + System.Environment.NewLine + "Select a layer icon to draw that layer type, select the same icon to deselect.";
                message = message + System.Environment.NewLine + System.Environment.NewLine + "When selecting a layer without objects of that type, the draw mode will be set.";
                message = message + System.Environment.NewLine + System.Environment.NewLine + "When selecting a layer with objects of that type, the edit mode will be set.";
                message = message + System.Environment.NewLine + System.Environment.NewLine + "Move between draw and edit modes with the icons on the top toolbar.";
                App.ShowTipMessage(title, message, App._lastcontext, 7);
            }

            // Symbols are preloaded one second after start with GetSymbolsFromDatabase(false),
            // where the gallery button passes true. Errors are swallowed here; the gallery button
            // loads again while dbArray is still empty.
            this.View.PostDelayed(new Action(async () =>
            {
                try
                {
                    await GetSymbolsFromDatabase(false);
                }
                catch { }
            }), 1000);

            //trial timer test
            if (App.bIsInTrial)
            {
                // The trial check runs only while App.bIsInTrial is set and UserCode is longer
                // than four characters. DateTime.Parse reads UserCode as a date and throws on text
                // it cannot parse.
                if (!string.IsNullOrEmpty(App.Settings.UserCode) && App.Settings.UserCode.Length > 4)
                {
                    DateTime trialDay = DateTime.Parse(App.Settings.UserCode);
                    // For a parsed day D, if D plus 31 days is at or after now, both trial flags
                    // are cleared and saved. An older D sets both flags to true and saves, but
                    // only when the stored IsInTrial is still true.
                    if (trialDay.AddDays(31) >= DateTime.Now)
                    {
                        App.bIsInTrial = false;
                        App.Settings.IsInTrial = false;
                        App.Settings.Write();
                    }
                    else if (trialDay.AddDays(31) < DateTime.Now && App.Settings.IsInTrial)
                    {
                        App.bIsInTrial = true;
                        App.Settings.IsInTrial = true;
                        App.Settings.Write();
                    }
                }
            }
        }
    }
}

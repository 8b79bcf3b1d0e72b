/*
 * Builds and shows the plan view's drawing settings dialog. It reads the persisted settings,
 * builds four sections of MonoCross dialog elements (drawing scale, grid snap, display options and
 * an exit button), and binds each checkbox to a settings flag. Every change handler writes the
 * settings back at once. Scale changes also resize the background grid, reset the zoom and relabel
 * the snap options. The dialog window itself is created in a posted callback on the fragment's
 * view. Closing the dialog re-reads the settings, resets the drawing and selection state, and
 * redraws the plan layers.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using Android.Print;
using MonoCross.Utilities;
using MonoCross.Navigation;

using ProPresenter;
using MonoCross;
using Android.Graphics;
using Android.Gestures;
using Android.Content.Res;
using Android.Provider;
using Xamarin.Essentials;

using Android.Dialog;

using System.Diagnostics;

using Java.Util;
using static Android.Provider.MediaStore;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        public void PlanSettingsDialog()
        {
            // Any exception while the elements are built or the dialog is posted is swallowed, so
            // a failure here just means no dialog appears and no message is shown.
            try
            {
                // These are declared before any handler so the closures below can capture them;
                // dialog stays null until the posted callback creates it, and da is assigned
                // before the dialog can be shown.
                Android.App.Dialog dialog = null;
                DialogAdapter da = null;
                ListView lv = null;

                // Reloads the stored flags so every checkbox starts from the persisted values, not
                // from anything changed in memory since the last write.
                ProPresenter.App.Settings.Read();

                // All seven elements are declared up front because each handler touches sibling
                // elements created after it; handlers only run on user changes, by which time
                // every variable has been assigned.
                CheckboxElement s1 = null;
                CheckboxElement s2 = null;
                CheckboxElement s3 = null;
                CheckboxElement s4 = null;
                CheckboxElement g1 = null;
                CheckboxElement g2 = null;
                CheckboxElement g3 = null;

                Section Scale = new Section("Scale");


                // The scale label's drawing size in feet is the background width divided by the
                // grid size for that scale, with integer division; a width of 2400 gives 100' x
                // 100' here, and 200', 400' and 800' for the 1/16, 1/32 and 1/64 options.
                int n = nBackImageWidth / 24;
                string sText = "1/8\" ( drawing size is " + n.ToString() + "' x " + n.ToString() + "' )";

                s1 = new CheckboxElement(sText, ProPresenter.App.Settings.Scale1, "", 2);
                // The four scale checkboxes act as a radio group: checking one clears the other
                // three, and unchecking the only checked one moves the selection to the next
                // scale, so exactly one flag stays set after each change.
                s1.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.Scale1 = s1.Value;
                    // The 1/8 scale pairs with a background grid size of 24 and snap steps of 3
                    // inches, 6 inches and 1 foot; the other scales halve the grid and double the
                    // steps each time.
                    if (ProPresenter.App.Settings.Scale1)
                    {
                        ProPresenter.App.Settings.Scale2 = false;
                        ProPresenter.App.Settings.Scale3 = false;
                        ProPresenter.App.Settings.Scale4 = false;
                        s2.Value = ProPresenter.App.Settings.Scale2;
                        s3.Value = ProPresenter.App.Settings.Scale3;
                        s4.Value = ProPresenter.App.Settings.Scale4;
                        // The snap captions are relabeled in place so the Grid Snap section shows
                        // distances for the new scale; which snap flag is set does not change.
                        g1.Caption = "Snap points to 3 inches";
                        g2.Caption = "Snap points to 6 inches";
                        g3.Caption = "Snap points to 1 foot";

                        // The fragment's root view is cast to HVScrollView, and its first child is
                        // expected to hold the plan layers; the exact type comparison means a
                        // subclass of LayerRelativePlanView would not match, and the grid would be
                        // left unchanged.
                        View myLayout = ((HVScrollView)this.View).GetChildAt(0);
                        if (myLayout.GetType() == typeof(LayerRelativePlanView))
                        {
                            LayerRelativePlanView lvgroup = (LayerRelativePlanView)myLayout;
                            if (lvgroup.ChildCount > 0)
                            {
                                // The background image is taken from child index 0 of the layer
                                // group, so the layer order must keep BackImageView first for the
                                // grid resize to apply.
                                View background = lvgroup.GetChildAt(0);
                                if (background.GetType() == typeof(BackImageView))
                                {
                                    BackImageView back = (BackImageView)background;
                                    back.GridSize = 24;
                                    // Invalidate makes the background redraw with the new grid
                                    // spacing on the next layout pass.
                                    back.Invalidate();
                                }

                            }
                            // The zoom is reset only when the layout is a LayerRelativePlanView,
                            // even if no background was found inside it.
                            ResetZoom();

                        }

                    }

                    // This is reached when the user unchecks 1/8 while it was the only scale set;
                    // the selection moves to 1/16 with grid size 12, so unchecking cycles forward
                    // rather than leaving no scale.
                    if (!ProPresenter.App.Settings.Scale1 && !ProPresenter.App.Settings.Scale2 && !ProPresenter.App.Settings.Scale3 && !ProPresenter.App.Settings.Scale4)
                    {
                        ProPresenter.App.Settings.Scale2 = true;
                        s2.Value = ProPresenter.App.Settings.Scale2;
                        g1.Caption = "Snap points to 6 inches";
                        g2.Caption = "Snap points to 1 foot";
                        g3.Caption = "Snap points to 2 feet";

                        View myLayout = ((HVScrollView)this.View).GetChildAt(0);
                        if (myLayout.GetType() == typeof(LayerRelativePlanView))
                        {
                            LayerRelativePlanView lvgroup = (LayerRelativePlanView)myLayout;
                            if (lvgroup.ChildCount > 0)
                            {
                                View background = lvgroup.GetChildAt(0);
                                if (background.GetType() == typeof(BackImageView))
                                {
                                    BackImageView back = (BackImageView)background;
                                    back.GridSize = 12;
                                    back.Invalidate();

                                }
                            }
                            ResetZoom();
                        }

                    }

                    // The list adapter is told to refresh because sibling values and captions were
                    // changed in code, and the visible rows must show them.
                    da.NotifyDataSetChanged();

                    // The settings are persisted after every change, so closing the dialog by any
                    // route keeps what was chosen.
                    ProPresenter.App.Settings.Write();

                    // The plant layer's cached symbols are cleared so they are rebuilt at the new
                    // scale.
                    if (plantPolygon != null)
                        plantPolygon.ClearSymbolArray();

                };


                n = nBackImageWidth / 12;
                sText = "1/16\" ( drawing size is " + n.ToString() + "' x " + n.ToString() + "' )";

                s2 = new CheckboxElement(sText, ProPresenter.App.Settings.Scale2, "", 2);
                // The same pattern as the 1/8 handler, for the 1/16 scale, with grid size 12;
                // unchecking it alone moves the selection on to 1/32.
                s2.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.Scale2 = s2.Value;
                    if (ProPresenter.App.Settings.Scale2)
                    {
                        ProPresenter.App.Settings.Scale1 = false;
                        ProPresenter.App.Settings.Scale3 = false;
                        ProPresenter.App.Settings.Scale4 = false;
                        s1.Value = ProPresenter.App.Settings.Scale1;
                        s3.Value = ProPresenter.App.Settings.Scale3;
                        s4.Value = ProPresenter.App.Settings.Scale4;
                        g1.Caption = "Snap points to 6 inches";
                        g2.Caption = "Snap points to 1 foot";
                        g3.Caption = "Snap points to 2 feet";
                        View myLayout = ((HVScrollView)this.View).GetChildAt(0);
                        if (myLayout.GetType() == typeof(LayerRelativePlanView))
                        {
                            LayerRelativePlanView lvgroup = (LayerRelativePlanView)myLayout;
                            if (lvgroup.ChildCount > 0)
                            {
                                View background = lvgroup.GetChildAt(0);
                                if (background.GetType() == typeof(BackImageView))
                                {
                                    BackImageView back = (BackImageView)background;
                                    back.GridSize = 12;
                                    back.Invalidate();

                                }
                            }
                            ResetZoom();
                        }

                    }

                    // Unchecking 1/16 when no other scale is set selects 1/32, with grid size 6
                    // and snap steps of 1, 2 and 4 feet.
                    if (!ProPresenter.App.Settings.Scale1 && !ProPresenter.App.Settings.Scale2 && !ProPresenter.App.Settings.Scale3 && !ProPresenter.App.Settings.Scale4)
                    {
                        ProPresenter.App.Settings.Scale3 = true;
                        s3.Value = ProPresenter.App.Settings.Scale3;
                        g1.Caption = "Snap points to 1 foot";
                        g2.Caption = "Snap points to 2 feet";
                        g3.Caption = "Snap points to 4 feet";
                        View myLayout = ((HVScrollView)this.View).GetChildAt(0);
                        if (myLayout.GetType() == typeof(LayerRelativePlanView))
                        {
                            LayerRelativePlanView lvgroup = (LayerRelativePlanView)myLayout;
                            if (lvgroup.ChildCount > 0)
                            {
                                View background = lvgroup.GetChildAt(0);
                                if (background.GetType() == typeof(BackImageView))
                                {
                                    BackImageView back = (BackImageView)background;
                                    back.GridSize = 6;
                                    back.Invalidate();

                                }
                            }
                            ResetZoom();
                        }

                    }

                    da.NotifyDataSetChanged();

                    ProPresenter.App.Settings.Write();

                    if (plantPolygon != null)
                        plantPolygon.ClearSymbolArray();

                };


                n = nBackImageWidth / 6;
                sText = "1/32\" ( drawing size is " + n.ToString() + "' x " + n.ToString() + "' )";

                s3 = new CheckboxElement(sText, ProPresenter.App.Settings.Scale3, "", 2);
                // The handler for the 1/32 scale, with grid size 6; unchecking it alone moves the
                // selection on to 1/64.
                s3.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.Scale3 = s3.Value;
                    if (ProPresenter.App.Settings.Scale3)
                    {
                        ProPresenter.App.Settings.Scale1 = false;
                        ProPresenter.App.Settings.Scale2 = false;
                        ProPresenter.App.Settings.Scale4 = false;
                        s1.Value = ProPresenter.App.Settings.Scale1;
                        s2.Value = ProPresenter.App.Settings.Scale2;
                        s4.Value = ProPresenter.App.Settings.Scale4;
                        g1.Caption = "Snap points to 1 foot";
                        g2.Caption = "Snap points to 2 feet";
                        g3.Caption = "Snap points to 4 feet";
                        View myLayout = ((HVScrollView)this.View).GetChildAt(0);
                        if (myLayout.GetType() == typeof(LayerRelativePlanView))
                        {
                            LayerRelativePlanView lvgroup = (LayerRelativePlanView)myLayout;
                            if (lvgroup.ChildCount > 0)
                            {
                                View background = lvgroup.GetChildAt(0);
                                if (background.GetType() == typeof(BackImageView))
                                {
                                    BackImageView back = (BackImageView)background;
                                    back.GridSize = 6;
                                    back.Invalidate();

                                }
                            }
                            ResetZoom();
                        }

                    }

                    // Unchecking 1/32 when no other scale is set selects 1/64, with grid size 3
                    // and snap steps of 2, 4 and 8 feet.
                    if (!ProPresenter.App.Settings.Scale1 && !ProPresenter.App.Settings.Scale2 && !ProPresenter.App.Settings.Scale3 && !ProPresenter.App.Settings.Scale4)
                    {
                        ProPresenter.App.Settings.Scale4 = true;
                        s4.Value = ProPresenter.App.Settings.Scale4;
                        g1.Caption = "Snap points to 2 feet";
                        g2.Caption = "Snap points to 4 feet";
                        g3.Caption = "Snap points to 8 feet";
                        View myLayout = ((HVScrollView)this.View).GetChildAt(0);
                        if (myLayout.GetType() == typeof(LayerRelativePlanView))
                        {
                            LayerRelativePlanView lvgroup = (LayerRelativePlanView)myLayout;
                            if (lvgroup.ChildCount > 0)
                            {
                                View background = lvgroup.GetChildAt(0);
                                if (background.GetType() == typeof(BackImageView))
                                {
                                    BackImageView back = (BackImageView)background;
                                    back.GridSize = 3;
                                    back.Invalidate();

                                }
                            }
                            ResetZoom();
                        }

                    }

                    da.NotifyDataSetChanged();

                    ProPresenter.App.Settings.Write();

                    if (plantPolygon != null)
                        plantPolygon.ClearSymbolArray();

                };


                n = nBackImageWidth / 3;
                sText = "1/64\" ( drawing size is " + n.ToString() + "' x " + n.ToString() + "' )";

                s4 = new CheckboxElement(sText, ProPresenter.App.Settings.Scale4, "", 2);
                // The handler for the 1/64 scale, with grid size 3; it closes the cycle, since
                // unchecking it alone returns to 1/8 with grid size 24.
                s4.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.Scale4 = s4.Value;
                    if (ProPresenter.App.Settings.Scale4)
                    {
                        ProPresenter.App.Settings.Scale1 = false;
                        ProPresenter.App.Settings.Scale2 = false;
                        ProPresenter.App.Settings.Scale3 = false;
                        s1.Value = ProPresenter.App.Settings.Scale1;
                        s2.Value = ProPresenter.App.Settings.Scale2;
                        s3.Value = ProPresenter.App.Settings.Scale3;
                        g1.Caption = "Snap points to 2 foot";
                        g2.Caption = "Snap points to 4 feet";
                        g3.Caption = "Snap points to 8 feet";
                        View myLayout = ((HVScrollView)this.View).GetChildAt(0);
                        if (myLayout.GetType() == typeof(LayerRelativePlanView))
                        {
                            LayerRelativePlanView lvgroup = (LayerRelativePlanView)myLayout;
                            if (lvgroup.ChildCount > 0)
                            {
                                View background = lvgroup.GetChildAt(0);
                                if (background.GetType() == typeof(BackImageView))
                                {
                                    BackImageView back = (BackImageView)background;
                                    back.GridSize = 3;
                                    back.Invalidate();


                                }
                            }
                            ResetZoom();
                        }

                    }

                    // For example, with only 1/64 set, unchecking it clears Scale4, finds all four
                    // flags false, sets Scale1, and redraws the grid at 24.
                    if (!ProPresenter.App.Settings.Scale1 && !ProPresenter.App.Settings.Scale2 && !ProPresenter.App.Settings.Scale3 && !ProPresenter.App.Settings.Scale4)
                    {
                        ProPresenter.App.Settings.Scale1 = true;
                        s1.Value = ProPresenter.App.Settings.Scale1;
                        g1.Caption = "Snap points to 3 inches";
                        g2.Caption = "Snap points to 6 inches";
                        g3.Caption = "Snap points to 1 foot";
                        View myLayout = ((HVScrollView)this.View).GetChildAt(0);
                        if (myLayout.GetType() == typeof(LayerRelativePlanView))
                        {
                            LayerRelativePlanView lvgroup = (LayerRelativePlanView)myLayout;
                            if (lvgroup.ChildCount > 0)
                            {
                                View background = lvgroup.GetChildAt(0);
                                if (background.GetType() == typeof(BackImageView))
                                {
                                    BackImageView back = (BackImageView)background;
                                    back.GridSize = 24;
                                    back.Invalidate();
                                }
                            }
                            ResetZoom();

                        }

                    }

                    da.NotifyDataSetChanged();

                    ProPresenter.App.Settings.Write();

                    if (plantPolygon != null)
                        plantPolygon.ClearSymbolArray();

                };


                // The order of the rows in the section is 1/8, 1/16, 1/32 and 1/64, matching the
                // divisors 24, 12, 6 and 3 used for the size labels.
                Scale.Add(s1);
                Scale.Add(s2);
                Scale.Add(s3);
                Scale.Add(s4);

                Section GridSnap = new Section("Grid Snap");

                // The first snap caption starts from the 1/16 default of 6 inches, and is replaced
                // if Scale1, Scale3 or Scale4 is set; if no scale flag is set, the 1/16 wording
                // remains.
                sText = "Snap points to 6 inches";
                if (ProPresenter.App.Settings.Scale1)
                    sText = "Snap points to 3 inches";
                if (ProPresenter.App.Settings.Scale3)
                    sText = "Snap points to 1 Foot";
                if (ProPresenter.App.Settings.Scale4)
                    sText = "Snap points to 2 Feet";

                g1 = new CheckboxElement(sText, ProPresenter.App.Settings.Snap1, "", 2);
                // The snap checkboxes use the same radio rule as the scales: checking one clears
                // the other two, and unchecking the only checked one selects the next, g1 to g2,
                // g2 to g3 and g3 back to g1.
                g1.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.Snap1 = g1.Value;
                    if (ProPresenter.App.Settings.Snap1)
                    {
                        ProPresenter.App.Settings.Snap2 = false;
                        ProPresenter.App.Settings.Snap3 = false;
                        g2.Value = ProPresenter.App.Settings.Snap2;
                        g3.Value = ProPresenter.App.Settings.Snap3;
                    }

                    if (!ProPresenter.App.Settings.Snap1 && !ProPresenter.App.Settings.Snap2 && !ProPresenter.App.Settings.Snap3)
                    {
                        ProPresenter.App.Settings.Snap2 = true;
                        g2.Value = ProPresenter.App.Settings.Snap2;
                    }
                    ProPresenter.App.Settings.Write();
                };

                // The second snap caption defaults to the 1/16 value of 1 foot, using the same
                // override order as the first.
                sText = "Snap points to 1 foot";
                if (ProPresenter.App.Settings.Scale1)
                    sText = "Snap points to 6 inches";
                if (ProPresenter.App.Settings.Scale3)
                    sText = "Snap points to 2 Feet";
                if (ProPresenter.App.Settings.Scale4)
                    sText = "Snap points to 4 Feet";

                g2 = new CheckboxElement(sText, ProPresenter.App.Settings.Snap2, "", 2);
                // Checking the middle snap clears the first and third; if all three end up false,
                // the third becomes the selected snap.
                g2.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.Snap2 = g2.Value;
                    if (ProPresenter.App.Settings.Snap2)
                    {
                        ProPresenter.App.Settings.Snap1 = false;
                        ProPresenter.App.Settings.Snap3 = false;
                        g1.Value = ProPresenter.App.Settings.Snap1;
                        g3.Value = ProPresenter.App.Settings.Snap3;
                    }
                    if (!ProPresenter.App.Settings.Snap1 && !ProPresenter.App.Settings.Snap2 && !ProPresenter.App.Settings.Snap3)
                    {
                        ProPresenter.App.Settings.Snap3 = true;
                        g3.Value = ProPresenter.App.Settings.Snap3;
                    }

                    ProPresenter.App.Settings.Write();
                };


                // The third snap caption defaults to the 1/16 value of 2 feet; for example, with
                // Scale4 set, the three captions read 2, 4 and 8 feet.
                sText = "Snap points to 2 feet";
                if (ProPresenter.App.Settings.Scale1)
                    sText = "Snap points to 1 foot";
                if (ProPresenter.App.Settings.Scale3)
                    sText = "Snap points to 4 Feet";
                if (ProPresenter.App.Settings.Scale4)
                    sText = "Snap points to 8 Feet";

                g3 = new CheckboxElement(sText, ProPresenter.App.Settings.Snap3, "", 2);
                // Unchecking the last snap option when it is the only one set wraps the selection
                // back to the first.
                g3.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.Snap3 = g3.Value;
                    if (ProPresenter.App.Settings.Snap3)
                    {
                        ProPresenter.App.Settings.Snap1 = false;
                        ProPresenter.App.Settings.Snap2 = false;
                        g1.Value = ProPresenter.App.Settings.Snap1;
                        g2.Value = ProPresenter.App.Settings.Snap2;
                    }

                    if (!ProPresenter.App.Settings.Snap1 && !ProPresenter.App.Settings.Snap2 && !ProPresenter.App.Settings.Snap3)
                    {
                        ProPresenter.App.Settings.Snap1 = true;
                        g1.Value = ProPresenter.App.Settings.Snap1;
                    }

                    ProPresenter.App.Settings.Write();
                };


                GridSnap.Add(g1);
                GridSnap.Add(g2);
                GridSnap.Add(g3);


                Section options = new Section("Options");

                // Turning on automatic closing rebuilds the property geometry through
                // BuildPropertyArray with the new flag; turning it off skips the rebuild but still
                // redraws the property and house layers.
                CheckboxElement c1 = new CheckboxElement("Automatically close building and property lines", ProPresenter.App.Settings.CloseShape, "", 2);
                c1.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.CloseShape = c1.Value;
                    if (ProPresenter.App.Settings.CloseShape)
                    {
                        BuildPropertyArray(ProPresenter.App.Settings.CloseShape);
                    }

                    if (propertyPolygon != null)
                        propertyPolygon.Invalidate();

                    if (housePolygon != null)
                        housePolygon.Invalidate();

                    ProPresenter.App.Settings.Write();
                };


                CheckboxElement c2 = new CheckboxElement("Always show line dimensions", ProPresenter.App.Settings.ShowText, "", 2);
                // The line dimension display flag is read when the polygons draw, so the four line
                // layers that exist are invalidated to pick up the change.
                c2.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.ShowText = c2.Value;

                    if (propertyPolygon != null)
                        propertyPolygon.Invalidate();
                    if (housePolygon != null)
                        housePolygon.Invalidate();
                    if (paverPolygon != null)
                        paverPolygon.Invalidate();
                    if (edgingPolygon != null)
                        edgingPolygon.Invalidate();

                    ProPresenter.App.Settings.Write();
                };


                CheckboxElement c3 = new CheckboxElement("Show metric line dimensions", ProPresenter.App.Settings.ShowMetric, "", 2);
                // The metric dimension toggle redraws the same four layers as the line dimension
                // option; the plant layer is not invalidated here.
                c3.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.ShowMetric = c3.Value;

                    if (propertyPolygon != null)
                        propertyPolygon.Invalidate();
                    if (housePolygon != null)
                        housePolygon.Invalidate();
                    if (paverPolygon != null)
                        paverPolygon.Invalidate();
                    if (edgingPolygon != null)
                        edgingPolygon.Invalidate();

                    ProPresenter.App.Settings.Write();
                };


                CheckboxElement c4 = new CheckboxElement("Use simple symbols in smallest scale", ProPresenter.App.Settings.UseNoSVG, "", 2);
                // The simple symbols option only stores the flag and redraws the four line layers;
                // the plant layer is not invalidated here.
                c4.Changed += delegate (object sender, EventArgs e)
                {
                    ProPresenter.App.Settings.UseNoSVG = c4.Value;

                    if (propertyPolygon != null)
                        propertyPolygon.Invalidate();
                    if (housePolygon != null)
                        housePolygon.Invalidate();
                    if (paverPolygon != null)
                        paverPolygon.Invalidate();
                    if (edgingPolygon != null)
                        edgingPolygon.Invalidate();

                    ProPresenter.App.Settings.Write();
                };



                options.Add(c1);
                options.Add(c2);
                options.Add(c3);
                options.Add(c4);
				
                Section exitSection = new Section("");

                // The exit button closes the dialog through the captured variable, which is null
                // until the posted callback has run, so a tap before that does nothing; exceptions
                // from Dismiss are ignored.
                ButtonElement b = new ButtonElement("Exit Settings", delegate (object o, EventArgs r)
                {
                    try
                    {
                        if (dialog != null)
                        {
                            if (dialog.IsShowing)
                            {
                                dialog.Dismiss();
                            }
                        }
                    }
                    catch
                    {
                    }
                });

                exitSection.Add(b);



                // The section order added here is the order the rows appear in the list: Scale,
                // Grid Snap, Options, and then the exit button.
                var root = new RootElement("Drawing Settings");
                root.Add(Scale);
                root.Add(GridSnap);
                root.Add(options);
                root.Add(exitSection);

                // The adapter and list are built from the fragment's view context before posting,
                // so da already exists by the time any handler can call NotifyDataSetChanged.
                da = new DialogAdapter(this.View.Context, root);
                lv = new ListView(this.View.Context);
                lv.Adapter = da;

                // Creating the dialog is queued on the view's message loop, so it runs on the UI
                // thread after this method returns and after any pending layout of the view.
                this.View.Post(() =>
                {


                    // A dialog with the full platform theme is given a transparent window
                    // background, so only the semi-opaque grey list shows.
                    dialog = new Android.App.Dialog(this.View.Context, Android.Resource.Style.Theme);
                    dialog.SetTitle("Drawing Settings");
                    dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                    // The window takes the full screen height and three quarters of the width,
                    // truncated to whole pixels; a 1080 pixel wide screen gives an 810 pixel wide
                    // dialog.
                    int nHeight = Resources.DisplayMetrics.HeightPixels;
                    int nWidth = (int)(Resources.DisplayMetrics.WidthPixels * 0.75f);
                    dialog.Window.SetLayout(nWidth, nHeight);
                    lv.SetBackgroundColor(Android.Graphics.Color.Argb(240, 200, 200, 200));
                    dialog.SetContentView(lv);
                    // The window is pinned to the top left corner, leaving the right quarter of
                    // the plan visible beside it.
                    dialog.Window.SetGravity(Android.Views.GravityFlags.Left | Android.Views.GravityFlags.Top);
                    // Touching outside the dialog and the back key both close it, and both raise
                    // the same dismiss event as the exit button.
                    dialog.SetCanceledOnTouchOutside(true);
                    dialog.SetCancelable(true);
                    // The dismiss handler is a local function declared after this line; that is
                    // legal in C#, and it captures the fragment's fields through the enclosing
                    // lambda.
                    dialog.DismissEvent += Dialog_DismissEvent;
                    dialog.Show();

                    void Dialog_DismissEvent(object sender, EventArgs e)
                    {
                        try
                        {
                            // The settings are re-read from storage on close, so the in-memory
                            // flags match what the change handlers last wrote.
                            ProPresenter.App.Settings.Read();
                            // The state reset and redraw are marshalled onto the activity's UI
                            // thread because they touch views and popup windows; exceptions inside
                            // are swallowed, so a failure simply skips the rest of the reset.
                            base.Activity.RunOnUiThread(() =>
                            {
                                try
                                {

                                    // Any drawing, pattern or selection mode that was active
                                    // before the dialog opened is cancelled, so the next touch on
                                    // the plan starts fresh.
                                    nDrawMode = (int)Constants.DrawModes.NONE;
                                    bPatternMode = false;
                                    nSelectIndex = -1;
                                    bSelect = false;

                                    // Each popup that exists loses input focus and is refreshed,
                                    // so no field in it stays in an edit state from before the
                                    // dialog.
                                    if (pop != null)
                                    {
                                        pop.ContentView.ClearFocus();
                                        pop.Update();

                                    }

                                    if (popPlant != null)
                                    {
                                        popPlant.ContentView.ClearFocus();
                                        popPlant.Update();
                                    }

                                    // The help bar text is refreshed to match the reset draw mode.
                                    MainActivity.SetHelpPlanViewBar();

                                    // Each polygon layer is redrawn only when both the view and
                                    // its point list exist and the list has at least one point; an
                                    // empty layer is left as it is.
                                    if ((propertyPolygon != null) && (propertyPoints != null))
                                        if (propertyPoints.Count > 0)
                                            propertyPolygon.Invalidate();

                                    if ((housePolygon != null) && (housePoints != null))
                                        if (housePoints.Count > 0)
                                            housePolygon.Invalidate();

                                    if ((paverPolygon != null) && (paverPoints != null))
                                        if (paverPoints.Count > 0)
                                            paverPolygon.Invalidate();

                                    if ((edgingPolygon != null) && (edgingPoints != null))
                                        if (edgingPoints.Count > 0)
                                            edgingPolygon.Invalidate();

                                    // The plant layer is redrawn whenever it exists, since the
                                    // scale handlers may have cleared its symbol cache.
                                    if (plantPolygon != null)
                                        plantPolygon.Invalidate();

                                    // A short toast confirms the close, using the fragment's view
                                    // context.
                                    Android.Widget.Toast.MakeText(this.View.Context, "Settings dialog dismissed", ToastLength.Short).Show();
                                }
                                catch
                                {
                                }

                            });

                        }
                        catch
                        {
                        }

                    }

                });


            }
            catch
            {

            }

        }
    }
}

/*
 * Builds the plan view's two symbol dialogs and the helpers that hide, dismiss or dispose them.
 * PlantDatabaseDialog first refreshes trial status, then lists each plant object from dbArray with
 * its symbol icon. Tapping an entry either shows a subscription notice while in trial or, after a
 * short delay, awaits AsyncSelectSymbolDialog. SelectSymbolDialog lists the app's raw resources
 * filtered by category and, on tap, replaces the object's symbol through ObjectFinder before
 * calling ElementOnSelected. Both dialogs are held in the fields plantDBDialog and
 * SelectSymDialog, so the other methods here can reuse or tear them down; SolidShadow supplies a
 * drag shadow drawn over a solid rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

using MonoCross;
using MonoCross.Navigation;

using Java.Util;
using Java.Lang;
using Java.IO;

using Plugin.InAppBilling;

using Xamarin.Essentials;
using XamSvg;

using ProPresenter;
using MonoCross.Droid;

using Android.Dialog;
using static Android.Provider.MediaStore;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<ProPresenter.InteractivePlan>
    {
        /// <summary>
        /// Shows the plant symbol list, reusing a held dialog when there is one; the list is only
        /// rebuilt after DisposePlantDatabaseDialog or a failed build has cleared plantDBDialog.
        /// </summary>
        void PlantDatabaseDialog()
        {
            try
            {
                // A dialog that is already visible is left alone, so repeated taps don't stack
                // dialogs.
                if (plantDBDialog != null && plantDBDialog.IsShowing)
                {
                    return;
                }
                // A hidden or dismissed dialog is shown again as it is, so its rows reflect
                // dbArray and trial state from when it was built, not any later change.
                if (plantDBDialog != null && !plantDBDialog.IsShowing)
                {
                    plantDBDialog.Show();
                    return;
                }

                // Trial state is rechecked on each fresh build because bCancelSymbol below depends
                // on it; Settings.Read is called first so a value written elsewhere is seen.
                if (ProPresenter.App.bIsInTrial)
                {
                    #region check trial status
                    ProPresenter.App.Settings.Read();
                    if (ProPresenter.App.Settings.IsInTrial)
                    {
                        //check activation
                        try
                        {
                            // The regular license check runs before the emergency one, and either
                            // success clears both the in-memory flag and the stored setting, which
                            // Write persists. Exceptions from the checks are swallowed, so the
                            // dialog still opens in trial mode.
                            if (MainActivity.CheckLicense())
                            {
                                ProPresenter.App.bIsInTrial = false;
                                ProPresenter.App.Settings.IsInTrial = false;
                                ProPresenter.App.Settings.Write();
                            }
                            else
                            {
                                if (MainActivity.CheckEmergencyLicense(true))
                                {
                                    ProPresenter.App.bIsInTrial = false;
                                    ProPresenter.App.Settings.IsInTrial = false;
                                    ProPresenter.App.Settings.Write();
                                }
                            }
                        }
                        catch { }
                    }
                    // Only reached while still in trial with a company setting stored; a match
                    // with App.sMagicPassword also clears trial and is written back.
                    if (ProPresenter.App.bIsInTrial && !string.IsNullOrEmpty(ProPresenter.App.Settings.Company))
                    {
                        if (ProPresenter.App.Settings.Company == ProPresenter.App.sMagicPassword)
                        {
                            ProPresenter.App.bIsInTrial = false;
                            ProPresenter.App.Settings.IsInTrial = false;
                            ProPresenter.App.Settings.Write();
                        }
                    }
                    #endregion
                }

                // create potential list contents
                RootElement root = null;

                plantDBDialog = null;
                DialogAdapter adapter = null;

                // Each entry's click handler captures this value, so the trial decision is fixed
                // when the list is built rather than when an entry is tapped.
                bool bCancelSymbol = false;
                if(ProPresenter.App.bIsInTrial)
                    bCancelSymbol = true;

                Section section = new Section("Symbols Assigned To Plants\nSelect Plant from list to Change Symbol");
                // A null dbArray or one with no symbols ends the method with a toast and no
                // dialog. The loop indexes SymbolID, Type, SymbolName, Category and SubCategory by
                // the ObjectID position, so those lists must be at least as long as ObjectID.
                if (dbArray != null && dbArray.SymbolID.Count > 0)
                {
                    try
                    {
                        List<int> symbolsaddedtolist = new List<int>();
                        //add array items to dialog
                        for (int i = 0; i < dbArray.ObjectID.Count; i++)
                        {
                            bool isTextTiny = false;
                            // The icon falls through three steps: the object's own symbol when its
                            // ID is positive, then a default for its category, then the tree
                            // default. For example, a perennial with SymbolID 0 skips the first
                            // lookup and gets default_flower at 60 by 60.
                            Bitmap bmp = null;
                            // Use the SVG symbol as default small icon
                            if (dbArray.SymbolID[i] > 0)
                            {
                                bmp = SvgFactory.GetBitmap(this.View.Context.Resources, dbArray.SymbolID[i], 60, 60, out isTextTiny, null);
                            }

                            if (bmp == null)
                            {
                                // Categories other than trees, tall shrubs and perennials match
                                // nothing here and drop to the tree default below.
                                if (dbArray.Type[i] == (int)CategoryID.trees)
                                    bmp = SvgFactory.GetBitmap(this.View.Context.Resources, Resource.Raw.default_tree, 60, 60, out isTextTiny, null);
                                else if (dbArray.Type[i] == (int)CategoryID.tall_shrubs)
                                    bmp = SvgFactory.GetBitmap(this.View.Context.Resources, Resource.Raw.default_shrub, 60, 60, out isTextTiny, null);
                                else if (dbArray.Type[i] == (int)CategoryID.perennials)
                                    bmp = SvgFactory.GetBitmap(this.View.Context.Resources, Resource.Raw.default_flower, 60, 60, out isTextTiny, null);
                            }
                            if (bmp == null)
                                bmp = SvgFactory.GetBitmap(this.View.Context.Resources, Resource.Raw.default_tree, 60, 60, out isTextTiny, null);

                            // The arrow bitmap is decoded again for each row.
                            Bitmap bmpArrow = BitmapFactory.DecodeResource(this.View.Context.Resources, Resource.Drawable.arrow);

                            ImageStringAccessoryElement el = new ImageStringAccessoryElement(
                                bmp
                                , bmpArrow
                                );
                            el.FontSizeLarge = 16;
                            el.FontSizeSmall = 12;
                            el.TextTop = dbArray.SymbolName[i];
                            el.TextBottom = dbArray.Category[i] + " , " + dbArray.SubCategory[i];
                            // nIndex carries the object ID and nCategoryID the category into the
                            // click handler, which passes them with the symbol name to
                            // AsyncSelectSymbolDialog.
                            el.nIndex = dbArray.ObjectID[i];
                            el.Tag = dbArray.SymbolID[i];
                            el.sCategory = dbArray.Category[i];
                            el.nCategoryID = dbArray.Type[i];
                            el.Click += delegate
                            {
                                // In trial, a tap only explains the restriction; the Purchase
                                // button dismisses the plant list before starting billing, and OK
                                // just closes the notice.
                                if (bCancelSymbol)
                                {
                                    string sMsg = "Changing the default symbols of a plan is only available after purchasing a subscription.  Once a subscription is purchased you will be able to create, open, save, share and change symbols in plans.";
                                    AlertDialog.Builder builder = new AlertDialog.Builder(this.View.Context);
                                    builder.SetPositiveButton("OK", (sender2, e2) =>
                                    {
                                    });

                                    builder.SetNegativeButton("Purchase", (sender3, e3) =>
                                    {
                                        plantDBDialog.Dismiss();
                                        MainActivity.CheckBilling(true, this.View);
                                    });

                                    builder.SetTitle("PRO Landscape Contractor");
                                    builder.SetMessage(sMsg);
                                    builder.SetCancelable(true);
                                    builder.Create().Show();
                                    return;
                                }
                                // select symbol dialog
                                nSymbolChangeID = -1;

                                // nSymbolChangeID has just been reset to -1 so no earlier choice
                                // lingers; SelectSymbolDialog sets it again when a symbol is
                                // tapped.
                                this.Activity.RunOnUiThread(() =>
                                {
                                    Toast.MakeText(this.View.Context, "Opening Select A Symbol Dialog, please wait...", ToastLength.Long).Show();
                                });

                                // The picker is awaited 500 ms later on the view's queue, which
                                // gives the toast time to appear first. el is declared inside the
                                // loop, so each handler uses its own row's values.
                                this.View.PostDelayed(async () =>
                                {
                                    await AsyncSelectSymbolDialog(el.TextTop, el.nIndex, el.nCategoryID);
                                }, 500);
                            };
                            section.Add(el);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        string s = ex.Message;
                    }
                }
                else
                {
                    // inform the user?
                    Toast.MakeText(this.View.Context, "No Plant Objects Found To Change Symbol.\nGo to the design view and add objects to your Favorties.", ToastLength.Short).Show();
                    return;
                }

                // The Exit row is in its own untitled section added ahead of the plant list, so it
                // appears at the top.
                Section exitSection = new Section("");
                StringElement element = new StringElement("Exit", Resource.Layout.dialogcenter);
                element.FontSize = 28;
                element.FontColor = Color.Blue;
                element.bCenter = true;
                // Exit only dismisses and keeps the reference, so the next call finds the dialog
                // not showing and shows the same instance instead of rebuilding it.
                element.Click += delegate
                {
                    try
                    {
                        if (plantDBDialog != null)
                            plantDBDialog.Dismiss();
                    }
                    catch { }
                };
                exitSection.Add(element);

                root = new RootElement("Plant Symbols");
                {
                    root.Add(exitSection);
                    root.Add(section);
                }
                // DialogAdapter turns the root's sections into rows for a plain ListView, which
                // becomes the dialog's whole content.
                adapter = new DialogAdapter(this.View.Context, root, null);
                ListView m_list = new ListView(this.View.Context);
                m_list.Adapter = adapter;

                plantDBDialog = new Dialog(this.View.Context, Resource.Style.plcdialog);
                plantDBDialog.SetTitle("Plant Symbols");
                {
                    plantDBDialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.LightGray));

                    // The dialog takes half the screen width and the full height, pinned top-left;
                    // on a 1920 by 1200 pixel display it is 960 by 1200.
                    int nScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels * 0.5f);
                    int nScreenHeight = Resources.DisplayMetrics.HeightPixels;
                    plantDBDialog.Window.SetLayout(nScreenWidth, nScreenHeight);
                    plantDBDialog.SetContentView(m_list);
                    plantDBDialog.Window.SetGravity(GravityFlags.Top | GravityFlags.Left);

                    plantDBDialog.SetCanceledOnTouchOutside(true);
                    plantDBDialog.SetCancelable(true); //dialog box canceled on back key press
                    plantDBDialog.Show();
                }
            }
            catch
            {
                // Any failure clears plantDBDialog, so the next call starts a fresh build instead
                // of reusing a partly built dialog.
                plantDBDialog = null;
                Toast.MakeText(this.View.Context, "Can't Open Plant Database Dialog", ToastLength.Long).Show();
            }
        }
        
        /// <summary>
        /// Lists candidate symbols from the app's raw resources for one object and swaps the
        /// object's symbol when one is tapped. nType decides which resource names qualify; with a
        /// negative nObjectID a tap only records nSymbolChangeID and changes no object.
        /// </summary>
        public void SelectSymbolDialog(string sSymbol, int nObjectID, int nType = (int)CategoryID.trees)
        {
            try
            {
                // Get all the raw resources from the app
                int[] ids = typeof(Resource.Raw).GetFields().Where(f => f.IsLiteral).Select(f => (int)f.GetRawConstantValue()).ToArray();
                // ids and names are paired by position. sName stays empty when names has no entry
                // at an index, and an empty name fails each category filter below.
                string[] names = typeof(Resource.Raw).GetFields().Select(f => f.Name).ToArray();

                // Any earlier picker is hidden, dismissed and disposed first, so at most one is
                // held at a time.
                if (SelectSymDialog != null)
                {
                    SelectSymDialog.Hide();
                    SelectSymDialog.Dismiss();
                    SelectSymDialog.Dispose();
                    SelectSymDialog = null;
                }

                // create potential list contents
                Section section = new Section("Select Symbol For: " + sSymbol);
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        try
                        {
                            bool isTextTiny = false;
                            int nRid = ids[i];
                            string sName = string.Empty;

                            if (i < names.Length)
                                sName = names[i];

                            // Names are filtered by substring: trees need "_1", tall shrubs "_2"
                            // and perennials "_3", while any other nType keeps every resource. A
                            // name containing both "_1" and "_2" would appear for both trees and
                            // shrubs.
                            if (nType == (int)CategoryID.trees)
                            {
                                if (sName.Contains("_1") == false)
                                    continue;
                            }
                            if (nType == (int)CategoryID.tall_shrubs)
                            {
                                if (sName.Contains("_2") == false)
                                    continue;
                            }
                            if (nType == (int)CategoryID.perennials)
                            {
                                if (sName.Contains("_3") == false)
                                    continue;
                            }

                            // Resources that don't render to a bitmap are skipped. An exception on
                            // one item is caught inside the loop, so the remaining resources are
                            // still listed.
                            Bitmap bmp = SvgFactory.GetBitmap(this.View.Context.Resources, nRid, 60, 60, out isTextTiny, null);

                            if (bmp != null)
                            {
                                SymbolElement element = new SymbolElement(bmp);
                                element.Click += delegate
                                {
                                    // nRid is a loop-local copy, so each row's handler records its
                                    // own resource ID.
                                    nSymbolChangeID = nRid;

                                    if (nObjectID >= 0)
                                    {
                                        // The new symbol is created only when deleting the old one
                                        // succeeds; otherwise the object is unchanged and
                                        // ElementOnSelected isn't called, though nSymbolChangeID
                                        // is already set.
                                        if (ProPresenter.ObjectFinder.Instance.DeleteSymbol(nObjectID))
                                        {
                                            ProPresenter.ObjectFinder.Instance.CreateSymbol(nObjectID, nSymbolChangeID);
                                            // the drawn plants and the gallery's symbols take the new symbol
                                            ElementOnSelected(element);
                                        }
                                    }
                                };
                                // On these rows Tag holds the object ID and nIndex the resource
                                // ID, the reverse of how the plant list uses nIndex.
                                element.Tag = nObjectID;
                                element.nIndex = nRid;
                                element.FontSizeLarge = 16;
                                element.FontSizeSmall = 14;

                                // The label defaults to "Tree: ", so any nType other than tall
                                // shrubs or perennials is labelled as a tree.
                                string sTypeLabel = "Tree: ";
                                if (nType == (int)CategoryID.tall_shrubs)
                                    sTypeLabel = "Shrub: ";
                                if (nType == (int)CategoryID.perennials)
                                    sTypeLabel = "Flower: ";

                                element.TextTop = sTypeLabel + sName;
                                element.sName = sName;

                                section.Add(element);
                            }
                        }
                        catch { }
                    }
                }

                Section exitSection = new Section("");
                StringElement exitElement = new StringElement("Exit", Resource.Layout.dialogcenter);
                exitElement.FontSize = 28;
                exitElement.FontColor = Color.Blue;
                exitElement.bCenter = true;
                // The named Exit handler hides and dismisses but keeps the reference; the teardown
                // at the top of the next call then disposes it.
                exitElement.Click += OnSelectSymbolExitClick;
                exitSection.Add(exitElement);

                RootElement root = new RootElement("Objects");
                {
                    root.Add(exitSection);
                    root.Add(section);
                }

                DialogAdapter adapter = new DialogAdapter(this.View.Context, root, null);
                ListView lv = new ListView(this.View.Context);
                lv.Adapter = adapter;

                // The dialog is created and shown in a callback posted to the view's queue, so
                // this method returns before the dialog exists and SelectSymDialog stays at null
                // until the post runs.
                this.View.Post(() =>
                {
                    SelectSymDialog = new Dialog(this.View.Context, Resource.Style.plcdialog);
                    SelectSymDialog.SetContentView(lv);
                    SelectSymDialog.SetCanceledOnTouchOutside(true);
                    SelectSymDialog.SetCancelable(true);
                    SelectSymDialog.Show();
                });
            }
            catch
            {
                Toast.MakeText(this.View.Context, "Couldn't open symbol change dialog", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Returns the popover field, which is null when no popover is held.
        /// </summary>
        public PlanPopoverExpandableListView GetPELV()
        {
            if (popover != null)
                return popover;
            return null;
        }

        public static int nPopWidth = 1;
        public static int nPopHeight = 1;
        public static int nPopY = 1;

        /// <summary>
        /// Hides without dismissing, so PlantDatabaseDialog can show the same instance again later.
        /// </summary>
        void HidePlantDatabaseDialog()
        {
            if (plantDBDialog != null)
            {
                plantDBDialog.Hide();
            }
        }

        /// <summary>
        /// Full teardown; clearing the field makes the next PlantDatabaseDialog call rebuild the
        /// list from current dbArray and trial state.
        /// </summary>
        void DisposePlantDatabaseDialog()
        {
            if (plantDBDialog != null)
            {
                plantDBDialog.Hide();
                plantDBDialog.Dismiss();
                plantDBDialog.Dispose();
                plantDBDialog = null;
            }
        }

        /// <summary>
        /// Has the same effect as HidePlantDatabaseDialog; the dialog stays held for reuse.
        /// </summary>
        void OnPlantDatabaseDialogCancel()
        {
            if (plantDBDialog != null)
            {
                plantDBDialog.Hide();
            }
        }

        /// <summary>
        /// Unlike OnSelectSymbolDialogDismiss, this keeps the reference and doesn't dispose the
        /// dialog.
        /// </summary>
        void CloseSelectSymbolDialog()
        {
            if (SelectSymDialog != null)
            {
                SelectSymDialog.Hide();
                SelectSymDialog.Dismiss();
            }
        }

        /// <summary>
        /// The hide and dismiss run on the UI thread, and exceptions from either the posting or the
        /// dialog calls are swallowed.
        /// </summary>
        void OnSelectSymbolExitClick(object sender, EventArgs e)
        {
            try
            {
                this.Activity.RunOnUiThread(() =>
                {
                    try
                    {
                        if (SelectSymDialog != null)
                        {
                            SelectSymDialog.Hide();
                            SelectSymDialog.Dismiss();
                        }
                    }
                    catch { }
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Full teardown of the picker; with the field cleared, the teardown at the top of
        /// SelectSymbolDialog is skipped on its next call.
        /// </summary>
        void OnSelectSymbolDialogDismiss(object sender, EventArgs e)
        {
            try
            {
                if (SelectSymDialog != null)
                {
                    SelectSymDialog.Hide();
                    SelectSymDialog.Dismiss();
                    SelectSymDialog.Dispose();
                    SelectSymDialog = null;
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Drag shadow that fills a rectangle the size of the view with one color and then draws
        /// the view over it, so transparent parts of the view show that color.
        /// </summary>
        public class SolidShadow : View.DragShadowBuilder
        {
            private readonly float width;
            private readonly float height;
            private readonly Paint paint;

            /// <summary>
            /// The size is captured once here, so later layout changes to the view don't resize the
            /// rectangle.
            /// </summary>
            public SolidShadow(View view, Color color) : base(view)
            {
                width = view.Width;
                height = view.Height;

                paint = new Paint();
                paint.Color = color;
                paint.SetStyle(Paint.Style.Fill);
            }

            public override void OnDrawShadow(Canvas canvas)
            {
                // The base drawing comes first; the filled rectangle then covers it, and View.Draw
                // repaints the view on top of the fill.
                base.OnDrawShadow(canvas);

                canvas.DrawRect(0, 0, width, height, paint);
                View.Draw(canvas);
            }
        }
    }
}

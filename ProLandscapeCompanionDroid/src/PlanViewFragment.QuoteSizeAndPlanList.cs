/*
 * Nested helpers of the plan view fragment drive its pop-up editors: changing an object's size in
 * the quote, editing the edging price, and the plan list used to open, delete or start plans. Each
 * helper has no state of its own for the quote. It reads and writes the fragment's fields (the
 * selected element e, the count, price and line strings, the quote total), so whatever one helper
 * changes is what the next handler and the proposal list see. For the size edit, the fragment must
 * set e, size, sSaveSize and dialog2 before ShowSizeDialog runs, and the entry's Changed event
 * feeds Size_Changed until Change_Click or Cancel_Click closes the dialog. The plan list works
 * through PlanListDialog.bDeletePlan: the two checkbox handlers set this mode, and PlanFileElement
 * reads it on each row click to choose between opening and deleting a plan file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
using Android.Provider;
using Android.Hardware;
using Android.Text;
using Android.Text.Format;
using Android.Util;

using MonoCross.Droid;
using MonoCross.Utilities;

using Xamarin.Essentials;

using Android.Dialog;

using ProPresenter;
using Environment = System.Environment;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        /// <summary>
        /// Handles one size edit for the quote element held in fragment.e, passing every read and
        /// write through to the fragment's own fields.
        /// </summary>
        private sealed class QuoteSizeEditor
        {
            internal PlanViewFragment fragment;   // the fragment whose quote state this editor changes
            /// <summary>
            /// List view that ShowSizeDialog sets as the content of dialog2.
            /// </summary>
            ListView lv2;
            /// <summary>
            /// These properties forward to fragment fields, so the editor keeps no copies and a
            /// change made here is at once visible to the fragment. sSaveSize is read-only here
            /// because the editor only restores it and never records it.
            /// </summary>
            Dialog dialog2 => fragment.dialog2;
            EntryElement size => fragment.size;
            string sSaveSize => fragment.sSaveSize;
            string sEditSize { get => fragment.sEditSize; set => fragment.sEditSize = value; }

            /// <summary>
            /// Runs on each change of the size entry. It copies the new text into e.sSize and
            /// rebuilds the element's bottom and right texts from the fragment's count and the
            /// element's price.
            /// </summary>
            internal void Size_Changed(object sender6, EventArgs e6)
            {
                try
                {
                    bool bChanged = true;
                    sEditSize = size.Value;
                    // A blank or whitespace-only entry is not accepted. The field is refilled with
                    // the element's current size and bChanged stops the rebuild below, so e.sSize
                    // never becomes empty through this path.
                    if (string.IsNullOrEmpty(sEditSize) || string.IsNullOrWhiteSpace(sEditSize))
                    {
                        size.Value = fragment.e.sSize;
                        bChanged = false;
                    }
                    if (!string.IsNullOrWhiteSpace(sEditSize))
                    {
                        if (!string.IsNullOrEmpty(sEditSize) && bChanged)
                        {
                            // Worked example with an en-US culture: e.nCount 3, e.sPrice "4.5" and
                            // size "12 in" give sLine1 "3 - $4.50 12 in". The "C" format follows
                            // the current culture, so symbol and decimals can differ on other
                            // devices.
                            string sSize = size.Value;
                            fragment.sCount = string.Format("{0}", fragment.e.nCount);
                            fragment.sSize = fragment.e.sSize = sSize;
                            fragment.sPrice = fragment.e.sPrice;
                            fragment.sName = fragment.e.sName;
                            fragment.sLine1 = fragment.sCount + " - ";
                            fragment.nCurrency = Convert.ToDouble(fragment.sPrice);
                            fragment.sCurrency = string.Format("{0:C}", fragment.nCurrency);
                            fragment.sLine1 = fragment.sLine1 + fragment.sCurrency + " " + fragment.sSize;
                            // The right-hand total multiplies the fragment's nCount by the price.
                            // For example, 3 times 4.5 gives 13.5, shown as "$13.50".
                            fragment.fTotal = fragment.nCount * Convert.ToDouble(fragment.sPrice);
                            fragment.sLine2 = string.Format("{0:C}", fragment.fTotal);
                            fragment.e.TextBottom = fragment.sLine1;
                            fragment.e.TextRight = fragment.sLine2;
                            fragment.sLine2 = string.Format("{0:C}", fragment.fTotal);
                            // The new size is also recorded per object, indexed by the element's
                            // nIndex, so asObjectSize must have an entry at that index.
                            if (!string.IsNullOrEmpty(fragment.sSize))
                            {
                                fragment.asObjectSize[fragment.e.nIndex] = fragment.sSize;
                            }
                        }
                    }
                }
                catch (Exception size_e)
                {
                    string sTempMsg = size_e.Message;
                }
            }

            /// <summary>
            /// Commits the edited size. Size_Changed has already written it into e.sSize, and this
            /// passes it with the object id at the same index to ObjectFinder.EditSize.
            /// </summary>
            internal void Change_Click(object o, EventArgs evt)
            {
                try
                {
                    if (!string.IsNullOrEmpty(fragment.e.sSize))
                    {
                        // If EditSize or the index lookup throws, the empty catch skips the
                        // Dismiss below, so the dialog stays open.
                        ProPresenter.ObjectFinder.Instance.EditSize(fragment.aiObjectID[fragment.e.nIndex], "", fragment.e.sSize);
                    }
                    if (dialog2 != null)
                    {
                        dialog2.Dismiss();
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// Undoes the edit by restoring the size saved before the dialog opened. Only the
            /// bottom text is rebuilt; the right-hand total keeps whatever Size_Changed last wrote.
            /// </summary>
            internal void Cancel_Click(object o, EventArgs evt)
            {
                try
                {
                    // With no saved size, nothing is restored and the method only closes the
                    // dialog.
                    if (!string.IsNullOrEmpty(sSaveSize))
                    {
                        fragment.e.sSize = sSaveSize;
                        size.Value = fragment.e.sSize;
                        fragment.sCount = string.Format("{0}", fragment.e.nCount);
                        fragment.sLine1 = fragment.sCount + " - ";
                        // The line is rebuilt in the same "count - price size" shape as in
                        // Size_Changed. A non-numeric price throws here and leaves e.sSize and the
                        // entry already reverted.
                        fragment.nCurrency = Convert.ToDouble(fragment.e.sPrice);
                        fragment.sCurrency = string.Format("{0:C}", fragment.nCurrency);
                        fragment.sLine1 = fragment.sLine1 + fragment.sCurrency + " " + fragment.e.sSize;
                        // The per-object size is written only when the fragment's sSize is not
                        // empty, and the value written is the restored size.
                        if (!string.IsNullOrEmpty(fragment.sSize))
                        {
                            fragment.asObjectSize[fragment.e.nIndex] = fragment.e.sSize;
                        }
                        fragment.e.TextBottom = fragment.sLine1;
                        dialog2.Dismiss();
                    }
                }
                catch
                {
                    // The dialog is dismissed on the error path and again after the try block, so
                    // it closes whichever branch ran.
                    if (dialog2 != null)
                    {
                        dialog2.Dismiss();
                    }
                }
                if (dialog2 != null)
                {
                    dialog2.Dismiss();
                }
            }

            /// <summary>
            /// Sizes, places and shows dialog2 with lv2 as its content. When the dialog closes, the
            /// proposal list is refreshed so it shows any changed size text.
            /// </summary>
            internal void ShowSizeDialog()
            {
                try
                {
                    dialog2.SetTitle("Change Size - " + fragment.e.TextTop);
                    dialog2.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                    // Height rule shared with the other dialogs in this file: a screen under 750
                    // px tall gets half of nDHeight, a taller one a third, and a taller one with
                    // density above 2 gets half again. For example, 1920 px at density 3 gives
                    // nDHeight/2, 1280 px at density 2 gives nDHeight/3, and exactly 750 px gives
                    // a third.
                    int nHeight = fragment.Resources.DisplayMetrics.HeightPixels;
                    if (nHeight < 750)
                    {
                        nHeight = fragment.nDHeight / 2;
                    }
                    else
                    {
                        nHeight = fragment.nDHeight / 3;
                    }
                    if (fragment.Resources.DisplayMetrics.HeightPixels > 750 && fragment.Resources.DisplayMetrics.Density > 2f)
                    {
                        nHeight = fragment.nDHeight / 2;
                    }
                    // Width is the fragment's nDWidth; the height comes from the rule above.
                    dialog2.Window.SetLayout(fragment.nDWidth, nHeight);
                    lv2.SetBackgroundColor(Android.Graphics.Color.Argb(235, 200, 200, 200));
                    dialog2.SetContentView(lv2);
                    // Anchored to the right edge and centered vertically. A touch outside or the
                    // back key closes it, and either way the dismiss handler below runs.
                    dialog2.Window.SetGravity(GravityFlags.CenterVertical | GravityFlags.Right);
                    dialog2.SetCanceledOnTouchOutside(true);
                    dialog2.SetCancelable(true);
                    dialog2.Show();
                    dialog2.DismissEvent += (object sender7, EventArgs e7) =>
                    {
                        try
                        {
                            // Only an adapter whose exact runtime type is DialogAdapter is
                            // notified; a subclass fails the typeof comparison and is skipped.
                            if (fragment.proposalList != null && fragment.proposalList.Adapter != null &&
                                typeof(DialogAdapter) == fragment.proposalList.Adapter.GetType())
                            {
                                ((DialogAdapter)fragment.proposalList.Adapter).NotifyDataSetChanged();
                            }
                        }
                        catch
                        {
                        }
                    };
                }
                catch (Exception size_e)
                {
                    string sTempMsg = size_e.Message;
                }
            }
        }

        /// <summary>
        /// Backs the edging row of the quote. Clicking it opens a small menu, then a price editor
        /// that stores the new edging price in the app settings and recomputes the row and the
        /// quote total.
        /// </summary>
        private sealed class EdgingPriceItem
        {
            /// <summary>
            /// The row element whose texts and sPrice this item updates.
            /// </summary>
            public ImageStringElement e;
            public string sLine1;
            public string sLine2;
            /// <summary>
            /// Scratch total reused in the recomputation; it ends each pass holding the last
            /// object's count times price.
            /// </summary>
            public double fTotal;
            /// <summary>
            /// The owning fragment, which supplies the view context, the object lists and the total
            /// text view.
            /// </summary>
            public PlanViewFragment quote;

            /// <summary>
            /// Shows a two-entry menu. Choosing "Edit Edging Price" builds the price dialog, and
            /// choosing either entry closes the menu.
            /// </summary>
            internal void Element_Click(object sender0, EventArgs e0)
            {
                Dialog editdialog = new Dialog(quote.View.Context, Android.Resource.Style.Theme);
                ListView lv = new ListView(quote.View.Context);
                string[] asItems = new string[] { "Edit Edging Price", "Cancel" };
                ArrayAdapter<string> adapter = new ArrayAdapter<string>(quote.View.Context,
                    Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1, asItems);
                lv.Adapter = adapter;
                // Both cases reach the Dismiss after the switch, so the menu always closes. For
                // case 0 the price dialog is only set up later through View.Post, after this
                // handler returns.
                lv.ItemClick += (object sender1, AdapterView.ItemClickEventArgs e1) =>
                {
                    try
                    {
                        switch (e1.Position)
                        {
                            case 0:
                                // The price entry starts empty with the current price as its hint.
                                // sSavePrice keeps the price from before the edit for Cancel.
                                Dialog dialog1 = new Dialog(quote.View.Context, Resource.Style.Dialog);
                                string sEditPrice = string.Empty;
                                Section priceSection = new Section();
                                EntryElement price = new EntryElement("Price:", sEditPrice, 17);
                                price.KeyboardType = UIKeyboardType.NumbersAndPunctuation;
                                price.Hint = e.sPrice;
                                string sSavePrice = e.sPrice;
                                bool bChanged = false;
                                priceSection.Add(price);
                                Section buttonSection = new Section();
                                // Tracks the typed value. bChanged is true only after a non-blank
                                // edit, and a blank entry is refilled with the element's price and
                                // counts as no change.
                                price.Changed += (object sender4, EventArgs e4) =>
                                {
                                    if (e != null && e.sPrice != null)
                                    {
                                        try
                                        {
                                            bChanged = true;
                                            sEditPrice = price.Value;
                                            if (string.IsNullOrEmpty(sEditPrice) || string.IsNullOrWhiteSpace(sEditPrice))
                                            {
                                                price.Value = e.sPrice;
                                                bChanged = false;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                };
                                // Applies the typed price only if the entry changed and is not
                                // blank; otherwise the dialog just closes.
                                ButtonElement change = new ButtonElement("Change", new EventHandler((object o, EventArgs evt) =>
                                {
                                    try
                                    {
                                        // The Dismiss below sits inside this check, so it runs
                                        // only when the element and its price exist.
                                        if (e != null && e.sPrice != null)
                                        {
                                            try
                                            {
                                                if (!string.IsNullOrWhiteSpace(sEditPrice))
                                                {
                                                    if (!string.IsNullOrEmpty(sEditPrice) && bChanged)
                                                    {
                                                        string sPrice = price.Value;
                                                        double fPrice = Convert.ToDouble(sPrice);
                                                        // "0.##" keeps at most two decimals and drops trailing
                                                        // zeros. For example, 12.345 becomes "12.35", 12.50
                                                        // becomes "12.5", 12 becomes "12", 0.5 becomes "0.5"
                                                        // and 0 becomes "0". The rounded string is what is
                                                        // stored and shown.
                                                        sPrice = string.Format("{0:0.##}", fPrice);
                                                        quote.sPrice = sPrice;
                                                        // The rounded price is written to the app settings
                                                        // and persisted at once, before the totals are
                                                        // recomputed.
                                                        ProPresenter.App.Settings.EdgingPrice = quote.sPrice;
                                                        ProPresenter.App.Settings.Write();
                                                        double fEdgingTotal = 0d;
                                                        // GetEdgingTotal returns the row's bottom text and,
                                                        // through the out parameter, the edging amount used
                                                        // for both the right text and the quote total.
                                                        sLine1 = quote.GetEdgingTotal(out fEdgingTotal);
                                                        sLine2 = string.Format("{0:C}", fEdgingTotal);
                                                        e.TextBottom = sLine1;
                                                        e.TextRight = sLine2;
                                                        sLine2 = string.Format("{0:C}", fTotal);
                                                        e.sPrice = sPrice;
                                                        quote.fQuoteTotal = 0d;
                                                        fTotal = 0d;
                                                        string sQuoteTotal;
                                                        // The quote total is rebuilt from scratch by summing
                                                        // count times price for each object index present in
                                                        // both lists. A longer count list has its extra
                                                        // entries skipped. Example: counts [2, 3] and prices
                                                        // [10, 4.5] give 20 + 13.5 = 33.5, and an edging
                                                        // total of 12 makes 45.5, shown as "$45.50".
                                                        if (quote.aiObjectCount != null && quote.aiObjectCount.Count > 0)
                                                        {
                                                            for (int n = 0; n < quote.aiObjectCount.Count; n++)
                                                            {
                                                                if (quote.aiObjectPrice != null && n < quote.aiObjectPrice.Count)
                                                                {
                                                                    fTotal = quote.aiObjectCount[n] * quote.aiObjectPrice[n];
                                                                    quote.fQuoteTotal = quote.fQuoteTotal + fTotal;
                                                                }
                                                            }
                                                        }
                                                        quote.fQuoteTotal = quote.fQuoteTotal + fEdgingTotal;
                                                        sQuoteTotal = string.Format("{0:C}", quote.fQuoteTotal);
                                                        // The quote title is read again from the quotefor
                                                        // entry each time, so the summary shows its current
                                                        // text.
                                                        quote.sQuoteTitle = quote.quotefor.Value;
                                                        quote.tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + quote.sQuoteTitle +
                                                            Environment.NewLine + Environment.NewLine + "Total: " + sQuoteTotal;
                                                        quote.tvQuoteTotal.Invalidate();
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            if (dialog1 != null)
                                            {
                                                dialog1.Dismiss();
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }));
                                // Cancel puts back the price saved when the dialog opened. The
                                // settings write and the recomputation run only if the fragment's
                                // price differs from it; in every case the dialog closes.
                                ButtonElement cancel = new ButtonElement("Cancel", new EventHandler((object o, EventArgs evt) =>
                                {
                                    try
                                    {
                                        if (!string.IsNullOrWhiteSpace(sSavePrice))
                                        {
                                            if (quote.sPrice != sSavePrice)
                                            {
                                                quote.sPrice = sSavePrice;
                                                ProPresenter.App.Settings.EdgingPrice = quote.sPrice;
                                                ProPresenter.App.Settings.Write();
                                                double fEdgingTotal = 0d;
                                                sLine1 = quote.GetEdgingTotal(out fEdgingTotal);
                                                sLine2 = string.Format("{0:C}", fEdgingTotal);
                                                e.TextBottom = sLine1;
                                                e.TextRight = sLine2;
                                                sLine2 = string.Format("{0:C}", fTotal);
                                                e.sPrice = sSavePrice;
                                                quote.fQuoteTotal = 0d;
                                                fTotal = 0d;
                                                string sQuoteTotal;
                                                if (quote.aiObjectCount != null && quote.aiObjectCount.Count > 0)
                                                {
                                                    for (int n = 0; n < quote.aiObjectCount.Count; n++)
                                                    {
                                                        if (quote.aiObjectPrice != null && n < quote.aiObjectPrice.Count)
                                                        {
                                                            // Same summation as in Change: matching count and
                                                            // price pairs, plus the edging total from
                                                            // GetEdgingTotal.
                                                            fTotal = quote.aiObjectCount[n] * quote.aiObjectPrice[n];
                                                            quote.fQuoteTotal = quote.fQuoteTotal + fTotal;
                                                        }
                                                    }
                                                }
                                                quote.fQuoteTotal = quote.fQuoteTotal + fEdgingTotal;
                                                sQuoteTotal = string.Format("{0:C}", quote.fQuoteTotal);
                                                quote.sQuoteTitle = quote.quotefor.Value;
                                                quote.tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + quote.sQuoteTitle +
                                                    Environment.NewLine + Environment.NewLine + "Total: " + sQuoteTotal;
                                                quote.tvQuoteTotal.Invalidate();
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    if (dialog1 != null)
                                    {
                                        dialog1.Dismiss();
                                    }
                                }));
                                buttonSection.Add(change);
                                buttonSection.Add(cancel);
                                RootElement root = new RootElement("Edit Price");
                                root.Add(priceSection);
                                root.Add(buttonSection);
                                // The price and button sections are shown through a DialogAdapter
                                // in a list view that becomes the dialog's content.
                                DialogAdapter da = new DialogAdapter(quote.View.Context, root, null);
                                ListView lv1 = new ListView(quote.View.Context);
                                lv1.Adapter = da;
                                // Setup is posted to the view's queue, so it runs after the menu's
                                // Dismiss in the click handler. Show is posted once more so the
                                // dialog appears after its window is configured.
                                quote.View.Post(() =>
                                {
                                    try
                                    {
                                        dialog1.SetTitle("Change Price - " + e.TextTop);
                                        dialog1.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                                        // Same height rule as ShowSizeDialog: half of nDHeight
                                        // below 750 px or on tall screens with density above 2, a
                                        // third otherwise.
                                        int nHeight = quote.Resources.DisplayMetrics.HeightPixels;
                                        if (nHeight < 750)
                                        {
                                            nHeight = quote.nDHeight / 2;
                                        }
                                        else
                                        {
                                            nHeight = quote.nDHeight / 3;
                                        }
                                        if (quote.Resources.DisplayMetrics.HeightPixels > 750 && quote.Resources.DisplayMetrics.Density > 2f)
                                        {
                                            nHeight = quote.nDHeight / 2;
                                        }
                                        dialog1.Window.SetLayout(quote.nDWidth, nHeight);
                                        lv1.SetBackgroundColor(Android.Graphics.Color.Argb(235, 200, 200, 200));
                                        dialog1.SetContentView(lv1);
                                        // Unlike the menu, this dialog is placed at the top right
                                        // and cannot be closed by a touch outside or by back, so
                                        // only Change or Cancel closes it.
                                        dialog1.Window.SetGravity(GravityFlags.Top | GravityFlags.Right);
                                        dialog1.SetCanceledOnTouchOutside(false);
                                        dialog1.SetCancelable(false);
                                        quote.View.Post(() =>
                                        {
                                            dialog1.Show();
                                        });
                                        // On any dismissal the fragment's RefreshProposalList
                                        // runs.
                                        dialog1.DismissEvent += quote.RefreshProposalList;
                                    }
                                    catch (Exception price_e)
                                    {
                                        string sTempMsg = price_e.Message;
                                    }
                                });
                                break;
                            case 1:
                                editdialog.Dismiss();
                                break;
                        }
                        editdialog.Dismiss();
                    }
                    catch
                    {
                    }
                };
                // The menu dialog uses the same height rule and right-side placement, and it can
                // be closed by a touch outside or by back.
                editdialog.SetTitle("Edit Edging Price");
                editdialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                int nDialogHeight = quote.Resources.DisplayMetrics.HeightPixels;
                if (nDialogHeight < 750)
                {
                    nDialogHeight = quote.nDHeight / 2;
                }
                else
                {
                    nDialogHeight = quote.nDHeight / 3;
                }
                if (quote.Resources.DisplayMetrics.HeightPixels > 750 && quote.Resources.DisplayMetrics.Density > 2f)
                {
                    nDialogHeight = quote.nDHeight / 2;
                }
                editdialog.Window.SetLayout(quote.nDWidth, nDialogHeight);
                lv.SetBackgroundColor(Android.Graphics.Color.Argb(235, 200, 200, 200));
                editdialog.SetContentView(lv);
                editdialog.Window.SetGravity(GravityFlags.CenterVertical | GravityFlags.Right);
                editdialog.SetCanceledOnTouchOutside(true);
                editdialog.SetCancelable(true);
                // Showing is posted to the view's queue rather than done inside the click handler.
                quote.View.Post(() =>
                {
                    editdialog.Show();
                });
            }
        }

        /// <summary>
        /// State and handlers for the plan list dialog. Two checkboxes choose whether a click on a
        /// listed plan opens it or deletes it, and a button starts a new plan.
        /// </summary>
        private sealed class PlanListDialog
        {
            /// <summary>
            /// Mode flag read by PlanFileElement on each row click: false opens the clicked plan,
            /// true deletes it.
            /// </summary>
            public bool bDeletePlan;
            public CheckboxElement delete;
            public CheckboxElement open;
            public Section list;
            public DialogAdapter da;
            public Dialog dialog;
            public PlanViewFragment fragment;

            /// <summary>
            /// Switches to open mode. It clears the delete checkbox and relabels the checkboxes and
            /// the list section so the current mode is visible.
            /// </summary>
            internal void Open_Changed(object a, EventArgs b)
            {
                bDeletePlan = false;
                delete.Value = false;
                open.Caption = "Open Plan   (Currently Selected)";
                delete.Caption = "Delete Plan";
                list.Caption = "Open Plan From List";
                // The adapter is notified so the changed captions and checkbox values are redrawn.
                da.NotifyDataSetChanged();
            }

            /// <summary>
            /// Mirror of Open_Changed: switches to delete mode, unchecks open and relabels the list
            /// section as a delete list.
            /// </summary>
            internal void Delete_Changed(object sender, EventArgs e)
            {
                bDeletePlan = true;
                open.Value = false;
                delete.Caption = "Delete Plan   (Currently Selected)";
                open.Caption = "Open Plan";
                list.Caption = "Delete Plan From List";
                da.NotifyDataSetChanged();
            }

            /// <summary>
            /// Asks for confirmation before clearing the canvas. The warning text appears only when
            /// bIsDirty marks unsaved work; otherwise the message is empty.
            /// </summary>
            internal void NewPlan_Click(object sender, EventArgs e)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(fragment.View.Context);
                builder.SetPositiveButton("Yes", new EventHandler<DialogClickEventArgs>((object a, DialogClickEventArgs b) =>
                {
                    // On Yes the fragment is reset in place. Unsaved and cancel-exit flags are
                    // cleared, the property, house, paver and edging point lists are emptied and
                    // set to null, and the plant collections are emptied while their objects are
                    // kept.
                    builder.Dispose();
                    fragment.bIsDirty = false;
                    fragment.bCancelExit = false;
                    if (fragment.propertyPoints != null)
                    {
                        fragment.propertyPoints.Clear();
                        fragment.propertyPoints = null;
                    }
                    if (fragment.housePoints != null)
                    {
                        fragment.housePoints.Clear();
                        fragment.housePoints = null;
                    }
                    if (fragment.paverPoints != null)
                    {
                        fragment.paverPoints.Clear();
                        fragment.paverPoints = null;
                    }
                    if (fragment.edgingPoints != null)
                    {
                        fragment.edgingPoints.Clear();
                        fragment.edgingPoints = null;
                    }
                    if (fragment.propertyPoints != null)
                    {
                        fragment.propertyPoints.Clear();
                        fragment.propertyPoints = null;
                    }
                    if (fragment.plantArray != null)
                    {
                        fragment.plantArray.ColorID.Clear();
                        fragment.plantArray.Name.Clear();
                        fragment.plantArray.ObjectID.Clear();
                        fragment.plantArray.Points.Clear();
                        fragment.plantArray.Type.Clear();
                        fragment.plantArray.SymbolID.Clear();
                    }
                    if (fragment.plantPolygon != null)
                    {
                        fragment.plantPolygon.ClearPointArray();
                        fragment.plantPolygon.ClearSymbolArray();
                    }
                    // Drawing returns to no mode with no selected tool and default zoom. The title
                    // becomes "untitled" on the fragment and on the activity's bar.
                    fragment.bPatternMode = false;
                    fragment.nDrawMode = (int)Constants.DrawModes.NONE;
                    fragment.ClearSelectedButtons();
                    fragment.ResetZoom();
                    fragment.Title = "untitled";
                    MainActivity._legacybar.Title = "untitled";
                    // The plan list dialog closes only when the new plan is confirmed; Cancel
                    // leaves it open.
                    if (dialog != null)
                    {
                        dialog.Dismiss();
                    }
                    Toast.MakeText(fragment.View.Context, "New Plan started", ToastLength.Short).Show();
                }));
                builder.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>((object a, DialogClickEventArgs b) =>
                {
                    builder.Dispose();
                }));
                string sTitle = "Start a New Plan?";
                string sMessage = "";
                if (fragment.bIsDirty)
                {
                    sMessage = "Work on the existing drawing canvas will be lost if not saved first.";
                }
                builder.SetTitle(sTitle);
                builder.SetMessage(sMessage);
                builder.SetCancelable(true);
                builder.Create().Show();
            }

            /// <summary>
            /// Closes the plan list dialog if it exists; any exception from Dismiss is ignored.
            /// </summary>
            internal void Close_Click(object sender, EventArgs e)
            {
                try
                {
                    if (dialog != null)
                    {
                        dialog.Dismiss();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// One plan file in the list: its full path in sTemp and the list dialog whose mode and
        /// adapter apply to it.
        /// </summary>
        private sealed class PlanFileEntry
        {
            public string sTemp;
            public PlanListDialog owner;
        }

        /// <summary>
        /// Links a list row to its plan file, so the row's click handler can open or delete that
        /// file and mark the row.
        /// </summary>
        private sealed class PlanFileElement
        {
            public ImageStringElement element;
            public PlanFileEntry file;

            /// <summary>
            /// Acts on the owner's current mode. In open mode the list closes and the plan opens;
            /// in delete mode the list stays open and a confirmation appears.
            /// </summary>
            internal void Element_Click(object sender, EventArgs e)
            {
                try
                {
                    if (file.owner.dialog != null && !file.owner.bDeletePlan)
                    {
                        file.owner.dialog.Dismiss();
                    }
                    if (!file.owner.bDeletePlan)
                    {
                        // The file is checked again at click time. A missing file gives a toast
                        // with only the file name and leaves the list closed.
                        if (System.IO.File.Exists(file.sTemp))
                        {
                            file.owner.fragment.OpenPlanXml(file.sTemp);
                        }
                        else
                        {
                            string sFileName = System.IO.Path.GetFileName(file.sTemp);
                            Toast.MakeText(file.owner.fragment.View.Context, "File not found to open: \"" + sFileName + "\"", ToastLength.Long).Show();
                        }
                    }
                    if (file.owner.bDeletePlan)
                    {
                        // Deletion waits for Yes. Cancel or back just closes the confirmation.
                        AlertDialog.Builder builder = new AlertDialog.Builder(file.owner.fragment.View.Context);
                        builder.SetPositiveButton("Yes", new EventHandler<DialogClickEventArgs>((object a, DialogClickEventArgs b) =>
                        {
                            builder.Dispose();
                            // After a delete the row stays in the list, marked "-deleted-" in a
                            // smaller font. Clicking it again in delete mode hits the not-found
                            // branch, and in open mode the not-found toast.
                            if (System.IO.File.Exists(file.sTemp))
                            {
                                System.IO.File.Delete(file.sTemp);
                                element.FontSizeSmall = 20f;
                                element.TextBottom = "-deleted-";
                                file.owner.da.NotifyDataSetChanged();
                                string sDeleted = System.IO.Path.GetFileName(file.sTemp);
                                Toast.MakeText(file.owner.fragment.View.Context, "\"" + sDeleted + "\" deleted", ToastLength.Long).Show();
                            }
                            else
                            {
                                string sMissing = System.IO.Path.GetFileName(file.sTemp);
                                Toast.MakeText(file.owner.fragment.View.Context, "File not found to delete: \"" + sMissing + "\"", ToastLength.Long).Show();
                            }
                        }));
                        builder.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>((object a, DialogClickEventArgs b) =>
                        {
                            builder.Dispose();
                        }));
                        string sTitle = "Delete Plan?";
                        // The message shows only the file name, padded with spaces inside quotes,
                        // not the full path.
                        string sName = System.IO.Path.GetFileName(file.sTemp);
                        string sMessage = "\" " + sName + " \"";
                        builder.SetTitle(sTitle);
                        builder.SetMessage(sMessage);
                        builder.SetCancelable(true);
                        builder.Create().Show();
                    }
                }
                catch
                {
                }
            }
        }
    }
}

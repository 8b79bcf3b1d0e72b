/*
 * Builds and exports a priced quote and provides three dialogs that edit one quote line's
 * quantity, price or size. The quote comes from parallel lists indexed alike (aiObjectCount,
 * aiObjectPrice, asObjectName, asObjectSize, aiObjectID), plus an edging amount from
 * GetEdgingTotal. PDFQuote turns that data into fixed-width text and writes it to a PDF that it
 * then opens. EditDeleteItem shows a choice list, and EditItemClick opens an editor that applies
 * each keystroke to e and to the list slot at e.nIndex, then rebuilds fQuoteTotal and the
 * tvQuoteTotal label. Cancel handlers restore the values saved when the editor opened. Fields such
 * as sCount, sSize, sPrice, sLine1 and fTotal are scratch space shared by all of these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using ProPresenter;
using iTextSharp.text.pdf;
using iTextSharp.text;
using Java.IO;
using Dr = System.Drawing;
using Android.Content.PM;
using Android.Dialog;
using IO = System.IO;
using Environment = System.Environment;
using Android.Net;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        /// <summary>
        /// Handler that writes the quote text into sBody and renders it to a Letter-size PDF named
        /// after Title in App.documentDir, replacing any earlier file of that name. Item lines are
        /// padded to 80 characters and set in Courier, so the amounts form a right-hand column. The
        /// finally block is empty, so exceptions from building or writing the file reach the
        /// caller; only the viewer launch has its own catch.
        /// </summary>
        public void PDFQuote(object sender, EventArgs e)
        {
            // The toast is queued first, and the rest of the method then runs synchronously.
            Toast.MakeText(View.Context, "Creating PDF, please wait...", ToastLength.Long).Show();

            try
            {
                // Falls back to the fragment's Title when no quote title has been entered.
                if (string.IsNullOrEmpty(sQuoteTitle))
                    sQuoteTitle = Title;

                // When both titles are empty, this block is skipped and sBody is not reset, so the
                // PDF is written from whatever sBody already held.
                if (!string.IsNullOrEmpty(sQuoteTitle))
                {
                    string sQuoteName = "Quote For " + sQuoteTitle;
                    sBody = string.Empty;
                    // infocard (company, address1-2, city, state, zip, phone, saleperson)
                    InfoDataItem id = new InfoDataItem();
                    // GetInfoData fills id in place. Each contact field is appended only when it
                    // is non-empty, so a missing field adds no text and no blank line.
                    ObjectFinder.Instance.GetInfoData(id);
                    if (!string.IsNullOrEmpty(id.Company))
                        sBody += id.Company + Environment.NewLine;
                    if (!string.IsNullOrEmpty(id.Address1))
                        sBody += id.Address1 + Environment.NewLine;
                    if (!string.IsNullOrEmpty(id.Address2))
                        sBody += id.Address2 + Environment.NewLine;
                    // City, state and zip share one line: values C, S and Z give "C S, Z". An
                    // empty state also drops its comma.
                    if (!string.IsNullOrEmpty(id.City))
                        sBody += id.City + " ";
                    if (!string.IsNullOrEmpty(id.State))
                        sBody += id.State + ", ";
                    if (!string.IsNullOrEmpty(id.Zip))
                        sBody += id.Zip;
                    // Phone starts a new line. If it is empty, the salesperson text is appended to
                    // the city/zip line instead.
                    if (!string.IsNullOrEmpty(id.Phone))
                        sBody += Environment.NewLine + id.Phone;
                    if (!string.IsNullOrEmpty(id.Salesperson))
                        sBody += ", Salesperson: " + id.Salesperson;
                    sBody += Environment.NewLine + Environment.NewLine;
                    sBody += "Quote For " + sQuoteTitle + Environment.NewLine + Environment.NewLine;
                    // The total is rebuilt from the item lists on every export, and the edging
                    // line adds its price as the on-screen totals do.
                    fQuoteTotal = 0;
                    // Reads asObjectName and asObjectSize at the same index as aiObjectCount, so
                    // those lists must be at least as long. Only aiObjectPrice is checked, and
                    // items beyond its length are left out of both the body and the total.
                    for (int i = 0; i < aiObjectCount.Count; i++)
                    {
                        if (aiObjectPrice != null)
                        {
                            if (i < aiObjectPrice.Count)
                            {
                                string sNewString = "";
                                // sCount, sSize and sPrice are fragment fields used as scratch
                                // here; the editors overwrite them as well.
                                sCount = string.Format("{0}", aiObjectCount[i]);
                                sSize = asObjectSize[i];
                                sPrice = string.Format("{0}", aiObjectPrice[i]);

                                sNewString = sCount + " - " + asObjectName[i] + "  ";

                                // {0:C} formats with the current culture's currency symbol and
                                // decimals, so the line widths below depend on that culture.
                                double n = Convert.ToDouble(sPrice);
                                string s = string.Format("{0:C}", n);
                                string sString = s + " " + sSize;

                                sNewString += sString;

                                double x = aiObjectCount[i] * aiObjectPrice[i];
                                string sResult = string.Format("{0:C}", x);

                                // Pads so that each line's amount ends at column 80. Example in an
                                // en-US culture: count 2, name "Shrub", price 15 and size "3 gal"
                                // give "2 - Shrub  $15.00 3 gal" (23 chars) and "$30.00" (6
                                // chars), so 51 spaces are inserted. When the two parts reach 80
                                // chars or more, spaceCount is zero or negative, the loop does not
                                // run, and the amount follows directly.
                                int spaceCount = 80 - (sNewString.Length + sResult.Length);
                                for (int w = 0; w < spaceCount; w++)
                                {
                                    sNewString += " ";
                                }
                                sNewString += sResult;

                                sBody += sNewString + Environment.NewLine;
                                // The total adds the unrounded product, while the line shows it
                                // rounded by {0:C}.
                                fQuoteTotal += x;
                            }
                        }
                    }

                    // The edging line follows the item lines, laid out as they are.
                    if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                    {
                        // The edging line is written only when edgingPolygon is set and
                        // edgingPoints holds at least one point.
                        double edgingtotal = 0;
                        // GetEdgingTotal returns the line's text and passes its amount back
                        // through the out parameter.
                        string sEdgingLine = GetEdgingTotal(out edgingtotal);
                        string sEdgingResult = string.Format("{0:C}", edgingtotal);
                        // PadRight widens the text to 80 minus the amount's width, so the amount
                        // lands in the same column as the item amounts; text that is already
                        // longer is not cut.
                        sBody += sEdgingLine.PadRight(80 - sEdgingResult.Length) + sEdgingResult + Environment.NewLine;
                        fQuoteTotal += edgingtotal;
                    }

                    // notes.Value is read at export time, so the PDF carries the notes as they
                    // currently stand.
                    sNotes = notes.Value;
                    if (!string.IsNullOrEmpty(sNotes))
                    {
                        sBody += Environment.NewLine + sNotes + Environment.NewLine;
                    }

                    // The grand total covers the item lines plus the edging amount, if any.
                    string sQuoteTotal = string.Format("{0:C}", fQuoteTotal);

                    sBody += Environment.NewLine + "Quote Total " + sQuoteTotal;
                }

                // The file name comes from Title, not sQuoteTitle, so every export of a plan
                // writes to the same path whatever the quote title is.
                string sFilePath = IO.Path.Combine(App.documentDir, Title + ".pdf");
                // Any existing file is deleted before the new stream is created with
                // FileMode.Create.
                if (IO.File.Exists(sFilePath))
                {
                    IO.File.Delete(sFilePath);
                }
                // GetInstance binds the writer to the file stream. Open must run before Add, and
                // Close completes the PDF.
                Document document = new Document(PageSize.Letter);
                IO.FileStream fileStream = new IO.FileStream(sFilePath, IO.FileMode.Create);
                var pdfWriter = iTextSharp.text.pdf.PdfWriter.GetInstance(document, fileStream);
                document.Open();

                // Courier is one of the standard PDF fonts, so it needs no embedding. Because it
                // is monospaced, the space padding above keeps the amounts aligned on the page.
                BaseFont baseFont = iTextSharp.text.pdf.BaseFont.CreateFont("Courier", "Cp1252", false);
                iTextSharp.text.Font font = new iTextSharp.text.Font(baseFont, 10f, iTextSharp.text.Font.NORMAL);
                // The whole body goes into one paragraph; the newlines in sBody become line breaks
                // in the PDF.
                iTextSharp.text.Paragraph paragraph2 = new iTextSharp.text.Paragraph(sBody, font);

                document.Add(paragraph2);
                document.Close();

                // The writer and then the file stream are closed after the document.
                pdfWriter.Close();
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                    fileStream = null;
                }

                App.DisposeLoadingView();

                // The file's existence decides between opening it and showing the "Could not
                // create PDF" toast.
                if (IO.File.Exists(sFilePath))
                {
                    // let the media scanner know about the file
                    Intent mediaIntent = new Intent(Intent.ActionMediaScannerScanFile);
                    // A file Uri for the media scanner broadcast, so the system indexes the new
                    // PDF.
                    Android.Net.Uri contentUri = Android.Net.Uri.FromFile(new Java.IO.File(sFilePath));
                    mediaIntent.SetData(contentUri);

                    this.View.Context.SendBroadcast(mediaIntent);

                    // Launcher.OpenAsync hands the file to an installed app that can display it.
                    // The call is not awaited, and the catch shows a toast when the call throws.
                    try
                    {

                        //Launch the installed PDF Reader on Android
                        Xamarin.Essentials.Launcher.OpenAsync(new Xamarin.Essentials.OpenFileRequest()
                        {
                            File = new Xamarin.Essentials.ReadOnlyFile(sFilePath),
                        });
                    }
                    catch
                    {
                        Toast.MakeText(View.Context, "Could not start PDF viewer.", ToastLength.Long).Show();
                    }
                }
                else
                    Toast.MakeText(View.Context, "Could not create PDF.", ToastLength.Long).Show();
            }
            finally
            {
            }
        }

        /// <summary>
        /// Change button of the quantity dialog. The quantity is already applied by the entry's
        /// Changed handler as it is typed, so this only closes dialog0 and sends nothing through
        /// ObjectFinder.
        /// </summary>
        public void ChangeItemClick0(object o, EventArgs evt)
        {
            if (dialog0 != null)
                dialog0.Dismiss();
        }

        /// <summary>
        /// Quantity dialog. EditQuantity replaces it on each call, and both quantity button
        /// handlers read it.
        /// </summary>
        public Android.App.Dialog dialog0;
        public string sQuantity;
        /// <summary>
        /// Entry of the current quantity dialog; CancelItemClick0 writes the restored count back
        /// into it.
        /// </summary>
        public Android.Dialog.EntryElement quant;
        /// <summary>
        /// Count text captured when the dialog opened; CancelItemClick0 parses it to undo live
        /// edits.
        /// </summary>
        public string sSaveQuantity;

        /// <summary>
        /// Builds and shows a dialog whose entry edits e.nCount. Edits take effect on each change
        /// of the entry, not on Change. Cancel restores the count saved here. Dismissing by back or
        /// by touching outside does not run Cancel, so whatever was typed stays applied.
        /// </summary>
        public void EditQuantity(object sender1, EventArgs e1)
        {
            dialog0 = new Android.App.Dialog(View.Context, Resource.Style.Dialog);

            // The entry starts empty, with the current count shown as the hint, so typed text
            // replaces the count rather than editing it.
            sQuantity = string.Empty;

            //Create a section to hold the entry
            Android.Dialog.Section section0 = new Android.Dialog.Section();

            quant = new Android.Dialog.EntryElement("Quantity:", sQuantity, 17);
            quant.KeyboardType = Android.Dialog.UIKeyboardType.DecimalPad;
            quant.Hint = string.Format("{0}", e.nCount);
            sSaveQuantity = string.Format("{0}", e.nCount);

            //Add the entry to the section
            section0.Add(quant);

            Android.Dialog.Section buttonsection0 = new Android.Dialog.Section();
            string sInfo = e.TextBottom;

            // e.TextBottom must be non-null and contain '-', since Remove(-1) throws
            // ArgumentOutOfRangeException. Lines rebuilt by these editors start with count + " -
            // ", so they keep the dash.
            string num = sInfo.Remove(sInfo.IndexOf('-'));

            nCount = e.nCount;
            sCount = string.Format("{0}", nCount);
            quant.Changed += delegate (object sender2, EventArgs e2)
            {
                try
                {
                    bool found = true;
                    sQuantity = quant.Value;
                    if (string.IsNullOrEmpty(sQuantity) || string.IsNullOrWhiteSpace(sQuantity))
                    {
                        quant.Value = string.Format("{0}", e.nCount);
                        found = false;
                    }

                    // Taken together, these two checks pass only non-blank text. found is false
                    // only after the blank branch above.
                    if (!string.IsNullOrWhiteSpace(sQuantity))
                    {
                        if (!(string.IsNullOrEmpty(sQuantity) || !found))
                        {
                            // The new count goes into both the fragment field and e.nCount.
                            nCount = e.nCount = System.Convert.ToDouble(sQuantity);
                            sCount = string.Format("{0}", e.nCount);
                            sSize = e.sSize;
                            sPrice = e.sPrice;
                            sName = e.sName;

                            // Example in an en-US culture: count 3, price "12.5" and size "5 gal"
                            // give TextBottom "3 - $12.50 5 gal" and TextRight "$37.50".
                            sLine1 = sCount + " - ";
                            nCurrency = System.Convert.ToDouble(sPrice);
                            sCurrency = string.Format("{0:C}", nCurrency);
                            sLine1 += sCurrency + " " + sSize;

                            fTotal = nCount * System.Convert.ToDouble(sPrice);
                            sLine2 = string.Format("{0:C}", fTotal);

                            e.TextBottom = sLine1;
                            e.TextRight = sLine2;
                            // Updating the list slot at e.nIndex makes later totals and the PDF
                            // use the new count.
                            aiObjectCount[e.nIndex] = e.nCount;

                            fQuoteTotal = 0;

                            //also add in the quote total

                            for (int w = 0; w < aiObjectCount.Count; w++)
                            {
                                // This loop does not check aiObjectPrice's length, so
                                // aiObjectPrice must be at least as long as aiObjectCount.
                                // Otherwise the loop throws into the catch after e has already
                                // been changed.
                                fTotal = aiObjectCount[w] * aiObjectPrice[w];
                                fQuoteTotal += fTotal;
                            }
                            double edgingtotal = 0;
                            // Only the out amount feeds the total here.
                            string sEdgingTotal = GetEdgingTotal(out edgingtotal);

                            fQuoteTotal += edgingtotal;    // add in the edge prices...

                            string sQuoteTotal = string.Format("{0:C}", fQuoteTotal);
                            //quotation total and quote title
                            sQuoteTitle = quotefor.Value;
                            // The label shows "Quote For:", the title from the quotefor entry, a
                            // blank line, then "Total: " and the currency total.
                            tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + sQuoteTotal;
                            tvQuoteTotal.Invalidate();

                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is discarded; values set before the failing step keep their
                    // new values.
                    string theError = ex.Message;
                }
            };
            // The two buttons sit in their own section below the entry section.
            buttonsection0.Add(new Android.Dialog.ButtonElement("Change", new EventHandler(ChangeItemClick0)));
            buttonsection0.Add(new Android.Dialog.ButtonElement("Cancel", new EventHandler(CancelItemClick0)));

            // The root's two sections are rendered by a DialogAdapter into a plain ListView, which
            // becomes the dialog's content.
            RootElement rootQuote = new RootElement("Edit Quantity");
            rootQuote.Add(section0);
            rootQuote.Add(buttonsection0);

            //Instantiate the list view which will display the entry and buttons
            ListView lv0 = new ListView(View.Context);

            //-- Create adapter and add our table root!!!! --//
            DialogAdapter sectionedAdapter0 = new DialogAdapter(View.Context, rootQuote);
            //Populate the list
            lv0.Adapter = sectionedAdapter0;
            //now display the dialog
            base.View.Post(() =>
            {
                // Window setup and Show run in a callback posted to the view's UI thread, after
                // EditQuantity has returned. As a result, EditItemClick has already closed the
                // choice dialog by the time this one appears.
                dialog0.SetTitle("Change Quantity - " + e.TextTop);
                dialog0.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

                // Height rule: a screen under 750 px gets nDHeight/2, and 750 px or more gets
                // nDHeight/3. A screen taller than 750 px with density above 2 goes back to
                // nDHeight/2. Examples: 1920 px at density 3 gives nDHeight/2, at density 2 gives
                // nDHeight/3, and exactly 750 px gives nDHeight/3.
                int h = Resources.DisplayMetrics.HeightPixels;
                if (h < 750)
                    h = nDHeight / 2;
                else
                    h = nDHeight / 3;
                if (Resources.DisplayMetrics.HeightPixels > 750)
                {
                    if (Resources.DisplayMetrics.Density > 2)
                    {
                        h = Resources.DisplayMetrics.HeightPixels;
                        h = (nDHeight / 2);
                    }
                }
                // The dialog is nDWidth wide; the gravity below places it at the right edge,
                // centred vertically.
                dialog0.Window.SetLayout(nDWidth, h);
                // A nearly opaque light grey list drawn over the transparent window background.
                lv0.SetBackgroundColor(Android.Graphics.Color.Argb(235, 200, 200, 200));
                dialog0.SetContentView(lv0);
                dialog0.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
                dialog0.SetCanceledOnTouchOutside(true);
                dialog0.SetCancelable(true);
                dialog0.Show();
                // On any dismissal, proposalList is told to redraw when its adapter is a
                // DialogAdapter, so the rebuilt TextBottom and TextRight show up. Exceptions
                // during the refresh are ignored.
                dialog0.DismissEvent += (sender2, ex) =>
                {
                    try
                    {
                        if (proposalList != null)
                            if (proposalList.Adapter != null)
                                if (proposalList.Adapter.GetType() == typeof(DialogAdapter))
                                    ((DialogAdapter)proposalList.Adapter).NotifyDataSetChanged();
                    }
                    catch { }
                };
            });

        }

        /// <summary>
        /// Undoes live quantity edits: restores e.nCount from sSaveQuantity, puts it back into the
        /// entry, rewrites the count slot, rebuilds the total and label, then closes dialog0.
        /// </summary>
        public void CancelItemClick0(object o, EventArgs evt)
        {
            try
            {
                if (!string.IsNullOrEmpty(sSaveQuantity))
                    e.nCount = System.Convert.ToDouble(sSaveQuantity);
                quant.Value = string.Format("{0}", e.nCount);

                // When e.nIndex lies outside aiObjectCount, only e.nCount and the entry are
                // restored before the dialog closes.
                if (aiObjectCount != null && aiObjectCount.Count > 0 && e.nIndex < aiObjectCount.Count)
                {
                    aiObjectCount[e.nIndex] = e.nCount;
                    fQuoteTotal = 0;
                    for (int w = 0; w < aiObjectCount.Count; w++)
                    {
                        if (aiObjectPrice != null)
                            if (w < aiObjectPrice.Count)
                            {
                                fTotal = aiObjectCount[w] * aiObjectPrice[w];
                                fQuoteTotal += fTotal;
                            }
                    }
                    double edgingtotal = 0;
                    string sEdgingTotal = GetEdgingTotal(out edgingtotal);

                    fQuoteTotal += edgingtotal;    // add in the edge prices...

                    string sQuoteTotal = string.Format("{0:C}", fQuoteTotal);

                    //quotation total and quote title
                    sQuoteTitle = quotefor.Value;
                    tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + sQuoteTotal;
                    tvQuoteTotal.Invalidate();
                }

                // An exception in any step above skips this line, and the catch leaves the dialog
                // open.
                dialog0.Dismiss();
            }
            catch (Exception ex)
            {
                string theError = ex.Message;
            }
        }

        /// <summary>
        /// Same pattern as EditQuantity, applied to e.sPrice and aiObjectPrice. ChangeItemClick1
        /// persists the result, and CancelItemClick1 restores sSavePrice.
        /// </summary>
        public void EditPrice(object sender1, EventArgs e1)
        {
            dialog1 = new Android.App.Dialog(View.Context, Resource.Style.Dialog);

            sEditPrice = string.Empty;

            //Create a section to hold the entry
            Android.Dialog.Section section1 = new Android.Dialog.Section();

            price = new Android.Dialog.EntryElement("Price:", sEditPrice, 17);
            price.KeyboardType = Android.Dialog.UIKeyboardType.DecimalPad;
            // The current price text serves as both the hint and the value that Cancel restores.
            price.Hint = e.sPrice;
            sSavePrice = e.sPrice;

            //Add the entry to the section
            section1.Add(price);

            Android.Dialog.Section buttonsection1 = new Android.Dialog.Section();
            string sInfo = e.TextBottom;

            // Requires '-' in e.TextBottom, as in EditQuantity.
            string num = sInfo.Remove(sInfo.IndexOf('-'));

            nCount = e.nCount;
            sCount = string.Format("{0}", nCount);
            // Runs only when e and e.sPrice are non-null. Blank input puts e.sPrice back into the
            // entry and changes nothing else.
            price.Changed += delegate (object sender4, EventArgs e4)
            {
                if (e != null)
                    if (e.sPrice != null)
                    {
                        try
                        {
                            bool found = true;
                            sEditPrice = price.Value;
                            if (string.IsNullOrEmpty(sEditPrice) || string.IsNullOrWhiteSpace(sEditPrice))
                            {
                                price.Value = e.sPrice;
                                found = false;

                            }

                            if (!string.IsNullOrWhiteSpace(sEditPrice))
                            {
                                if (!(string.IsNullOrEmpty(sEditPrice) || !found))
                                {
                                    // Non-numeric text throws FormatException into the catch,
                                    // leaving e.sPrice, the list and the total unchanged.
                                    double dPrice = System.Convert.ToDouble(price.Value);
                                    // The price is normalized to at most two decimals before it is
                                    // stored. For example, 12.456 becomes "12.46", 3 becomes "3" and
                                    // 0 becomes "0".
                                    sEditPrice = string.Format("{0:0.##}", dPrice);

                                    nCount = e.nCount;
                                    sCount = string.Format("{0}", nCount);
                                    sSize = e.sSize;
                                    sPrice = sEditPrice;
                                    sName = e.sName;

                                    // Example in an en-US culture: count 4, new price 2.5 and size
                                    // "flat" give "4 - $2.50 flat" and "$10.00".
                                    sLine1 = sCount + " - ";
                                    nCurrency = System.Convert.ToDouble(sPrice);
                                    sCurrency = string.Format("{0:C}", nCurrency);
                                    sLine1 += sCurrency + " " + sSize;

                                    fTotal = nCount * System.Convert.ToDouble(sPrice);
                                    sLine2 = string.Format("{0:C}", fTotal);

                                    e.TextBottom = sLine1;
                                    e.TextRight = sLine2;

                                    sLine2 = string.Format("{0:C}", fTotal);

                                    // e.sPrice takes the normalized text; ChangeItemClick1 sends
                                    // this value and CancelItemClick1 replaces it.
                                    e.sPrice = sEditPrice;

                                    // The index is checked against aiObjectCount but then used on
                                    // aiObjectPrice, so both lists must cover e.nIndex.
                                    if (aiObjectCount != null && aiObjectCount.Count > 0 && e.nIndex < aiObjectCount.Count)
                                    {
                                        // The text here comes from a parsed double, so it is
                                        // non-empty; 0 becomes "0".
                                        if (!string.IsNullOrEmpty(e.sPrice))
                                            aiObjectPrice[e.nIndex] = System.Convert.ToDouble(e.sPrice);
                                        fQuoteTotal = 0;
                                        for (int w = 0; w < aiObjectCount.Count; w++)
                                        {
                                            if (aiObjectPrice != null)
                                                if (w < aiObjectPrice.Count)
                                                {
                                                    fTotal = aiObjectCount[w] * aiObjectPrice[w];
                                                    fQuoteTotal += fTotal;
                                                }
                                        }
                                        double edgingtotal = 0;
                                        string sEdgingTotal = GetEdgingTotal(out edgingtotal);

                                        fQuoteTotal += edgingtotal;    // add in the edge prices...

                                        string sQuoteTotal = string.Format("{0:C}", fQuoteTotal);

                                        //quotation total and quote title
                                        sQuoteTitle = quotefor.Value;
                                        tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + sQuoteTotal;
                                        tvQuoteTotal.Invalidate();
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            // Discarded; e keeps any fields already updated before the failure.
                            string theError = ex.Message;
                        }
                    }
            };
            // Change persists the price through ObjectFinder, and Cancel restores the saved one.
            buttonsection1.Add(new Android.Dialog.ButtonElement("Change", new EventHandler(ChangeItemClick1)));
            buttonsection1.Add(new Android.Dialog.ButtonElement("Cancel", new EventHandler(CancelItemClick1)));

            RootElement rootQuote = new RootElement("Edit Price");
            rootQuote.Add(section1);
            rootQuote.Add(buttonsection1);

            //Instantiate the list view which will display the entry and buttons
            ListView lv1 = new ListView(View.Context);

            //-- Create adapter and add our table root!!!! --//
            DialogAdapter sectionedAdapter1 = new DialogAdapter(View.Context, rootQuote);
            //Populate the list
            lv1.Adapter = sectionedAdapter1;
            //now display the dialog
            base.View.Post(() =>
            {
                // Same title, sizing, placement and dismiss refresh as the quantity dialog.
                dialog1.SetTitle("Change Price - " + e.TextTop);
                dialog1.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

                int h = Resources.DisplayMetrics.HeightPixels;
                if (h < 750)
                    h = nDHeight / 2;
                else
                    h = nDHeight / 3;
                if (Resources.DisplayMetrics.HeightPixels > 750)
                {
                    if (Resources.DisplayMetrics.Density > 2)
                    {
                        h = Resources.DisplayMetrics.HeightPixels;
                        h = (nDHeight / 2);
                    }
                }
                dialog1.Window.SetLayout(nDWidth, h);
                lv1.SetBackgroundColor(Android.Graphics.Color.Argb(235, 200, 200, 200));
                dialog1.SetContentView(lv1);
                dialog1.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
                dialog1.SetCanceledOnTouchOutside(true);
                dialog1.SetCancelable(true);
                dialog1.Show();
                dialog1.DismissEvent += (sender2, ex) =>
                {
                    try
                    {
                        if (proposalList != null)
                            if (proposalList.Adapter != null)
                                if (proposalList.Adapter.GetType() == typeof(DialogAdapter))
                                    ((DialogAdapter)proposalList.Adapter).NotifyDataSetChanged();
                    }
                    catch { }
                };
            });
        }
        /// <summary>
        /// Price dialog. EditPrice replaces it, and both price button handlers close it.
        /// </summary>
        public Android.App.Dialog dialog1;
        /// <summary>
        /// Raw entry text, replaced by its two-decimal normalized form once it parses.
        /// </summary>
        public string sEditPrice;
        public Android.Dialog.EntryElement price;
        /// <summary>
        /// Price text captured when the dialog opened; CancelItemClick1 puts it back.
        /// </summary>
        public string sSavePrice;

        /// <summary>
        /// Sends the edited price for aiObjectID[e.nIndex] through ObjectFinder.Instance.EditPrice,
        /// with an empty second argument, then closes dialog1. If e or e.sPrice is null, or any
        /// exception occurs (including an index outside aiObjectID), nothing is sent and the dialog
        /// stays open.
        /// </summary>
        public void ChangeItemClick1(object o, EventArgs evt)
        {
            try
            {
                if (e != null)
                    if (e.sPrice != null)
                    {
                        // An empty price text is not sent, but the dialog still closes.
                        if (!string.IsNullOrEmpty(e.sPrice))
                            ObjectFinder.Instance.EditPrice(aiObjectID[e.nIndex], "", e.sPrice);

                        if (dialog1 != null)
                            dialog1.Dismiss();

                    }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Restores sSavePrice into e.sPrice, the entry and the aiObjectPrice slot, then rebuilds
        /// the total and label and closes dialog1. Nothing was sent to ObjectFinder before Change,
        /// so no stored value needs undoing.
        /// </summary>
        public void CancelItemClick1(object o, EventArgs evt)
        {
            try
            {
                e.sPrice = sSavePrice;
                if (e != null)
                    if (e.sPrice != null)
                    {
                        price.Value = e.sPrice;

                        // There is no bounds check here; an e.nIndex outside aiObjectPrice throws
                        // into the catch before Dismiss runs.
                        if (!string.IsNullOrEmpty(e.sPrice))
                            aiObjectPrice[e.nIndex] = System.Convert.ToDouble(e.sPrice);
                        fQuoteTotal = 0;
                        for (int w = 0; w < aiObjectCount.Count; w++)
                        {
                            if (aiObjectPrice != null)
                                if (w < aiObjectPrice.Count)
                                {
                                    fTotal = aiObjectCount[w] * aiObjectPrice[w];
                                    fQuoteTotal += fTotal;
                                }
                        }
                        double edgingtotal = 0;
                        string sEdgingTotal = GetEdgingTotal(out edgingtotal);

                        fQuoteTotal += edgingtotal;    // add in the edge prices...
                        string sQuoteTotal = string.Format("{0:C}", fQuoteTotal);

                        //quotation total and quote title
                        sQuoteTitle = quotefor.Value;
                        tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + sQuoteTotal;
                        tvQuoteTotal.Invalidate();
                    }

                // Closes dialog1 even when e.sPrice is null, provided no exception came first.
                if (dialog1 != null)
                    dialog1.Dismiss();
            }
            catch (Exception ex)
            {
                string theError = ex.Message;
            }
        }

        /// <summary>
        /// Choice dialog from EditDeleteItem; EditItemClick closes it.
        /// </summary>
        public Android.App.Dialog editdialog;

        /// <summary>
        /// Shows a list of four choices in a dialog styled with Android's base Theme, sized and
        /// placed like the editor dialogs. Taps go to EditItemClick, and exceptions while building
        /// the dialog are discarded.
        /// </summary>
        public void EditDeleteItem(object sender0, EventArgs e0)
        {
            try
            {
                editdialog = new Android.App.Dialog(View.Context, Android.Resource.Style.Theme);

                //Instantiate the list view which will display the edit choices
                ListView lv1 = new ListView(View.Context);
                // The order of these strings must match the positions EditItemClick switches on.
                string[] asChoices = new string[] { "Edit Quantity", "Edit Price", "Edit Size", "Cancel" };
                ArrayAdapter<string> choiceAdapter = new ArrayAdapter<string>(View.Context, Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1, asChoices);
                lv1.Adapter = choiceAdapter;
                // Each call builds a new ListView and wires EditItemClick to it; that handler
                // closes whichever dialog editdialog holds at that moment.
                lv1.ItemClick += EditItemClick;

                editdialog.SetTitle("Edit Quantity, Price, Size");
                editdialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

                int h = Resources.DisplayMetrics.HeightPixels;
                if (h < 750)
                    h = nDHeight / 2;
                else
                    h = nDHeight / 3;
                if (Resources.DisplayMetrics.HeightPixels > 750)
                {
                    if (Resources.DisplayMetrics.Density > 2)
                    {
                        h = Resources.DisplayMetrics.HeightPixels;
                        h = (nDHeight / 2);
                    }
                }
                editdialog.Window.SetLayout(nDWidth, h);

                lv1.SetBackgroundColor(Android.Graphics.Color.Argb(235, 200, 200, 200));
                editdialog.SetContentView(lv1);
                editdialog.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
                editdialog.SetCanceledOnTouchOutside(true);
                editdialog.SetCancelable(true);
                editdialog.Show();
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }
        }

        /// <summary>
        /// Maps list positions to actions: 0 opens the quantity editor, 1 the price editor, 2 the
        /// size editor, and 3 only closes the list. The choice dialog is closed after each pick. If
        /// an editor throws (for example on a TextBottom without '-'), the catch skips that Dismiss
        /// and the choice list stays open.
        /// </summary>
        public void EditItemClick(object sender1, AdapterView.ItemClickEventArgs e1)
        {
            try
            {
                switch (e1.Position)
                {
                    case 0:
                        // The click arguments are passed through as plain EventArgs; the editors
                        // work from e, not from these arguments.
                        EditQuantity(sender1, e1);
                        break;
                    case 1:
                        EditPrice(sender1, e1);
                        break;
                    case 2:
                        EditSize(sender1, e1);
                        break;
                    case 3:
                        editdialog.Dismiss();
                        break;
                }
                editdialog.Dismiss();
            }
            catch (Exception ex)
            {
                string theError = ex.Message;
            }
        }

        /// <summary>
        /// Entry of the current size dialog; CancelItemClick2 writes the restored size back into
        /// it.
        /// </summary>
        public Android.Dialog.EntryElement size;
        public Android.App.Dialog dialog2;
        /// <summary>
        /// Raw size text from the entry, stored without any normalization.
        /// </summary>
        public string sEditSize;
        /// <summary>
        /// Size text captured when the dialog opened; CancelItemClick2 puts it back.
        /// </summary>
        public string sSaveSize;
        /// <summary>
        /// Same pattern as EditQuantity, applied to e.sSize and asObjectSize, with a free-text
        /// keyboard. Cancel restores sSaveSize, and the Change button goes to a new
        /// QuoteSizeEditor.
        /// </summary>
        public void EditSize(object sender1, EventArgs e1)
        {
            dialog2 = new Android.App.Dialog(View.Context, Resource.Style.Dialog);

            sEditSize = string.Empty;

            //Create a section to hold the entry
            Android.Dialog.Section section2 = new Android.Dialog.Section();

            size = new Android.Dialog.EntryElement("Size:", sEditSize, 17);
            size.KeyboardType = Android.Dialog.UIKeyboardType.Default;  // can be pretty much anything!!!
            size.Hint = e.sSize;
            sSaveSize = e.sSize;

            //Add the entry to the section
            section2.Add(size);

            Android.Dialog.Section buttonsection2 = new Android.Dialog.Section();
            string sInfo = e.TextBottom;

            string num = sInfo.Remove(sInfo.IndexOf('-'));

            nCount = e.nCount;
            sCount = string.Format("{0}", nCount);
            // Runs only when e and e.sSize are non-null. Blank input puts e.sSize back into the
            // entry. The size itself is not parsed, but e.sPrice is, so a non-numeric price throws
            // into the catch before e.sSize changes.
            size.Changed += delegate (object sender6, EventArgs e6)
            {
                if (e != null)
                    if (e.sSize != null)
                    {
                        try
                        {
                            bool found = true;
                            sEditSize = size.Value;
                            if (string.IsNullOrEmpty(sEditSize) || string.IsNullOrWhiteSpace(sEditSize))
                            {
                                size.Value = e.sSize;
                                found = false;

                            }

                            if (!string.IsNullOrWhiteSpace(sEditSize))
                            {
                                if (!(string.IsNullOrEmpty(sEditSize) || !found))
                                {
                                    nCount = e.nCount;
                                    sCount = string.Format("{0}", nCount);
                                    sSize = sEditSize;
                                    sPrice = e.sPrice;
                                    sName = e.sName;

                                    sLine1 = sCount + " - ";
                                    nCurrency = System.Convert.ToDouble(sPrice);
                                    sCurrency = string.Format("{0:C}", nCurrency);
                                    sLine1 += sCurrency + " " + sSize;

                                    fTotal = nCount * System.Convert.ToDouble(sPrice);
                                    sLine2 = string.Format("{0:C}", fTotal);

                                    e.TextBottom = sLine1;
                                    e.TextRight = sLine2;

                                    sLine2 = string.Format("{0:C}", fTotal);

                                    e.sSize = sEditSize;

                                    // The size slot is written only when e.nIndex is within
                                    // asObjectSize. The total is rebuilt even though size changes
                                    // no amount, so the label also picks up the current quotefor
                                    // text.
                                    if (asObjectSize != null && asObjectSize.Count > 0 && e.nIndex < asObjectSize.Count)
                                        asObjectSize[e.nIndex] = e.sSize;
                                    fQuoteTotal = 0;

                                    //also add in the quote total

                                    for (int w = 0; w < aiObjectCount.Count; w++)
                                    {
                                        if (aiObjectPrice != null)
                                            if (w < aiObjectPrice.Count)
                                            {
                                                fTotal = aiObjectCount[w] * aiObjectPrice[w];
                                                fQuoteTotal += fTotal;
                                            }
                                    }
                                    double edgingtotal = 0;
                                    string sEdgingTotal = GetEdgingTotal(out edgingtotal);

                                    fQuoteTotal += edgingtotal;    // add in the edge prices...

                                    string sQuoteTotal = string.Format("{0:C}", fQuoteTotal);

                                    //quotation total and quote title
                                    sQuoteTitle = quotefor.Value;
                                    tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + sQuoteTotal;
                                    tvQuoteTotal.Invalidate();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            string theError = ex.Message;
                        }
                    }
            };
            // Change is handled by a new QuoteSizeEditor whose fragment field is set to this
            // instance.
            buttonsection2.Add(new Android.Dialog.ButtonElement("Change", new EventHandler(new QuoteSizeEditor { fragment = this }.Change_Click)));
            buttonsection2.Add(new Android.Dialog.ButtonElement("Cancel", new EventHandler(CancelItemClick2)));

            RootElement rootQuote = new RootElement("Edit Size");
            rootQuote.Add(section2);
            rootQuote.Add(buttonsection2);

            //Instantiate the list view which will display the entry and buttons
            ListView lv2 = new ListView(View.Context);

            //-- Create adapter and add our table root!!!! --//
            DialogAdapter sectionedAdapter2 = new DialogAdapter(View.Context, rootQuote);
            //Populate the list
            lv2.Adapter = sectionedAdapter2;
            //now display the dialog
            base.View.Post(() =>
            {
                // Same title, sizing, placement and dismiss refresh as the quantity dialog.
                dialog2.SetTitle("Change Size - " + e.TextTop);
                dialog2.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

                int h = Resources.DisplayMetrics.HeightPixels;
                if (h < 750)
                    h = nDHeight / 2;
                else
                    h = nDHeight / 3;
                if (Resources.DisplayMetrics.HeightPixels > 750)
                {
                    if (Resources.DisplayMetrics.Density > 2)
                    {
                        h = Resources.DisplayMetrics.HeightPixels;
                        h = (nDHeight / 2);
                    }
                }

                dialog2.Window.SetLayout(nDWidth, h);
                lv2.SetBackgroundColor(Android.Graphics.Color.Argb(235, 200, 200, 200));
                dialog2.SetContentView(lv2);
                dialog2.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
                dialog2.SetCanceledOnTouchOutside(true);
                dialog2.SetCancelable(true);
                dialog2.Show();
                dialog2.DismissEvent += (sender2, ex) =>
                {
                    try
                    {
                        if (proposalList != null)
                            if (proposalList.Adapter != null)
                                if (proposalList.Adapter.GetType() == typeof(DialogAdapter))
                                    ((DialogAdapter)proposalList.Adapter).NotifyDataSetChanged();
                    }
                    catch { }
                };
            });
        }

        /// <summary>
        /// Sends e.sSize for aiObjectID[e.nIndex] through ObjectFinder.Instance.EditDescription,
        /// with an empty second argument, then closes dialog2. If e or e.sSize is null, or any
        /// exception occurs, nothing is sent and the dialog stays open.
        /// </summary>
        public void ChangeItemClick2(object o, EventArgs evt)
        {
            try
            {
                if (e != null)
                    if (e.sSize != null)
                    {
                        if (!string.IsNullOrEmpty(e.sSize))
                            ObjectFinder.Instance.EditDescription(aiObjectID[e.nIndex], "", e.sSize);

                        if (dialog2 != null)
                            dialog2.Dismiss();
                    }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Restores sSaveSize into e.sSize, the entry and the asObjectSize slot, then rebuilds the
        /// total and label. dialog2 closes even when the restored size is null, unless an exception
        /// came first.
        /// </summary>
        public void CancelItemClick2(object o, EventArgs evt)
        {
            try
            {
                e.sSize = sSaveSize;
                if (e != null)
                    if (e.sSize != null)
                    {
                        size.Value = e.sSize;
                        if (asObjectSize != null && asObjectSize.Count > 0 && e.nIndex < asObjectSize.Count)
                            asObjectSize[e.nIndex] = e.sSize;
                        fQuoteTotal = 0;
                        for (int w = 0; w < aiObjectCount.Count; w++)
                        {
                            if (aiObjectPrice != null)
                                if (w < aiObjectPrice.Count)
                                {
                                    fTotal = aiObjectCount[w] * aiObjectPrice[w];
                                    fQuoteTotal += fTotal;
                                }
                        }
                        double edgingtotal = 0;
                        string sEdgingTotal = GetEdgingTotal(out edgingtotal);

                        fQuoteTotal += edgingtotal;    // add in the edge prices...

                        string sQuoteTotal = string.Format("{0:C}", fQuoteTotal);

                        //quotation total and quote title
                        sQuoteTitle = quotefor.Value;
                        tvQuoteTotal.Text = "Quote For:" + Environment.NewLine + sQuoteTitle + Environment.NewLine + Environment.NewLine + "Total: " + sQuoteTotal;
                        tvQuoteTotal.Invalidate();
                    }
                if (dialog2 != null)
                    dialog2.Dismiss();
            }
            catch (Exception ex)
            {
                string theError = ex.Message;
            }
        }
    }
}

/*
 * Builds and shows the Share Plan dialog, a list of eight actions that export the current plan and
 * then attach it to an email draft, save it on the device, or both. The exports are a JPEG, a PNG,
 * a DXF, a PDF, or the saved contractor file. Each action names its file after Title and gets its
 * content from BuildPlanImage or SavePlanDXF. Files go either to the DCIM/Plans folder or to
 * App.documentDir, and each action reports back through toasts. Each action catches its own
 * errors, and after any choice the handler dismisses the dialog. The DXF and PDF actions refuse to
 * write anything while Title is "untitled".
 */
using System;
using Android.Graphics;
using Android.Views;
using MonoCross.Droid;
using MonoCross.Navigation;
using System.IO;
using ProPresenter;
using iTextSharp.text.pdf;
using Android.Runtime;
using Android.OS;
using Android.App;
using Android.Widget;
using Xamarin.Essentials;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
	{
        /// <summary>
        /// Returns at once, because all the work is posted to the view and runs later on the UI
        /// thread. Each choice is then handled inside the ItemClick handler built below, not by
        /// this method.
        /// </summary>
        public void ShowSendPlanDialog()
        {

            // Posting through the fragment's view runs the dialog construction on the UI thread,
            // where Dialog and ListView must be created. this.View must be non-null when this
            // method is called, or the call throws before anything is queued.
            this.View.Post(delegate
            {               

                       // Android's base Theme is only a starting point. The window's size,
                       // background and position are all overridden further down, before Show is
                       // called.
                       Dialog senddialog = new Dialog(this.View.Context, Android.Resource.Style.Theme);

                Android.Widget.ListView listView1 = new Android.Widget.ListView(this.View.Context);

                         // The order of these labels is the contract with the switch in the click
                         // handler. Position 0 is the JPEG email and 7 is Cancel, so inserting or
                         // reordering a label means renumbering every case.
                         string[] items = {"Email Image of Plan", "Email Contractor Plan File", "Save Image of Plan to Gallery", "Email Plan File as DXF", "Save Plan File As DXF in Documents", "Email Plan as PDF", "Save Plan As PDF in Documents", "Cancel" };

                         // SimpleListItem1, with Text1 as the text view id, shows each label as
                         // one line of plain text.
                         ArrayAdapter<string> adapter = new ArrayAdapter<string>(this.View.Context, Android.Resource.Layout.SimpleListItem1,Android.Resource.Id.Text1, items);

                         listView1.Adapter = adapter;

                         // Runs on the UI thread once per tap. e.Position is the index into items,
                         // and whichever case runs, the dismissal after the switch closes the
                         // dialog.
                         listView1.ItemClick += (sender, e) => 
                         {
                             switch (e.Position)
                             {
                                 // JPEG email: renders the plan and writes it to
                                 // DCIM/Plans/<Title>.jpg, replacing any file of that name. It
                                 // then opens an email draft with that file attached.
                                 case 0:
                                     try {
                                         Bitmap image = BuildPlanImage();
                                         // When BuildPlanImage returns null this case does nothing
                                         // visible, and the dialog simply closes.
                                         if (image != null)
                                         {

                                             // The target folder is the Plans subfolder of the
                                             // public DCIM directory, the same folder the gallery
                                             // save in case 2 uses.
                                             Java.IO.File file =
                                             new Java.IO.File(
                                              Android.OS.Environment.GetExternalStoragePublicDirectory(
                                              Android.OS.Environment.DirectoryDcim), "Plans");

                                             // Mkdirs also creates any missing parents. The check
                                             // that follows catches a failed creation, so no write
                                             // is tried into a folder that is not there.
                                             if (!file.Exists()) { file.Mkdirs(); }

                                             if (file.Exists())
                                             {

												 // Title goes straight into the file name, so a plan
												 // titled Garden is written as Plans/Garden.jpg.
												 string path = System.IO.Path.Combine(file.AbsolutePath, Title + ".jpg");

												 // FileMode.Create truncates an existing file, so
												 // emailing the same plan again reuses and overwrites
												 // one JPEG instead of adding copies.
												 FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                                         

                                                 // JPEG at quality 60 of 100 is lossy, giving a
                                                 // smaller attachment than the full-quality PNG that
                                                 // case 2 stores in the gallery.
                                                 image.Compress(Bitmap.CompressFormat.Jpeg, 60, fs);

                                                 // The stream is closed before the path is handed to
                                                 // the email composer, so the attachment is read from
                                                 // a fully written file.
                                                 fs.Close();
                                                 fs.Dispose();
                                                 fs = null;

                                                 // clean up
                                                 image.Recycle();
                                                 // The bitmap is not needed after compression.
                                                 // Recycle frees its pixel memory, and clearing the
                                                 // reference keeps it from being touched again in
                                                 // this case.
                                                 image.Dispose();
                                                 image = null;

                                                 // Subject is the bare title and the body adds "
                                                 // Plan", so Garden gives the subject "Garden" and
                                                 // the body "Garden Plan".
                                                 Xamarin.Essentials.EmailMessage message = new Xamarin.Essentials.EmailMessage
                                                 {
                                                     Subject = Title,
                                                     Body = Title + " Plan"
                                                 };

                                                 message.Attachments.Add(
                                                     new Xamarin.Essentials.EmailAttachment(path));
                                                 // ComposeAsync is started but not awaited, so the
                                                 // handler goes straight on to dismiss the dialog
                                                 // while the mail app opens.
                                                 Xamarin.Essentials.Email.ComposeAsync(message);
                                             } else {
                                                 // clean up
                                                 image.Recycle();
                                                 // When the folder could not be made, nothing is
                                                 // written, but the bitmap is still released.
                                                 image.Dispose();
                                                 image = null;
                                             }
                                        }
                                     } catch (Exception ex) {
                                         string err = ex.Message;
                                         // The dialog is closed here before the toast and is
                                         // dismissed again after the switch.
                                         senddialog.Dismiss();
                                         Toast.MakeText(this.View.Context, "Couldn't Create Image of Plan to Email", ToastLength.Long).Show();
                                     }
                                     break;

                                 // Contractor file email: attaches <Title>.plcx from
                                 // App.documentDir exactly as it is on disk. Nothing is written
                                 // here, so the plan must already have been saved, and a missing
                                 // file produces neither a draft nor a message.
                                 case 1:
                            
                                     try
                                     {

                                         // For a plan titled Garden this resolves to Garden.plcx
                                         // inside App.documentDir.
                                         string path = System.IO.Path.Combine(App.documentDir, Title + ".plcx");

                                         if (File.Exists(path))
                                         {

                                             Xamarin.Essentials.EmailMessage message = new Xamarin.Essentials.EmailMessage
                                             {
                                                 Subject = Title,
                                                 Body = Title + " Contractor Plan File"
                                             };

                                             message.Attachments.Add(
                                                 new Xamarin.Essentials.EmailAttachment(path));
                                             Xamarin.Essentials.Email.ComposeAsync(message);
                                         }
                                     }
                                     catch (Exception ex) {
                                         string err = ex.Message;
                                         // Apart from closing the dialog, a failure in this case
                                         // is silent.
                                         senddialog.Dismiss();
                                     }
                                     break;
                                         
                                
                                 // Gallery save: writes a full-quality PNG to DCIM/Plans under a
                                 // name that never overwrites an earlier save, then asks the media
                                 // scanner to index it.
                                 case 2:
                                     try {
                                        Bitmap image = BuildPlanImage();
                                        if (image != null)
                                        {
                                            Java.IO.File file =
                                             new Java.IO.File(
                                              Android.OS.Environment.GetExternalStoragePublicDirectory(
                                              Android.OS.Environment.DirectoryDcim), "Plans");

                                            if (!file.Exists()) { file.Mkdirs(); }
 
                                            if (file.Exists())
                                            {

                                                // The bare name <Title>.png is tried first, and the
                                                // numbering below runs only when that name is
                                                // already taken.
                                                Java.IO.File outFile = new Java.IO.File(file, Title + ".png");

            
                                                bool existingfile = false;
                                                   // System.IO.File is given the Java file's absolute
                                                   // path, so both APIs refer to the same file on disk.
                                                   if (File.Exists(outFile.AbsolutePath)) {
                                                        existingfile = true;
                                                     }


                                                if (existingfile == true) {

                                                    var dir = file.AbsolutePath;
                                                    // The wildcard matches every PNG in the folder whose
                                                    // name starts with Title, including the bare file
                                                    // itself.
                                                    string[] existingfiles =
                                                      System.IO.Directory.GetFiles(dir, Title + "*.png");

                                                    // The loop only counts the matches, and the result
                                                    // equals existingfiles.Length.
                                                    int index = 0;
                                                    foreach (string filename in existingfiles)
                                                    {
                                                        index += 1;
                                                    }

                                                    // The pattern also matches the bare name, so the
                                                    // count is one more than the numbered copies. With
                                                    // "Garden.png" and "Garden1.png" present the count
                                                    // is 2 and the new file is "Garden2.png". When that
                                                    // name is taken (a copy was deleted, or another title
                                                    // starts with this one), the next free number is used.
                                                    outFile = new Java.IO.File(file, Title + string.Format("{0}", index) + ".png");
                                                    while (File.Exists(outFile.AbsolutePath))
                                                        outFile = new Java.IO.File(file, Title + string.Format("{0}", ++index) + ".png");

                                                }

 
                                                // Because the chosen name was just checked as free,
                                                // FileMode.Create writes a new file instead of
                                                // replacing an earlier save.
                                                System.IO.FileStream os =
                                                    new System.IO.FileStream(outFile.AbsolutePath , FileMode.Create, FileAccess.Write, FileShare.ReadWrite);


                                                // do the image creation
                                                image.Compress(Bitmap.CompressFormat.Png, 100, os);

                                                // The stream is closed before the scan broadcast, so
                                                // the scanner finds the complete PNG.
                                                os.Close();
                                                os.Dispose();
                                                os = null;

                                                // clean up
                                                image.Recycle();
                                                // Recycling follows the compress step, because the
                                                // bitmap's pixels are needed until the PNG has been
                                                // written.
                                                image.Dispose();
                                                image = null;

                                                // and save the image to the gallery
                                                Android.Net.Uri contentUri = Android.Net.Uri.FromFile(outFile);
                                                this.View.Context.SendBroadcast(
                                                new Android.Content.Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE", contentUri));

                                                // The toast names the file that was actually
                                                // written, such as Garden2.png when numbering was
                                                // needed, and appears only if that file is on disk.
                                                if (File.Exists(outFile.AbsolutePath)) {
                                                    string sFileName = System.IO.Path.GetFileName(outFile.AbsolutePath);
                                                    Android.Widget.Toast.MakeText(this.View.Context, "Plan image \"" + sFileName + "\" saved to gallery in folder DCIM\\Plans",
                                                                                 ToastLength.Short).Show();
                                                }

                                            } else {
                                                // clean up
                                                image.Recycle();
                                                image.Dispose();
                                                image = null;
                                            }
                                        }
                                    } catch {
                                        // This bare catch also covers failures in BuildPlanImage
                                        // and in the naming step, and it reports them all with one
                                        // general message.
                                        senddialog.Dismiss();
                                        Toast.MakeText(this.View.Context, "Couldn't save Image of Plan to gallery", ToastLength.Long).Show();
                                    }
                                    break;
                                 // DXF email: refuses an untitled plan, then regenerates
                                 // <Title>.dxf in App.documentDir through SavePlanDXF on every
                                 // tap. The file is attached only if it exists afterwards.
                                 case 3:
                                     try
                                     {

                                         // The test is an exact, case-sensitive match on
                                         // "untitled". The break leaves the switch from inside the
                                         // try, so the dismissal after the switch still runs.
                                         if (Title == "untitled")
                                         {
                                             Toast.MakeText(this.View.Context, "Please Save Contractor Plan File Before Emailing as a DXF", ToastLength.Long).Show();
                                             break;
                                         }
                                         string path = System.IO.Path.Combine(App.documentDir, Title + ".dxf");

                                         // Whatever SavePlanDXF leaves at this path is what gets
                                         // attached. The existence check that follows is the only
                                         // success test in this case.
                                         SavePlanDXF(path);

                                         if (File.Exists(path))
                                         {


                                             Xamarin.Essentials.EmailMessage message = new Xamarin.Essentials.EmailMessage
                                             {
                                                 Subject = Title,
                                                 Body = Title + " Contractor Plan File as DXF"
                                             };

                                             message.Attachments.Add(
                                                 new Xamarin.Essentials.EmailAttachment(path));
                                             // Like the other drafts, this is not awaited, so the
                                             // dialog closes while the mail app comes up.
                                             Xamarin.Essentials.Email.ComposeAsync(message);
                                         }
                                         else
                                             Toast.MakeText(this.View.Context, "Couldn't Create DXF File \"" + Title + ".dxf\" to Email", ToastLength.Long).Show();
                                     }
                                     catch
                                     {
                                         senddialog.Dismiss();
                                         Toast.MakeText(this.View.Context, "Couldn't Create DXF File \"" + Title + ".dxf\" to Email", ToastLength.Long).Show();
                                     }
                                     break;
                                     // DXF save: the same untitled guard and the same SavePlanDXF
                                     // call as case 3, but it ends with a toast naming the
                                     // documents folder instead of an email.
                                     case 4:
                                     try
                                     {

                                         if (Title == "untitled")
                                         {
                                             Toast.MakeText(this.View.Context, "Please Save Contractor Plan File Before Saving as a DXF", ToastLength.Long).Show();
                                             break;
                                         }
                                         string path = System.IO.Path.Combine(App.documentDir, Title + ".dxf");

                                         SavePlanDXF(path);

                                         // A file at the path counts as saved. Its absence, with
                                         // no exception thrown, gives the longer failure toast.
                                         if (File.Exists(path))
                                         {

                                             Toast.MakeText(this.View.Context, "DXF File \"" + Title + ".dxf\" saved to documents folder", ToastLength.Short).Show();

                                         }
                                         else
                                             Toast.MakeText(this.View.Context, "Couldn't save DXF File \"" + Title + ".dxf\" to documents folder", ToastLength.Long).Show();
                                     }
                                     catch
                                     {
                                         senddialog.Dismiss();
                                         Toast.MakeText(this.View.Context, "Couldn't save DXF File \"" + Title + ".dxf\" to documents folder", ToastLength.Long).Show();
                                     }
                                     break;
                                     // PDF email: renders the plan to a bitmap and lays out a
                                     // one-page Letter PDF at App.documentDir/<Title>.pdf, holding
                                     // the title above a framed picture of the plan. It then
                                     // attaches that PDF to an email draft.
                                     case 5:
                                     try
                                     {


                                         if (Title == "untitled")
                                         {
                                             Toast.MakeText(this.View.Context, "Please Save Contractor Plan File Before Emailing as a PDF", ToastLength.Long).Show();
                                             break;
                                         }

                                         // For a plan titled Garden the PDF is Garden.pdf in
                                         // App.documentDir, alongside the .plcx and .dxf files of
                                         // the same name.
                                         string path = System.IO.Path.Combine(App.documentDir, Title + ".pdf");
                                         Bitmap image = BuildPlanImage();
                                         // A null image stops this case before any file is
                                         // touched, so an older PDF of the same name stays in
                                         // place.
                                         if (image == null) { Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show(); break; }

                                         Toast.MakeText(this.View.Context, "Creating PDF, please wait...", ToastLength.Long).Show();

                                         FileStream fs = null;
                                         try
                                         {
                                             // The inner try covers only building the PDF, so a
                                             // failure there closes and removes the partial file,
                                             // shows a toast and falls through to the email step
                                             // below, which then finds no file.
                                             if (File.Exists(path))
                                             {
                                                 // Once this delete succeeds, the existence checks
                                                 // further down can only find a PDF produced by this
                                                 // run.
                                                 File.Delete(path);
                                             } // delete existing PDF
                                             // PageSize.Letter is 612 by 792 points, and this
                                             // constructor gives 36-point margins on each side,
                                             // which leaves 540 points of usable width.
                                             iTextSharp.text.Document doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.Letter);

                                             if (doc != null)
                                             {
                                                 // FileMode.Create starts the PDF file empty, and the
                                                 // writer below fills it.
                                                 fs = new System.IO.FileStream(path, FileMode.Create);

                                                 if (fs != null)
                                                 {

                                                     // The writer binds the document to the file stream.
                                                     // Content added after doc.Open is written out
                                                     // through it.
                                                     PdfWriter writer = PdfWriter.GetInstance(doc, fs);

                                                     if (writer != null)
                                                     {
                                                         // The document has to be opened before the title
                                                         // paragraph and the image are added to it.
                                                         doc.Open();

                                                         // add Title
                                                         // Courier is one of the standard PDF fonts, and
                                                         // passing false leaves it unembedded, so no font
                                                         // file needs to be bundled. CP1252 limits the title
                                                         // to Western European characters.
                                                         BaseFont baseFont = BaseFont.CreateFont("Courier", BaseFont.CP1252, false);

                                                         // Ten-point normal weight keeps the title as a small
                                                         // caption above the picture.
                                                         iTextSharp.text.Font titlefont = new iTextSharp.text.Font(baseFont, 10, iTextSharp.text.Font.NORMAL);

                                                         iTextSharp.text.Paragraph Titlepara = new iTextSharp.text.Paragraph(Title, titlefont);

                                                         // add image



                                                         Stream ms = new MemoryStream();
                                                         // The bitmap is encoded again as PNG into memory,
                                                         // because the PDF image is built from a byte stream
                                                         // rather than from the Android bitmap.
                                                         image.Compress(Bitmap.CompressFormat.Png, 100, ms);

                                                         // Compress leaves the stream positioned at its end,
                                                         // so rewinding lets GetInstance read the PNG from
                                                         // its first byte.
                                                         ms.Seek(0, SeekOrigin.Begin);

                                                         // clean up
                                                         image.Recycle();
                                                         image.Dispose();
                                                         image = null;

                                                         // The PDF image object is created from the in-memory
                                                         // PNG before that stream is closed.
                                                         iTextSharp.text.Image pngImage = iTextSharp.text.Image.GetInstance(ms);

                                                         ms.Close();
                                                         ms.Dispose();
                                                         ms = null;
                                                         // Both limits are the usable width, so the image is
                                                         // fitted into a square while keeping its aspect
                                                         // ratio. With 540 points usable, a 1200 by 800
                                                         // bitmap becomes 540 by 360 and an 800 by 1200 one
                                                         // becomes 360 by 540.
                                                         pngImage.ScaleToFit(doc.PageSize.Width - (doc.LeftMargin + doc.RightMargin), doc.PageSize.Width - (doc.LeftMargin + doc.RightMargin));

                                                         // BOX draws the 5-point black border on all four
                                                         // sides of the scaled picture.
                                                         pngImage.Border = iTextSharp.text.Rectangle.BOX;
                                                         pngImage.BorderColor = iTextSharp.text.BaseColor.Black;
                                                         pngImage.BorderWidth = 5f;

                                                         // The title is added first, so the picture appears
                                                         // below it on the page.
                                                         doc.Add(Titlepara);

                                                         doc.Add(pngImage);

                                                         // Closing the document finishes the PDF, and then
                                                         // the writer and the file stream are closed in that
                                                         // order.
                                                         doc.Close();

                                                         writer.Close();

                                                         // close saving stream
                                                         if (fs != null)
                                                         {
                                                             fs.Close();
                                                             fs.Dispose();
                                                             // Setting fs to null after a normal close tells the
                                                             // catch below that no partial file remains to be
                                                             // removed.
                                                             fs = null;
                                                         }

                                                         App.DisposeLoadingView();
                                                         if (File.Exists(path))
                                                         {

                                                             // As with the gallery PNG, the media scanner is
                                                             // asked to index the new PDF.
                                                             Android.Net.Uri contentUri = Android.Net.Uri.FromFile(new Java.IO.File(path));
                                                             this.View.Context.SendBroadcast(
                                                             new Android.Content.Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE", contentUri));


                                                         }
                                                         else Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show();

                                                     }
                                                     else Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show();
                                                 }
                                                 else Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show();
                                             }
                                             else Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show();
                                         }
                                         catch
                                         {
                                             // Because fs is cleared after a normal close, this
                                             // cleanup runs only when the failure came while the
                                             // file was still open, and it deletes the partial
                                             // PDF.
                                             if (fs != null) { fs.Close(); File.Delete(path); }
                                             senddialog.Dismiss();
                                             Toast.MakeText(this.View.Context, "Couldn't save PDF File \"" + Title + ".pdf\" to documents folder", ToastLength.Long).Show();
                                         }

                                         // A draft is offered only for a file on disk. After a
                                         // failed build the user therefore sees the save-failure
                                         // toast and then this one as well.
                                         if (File.Exists(path))
                                         {
                                             Xamarin.Essentials.EmailMessage message = new Xamarin.Essentials.EmailMessage
                                             {
                                                 Subject = Title,
                                                 Body = Title + " Contractor Plan File as PDF"
                                             };

                                             message.Attachments.Add(
                                                 new Xamarin.Essentials.EmailAttachment(path));
                                             Xamarin.Essentials.Email.ComposeAsync(message);
                                         }
                                         else
                                             Toast.MakeText(this.View.Context, "Couldn't Create PDF File \"" + Title + ".pdf\" to Email", ToastLength.Long).Show();
                                     }
                                     catch
                                     {
                                         senddialog.Dismiss();
                                         Toast.MakeText(this.View.Context, "Couldn't Create PDF File \"" + Title + ".pdf\" to Email", ToastLength.Long).Show();
                                     }
                                     break;
                                     // PDF save: builds the PDF exactly as case 5 does, then hands
                                     // it to a viewer app and reports the save with a toast
                                     // instead of an email.
                                     case 6:
                                     try
                                     {
                                        
  
                                    if (Title == "untitled")
                                    {
                                        Toast.MakeText(this.View.Context, "Please Save Contractor Plan File Before Saving as a PDF", ToastLength.Long).Show();
                                        break;
                                    }
                                
                                     string path = System.IO.Path.Combine(App.documentDir, Title + ".pdf");
                                     Bitmap image = BuildPlanImage();
                                     if (image == null) { Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show(); break; }

                                     Toast.MakeText(this.View.Context, "Creating PDF, please wait...", ToastLength.Long).Show();

                                     // The inner try covers only building the PDF. After a failure
                                     // here the partial file is closed and removed, so the
                                     // existence check below reports that nothing was saved.
                                     FileStream fs = null;
                                     try {
                                             // pdfPath is built the same way as path, so the
                                             // writes here and the existence checks that use path
                                             // all refer to one file.
                                             string pdfPath = System.IO.Path.Combine(App.documentDir, Title + ".pdf");
                                        if (File.Exists(pdfPath)) { File.Delete(pdfPath); } // delete existing PDF
                                            iTextSharp.text.Document doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.Letter);

                                            if (doc != null)
                                            {
                                                fs = new System.IO.FileStream(pdfPath, FileMode.Create);

                                                if (fs != null)
                                                {

                                                 PdfWriter writer = PdfWriter.GetInstance(doc, fs);

                                                if (writer != null)
                                                {
                                                        doc.Open();

                                                        // add Title
                                                        BaseFont baseFont = BaseFont.CreateFont("Courier", BaseFont.CP1252, false);

                                                         iTextSharp.text.Font titlefont = new iTextSharp.text.Font(baseFont, 10, iTextSharp.text.Font.NORMAL);

                                                       iTextSharp.text.Paragraph Titlepara = new iTextSharp.text.Paragraph(Title, titlefont);

                                                     // add image



                                                    Stream ms = new MemoryStream();
                                                    image.Compress(Bitmap.CompressFormat.Png, 100, ms);

                                                    ms.Seek(0, SeekOrigin.Begin);

                                                    // clean up
                                                    image.Recycle();
                                                    image.Dispose();
                                                    image = null;

                                                     iTextSharp.text.Image pngImage = iTextSharp.text.Image.GetInstance(ms);

                                                    ms.Close();
                                                    ms.Dispose();
                                                    ms = null;
                                                        // The same square fit as in case 5 applies: the
                                                        // picture is capped at 540 by 540 points on a Letter
                                                        // page.
                                                        pngImage.ScaleToFit(doc.PageSize.Width - (doc.LeftMargin + doc.RightMargin), doc.PageSize.Width - (doc.LeftMargin + doc.RightMargin));

                                                         pngImage.Border = iTextSharp.text.Rectangle.BOX;
                                                         pngImage.BorderColor = iTextSharp.text.BaseColor.Black;
                                                         pngImage.BorderWidth = 5f;

                                                         doc.Add(Titlepara);

                                                         doc.Add(pngImage);

                                                         doc.Close();

                                                        writer.Close();

                                                        // close saving stream
                                                        if (fs != null)
                                                        {
                                                            fs.Close();
                                                            fs.Dispose();
                                                            fs = null;
                                                        }

                                                        // This is called once the PDF and its stream are
                                                        // closed, before the result is checked.
                                                        App.DisposeLoadingView();
                                                        if (File.Exists(path))
                                                    {

                                                            Android.Net.Uri contentUri = Android.Net.Uri.FromFile(new Java.IO.File(path));
                                                    this.View.Context.SendBroadcast(
                                                                new Android.Content.Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE", contentUri));
                                                            // and open the PDF in a viewing app
                                                             try
                                                              {

                                                                // OpenAsync passes the file to an app that can
                                                                // display it. It is not awaited, so this try catches
                                                                // only errors raised while starting the request, and
                                                                // the saved toast below follows at once.
                                                                Launcher.OpenAsync(new OpenFileRequest
                                                                {
                                                                    File = new ReadOnlyFile(path)

                                                                });

                                                            }
                                                            catch
                                                            {

                                                                Android.Widget.Toast.MakeText(this.View.Context, "Could not start PDF viewer.",ToastLength.Long).Show();

                                                            }


                                                       } else Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show();

                                                    } else Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show();
                                                } else Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show();
                                            } else Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show();
                                     }
                                     catch
                                     {
                                        // As in case 5, only a file left open by the failure is
                                        // closed and deleted here.
                                        if (fs != null) { fs.Close(); File.Delete(path); }
                                        senddialog.Dismiss();
                                        Toast.MakeText(this.View.Context, "Couldn't save PDF File \"" + Title + ".pdf\" to documents folder", ToastLength.Long).Show();
                                    }

                                    // The outcome is read from the file's presence, so after a
                                    // failed build this adds a second toast to the one shown by
                                    // the catch.
                                    if (File.Exists(path))
                                    {
                                        Toast.MakeText(this.View.Context, "PDF File \"" + Title + ".pdf\" saved to documents folder",ToastLength.Short).Show();

                                    }
                                    else
                                    Toast.MakeText(this.View.Context, "Couldn't save PDF File \"" + Title + ".pdf\" to documents folder", ToastLength.Long).Show();
                                    }
                                    catch
                                    {
                                    senddialog.Dismiss();
                                    Toast.MakeText(this.View.Context, "Couldn't save PDF File \"" + Title + ".pdf\" to documents folder", ToastLength.Long).Show();
                                    }
                                         break;
                                     // Cancel only closes the dialog, and the dismissal after the
                                     // switch then runs a second time.
                                     case 7:
                                     senddialog.Dismiss();
                                     break;
                             }
                             // This runs after every case, including the early breaks for an
                             // untitled plan or a null image, so every choice closes the dialog.
                             senddialog.Dismiss();
                         };
                      

                         senddialog.SetTitle("Share Plan");
                         // The window's own background is made transparent, so the list's colour
                         // set below is the only backdrop shown.
                         senddialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

                         
                         // sizing
                         int height = this.Resources.DisplayMetrics.HeightPixels;
                         // Width is half the screen's pixel width and height is the full pixel
                         // height. On a 1920 by 1200 display the dialog is 960 wide and 1200 tall.
                         senddialog.Window.SetLayout(this.Resources.DisplayMetrics.WidthPixels / 2, height);

                         // An alpha of 235 out of 255 makes the light grey list nearly opaque.
                         listView1.SetBackgroundColor(Android.Graphics.Color.Argb(235,200,200,200));

                         // The list view is the dialog's whole content, so its size and colour
                         // define what the user sees.
                         senddialog.SetContentView(listView1);




                    // window position
                         senddialog.Window.SetGravity(GravityFlags.Center);

                        // Touching outside the window or pressing back closes the dialog without
                        // choosing an item, and in that case the ItemClick handler does not run.
                        senddialog.SetCanceledOnTouchOutside(true);
                         senddialog.SetCancelable(true);

                         // Show is called last, after the content, size, gravity and cancel
                         // behaviour have all been set on the window.
                         senddialog.Show();





            });
        }
    }
}

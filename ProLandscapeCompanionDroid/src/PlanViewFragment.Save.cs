/*
 * Saves the open landscape plan as a ".plcx" XML file in the app's document directory.
 * ShowSaveAsDialog builds a dialog with a name entry and buttons. The buttons check the name, may
 * ask before overwriting an existing file, and pass the full path to SavePlanXml through the local
 * Save function. SavePlanXml picks the newer or older XML layout from the stored companion
 * version, flattens the plan's point lists and plant symbol lists into "|"-separated strings, and
 * serializes them. The two share the fragment's bIsDirty, bCancelExit and Title state: a
 * successful write clears bIsDirty, and the dialog's dismiss handler clears both flags once a save
 * went through.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MonoCross.Droid;
using ProPresenter;
using Color = Android.Graphics.Color;
using Point = Android.Graphics.Point;
using Size = System.Drawing.Size;
using Uri = System.Uri;
using Path = System.IO.Path;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        #region Save As

        /// <summary>
        /// Builds and shows the save dialog. With bSaveDesignOnExit set, the dialog also offers a
        /// No button and asks "Before Leaving Save?"; otherwise it is a plain save dialog. The
        /// dialog itself is laid out and shown later, from a posted action.
        /// </summary>
        public void ShowSaveAsDialog(bool bSaveDesignOnExit = false)
        {
            ClearSelectedButtons();
            // Starts each dialog with bCancelExit false, so that only this dialog's Cancel button
            // can leave it true.
            bCancelExit = false;

            // Set only when the plan has a real title and its file already exists. It decides
            // whether the plain Save Plan button is offered and whether Save Plan As refuses the
            // current name.
            bool bFoundExistingIsCurrent = false;

            var dialog = new Android.App.Dialog(View.Context, Resource.Style.Dialog);

            // fName starts as the current title, or empty for an "untitled" plan so that such a
            // plan has to be given a name before it can be saved.
            string fName = "";
            if (Title != "untitled")
            {
                fName = Title;
                string sPlanPath = System.IO.Path.Combine(ProPresenter.App.documentDir, fName + ".plcx");
                if (System.IO.File.Exists(sPlanPath)) bFoundExistingIsCurrent = true;
            }

            bool bSave = false;
            Android.Dialog.Section section = new Android.Dialog.Section();
            Android.Dialog.EntryElement fileName = new Android.Dialog.EntryElement("Plan Name:", fName, 17);
            fileName.Hint = "Plan Name";
            if (Title != "untitled") fileName.Hint = Title;

            // Every button reads fName, not the entry element, so typed names reach the buttons
            // only through this handler.
            fileName.Changed += (sender, e) => { fName = fileName.Value; };

            section.Add(fileName);

            // Saves the plan under sName and closes this dialog; both save buttons end here.
            void Save(string sName)
            {
                // bSave is what the dismiss handler reads; it is set before Dismiss and set back
                // to false below if the write left the plan dirty.
                bSave = true;

                dialog.Dismiss();

                View.Invalidate();
                // The new name reaches the action bar and the fragment's Title through the view's
                // UI queue, not at once.
                View.Post(() =>
                {
                    MainActivity._legacybar.Title = sName;

                    Title = sName;
                });

                // For example, the name "Backyard" becomes documentDir/Backyard.plcx.
                string sPlanName = System.IO.Path.Combine(ProPresenter.App.documentDir, sName + ".plcx");
                SavePlanXml(sPlanName);
                // A failed save leaves the plan dirty, and the DismissEvent handler then keeps it so.
                if (bIsDirty) bSave = false;
            }

            Android.Dialog.Section section2 = new Android.Dialog.Section();

            Android.Dialog.ButtonElement saveBtn = new Android.Dialog.ButtonElement("Save Plan", (o, e) =>
            {
                string sName;

                // An empty name raises an alert and leaves the dialog open for another entry.
                if (String.IsNullOrEmpty(fName))
                {
                    ProPresenter.App.ShowAlertDialog("No Plan Name Entered.", "Please enter a Plan name to save the plan.", false);
                }
                else
                {
                    sName = fName;

                    // pos is the index of the first character from the invalid set, and that
                    // character is quoted in the alert; the dialog stays open.
                    int pos = sName.IndexOfAny(InteractiveDesignActivity.GraphicsUtility.GetInvalidFileNameCharacters());
                    if (pos >= 0)
                    {
                        string sMsg = "Invalid File Name.  The name has an invalid character of: \"" + sName[pos] + "\"";
                        ProPresenter.App.ShowAlertDialog(sMsg, "Please re-enter file name without invalid characters.", false);
                    }
                    else
                    {
                        // The overwrite prompt is skipped when the plan is saved, on exit or not,
                        // under the name of its own file. Re-saving an existing plan is then
                        // expected to replace it; another plan's file is only replaced on Yes.
                        bool bShowYesNo = true;
                        if (bSaveDesignOnExit && sName == Title) bShowYesNo = false;
                        if (bFoundExistingIsCurrent && sName == Title) bShowYesNo = false;

                        if (bShowYesNo)
                        {
                            string sPlanPath = System.IO.Path.Combine(ProPresenter.App.documentDir, sName + ".plcx");
                            // Only Yes saves over the existing file; Cancel leaves it and this dialog as they are.
                            if (System.IO.File.Exists(sPlanPath))
                            {
                                var builder = new Android.App.AlertDialog.Builder(View.Context);
                                // Yes saves under the name that was captured when Save Plan was
                                // tapped, not under whatever the entry holds by then.
                                builder.SetPositiveButton("Yes", (a, b) => { builder.Dispose(); Save(sName); });
                                builder.SetNegativeButton("Cancel", (a, b) => { builder.Dispose(); });

                                string s1 = "Plan Name '" + sName + "' Already Exists";
                                string s2 = "Overwrite Plan '" + sName + "'?";

                                builder.SetTitle(s1);
                                builder.SetMessage(s2);
                                builder.SetCancelable(true);
                                builder.Create().Show();
                                // Returning keeps the save dialog open behind the confirmation;
                                // any save now happens only from the Yes handler.
                                return;
                            }
                        }
                        // Reached when no prompt is needed or when no file of that name exists
                        // yet.
                        Save(sName);
                    }
                }
            });

            // Save Plan As never re-saves the current plan's existing file; it prompts for every
            // existing file of the entered name.
            Android.Dialog.ButtonElement saveAsBtn = new Android.Dialog.ButtonElement("Save Plan As", (o, e) =>
            {
                string sName;

                if (String.IsNullOrEmpty(fName))
                {
                    ProPresenter.App.ShowAlertDialog("No Plan Name Entered.", "Please enter a Plan name to save the plan.", false);
                }
                else
                {
                    // When the current plan already has a file, the unchanged name only moves
                    // focus back to the entry, so the user must type a new name; re-saving under
                    // the same name is left to Save Plan.
                    if (bFoundExistingIsCurrent)
                    {
                        if (fName == Title)
                        {
                            fileName.SetFocus();
                            return;
                        }
                    }

                    sName = fName;
                    int pos = sName.IndexOfAny(InteractiveDesignActivity.GraphicsUtility.GetInvalidFileNameCharacters());
                    if (pos >= 0)
                    {
                        string sMsg = "Invalid File Name.  The name has an invalid character of: \"" + sName[pos] + "\"";
                        ProPresenter.App.ShowAlertDialog(sMsg, "Please re-enter file name without invalid characters.", false);
                    }
                    else
                    {
                        // Unlike Save Plan, nothing here skips the prompt on exit, so any existing
                        // file of this name needs a Yes.
                        string sPlanPath = System.IO.Path.Combine(ProPresenter.App.documentDir, sName + ".plcx");
                        // Only Yes saves over the existing file; Cancel leaves it and this dialog as they are.
                        if (System.IO.File.Exists(sPlanPath))
                        {
                            var builder = new Android.App.AlertDialog.Builder(View.Context);
                            builder.SetPositiveButton("Yes", (a, b) => { builder.Dispose(); Save(sName); });
                            builder.SetNegativeButton("Cancel", (a, b) => { builder.Dispose(); });

                            string s1 = "Plan Name '" + sName + "' Already Exists";
                            string s2 = "Overwrite Plan '" + sName + "'?";

                            builder.SetTitle(s1);
                            builder.SetMessage(s2);
                            builder.SetCancelable(true);
                            builder.Create().Show();
                            return;
                        }
                        Save(sName);
                    }
                }

            });

            // Offered only on exit: the plan is left unsaved and whichever navigation is pending
            // goes ahead. The flag checks run in order, and the design check comes last, so it
            // wins. For example, with home and show both set and design not set, the home block is
            // skipped and the show block selects position 1.
            Android.Dialog.ButtonElement noBtn = new Android.Dialog.ButtonElement("No", (o, e) =>
            {
                try
                {
                    bSave = false;
                    bCancelExit = false;
                    // bSave stays false here, so the dismiss handler changes nothing; the flags
                    // are cleared directly below instead.
                    this.Activity.RunOnUiThread(() => dialog.Dismiss());

                    // A pending back press is replayed through the activity once its flag and
                    // bIsDirty are cleared.
                    if (bBackKeyPressed)
                    {
                        bBackKeyPressed = false;
                        bCancelExit = false;
                        bIsDirty = false;
                        this.Activity.OnBackPressed();
                    }

                    // Home goes ahead only when neither show nor design is also pending. It drops
                    // the cached views and lists held on MainActivity and selects drop-down
                    // position 0.
                    if (bHomePressed)
                    {
                        if (!bShowPressed && !bDesignPressed)
                        {
                            bHomePressed = false;
                            bCancelExit = false;
                            bIsDirty = false;
                            MainActivity.homeView = null;
                            MainActivity.designView = null;
                            MainActivity.designList = null;
                            MainActivity.presentationList = null;
                            MainActivity.planView = null;
                            MainActivity._legacybar.DropDownSelectedItemPosition = 0;
                            MainActivity._legacybar.Invalidate();
                        }
                    }

                    // Show runs unless design is pending; it clears the home flag too and selects
                    // position 1.
                    if (bShowPressed)
                    {
                        if (!bDesignPressed)
                        {
                            bHomePressed = false;
                            bShowPressed = false;
                            bCancelExit = false;
                            bIsDirty = false;
                            MainActivity.homeView = null;
                            MainActivity.designView = null;
                            MainActivity.designList = null;
                            MainActivity.presentationList = null;
                            MainActivity.planView = null;
                            MainActivity._legacybar.DropDownSelectedItemPosition = 1;
                            MainActivity._legacybar.Invalidate();
                        }
                    }

                    // Design always runs when set, clears the home and show flags, and selects
                    // position 2.
                    if (bDesignPressed)
                    {
                        bDesignPressed = false;
                        bHomePressed = false;
                        bShowPressed = false;
                        bCancelExit = false;
                        bIsDirty = false;
                        MainActivity.homeView = null;
                        MainActivity.designView = null;
                        MainActivity.designList = null;
                        MainActivity.presentationList = null;
                        MainActivity.planView = null;
                        MainActivity._legacybar.DropDownSelectedItemPosition = 2;
                        MainActivity._legacybar.Invalidate();
                    }
                }
                catch
                {

                }
            });

            // bCancelExit stays true after the dialog closes, because the dismiss handler resets
            // it only when a save went through.
            Android.Dialog.ButtonElement cancelBtn = new Android.Dialog.ButtonElement("Cancel", (o, e) =>
            {
                bCancelExit = true;
                dialog.Dismiss();
            });

            // Save Plan appears only for a plan whose file exists, No only on exit, and Save Plan
            // As and Cancel always. An untitled plan on exit therefore shows Save Plan As, No and
            // Cancel.
            if (bFoundExistingIsCurrent) section2.Add(saveBtn);
            section2.Add(saveAsBtn);
            if (bSaveDesignOnExit) section2.Add(noBtn);
            section2.Add(cancelBtn);

            var root = new Android.Dialog.RootElement("Save Plan")
            {
                section,
                section2
            };

            // The dialog's content is a ListView that DialogAdapter fills from the root's two
            // sections.
            var adapter = new Android.Dialog.DialogAdapter(View.Context, root, null);
            var lv = new ListView(View.Context) { Adapter = adapter };

            View.Post(() =>
            {
                string s1 = Title;
                // For the title "Backyard" this gives: Save " Backyard " (with spaces inside the
                // quotes); on exit the "Before Leaving Save?" text is used instead.
                String s = "Save \" " + s1 + " \"";
                String s2 = "Before Leaving Save? \" " + s1 + " \"";

                if (bSaveDesignOnExit) s = s2;

                dialog.SetTitle(s);
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                int nHeight = Resources.DisplayMetrics.HeightPixels;
                // The dialog is half the screen wide and the full screen high, and gravity pins it
                // to the top-left. On a 1920x1200 screen it is 960 by 1200.
                dialog.Window.SetLayout(Resources.DisplayMetrics.WidthPixels / 2, nHeight);

                // Alpha 235 out of 255 keeps the grey list nearly opaque over the transparent
                // window background.
                lv.SetBackgroundColor(Color.Argb(235, 200, 200, 200));

                dialog.SetContentView(lv);
                dialog.Window.SetGravity(GravityFlags.Left | GravityFlags.Top);
                // Tapping outside the dialog or pressing back closes it without setting bSave or
                // bCancelExit, so the flags keep their values.
                dialog.SetCanceledOnTouchOutside(true);
                dialog.SetCancelable(true);
                dialog.Show();

                // Runs on every dismissal, whichever way it happens, but clears bIsDirty and
                // bCancelExit only after a successful Save.
                dialog.DismissEvent += (sender, e) => {
                    if (bSave)
                    {
                        bIsDirty = false;
                        bCancelExit = false;
                    }
                };

            });
        }


        /// <summary>
        /// Opens the dialog in its plain form, with no No button and the "Save" title.
        /// </summary>
        public void SaveAsPlanXml()
        {
            ShowSaveAsDialog();
        }

        /// <summary>
        /// Writes the plan to sFilename, a full path ending in ".plcx". On success it shows a
        /// "saved" toast and clears bIsDirty. Any exception shows a failure toast instead and
        /// leaves bIsDirty as it was.
        /// </summary>
        public void SavePlanXml(string sFilename)
        {
            try
            {
                ClearSelectedButtons();
                // Settings are re-read so that the version, scale and close-shape values used
                // below are current.
                ProPresenter.App.Settings.Read();

                bool bUseNewPlan = false;
                string sVer = ProPresenter.App.Settings.CompanionVersion;

                var info = new InfoDataItem();
                // When no companion version is stored yet, it is taken from the info data and
                // written back to settings, so later saves find it there.
                if (String.IsNullOrEmpty(sVer))
                {
                    if (ProPresenter.ObjectFinder.Instance.GetInfoData(info))
                    {
                        if (!String.IsNullOrEmpty(info.Version))
                        {
                            ProPresenter.App.Settings.CompanionVersion = info.Version;
                            sVer = ProPresenter.App.Settings.CompanionVersion;
                            ProPresenter.App.Settings.Write();
                        }
                    }
                }

                if (!String.IsNullOrEmpty(sVer))
                {
                    // This is a substring test: "24.1" selects the new layout, and so does any
                    // version containing one of these substrings, such as "123.0". Any other
                    // version, or none at all, selects the old layout.
                    if (sVer.Contains("23.") || sVer.Contains("24.") || sVer.Contains("25.") || sVer.Contains("26.") || sVer.Contains("27."))
                        bUseNewPlan = true;
                    else
                        bUseNewPlan = false;
                }

                Stream stream = null;

                var planXML = new PlanXML();
                OldPlanXML oldPlanXML = null;
                if (!bUseNewPlan)
                {
                    oldPlanXML = new OldPlanXML();
                }

                string filename = Path.GetFileName(sFilename);
                // Save always passes a name ending in ".plcx", so the last dot is the extension's:
                // "/docs/Back.yard.plcx" gives "Back.yard".
                filename = filename.Remove(filename.LastIndexOf('.'));

                planXML.Title = filename;
                planXML.Date = DateTime.Now.ToString();
                planXML.Version = "3.1";
                if (!bUseNewPlan) planXML.Version = "3.0";
                // The first scale setting that is true wins, in the order Scale1, Scale2, Scale3;
                // with none set the scale is "1/64".
                if (ProPresenter.App.Settings.Scale1) planXML.Scale = "1/8";
                else if (ProPresenter.App.Settings.Scale2) planXML.Scale = "1/16";
                else if (ProPresenter.App.Settings.Scale3) planXML.Scale = "1/32";
                else planXML.Scale = "1/64";
                // The plan's size is stored as the background image's width and height, written as
                // strings.
                planXML.PlanWidth = nBackImageWidth.ToString();
                planXML.PlanHeight = nBackImageHeight.ToString();
                if (ProPresenter.App.Settings.CloseShape) planXML.CloseShape = "1";
                else planXML.CloseShape = "0";

                // Salesperson, Company and Version go into UserName, CompanyName and Description.
                // An empty value leaves its field untouched.
                if (ProPresenter.ObjectFinder.Instance.GetInfoData(info))
                {
                    if (!String.IsNullOrEmpty(info.Salesperson))
                    {
                        planXML.UserName = info.Salesperson;
                    }
                    if (!String.IsNullOrEmpty(info.Company))
                    {
                        planXML.CompanyName = info.Company;
                    }
                    if (!String.IsNullOrEmpty(info.Version))
                    {
                        planXML.Description = info.Version;
                    }

                }

                // Each point is written as "X,Y", and points are joined by "|", so (10,20) and
                // (30,40) give "10,20|30,40". Because += on a null string starts from empty in C#,
                // the first point needs no special case. A null or empty list leaves the field
                // unassigned.
                if (propertyPoints != null && propertyPoints.Count > 0)
                {
                    for (int i = 0; i < propertyPoints.Count; i++)
                    {
                        planXML.propertyPoints += String.Format("{0},{1}", propertyPoints[i].X, propertyPoints[i].Y);
                        if (i < propertyPoints.Count - 1) planXML.propertyPoints += "|";
                    }
                }

                if (housePoints != null && housePoints.Count > 0)
                {
                    for (int i = 0; i < housePoints.Count; i++)
                    {
                        planXML.buildingPoints += String.Format("{0},{1}", housePoints[i].X, housePoints[i].Y);
                        if (i < housePoints.Count - 1) planXML.buildingPoints += "|";
                    }
                }

                if (paverPoints != null && paverPoints.Count > 0)
                {
                    for (int i = 0; i < paverPoints.Count; i++)
                    {
                        planXML.paverPoints += String.Format("{0},{1}", paverPoints[i].X, paverPoints[i].Y);
                        if (i < paverPoints.Count - 1) planXML.paverPoints += "|";
                    }
                }

                if (edgingPoints != null && edgingPoints.Count > 0)
                {
                    for (int i = 0; i < edgingPoints.Count; i++)
                    {
                        planXML.edgingPoints += String.Format("{0},{1}", edgingPoints[i].X, edgingPoints[i].Y);
                        if (i < edgingPoints.Count - 1) planXML.edgingPoints += "|";
                    }
                }

                // Only the Points count gates this block. Names, IDs, types and colors are each
                // joined up to their own count, so the five strings match item for item only as
                // far as the lists themselves do.
                if (plantArray != null && plantArray.Points.Count > 0)
                {
                    for (int i = 0; i < plantArray.Points.Count; i++)
                    {
                        planXML.symbolPoints += String.Format("{0},{1}", plantArray.Points[i].X, plantArray.Points[i].Y);
                        if (i < plantArray.Points.Count - 1) planXML.symbolPoints += "|";
                    }

                    for (int i = 0; i < plantArray.Name.Count; i++)
                    {
                        planXML.symbolNames += String.Format("{0}", plantArray.Name[i]);
                        if (i < plantArray.Name.Count - 1) planXML.symbolNames += "|";
                    }

                    for (int i = 0; i < plantArray.ObjectID.Count; i++)
                    {
                        planXML.symbolIDs += String.Format("{0}", plantArray.ObjectID[i]);
                        if (i < plantArray.ObjectID.Count - 1) planXML.symbolIDs += "|";
                    }

                    for (int i = 0; i < plantArray.Type.Count; i++)
                    {
                        planXML.symbolTypes += String.Format("{0}", plantArray.Type[i]);
                        if (i < plantArray.Type.Count - 1) planXML.symbolTypes += "|";
                    }

                    for (int i = 0; i < plantArray.ColorID.Count; i++)
                    {
                        planXML.symbolColors += String.Format("{0}", plantArray.ColorID[i]);
                        if (i < plantArray.ColorID.Count - 1) planXML.symbolColors += "|";
                    }
                }


                try
                {
                    // FileMode.Create replaces an existing file of this name, or creates a new
                    // one.
                    stream = new FileStream(sFilename, FileMode.Create);
                    if (stream != null)
                    {
                        // The old format gets every field of planXML, including its "3.0" version.
                        if (!bUseNewPlan && oldPlanXML != null)
                        {
                            oldPlanXML.Title = planXML.Title;
                            oldPlanXML.Date = planXML.Date;
                            oldPlanXML.Description = planXML.Description;
                            oldPlanXML.Scale = planXML.Scale;
                            oldPlanXML.PlanWidth = planXML.PlanWidth;
                            oldPlanXML.PlanHeight = planXML.PlanHeight;
                            oldPlanXML.CloseShape = planXML.CloseShape;
                            oldPlanXML.Version = planXML.Version;
                            oldPlanXML.UserName = planXML.UserName;
                            oldPlanXML.CompanyName = planXML.CompanyName;
                            oldPlanXML.propertyPoints = planXML.propertyPoints;
                            oldPlanXML.buildingPoints = planXML.buildingPoints;
                            oldPlanXML.paverPoints = planXML.paverPoints;
                            oldPlanXML.edgingPoints = planXML.edgingPoints;
                            oldPlanXML.symbolPoints = planXML.symbolPoints;
                            oldPlanXML.symbolNames = planXML.symbolNames;
                            oldPlanXML.symbolTypes = planXML.symbolTypes;
                            oldPlanXML.symbolIDs = planXML.symbolIDs;
                            oldPlanXML.symbolColors = planXML.symbolColors;


                            // The old layout is serialized as OldPlanXML, so its XML takes that
                            // type's shape rather than PlanXML's.
                            var serializer = new XmlSerializer(typeof(OldPlanXML));
                            if (serializer != null)
                            {
                                serializer.Serialize(stream, oldPlanXML);
                            }
                        }
                        else
                        {
                            var serializer = new XmlSerializer(typeof(PlanXML));
                            if (serializer != null)
                            {
                                serializer.Serialize(stream, planXML);
                            }
                        }
                    }
                }
                finally
                {
                    // The stream is closed whether or not serialization threw; an exception still
                    // goes on to the outer catch.
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                    stream = null;
                }

                // Reached only when no exception escaped, so a failed save shows no "saved" toast
                // and leaves the plan marked dirty.
                Toast.MakeText(View.Context, filename + " saved", ToastLength.Long).Show();
                // This is the flag that Save checks right after SavePlanXml returns, to decide
                // whether the save counts.
                bIsDirty = false;
            }
            catch (Exception)
            {
                // The failure toast names the full path; bIsDirty keeps its value, so Save treats
                // the attempt as unsaved.
                Toast.MakeText(View.Context, "Couldn't save plan: " + sFilename, ToastLength.Long).Show();
            }

        }


        #endregion
    }
}

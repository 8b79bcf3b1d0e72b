/*
 * Loads a saved landscape plan file into the fragment's drawing layers, and builds the dialog that
 * lists saved plans to open, delete or replace with a new one. OpenPlanXml deserializes the file
 * as PlanXML, and when the Title is empty it reads the file again as OldPlanXML and copies the
 * fields across. It then turns each pipe-separated point string into a layer's point list and
 * creates or refills that layer's polygon view. It places the view using the scroll view's scale
 * factor and rebuilds the layer while nDrawMode names that layer. Last it applies the saved scale
 * and shape settings, the grid size and the zoom, and shows the plan's name. OpenXmlDialog lists
 * the ".plcx" files in App.documentDir, and clicking one either calls OpenPlanXml or deletes the
 * file, depending on which checkbox is set.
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
using Android.Graphics;
using System.Timers;

using MonoCross.Droid;
using ProPresenter;


using System.IO;
using MonoCross.Navigation;
using Android.Dialog;
using System.Xml.Serialization;
using MonoCross.Utilities;

namespace ProLandscapeCompanion.Droid
{
    // Plan Scrolling View Screen Class
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        /**********************************************************************/
        /// <summary>
        /// Open Plan XML File
        /// </summary>
        public void OpenPlanXml(string sFilename)
        {
            // Any exception thrown while reading, deserializing or parsing ends up in the catch at
            // the bottom. Layers already rebuilt before the failure keep their new data.
            try
            {
                // The plan is marked clean before anything is read, so bIsDirty is false even when
                // the load later fails.
                bIsDirty = false;

                // 12 is the default grid size, and it stays when the file's Scale matches none of
                // the four strings tested below; it equals the "1/16" case.
                int gridSize = 12;
                ClearSelectedButtons();

                // bPatternMode stays true while the layers are rebuilt. It is cleared after all
                // layers load, or by the catch when a failure stops the load partway.
                bPatternMode = true;

                // The using block closes the reader on every path out, including the early returns
                // and exceptions.
                using (TextReader textReader = new StreamReader(sFilename))
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(PlanXML));
                    // The newer PlanXML shape is tried first; an empty Title below is what marks a
                    // file as the older layout.
                    PlanXML newplanxml = (PlanXML)deserializer.Deserialize(textReader);

                    // A null result ends the load before any layer is changed.
                    if (newplanxml == null) { return; }

                    // The older layout is read with its own type and copied field by field into
                    // newplanxml, so the rest of the method only deals with the PlanXML shape.
                    if (String.IsNullOrEmpty(newplanxml.Title))
                    {
                        // This is an older Plan. Convert...
                        deserializer = null;
                        deserializer = new XmlSerializer(typeof(OldPlanXML));
                        // A second reader is opened because the first one has already been read to
                        // the end by the first Deserialize.
                        using (TextReader textReader2 = new StreamReader(sFilename))
                        {
                            OldPlanXML oldplanxml = (OldPlanXML)deserializer.Deserialize(textReader2);

                            // If the older type also comes back null, newplanxml keeps whatever
                            // the first pass produced, with its empty Title.
                            if (oldplanxml != null)
                            {
                                newplanxml.Title = oldplanxml.Title;
                                newplanxml.Date = oldplanxml.Date;
                                newplanxml.Description = oldplanxml.Description;
                                newplanxml.Scale = oldplanxml.Scale;
                                newplanxml.PlanWidth = oldplanxml.PlanWidth;
                                newplanxml.PlanHeight = oldplanxml.PlanHeight;
                                newplanxml.CloseShape = oldplanxml.CloseShape;
                                newplanxml.Version = oldplanxml.Version;
                                newplanxml.UserName = oldplanxml.UserName;
                                newplanxml.CompanyName = oldplanxml.CompanyName;
                                newplanxml.propertyPoints = oldplanxml.propertyPoints;
                                newplanxml.buildingPoints = oldplanxml.buildingPoints;
                                newplanxml.paverPoints = oldplanxml.paverPoints;
                                newplanxml.edgingPoints = oldplanxml.edgingPoints;
                                newplanxml.symbolPoints = oldplanxml.symbolPoints;
                                newplanxml.symbolNames = oldplanxml.symbolNames;
                                newplanxml.symbolTypes = oldplanxml.symbolTypes;
                                newplanxml.symbolIDs = oldplanxml.symbolIDs;
                                newplanxml.symbolColors = oldplanxml.symbolColors;
                            }
                        }
                    }

                    if (newplanxml == null) { return; }

                    // Set the Property Boundary Data
                    if (newplanxml.propertyPoints.Length > 0)
                    {
                        // Points are stored as "x,y" pairs joined by '|'. Example: "10,20|30,40"
                        // gives Points (10,20) and (30,40). A null point string throws in the
                        // Length test above and goes to the catch.
                        if (propertyPoints != null)
                        {
                            propertyPoints.Clear();
                            propertyPoints = null;
                        }

                        propertyPoints = new List<Point>();

                        // A trailing '|' leaves an empty last segment, and Convert.ToInt32 throws
                        // a FormatException on it.
                        string[] points = newplanxml.propertyPoints.Split('|');

                        for (int i = 0; i < points.Length; i++)
                        {
                            string[] xy = points[i].Split(',');
                            // A segment with no comma gives a one-element xy array, so xy[1]
                            // throws. A non-integer part makes Convert.ToInt32 throw. Both end the
                            // load in the catch.
                            propertyPoints.Add(new Point(Convert.ToInt32(xy[0]), Convert.ToInt32(xy[1])));
                        }

                        // The polygon view is created on the first load and attached to the
                        // LayerRelativePlanView that is the scroll view's first child. Later loads
                        // hand the new list to the existing view through AddPoints.
                        if (propertyPolygon == null)
                        {
                            // this.View must be an HVScrollView whose first child is a
                            // LayerRelativePlanView, or the casts throw into the catch.
                            propertyPolygon = new PropertyLinePolygon(this.View.Context, propertyPoints, (LayerRelativePlanView)((HVScrollView)this.View).GetChildAt(0), this);
                        }
                        else
                        {
                            propertyPolygon.AddPoints(propertyPoints);
                        }

                        if (propertyPolygon != null)
                        {
                            // The shift is the extra half-width the plan gains above scale 1.
                            // Example: nDisplayWidth 1000 and sf 1.5 give nPlanWidth 1000 + 750 =
                            // 1750, and the unscaled size is 1500, so dW is 250 and the view sits
                            // 250 px right of nViewXOffset.
                            float sf = ((HVScrollView)this.View).GetScaleFactor();

                            int nPlanWidth = (int)(nDisplayWidth + ((float)nDisplayWidth * 0.5f * sf));
                            int nPlanHeight = (int)(nDisplayHeight + ((float)nDisplayHeight * 0.5f * sf));
                            int dW = nPlanWidth - (int)(nDisplayWidth + (float)nDisplayWidth * 0.5f);
                            int dH = nPlanHeight - (int)(nDisplayHeight + (float)nDisplayHeight * 0.5f);

                            // At sf of exactly 1, dW and dH are 0. Below 1 they would be negative,
                            // and this branch uses the plain offsets instead.
                            if (sf > 1)
                            {
                                propertyPolygon.SetX(nViewXOffset + dW);
                                propertyPolygon.SetY(nViewYOffset + dH);
                            }
                            else
                            {
                                propertyPolygon.SetX(nViewXOffset);
                                propertyPolygon.SetY(nViewYOffset);
                            }
                        }

                        // nDrawMode names this layer only for the BuildPropertyArray(true) call
                        // and is reset to NONE right after. If the build throws, the catch resets
                        // it.
                        nDrawMode = (int)Constants.DrawModes.PROPERTYLINE;

                        BuildPropertyArray(true);

                        nDrawMode = (int)Constants.DrawModes.NONE;
                    }
                    // A layer the file has no data for is emptied, as a new plan empties it, so
                    // nothing of the plan shown before stays on the canvas.
                    else if (propertyPoints != null) { propertyPoints.Clear(); propertyPoints = null; }

                    // Set the Building Footprint Data
                    if (newplanxml.buildingPoints.Length > 0)
                    {
                        // The building footprint goes through the same parse, create-or-refill and
                        // placement steps as the property boundary, using housePoints and
                        // housePolygon.
                        if (housePoints != null)
                        {
                            housePoints.Clear();
                            housePoints = null;
                        }

                        housePoints = new List<Point>();

                        string[] points = newplanxml.buildingPoints.Split('|');

                        for (int i = 0; i < points.Length; i++)
                        {
                            string[] xy = points[i].Split(',');
                            housePoints.Add(new Point(Convert.ToInt32(xy[0]), Convert.ToInt32(xy[1])));
                        }

                        if (housePolygon == null)
                        {
                            housePolygon = new HouseLinePolygon(this.View.Context, housePoints, (LayerRelativePlanView)((HVScrollView)this.View).GetChildAt(0), this);
                        }
                        else
                        {
                            housePolygon.AddPoints(housePoints);
                        }

                        if (housePolygon != null)
                        {
                            // The same scale-factor offset as the property layer is applied, so
                            // all layers line up at any zoom.
                            float sf = ((HVScrollView)this.View).GetScaleFactor();

                            int nPlanWidth = (int)(nDisplayWidth + ((float)nDisplayWidth * 0.5f * sf));
                            int nPlanHeight = (int)(nDisplayHeight + ((float)nDisplayHeight * 0.5f * sf));
                            int dW = nPlanWidth - (int)(nDisplayWidth + (float)nDisplayWidth * 0.5f);
                            int dH = nPlanHeight - (int)(nDisplayHeight + (float)nDisplayHeight * 0.5f);

                            if (sf > 1)
                            {
                                housePolygon.SetX(nViewXOffset + dW);
                                housePolygon.SetY(nViewYOffset + dH);
                            }
                            else
                            {
                                housePolygon.SetX(nViewXOffset);
                                housePolygon.SetY(nViewYOffset);
                            }
                        }

                        // HOUSELINE is set only around BuildHouseArray(true).
                        nDrawMode = (int)Constants.DrawModes.HOUSELINE;

                        BuildHouseArray(true);

                        nDrawMode = (int)Constants.DrawModes.NONE;
                    }
                    else if (housePoints != null) { housePoints.Clear(); housePoints = null; }

                    // Set the Patio Area Data
                    if (newplanxml.paverPoints.Length > 0)
                    {
                        // The patio layer repeats the same steps with paverPoints and
                        // paverPolygon.
                        if (paverPoints != null)
                        {
                            paverPoints.Clear();
                            paverPoints = null;
                        }

                        paverPoints = new List<Point>();

                        string[] points = newplanxml.paverPoints.Split('|');

                        for (int i = 0; i < points.Length; i++)
                        {
                            string[] xy = points[i].Split(',');
                            paverPoints.Add(new Point(Convert.ToInt32(xy[0]), Convert.ToInt32(xy[1])));
                        }

                        if (paverPolygon == null)
                        {
                            paverPolygon = new PaverLinePolygon(this.View.Context, paverPoints, (LayerRelativePlanView)((HVScrollView)this.View).GetChildAt(0), this);
                        }
                        else
                        {
                            paverPolygon.AddPoints(paverPoints);
                        }

                        if (paverPolygon != null)
                        {
                            float sf = ((HVScrollView)this.View).GetScaleFactor();

                            int nPlanWidth = (int)(nDisplayWidth + ((float)nDisplayWidth * 0.5f * sf));
                            int nPlanHeight = (int)(nDisplayHeight + ((float)nDisplayHeight * 0.5f * sf));
                            int dW = nPlanWidth - (int)(nDisplayWidth + (float)nDisplayWidth * 0.5f);
                            int dH = nPlanHeight - (int)(nDisplayHeight + (float)nDisplayHeight * 0.5f);

                            if (sf > 1)
                            {
                                paverPolygon.SetX(nViewXOffset + dW);
                                paverPolygon.SetY(nViewYOffset + dH);
                            }
                            else
                            {
                                paverPolygon.SetX(nViewXOffset);
                                paverPolygon.SetY(nViewYOffset);
                            }
                        }

                        // PAVER is set only around BuildPaverArray(true).
                        nDrawMode = (int)Constants.DrawModes.PAVER;

                        BuildPaverArray(true);

                        nDrawMode = (int)Constants.DrawModes.NONE;
                    }
                    else if (paverPoints != null) { paverPoints.Clear(); paverPoints = null; }

                    // Set the Edging Data
                    if (newplanxml.edgingPoints.Length > 0)
                    {
                        // The edging layer repeats the same steps with edgingPoints and
                        // edgingPolygon.
                        if (edgingPoints != null)
                        {
                            edgingPoints.Clear();
                            edgingPoints = null;
                        }

                        edgingPoints = new List<Point>();

                        string[] points = newplanxml.edgingPoints.Split('|');

                        for (int i = 0; i < points.Length; i++)
                        {
                            string[] xy = points[i].Split(',');
                            edgingPoints.Add(new Point(Convert.ToInt32(xy[0]), Convert.ToInt32(xy[1])));
                        }

                        if (edgingPolygon == null)
                        {
                            edgingPolygon = new EdgingLinePolygon(this.View.Context, edgingPoints, (LayerRelativePlanView)((HVScrollView)this.View).GetChildAt(0), this);
                        }
                        else
                        {
                            edgingPolygon.AddPoints(edgingPoints);
                        }

                        if (edgingPolygon != null)
                        {
                            float sf = ((HVScrollView)this.View).GetScaleFactor();

                            int nPlanWidth = (int)(nDisplayWidth + ((float)nDisplayWidth * 0.5f * sf));
                            int nPlanHeight = (int)(nDisplayHeight + ((float)nDisplayHeight * 0.5f * sf));
                            int dW = nPlanWidth - (int)(nDisplayWidth + (float)nDisplayWidth * 0.5f);
                            int dH = nPlanHeight - (int)(nDisplayHeight + (float)nDisplayHeight * 0.5f);

                            if (sf > 1)
                            {
                                edgingPolygon.SetX(nViewXOffset + dW);
                                edgingPolygon.SetY(nViewYOffset + dH);
                            }
                            else
                            {
                                edgingPolygon.SetX(nViewXOffset);
                                edgingPolygon.SetY(nViewYOffset);
                            }
                        }
                        
                        // EDGING is set around BuildEdgeArray, which is called with no arguments,
                        // and then reset to NONE.
                        nDrawMode = (int)Constants.DrawModes.EDGING;
                        
                        BuildEdgeArray();
                        
                        nDrawMode = (int)Constants.DrawModes.NONE;
                    }
                    else if (edgingPoints != null) { edgingPoints.Clear(); edgingPoints = null; }

                    // Set the Symbol Arrangement Data
                    if (newplanxml.symbolPoints.Length > 0)
                    {
                        // An existing PlantPointArray is kept and its six lists emptied; a new
                        // array is made only when none exists yet.
                        if (plantArray != null)
                        {
                            plantArray.ColorID.Clear();
                            plantArray.Name.Clear();
                            plantArray.ObjectID.Clear();
                            plantArray.Points.Clear();
                            plantArray.Type.Clear();
                            plantArray.SymbolID.Clear();
                        }
                        else plantArray = new PlantPointArray();

                        // Each symbol field is its own pipe-separated string, and entry i of each
                        // list describes symbol i. Example: symbolPoints "5,5|9,9" with
                        // symbolNames "Oak|Rose" gives two symbols. Each list is filled from its
                        // own string, so each count follows that string's number of segments.
                        string[] points = newplanxml.symbolPoints.Split('|');

                        for (int i = 0; i < points.Length; i++)
                        {
                            string[] xy = points[i].Split(',');
                            {
                                plantArray.Points.Add(new Point(Convert.ToInt32(xy[0]), Convert.ToInt32(xy[1])));
                            }
                        }

                        string[] names = newplanxml.symbolNames.Split('|');

                        for (int i = 0; i < names.Length; i++)
                        {
                            plantArray.Name.Add(names[i]);
                        }

                        // Types are parsed once here, and the array is read again below to choose
                        // each symbol's drawable.
                        string[] types = newplanxml.symbolTypes.Split('|');

                        for (int i = 0; i < types.Length; i++)
                        {
                            plantArray.Type.Add(Convert.ToInt32(types[i]));
                        }

                        string[] ids = newplanxml.symbolIDs.Split('|');

                        // For each ID, the drawable is taken from dbArray's first entry whose
                        // ObjectID and Type both match. Otherwise a default drawable is chosen by
                        // category.
                        for (int i = 0; i < ids.Length; i++)
                        {
                            plantArray.ObjectID.Add(Convert.ToInt32(ids[i]));

                            // The category defaults to trees when the types string has fewer
                            // entries than the IDs string.
                            int nType = (int)CategoryID.trees;

                            if (types.Length > i)
                            {
                                nType = Convert.ToInt32(types[i]);
                            }

                            if (dbArray != null)
                            {
                                bool found = false;

                                for (int l = 0; l < dbArray.ObjectID.Count; l++)
                                {
                                    if (Convert.ToInt32(ids[i]) == dbArray.ObjectID[l] && nType == dbArray.Type[l])
                                    {
                                        found = true;
                                        plantArray.SymbolID.Add(dbArray.SymbolID[l]);
                                        break;
                                    }
                                }

                                // On no match, a category that is none of the three tested here
                                // adds no SymbolID. SymbolID can then end up shorter than
                                // ObjectID.
                                if (!found)
                                {
                                    if (nType == (int)CategoryID.trees) plantArray.SymbolID.Add(Resource.Drawable.shrub_symbol);
                                    if (nType == (int)CategoryID.tall_shrubs) plantArray.SymbolID.Add(Resource.Drawable.tree_symbol);
                                    if (nType == (int)CategoryID.perennials) plantArray.SymbolID.Add(Resource.Drawable.flower_symbol);
                                }
                            }
                            else
                            {
                                // With no dbArray loaded, every ID takes the category default
                                // drawable.
                                if (nType == (int)CategoryID.trees) plantArray.SymbolID.Add(Resource.Drawable.shrub_symbol);
                                if (nType == (int)CategoryID.tall_shrubs) plantArray.SymbolID.Add(Resource.Drawable.tree_symbol);
                                if (nType == (int)CategoryID.perennials) plantArray.SymbolID.Add(Resource.Drawable.flower_symbol);
                            }
                        }

                        string[] colors = newplanxml.symbolColors.Split('|');

                        for (int i = 0; i < colors.Length; i++)
                        {
                            // Colors are parsed as integers, so an empty or non-numeric segment
                            // throws into the catch.
                            plantArray.ColorID.Add(Convert.ToInt32(colors[i]));
                        }

                        // As with the other layers, the plant view is created once and reloaded
                        // later through AddPointArray.
                        if (plantPolygon == null)
                        {
                            plantPolygon = new PlantLayerPolygon(this.View.Context, plantArray, null, (LayerRelativePlanView)((HVScrollView)this.View).GetChildAt(0), this);
                        }
                        else
                        {
                            plantPolygon.AddPointArray(plantArray);
                        }

                        if (plantPolygon != null)
                        {
                            // The plant layer is placed with the same scale-factor offset as the
                            // line layers.
                            float sf = ((HVScrollView)this.View).GetScaleFactor();

                            int nPlanWidth = (int)(nDisplayWidth + ((float)nDisplayWidth * 0.5f * sf));
                            int nPlanHeight = (int)(nDisplayHeight + ((float)nDisplayHeight * 0.5f * sf));
                            int dW = nPlanWidth - (int)(nDisplayWidth + (float)nDisplayWidth * 0.5f);
                            int dH = nPlanHeight - (int)(nDisplayHeight + (float)nDisplayHeight * 0.5f);

                            if (sf > 1)
                            {
                                plantPolygon.SetX(nViewXOffset + dW);
                                plantPolygon.SetY(nViewYOffset + dH);
                            }
                            else
                            {
                                plantPolygon.SetX(nViewXOffset);
                                plantPolygon.SetY(nViewYOffset);
                            }
                        }
                    }
                    else if (plantPolygon != null) plantPolygon.ClearPointArray();

                    // Every layer has been rebuilt at this point, so pattern mode ends before the
                    // settings and view updates below.
                    bPatternMode = false;

                    // Display the plan
                    if (newplanxml.Scale == "1/8")
                    {
                        // Each known Scale string sets exactly one of the four Scale flags and a
                        // grid size: "1/8" gives 24, "1/16" gives 12, "1/32" gives 6 and "1/64"
                        // gives 3. The grid halves each time the denominator doubles. An unknown
                        // string leaves the flags unchanged.
                        App.Settings.Scale1 = true;
                        App.Settings.Scale2 = false;
                        App.Settings.Scale3 = false;
                        App.Settings.Scale4 = false;

                        gridSize = 24;
                    }

                    if (newplanxml.Scale == "1/16")
                    {
                        App.Settings.Scale1 = false;
                        App.Settings.Scale2 = true;
                        App.Settings.Scale3 = false;
                        App.Settings.Scale4 = false;

                        gridSize = 12;
                    }

                    if (newplanxml.Scale == "1/32")
                    {
                        App.Settings.Scale1 = false;
                        App.Settings.Scale2 = false;
                        App.Settings.Scale3 = true;
                        App.Settings.Scale4 = false;

                        gridSize = 6;
                    }

                    if (newplanxml.Scale == "1/64")
                    {
                        App.Settings.Scale1 = false;
                        App.Settings.Scale2 = false;
                        App.Settings.Scale3 = false;
                        App.Settings.Scale4 = true;

                        gridSize = 3;
                    }

                    // Only "1" or "0" change CloseShape; any other value keeps the current
                    // setting.
                    if (newplanxml.CloseShape == "1") App.Settings.CloseShape = true;
                    else if (newplanxml.CloseShape == "0") App.Settings.CloseShape = false;

                    // The settings are written after both the scale and the shape values may have
                    // changed.
                    App.Settings.Write();

                    // The checks compare exact types, so a subclass of LayerRelativePlanView or
                    // BackImageView would not match and the grid and zoom would not be updated.
                    View view = ((HVScrollView)this.View).GetChildAt(0);
                    if (view.GetType() == typeof(LayerRelativePlanView))
                    {
                        if (((LayerRelativePlanView)view).ChildCount > 0)
                        {
                            // The background grid is expected as the plan view's first child. It
                            // gets the new grid size and is invalidated so that it redraws.
                            View vBack = ((LayerRelativePlanView)view).GetChildAt(0);
                            if (vBack.GetType() == typeof(BackImageView))
                            {
                                ((BackImageView)vBack).GridSize = gridSize;
                                vBack.Invalidate();
                            }
                        }

                        // The zoom is reset only when the plan view has the expected type.
                        ResetZoom();
                    }

                    // The shown name is the file name with its last extension removed, so
                    // "/docs/Yard.plcx" becomes "Yard". A name with no dot makes Remove throw into
                    // the catch after the layers have loaded. Files picked in OpenXmlDialog always
                    // end in ".plcx".
                    string fname = System.IO.Path.GetFileName(sFilename);
                    fname = fname.Remove(fname.LastIndexOf('.'));
                    Toast.MakeText(this.View.Context, fname + " opened", ToastLength.Short).Show();
                    // The name is shown in both the activity's bar and the fragment's Title.
                    MainActivity._legacybar.Title = fname;
                    Title = fname;
                }
            }
            catch (Exception)
            {
                // Both mode flags are reset so that a failed load does not leave the view in
                // pattern mode or in a layer draw mode.
                bPatternMode = false;
                nDrawMode = (int)Constants.DrawModes.NONE;
                Toast.MakeText(this.View.Context, "Couldn't open plan: " + sFilename, ToastLength.Long).Show();
            }
        }



        /**********************************************************************/
        /// <summary>
        /// Open Plan XML Dialog
        /// </summary>
        private void OpenXmlDialog()
        {
            // Any failure while building the dialog is caught silently, and no dialog appears.
            try
            {
                // dialog and da start out null so the click handlers can capture them. They are
                // assigned further down, before Show, so the handlers see the real objects when
                // they run.
                Android.App.Dialog dialog = null;
                DialogAdapter da = null;
                // bDeletePlan is shared by the checkbox handlers and every file row, and it
                // decides whether a click opens or deletes the file.
                bool bDeletePlan = false;
 
                CheckboxElement open = null;
                CheckboxElement delete = null;
 
                Section iSection = new Section("Select To Open, Delete or Start A New Plan");
 
                Section list = new Section("Open Plan From List"); 
            
                // The two checkboxes work as a pair. Checking one unchecks the other, sets
                // bDeletePlan, renames the list section and refreshes the adapter. Each handler
                // acts only when its box becomes checked.
                open = new CheckboxElement("Open Plan   (Currently Selected)", true);
                open.Changed += delegate {
                    if (open.Value == true)
                    {
                        open.Value = true;
                        delete.Value = false;
                        bDeletePlan = false;
                        list.Caption = ("Open Plan From List");
                        da.NotifyDataSetChanged();
                    }
                };
 
                iSection.Add(open);
 
                delete = new CheckboxElement("Delete Plan", false);
                delete.Changed += delegate {
                    if (delete.Value == true)
                    {
                        delete.Value = true;
                        open.Value = false;
                        bDeletePlan = true;
                        list.Caption = ("Delete Plan From List");
                        da.NotifyDataSetChanged();
                    }
                };
 
                iSection.Add(delete);
 
                // The "Start a New Plan" row is built from a resource bitmap and two font sizes,
                // like the file rows below.
                ImageStringElement isenew = new ImageStringElement(BitmapFactory.DecodeResource(this.View.Context.Resources, Resource.Drawable.new_document_icon), null);
                isenew.FontSizeLarge = 24;
                isenew.FontSizeSmall = 14;
                isenew.TextTop = "Start a New Plan";
                // Closes the dialog and asks to start a new plan (PlanListDialog.NewPlan_Click clears the canvas).
                isenew.Click += delegate {
                    if (dialog != null) { dialog.Dismiss(); }
                    new PlanListDialog { fragment = this }.NewPlan_Click(isenew, EventArgs.Empty);
                };
 
                iSection.Add(isenew);

                // This empty section with no caption sits between the choices and the file list.
                Section saveSecion = new Section();

                // Only names ending in ".plcx" are listed, compared without regard to case.
                var filenames = MXDevice.File.GetFileNames(App.documentDir);

                foreach (string filename in filenames.Where(p => p.ToLower().EndsWith(".plcx")))
                {
                    if (filename.ToLower().EndsWith(".plcx"))
                    {
                        // Each row's handler captures its own sTemp, so each row opens or deletes
                        // its own file.
                        String sTemp = filename;
                        String sFile = System.IO.Path.GetFileName(sTemp);

                        // Names that no longer exist on disk are skipped.
                        if (File.Exists(sTemp))
                        {
                            ImageStringElement isetemp = new ImageStringElement(BitmapFactory.DecodeResource(this.View.Context.Resources, Resource.Drawable.plan_icon), null);
                            isetemp.FontSizeLarge = 18;
                            isetemp.FontSizeSmall = 14;
                            isetemp.TextTop = sFile;
                            try
                            {
                                // If the file's info cannot be read, the row is still listed, just
                                // without a bottom line.
                                FileInfo fi = new FileInfo(sTemp);
                                if (fi.FullName.Length > 1)
                                {
                                    isetemp.TextBottom = "Last Modified: " + fi.LastAccessTime.ToString();
                                }
                            }
                            catch
                            {
                            }
                            isetemp.Click += delegate {
                                if (dialog != null) {dialog.Dismiss(); }

                                // bDeletePlan is read when the row is clicked, so the checkbox
                                // state at that moment decides the action.
                                if (!bDeletePlan)
                                {
                                    OpenPlanXml(sTemp);
                                }
                                else
                                {
                                    try
                                    {
                                        // The dialog is already dismissed here, so the list is not
                                        // refreshed; the next time the dialog opens it lists the
                                        // files again.
                                        File.Delete(sTemp);
                                        Toast.MakeText(this.View.Context, "Plan Deleted", ToastLength.Long).Show();
                                    }
                                    catch
                                    {
                                        Toast.MakeText(this.View.Context, "Error deleting file", ToastLength.Long).Show();
                                    }
                                }
                            };

                            list.Add(isetemp);
                        }
                    }
                }

                // When no plan row was added, one placeholder row is shown instead.
                if (list.Count < 1)
                {
                    StringElement e = new StringElement("No plans created to open.", Resource.Layout.dialogexit);
                    e.Value = "Create a new plan.";
                    list.Add(e);
                }

                Section closeSection = new Section("");
                
                StringElement exit = new StringElement("Exit", Resource.Layout.dialogexit);
                exit.FontSize = 28;
                exit.FontColor = Android.Graphics.Color.Blue;
                exit.bCenter = true;
                // The Exit row closes the dialog if it exists.
                exit.Click += delegate {
                    if (dialog != null)
                    {
                        dialog.Dismiss(); dialog.Hide();
                    }
                };
                closeSection.Add(exit);

                RootElement root = new RootElement("");
                root.Add(iSection);
                root.Add(saveSecion);
                root.Add(list);
                root.Add(closeSection);

                // The adapter is assigned here, and from then on the checkbox handlers can call
                // NotifyDataSetChanged on it.
                da = new DialogAdapter(this.View.Context, root, null);
 
                ListView localListView = new ListView(this.View.Context);
                localListView.Adapter = da;

                dialog = new Android.App.Dialog(this.View.Context, Resource.Style.FullHeightDialog);
                dialog.SetTitle("Open or Delete PRO Landscape Companion Plan");
                dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.LightGray));

                // The dialog takes 75% of the screen width and the full height. Example: 1200 px
                // wide gives 900 px.
                int width = (int)(Resources.DisplayMetrics.WidthPixels * 0.75f);
                dialog.Window.SetLayout(width, Resources.DisplayMetrics.HeightPixels);

                dialog.SetContentView(localListView);

                // The dialog is anchored to the top left corner, not centred.
                dialog.Window.SetGravity(Android.Views.GravityFlags.Left | Android.Views.GravityFlags.Top);

                // The dialog can also be closed by touching outside it or pressing Back, and
                // neither opens nor deletes anything.
                dialog.SetCanceledOnTouchOutside(true);
                dialog.SetCancelable(true);
                dialog.Show();
            }
            catch
            {
            }
        }
    }
}

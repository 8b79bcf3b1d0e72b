using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using IxMilia.Dxf.Entities;
using MonoCross.Droid;
using MonoCross.Utilities;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        #region Save DXF
        /// <summary>
        /// Writes every layer to one DXF file whatever nDrawMode is, while the Build methods only
        /// run in their own draw modes. Any exception while building the drawing lands in the outer
        /// catch, so the user sees one "Couldn't save plan" toast and no partial file is opened.
        /// </summary>
        public void SavePlanDXF(string sFilename)
        {
            //Setup a try catch to make sure drawing object are valid
            try
            {
                //initial drawing object
                var Drawing = new IxMilia.Dxf.DxfFile();
                // Defaults go in first so the settings below overwrite them and are not reset.
                Drawing.Header.SetDefaults();
                Drawing.ViewPorts.Clear();
                // Canvas coordinates are written unchanged, so one canvas unit becomes one drawing
                // inch. Plant radii below are in the same units.
                Drawing.Header.DefaultDrawingUnits = IxMilia.Dxf.DxfUnits.Inches;
                Drawing.Header.Thickness = 1;
                Drawing.Header.AlignDirection = true;
                Drawing.Header.UCSOrigin = new IxMilia.Dxf.DxfPoint(0, 0, 1);
                // LWPOLYLINE entities need R14 or later, so the version must stay at or above
                // that.
                Drawing.Header.Version = IxMilia.Dxf.DxfAcadVersion.R2000;

                //Property Lines Drawing
                if (propertyPoints != null && propertyPoints.Count > 0 && Ppa == null)
                    Ppa = new List<PointArray>();

                //if there are any points within property list
                if (propertyPoints != null && propertyPoints.Count > 1 && Ppa != null)
                {
                    //clear point array
                    Ppa.Clear();
                    // Collects the points of the current piece. A (-1,-1) entry ends a piece and
                    // is never written as a vertex.
                    var pointTemp = new PointArray();
                    
                    //for each property point
                    for (var i = 0; i < propertyPoints.Count; i++)
                    {
                        //if point is -1, -1 then break it up in the point array
                        if (propertyPoints[i].X == -1 && propertyPoints[i].Y == -1)
                        {
                            // This test is always true inside the loop. A trailing separator
                            // therefore closes the last piece here, and no extra piece is added at
                            // the end.
                            if (i < (propertyPoints.Count))  //break up point array and add to the middle of points
                            {
                                // A copy is stored because pointTemp is emptied and reused for the
                                // next piece. Two separators in a row add an empty piece.
                                var temppointa = new PointArray();

                                for (int ss = 0; ss < pointTemp.Points.Count; ss++)
                                    temppointa.Points.Add(pointTemp.Points[ss]);

                                Ppa.Add(temppointa);
                                pointTemp.Points.RemoveRange(0, pointTemp.Points.Count);
                                continue;
                            }
                        }

                        //if point array is not zero add it to the point list
                        if (propertyPoints[i].X != -1 && propertyPoints[i].Y != -1)
                            pointTemp.Points.Add(propertyPoints[i]);

                        // The last piece has no separator after it, so it is added when the loop
                        // ends. pointTemp itself is stored, not a copy.
                        if (i == propertyPoints.Count - 1)
                        {
                            Ppa.Add(pointTemp);
                        }
                    }
                }
                
                //if there are property point arrays then
                if (Ppa != null && Ppa.Count > 0)
                {
                    //add layer to drawing
                    Drawing.Layers.Add(new IxMilia.Dxf.DxfLayer("propertyline", IxMilia.Dxf.DxfColor.FromIndex(1)));

                    //for each property point array
                    for (var a = 0; a < Ppa.Count; a++)
                    {
                        //create a lwpoly line
                        var e = new DxfLwPolyline();

                        //fill parameters
                        e.IsVisible = true;
                        e.Color = IxMilia.Dxf.DxfColor.FromIndex(1); 
                        e.Elevation = 1;

                        //for each point fill vertex of polyline
                        for (var b = 0; b < Ppa[a].Points.Count; b++)
                        {
                            // Always true, because the loop bound already guarantees it.
                            if (b < Ppa[a].Points.Count)
                            {
                                var v = new DxfLwPolylineVertex();
                                v.X = Ppa[a].Points[b].X;
                                // Canvas Y grows downward and DXF Y grows upward, so Y is negated.
                                // For example, a canvas point (10, 30) becomes (10, -30).
                                v.Y = -Ppa[a].Points[b].Y; //Y Negative for XY Plane in DirectX/Open GL
                                e.Vertices.Add(v);
                            }
                        }
                        
                        //add last point in to make a closed shape
                        var d = new DxfLwPolylineVertex();
                        // Repeats the first vertex so the outline closes. This needs every piece
                        // to hold at least one point, or Points[0] throws and the outer catch
                        // reports the save as failed.
                        d.X = Ppa[a].Points[0].X; 
                        d.Y = -Ppa[a].Points[0].Y; //Y Negative for XY Plane in DirectX/Open GL
                        e.Vertices.Add(d);
                        
                        //finalize the parameters
                        e.Layer = "propertyline";
                        // Style is set again after the vertices. The layer color (index 1) is
                        // assigned here.
                        e.IsVisible = true;
                        e.ConstantWidth = 1;
                        e.Thickness = 1;
                        e.Color = IxMilia.Dxf.DxfColor.FromIndex(1);

                        //add to the DXF file
                        Drawing.Entities.Add(e);
                        // Only clears the local reference. The entity stays in Drawing.Entities.
                        e = null;
                    }
                }

                //House Lines Drawing
                if (housePoints != null && housePoints.Count > 0 && Hpa == null)
                    Hpa = new List<PointArray>();

                //if there are any points within house list
                if (housePoints != null && housePoints.Count > 1 && Hpa != null)
                {
                    //clear point array
                    Hpa.Clear();

                    //create temp point array for storage of points
                    var pointTemp = new PointArray();

                    //for each house point
                    for (int j = 0; j < housePoints.Count; j++)
                    {
                        //if point is -1, -1 then break it up in the point array
                        if (housePoints[j].X == -1 && housePoints[j].Y == -1)
                        {
                            // Same splitting as for property lines, with (-1,-1) separating house
                            // outlines.
                            if (j < (housePoints.Count))  //break up point array and add to the middle of points
                            {
                                var temppointa = new PointArray();

                                for (int ss = 0; ss < pointTemp.Points.Count; ss++)
                                    temppointa.Points.Add(pointTemp.Points[ss]);

                                Hpa.Add(temppointa);
                                pointTemp.Points.RemoveRange(0, pointTemp.Points.Count);
                                continue;
                            }
                        }

                        //if point array is not zero add it to the point list
                        if (housePoints[j].X != -1 && housePoints[j].Y != -1)
                            pointTemp.Points.Add(housePoints[j]);

                        // The final outline, which has no trailing separator, is stored without
                        // copying.
                        if (j == housePoints.Count-1)
                        {
                            Hpa.Add(pointTemp);
                        }
                    }
                }

                //if there are house point arrays then
                if (Hpa != null && Hpa.Count > 0)
                {
                    //add layer to drawing
                    Drawing.Layers.Add(new IxMilia.Dxf.DxfLayer("house", IxMilia.Dxf.DxfColor.FromIndex(0)));

                    //for each house point array
                    for (var a = 0; a < Hpa.Count; a++)
                    {
                        //create a lwpoly line
                        var e = new DxfLwPolyline();

                        //fill parameters
                        e.IsVisible = true;
                        // Overwritten with index 0 below, so index 1 here does not reach the file.
                        e.Color = IxMilia.Dxf.DxfColor.FromIndex(1);
                        e.Elevation = 1;

                        //for each point fill vertex of polyline
                        for (var b = 0; b < Hpa[a].Points.Count; b++)
                        {
                            if (b < Hpa[a].Points.Count)
                            {
                                var v = new DxfLwPolylineVertex();
                                v.X = Hpa[a].Points[b].X;
                                // Negated for the same downward canvas Y as the property lines.
                                v.Y = -Hpa[a].Points[b].Y; //Y Negative for XY Plane in DirectX/Open GL
                                e.Vertices.Add(v);
                            }
                        }

                        //add last point in to make a closed shape
                        var d = new DxfLwPolylineVertex();
                        // Closes the outline back to its first point. An empty piece throws here.
                        d.X = Hpa[a].Points[0].X;
                        d.Y = -Hpa[a].Points[0].Y; //Y Negative for XY Plane in DirectX/Open GL
                        e.Vertices.Add(d);

                        //finalize the parameters
                        e.Layer = "house";
                        e.IsVisible = true;
                        // The house outline is drawn four times wider than the other layers so it
                        // stands out.
                        e.ConstantWidth = 4;
                        e.Thickness = 4;
                        e.Color = IxMilia.Dxf.DxfColor.FromIndex(0);

                        //add to the DXF file
                        Drawing.Entities.Add(e);
                        e = null;
                    }
                }

                //Paver Lines Drawing
                if (paverPoints != null && paverPoints.Count > 0 && Vpa == null)
                    Vpa = new List<PointArray>();

                //if there are any points within paver list
                if (paverPoints != null && paverPoints.Count > 1 && Vpa != null)
                {
                    //clear point array
                    Vpa.Clear();
                    // Same splitting as above, with (-1,-1) separating paver areas.
                    var pointTemp = new PointArray();

                    //for each paver point
                    for (var i = 0; i < paverPoints.Count; i++)
                    {
                        //if point is -1, -1 then break it up in the point array
                        if (paverPoints[i].X == -1 && paverPoints[i].Y == -1)
                        {
                            if (i < (paverPoints.Count))  //break up point array and add to the middle of points
                            {
                                var temppointa = new PointArray();

                                for (int ss = 0; ss < pointTemp.Points.Count; ss++)
                                    temppointa.Points.Add(pointTemp.Points[ss]);

                                Vpa.Add(temppointa);
                                pointTemp.Points.RemoveRange(0, pointTemp.Points.Count);
                                continue;
                            }
                        }

                        //if point array is not zero add it to the point list
                        if (paverPoints[i].X != -1 && paverPoints[i].Y != -1)
                            pointTemp.Points.Add(paverPoints[i]);

                        // Adds the last paver area, which has no separator after it.
                        if (i == paverPoints.Count - 1)
                        {
                            Vpa.Add(pointTemp);
                        }
                    }
                }

                //if there are paver point arrays then
                if (Vpa != null && Vpa.Count > 0)
                {
                    //add layer to drawing
                    Drawing.Layers.Add(new IxMilia.Dxf.DxfLayer("paver", IxMilia.Dxf.DxfColor.FromIndex(36)));

                    //for each paver point array
                    for (var a = 0; a < Vpa.Count; a++)
                    {
                        //create a lwpoly line
                        var e = new DxfLwPolyline();

                        //fill parameters
                        e.IsVisible = true;
                        // Overwritten with index 36 below, so index 1 here does not reach the
                        // file.
                        e.Color = IxMilia.Dxf.DxfColor.FromIndex(1);
                        e.Elevation = 1;

                        //for each point fill vertex of polyline
                        for (var b = 0; b < Vpa[a].Points.Count; b++)
                        {
                            if (b < Vpa[a].Points.Count)
                            {
                                var v = new DxfLwPolylineVertex();
                                v.X = Vpa[a].Points[b].X;
                                v.Y = -Vpa[a].Points[b].Y; //Y Negative for XY Plane in DirectX/Open GL
                                e.Vertices.Add(v);
                            }
                        }

                        //add last point in to make a closed shape
                        var d = new DxfLwPolylineVertex();
                        // Closes the paver area to its first point. An empty piece throws here.
                        d.X = Vpa[a].Points[0].X;
                        d.Y = -Vpa[a].Points[0].Y; //Y Negative for XY Plane in DirectX/Open GL
                        e.Vertices.Add(d);

                        //finalize the parameters
                        e.Layer = "paver";
                        e.IsVisible = true;
                        e.ConstantWidth = 1;
                        e.Thickness = 1;
                        e.Color = IxMilia.Dxf.DxfColor.FromIndex(36);

                        //add to the DXF file
                        Drawing.Entities.Add(e);
                        e = null;
                    }
                }

                //Edging Lines Drawing
                if (edgingPoints != null && edgingPoints.Count > 0 && Epa == null)
                    Epa = new List<PointArray>();

                //if there are any points within edging list
                if (edgingPoints != null && edgingPoints.Count > 1 && Epa != null)
                {
                    //clear point array
                    Epa.Clear();
                    // Same splitting, with (-1,-1) separating edging curves.
                    var pointTemp = new PointArray();

                    //for each edging point
                    for (var i = 0; i < edgingPoints.Count; i++)
                    {
                        //if point is -1, -1 then break it up in the point array
                        if (edgingPoints[i].X == -1 && edgingPoints[i].Y == -1)
                        {
                            if (i < (edgingPoints.Count))  //break up point array and add to the middle of points
                            {
                                var temppointa = new PointArray();

                                for (int ss = 0; ss < pointTemp.Points.Count; ss++)
                                    temppointa.Points.Add(pointTemp.Points[ss]);

                                Epa.Add(temppointa);
                                pointTemp.Points.RemoveRange(0, pointTemp.Points.Count);
                                continue;
                            }
                        }

                        //if point array is not zero add it to the point list
                        if (edgingPoints[i].X != -1 && edgingPoints[i].Y != -1)
                            pointTemp.Points.Add(edgingPoints[i]);

                        // Adds the last edging curve, which has no separator after it.
                        if (i == edgingPoints.Count - 1)
                        {
                            Epa.Add(pointTemp);
                        }
                    }
                }

                //if there are edging point arrays then
                if (Epa != null && Epa.Count > 0)
                {
                    //add layer to drawing
                    Drawing.Layers.Add(new IxMilia.Dxf.DxfLayer("edging", IxMilia.Dxf.DxfColor.FromIndex(5)));

                    //for each edging point array
                    for (var k = 0; k < Epa.Count; k++)
                    {
                        //create a DxfSpline
                        var e = new DxfSpline();

                        //fill parameters
                        e.IsVisible = true;
                        // Edging is written as an open spline, so unlike the polylines no closing
                        // point is added.
                        e.Color = IxMilia.Dxf.DxfColor.FromIndex(5);
                        e.Elevation = 1;
                        e.Weight = 1;
                        e.Layer = "edging";
                        // Both tolerances are 3 drawing units.
                        e.FitTolerance = 3;
                        e.ControlPointTolerance = 3;

                        //for each point fill control and fit points of the spline
                        for (var b = 0; b < Epa[k].Points.Count; b++)
                        {
                            if (b < Epa[k].Points.Count)
                            {
                                // Pieces never contain separators after the split, so this filter
                                // never removes a point.
                                if (!(Epa[k].Points[b].X == -1 && Epa[k].Points[b].Y == -1))
                                {
                                    // Each point is both a control point and a fit point, with Y
                                    // negated and Z set to 0.
                                    e.ControlPoints.Add(new IxMilia.Dxf.DxfPoint(Epa[k].Points[b].X, -Epa[k].Points[b].Y, 0));
                                    e.FitPoints.Add(new IxMilia.Dxf.DxfPoint(Epa[k].Points[b].X, -Epa[k].Points[b].Y, 0));
                                }
                            }
                        }

                        //add to the DXF file
                        Drawing.Entities.Add(e);
                        // Only clears the local reference. The spline stays in the drawing.
                        e = null;
                    }
                }

                //Plants Points
                if (plantArray != null && plantArray.Points.Count > 0)
                {
                    //add layer to drawing
                    Drawing.Layers.Add(new IxMilia.Dxf.DxfLayer("plant", IxMilia.Dxf.DxfColor.FromIndex(86)));

                    // The Type list must hold at least as many entries as Points, because it is
                    // indexed in step with it.
                    for (int k = 0; k < plantArray.Points.Count; k++)
                    {
                        //initial default size
                        double size = 48;

                        //small plant or bush get size of 24
                        if (plantArray.Type[k] == (int)CategoryID.tall_shrubs)
                            size = 24;
                        //small sparce plant get size of 12
                        else if (plantArray.Type[k] == (int)CategoryID.perennials)
                            size = 12;

                        // Always true within the loop bound.
                        if (k < plantArray.Points.Count)
                        {
                            // Size is the circle radius. Type 2 gives 24 (48 across), type 3 gives
                            // 12 (24 across), and every other type gives 48 (96 across).
                            var e = new DxfCircle(new IxMilia.Dxf.DxfPoint(plantArray.Points[k].X, -plantArray.Points[k].Y, 0), size);
                        
                            //fill parameters
                            e.Layer = "plant";
                            e.IsVisible = true;
                            e.Thickness = 1;
                            e.Color = IxMilia.Dxf.DxfColor.FromIndex(86);
                        
                            //add to the DXF file
                            Drawing.Entities.Add(e);
                        }
                    }
                }
                
                //save file to file storage
                try
                {
                    // FileMode.Create truncates an existing file with the same name instead of
                    // appending to it.
                    using (var stream = new System.IO.FileStream(sFilename, System.IO.FileMode.Create))
                    {
                        // Disposal by using closes the file even when Save throws.
                        Drawing.Save(stream, true);
                    }
                }
                catch (Exception)
                {
                    // A write failure gets the same toast as a build failure, and nothing is
                    // rethrown.
                    Toast.MakeText(View.Context, "Couldn't save plan: " + sFilename, ToastLength.Long).Show();
                    return;
                }
            }
            catch (Exception)
            {
                // Catches errors from building the drawing, such as an empty piece.
                Toast.MakeText(View.Context, "Couldn't save plan: " + sFilename, ToastLength.Long).Show();
                return;
            }

        }
        #endregion

        #region Building Arrays
        //Property Lines
        public void BuildPropertyArray(bool bBuildMidPoints = false)
        {
            //Building a list of PointArrays to Use for creating the property Points and the Midpoints from -1, -1
            //to create array breaks for building a property, Helps from having single regonition lines of a property
            if ((nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT) && (propertyPoints != null && propertyPoints.Count > 0) && Ppa == null)
                Ppa = new List<PointArray>();

            // Only runs in property draw modes 1 and 2, and needs at least two points.
            if ((nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT) && (propertyPoints != null && propertyPoints.Count > 1) && Ppa != null)
            {
                //Clear the PointArray
                Ppa.Clear();
                // Unlike SavePlanDXF, a separator at the very last index falls through below. It
                // is skipped as a point, and the points since the previous break become the final
                // piece.
                var pointTemp = new PointArray();

                //For each Property Point Recorded
                for (int i = 0; i < propertyPoints.Count; i++)
                {
                    //if i reaches an array break
                    if (propertyPoints[i].X == -1 && propertyPoints[i].Y == -1)
                    {
                        // A break only splits the points when it is not the last entry.
                        // Consecutive separators still add an empty piece.
                        if (i < (propertyPoints.Count - 1))  // if i doesnt reach the end of the array, break up the array.
                        {
                            var temppointa = new PointArray();

                            for (int ss = 0; ss < pointTemp.Points.Count; ss++)
                                temppointa.Points.Add(pointTemp.Points[ss]);

                            // A copy is stored because pointTemp is cleared and reused.
                            Ppa.Add(temppointa);
                            pointTemp.Points.RemoveRange(0, pointTemp.Points.Count);
                            continue;
                        }
                    }

                    //building the array of points not encountering -1's,-1's
                    if (propertyPoints[i].X != -1 && propertyPoints[i].Y != -1)
                        pointTemp.Points.Add(propertyPoints[i]);

                    //if i reaches the end of the array, add the piece of the array
                    if (i == propertyPoints.Count - 1)
                    {
                        // pointTemp itself is stored, and it is not touched again after this.
                        Ppa.Add(pointTemp);
                    }
                }
            }


            //Building a list of line Mid Points to Use for drawing the length of the line between 2 Points
            if ((nDrawMode == (int)Constants.DrawModes.PROPERTYLINE || nDrawMode == (int)Constants.DrawModes.PROPERTYLINEEDIT) && (propertyPoints != null && propertyPoints.Count > 1 && Ppa != null) && bBuildMidPoints)
            {
                // The old list is dropped and a new one is made, so any holder of the previous
                // reference keeps the old midpoints.
                if (propertyMidPoints != null)
                {
                    propertyMidPoints.RemoveRange(0, propertyMidPoints.Count);
                    propertyMidPoints.Clear();
                    propertyMidPoints = null;
                }
                    
                propertyMidPoints = new List<Point>();

                //Build the Mid Point Points for each pointarray in the list, this ensures no points are connected when building a mid point
                //connecting the lines between every point in a PointArray
                if (Ppa != null && Ppa.Count > 0)
                {
                    // Midpoints are built per piece, so no segment ever joins the end of one piece
                    // to the start of the next.
                    for (int r = 0; r < Ppa.Count; r++)
                    {

                        for (int s = 0; s < Ppa[r].Points.Count; s++)
                        {
                            //every point of the point array except the last point
                            if (s < Ppa[r].Points.Count - 1)
                            {
                                // Point has integer coordinates, so the midpoint halves are
                                // truncated. For example, a=(0,0) and b=(121,50) give a distance
                                // of about 130.9 and the midpoint (60,25).
                                Point a = Ppa[r].Points[s];
                                Point b = Ppa[r].Points[s + 1];

                                float xDistance = a.X - b.X;
                                float yDistance = a.Y - b.Y;
                                float distance = (float)Math.Sqrt(xDistance * xDistance + yDistance * yDistance);

                                // Only segments longer than 100 canvas units get a length label.
                                if (distance > 100)
                                {
                                    propertyMidPoints.Add(new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2));
                                }
                            }

                            //connect the start of the array with the end of the array
                            if (s == Ppa[r].Points.Count - 1)
                            {
                                // Always true, so only the distance decides.
                                bool bDraw = true;

                                // The closing edge runs from the last point back to the first.
                                // With one point it has length 0 and adds nothing. With two points
                                // it is the same segment again, so a second, identical midpoint is
                                // added.
                                Point a = Ppa[r].Points[0];
                                Point b = Ppa[r].Points[s];

                                float xDistance = a.X - b.X;
                                float yDistance = a.Y - b.Y;
                                float distance = (float)Math.Sqrt(xDistance * xDistance + yDistance * yDistance);

                                if (distance > 100 && bDraw)
                                {
                                    propertyMidPoints.Add(new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2));
                                }
                            }
                        }
                    }
                }
            }
        }

        //House Lines functions
        public void BuildHouseArray(bool bBuildMidPoints = false)
        {
            //Building a list of PointArrays to Use for creating the house Points and the Midpoints from -1, -1
            //to create array breaks for building a house, Helps from having single regonition lines of a property
            if ((nDrawMode == (int)Constants.DrawModes.HOUSELINE || nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT) && (housePoints != null && housePoints.Count > 0) && Hpa == null)
                Hpa = new List<PointArray>();

            // Only runs in house draw modes 3 and 4, and needs at least two points.
            if ((nDrawMode == (int)Constants.DrawModes.HOUSELINE || nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT) && (housePoints != null && housePoints.Count > 1) && Hpa != null)
            {
                //Clear the PointArray
                Hpa.Clear();
                var pointTemp = new PointArray();

                for (int i = 0; i < housePoints.Count; i++)
                {
                    //if i reaches an array break
                    if (housePoints[i].X == -1 && housePoints[i].Y == -1)
                    {
                        // A trailing separator does not split, and the last piece is added at the
                        // end of the loop instead.
                        if (i < (housePoints.Count - 1))  // if i doesnt reach the end of the array, break up the array.
                        {
                            var temppointa = new PointArray();

                            for (int ss = 0; ss < pointTemp.Points.Count; ss++)
                                temppointa.Points.Add(pointTemp.Points[ss]);

                            // A copy is stored because pointTemp is cleared and reused.
                            Hpa.Add(temppointa);
                            pointTemp.Points.RemoveRange(0, pointTemp.Points.Count);
                            continue;
                        }
                    }

                    //building the array of points not encountering -1's,-1's
                    if (housePoints[i].X != -1 && housePoints[i].Y != -1)
                        pointTemp.Points.Add(housePoints[i]);

                    //if i reaches the end of the array, add the piece of the array
                    if (i == housePoints.Count - 1)
                    {
                        // Adds the last house outline without copying it.
                        Hpa.Add(pointTemp);
                    }
                }
            }


            //Building a list of line Mid Points to Use for drawing the length of the line between 2 Points
            if ((nDrawMode == (int)Constants.DrawModes.HOUSELINE || nDrawMode == (int)Constants.DrawModes.HOUSELINEEDIT) && (housePoints != null && housePoints.Count > 1 && Hpa != null) && bBuildMidPoints)
            {
                // Replaces the list rather than reusing it.
                if (houseMidPoints != null)
                {
                    houseMidPoints.RemoveRange(0, houseMidPoints.Count);
                    houseMidPoints.Clear();
                    houseMidPoints = null;
                }

                houseMidPoints = new List<Point>();

                //Build the Mid Point Points for each pointarray in the list, this ensures no points are connected when building a mid point
                //connecting the lines between every point in a PointArray
                if (Hpa != null && Hpa.Count > 0)
                {
                    // Midpoints are built per outline, so separate outlines are never joined.
                    for (int r = 0; r < Hpa.Count; r++)
                    {

                        for (int s = 0; s < Hpa[r].Points.Count; s++)
                        {
                            //every point of the point array except the last point
                            if (s < Hpa[r].Points.Count - 1)
                            {
                                // Integer midpoint, so odd sums are truncated. For example, (3,0)
                                // and (204,0) give (103,0).
                                Point a = Hpa[r].Points[s];
                                Point b = Hpa[r].Points[s + 1];

                                float xDistance = a.X - b.X;
                                float yDistance = a.Y - b.Y;
                                float distance = (float)Math.Sqrt(xDistance * xDistance + yDistance * yDistance);

                                // Only edges longer than 100 units get a label.
                                if (distance > 100)
                                {
                                    houseMidPoints.Add(new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2));
                                }
                            }

                            //connect the start of the array with the end of the array
                            if (s == Hpa[r].Points.Count - 1)
                            {
                                // Always true.
                                bool bDraw = true;

                                // The closing edge from the last point back to the first. A
                                // two-point piece gets a duplicate midpoint here.
                                Point a = Hpa[r].Points[0];
                                Point b = Hpa[r].Points[s];

                                float xDistance = a.X - b.X;
                                float yDistance = a.Y - b.Y;
                                float distance = (float)Math.Sqrt(xDistance * xDistance + yDistance * yDistance);

                                if (distance > 100 && bDraw)
                                {
                                    houseMidPoints.Add(new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2));
                                }
                            }
                        }
                    }
                }
            }
        }


        //Paver Lines
        public void BuildPaverArray(bool bBuildMidPoints = false)
        {
            // Overrides the argument, so paver midpoints are rebuilt on every call whatever the
            // caller passes.
            bBuildMidPoints = true;
            //Building a list of PointArrays to Use for creating the paver Points and the Midpoints from -1, -1
            //to create array breaks for building a paver, Helps from having single regonition lines of a property
            if ((nDrawMode == (int)Constants.DrawModes.PAVER || nDrawMode == (int)Constants.DrawModes.PAVEREDIT) && (paverPoints != null && paverPoints.Count > 0) && Vpa == null)
                Vpa = new List<PointArray>();

            // Only runs in paver draw modes 9 and 10, and needs at least two points.
            if ((nDrawMode == (int)Constants.DrawModes.PAVER || nDrawMode == (int)Constants.DrawModes.PAVEREDIT) && (paverPoints != null && paverPoints.Count > 1) && Vpa != null)
            {
                //Clear the PointArray
                Vpa.Clear();
                var pointTemp = new PointArray();

                //For each Paver Point Recorded
                for (int i = 0; i < paverPoints.Count; i++)
                {
                    //if i reaches an array break
                    if (paverPoints[i].X == -1 && paverPoints[i].Y == -1)
                    {
                        // A trailing separator does not split, and the last piece is added at the
                        // end of the loop instead.
                        if (i < (paverPoints.Count - 1))  // if i doesnt reach the end of the array, break up the array.
                        {
                            var temppointa = new PointArray();

                            for (int ss = 0; ss < pointTemp.Points.Count; ss++)
                                temppointa.Points.Add(pointTemp.Points[ss]);

                            // A copy is stored because pointTemp is cleared and reused.
                            Vpa.Add(temppointa);
                            pointTemp.Points.RemoveRange(0, pointTemp.Points.Count);
                            continue;
                        }
                    }

                    //building the array of points not encountering -1's,-1's
                    if (paverPoints[i].X != -1 && paverPoints[i].Y != -1)
                        pointTemp.Points.Add(paverPoints[i]);

                    //if i reaches the end of the array, add the piece of the array
                    if (i == paverPoints.Count - 1)
                    {
                        // Adds the last paver area without copying it.
                        Vpa.Add(pointTemp);
                    }
                }
            }


            //Building a list of line Mid Points to Use for drawing the length of the line between 2 Points
            if ((nDrawMode == (int)Constants.DrawModes.PAVER || nDrawMode == (int)Constants.DrawModes.PAVEREDIT) && (paverPoints != null && paverPoints.Count > 1 && Vpa != null) && bBuildMidPoints)
            {
                // Replaces the list rather than reusing it.
                if (paverMidPoints != null)
                {
                    paverMidPoints.RemoveRange(0, paverMidPoints.Count);
                    paverMidPoints.Clear();
                    paverMidPoints = null;
                }

                paverMidPoints = new List<Point>();

                //Build the Mid Point Points for each pointarray in the list, this ensures no points are connected when building a mid point
                //connecting the lines between every point in a PointArray
                if (Vpa != null && Vpa.Count > 0)
                {
                    // Midpoints are built per paver area, so separate areas are never joined.
                    for (int r = 0; r < Vpa.Count; r++)
                    {

                        for (int s = 0; s < Vpa[r].Points.Count; s++)
                        {
                            //every point of the point array except the last point
                            if (s < Vpa[r].Points.Count - 1)
                            {
                                // Consecutive points of one paver area.
                                Point a = Vpa[r].Points[s];
                                Point b = Vpa[r].Points[s + 1];

                                float xDistance = a.X - b.X;
                                float yDistance = a.Y - b.Y;
                                float distance = (float)Math.Sqrt(xDistance * xDistance + yDistance * yDistance);

                                // Only edges longer than 100 units get a label.
                                if (distance > 100)
                                {
                                    paverMidPoints.Add(new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2));
                                }
                            }

                            //connect the start of the array with the end of the array
                            if (s == Vpa[r].Points.Count - 1)
                            {
                                // Always true.
                                bool bDraw = true;

                                // The closing edge of the paver area. A two-point area gets a
                                // duplicate midpoint here.
                                Point a = Vpa[r].Points[0];
                                Point b = Vpa[r].Points[s];

                                float xDistance = a.X - b.X;
                                float yDistance = a.Y - b.Y;
                                float distance = (float)Math.Sqrt(xDistance * xDistance + yDistance * yDistance);

                                if (distance > 100 && bDraw)
                                {
                                    paverMidPoints.Add(new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2));
                                }
                            }
                        }
                    }
                }
            }
        }

        //Edging Lines
        public void BuildEdgeArray()
        {
            //Building a list of PointArrays to Use for creating the edging Points from -1, -1
            //to create array breaks for building
            if ((nDrawMode == (int)Constants.DrawModes.EDGING || nDrawMode == (int)Constants.DrawModes.EDGINGEDIT) && (edgingPoints != null && edgingPoints.Count > 0) && Epa == null)
                Epa = new List<PointArray>();

            // Only runs in edging draw modes 7 and 8, and needs at least two points. No midpoints
            // are built for edging.
            if ((nDrawMode == (int)Constants.DrawModes.EDGING || nDrawMode == (int)Constants.DrawModes.EDGINGEDIT) && (edgingPoints != null && edgingPoints.Count > 1) && Epa != null)
            {
                //Clear the PointArray
                Epa.Clear();
                var pointTemp = new PointArray();

                //For each Edging Point Recorded
                for (int i = 0; i < edgingPoints.Count; i++)
                {
                    //if i reaches an array break
                    if (edgingPoints[i].X == -1 && edgingPoints[i].Y == -1)
                    {
                        // A trailing separator does not split, and the last curve is added at the
                        // end of the loop instead.
                        if (i < (edgingPoints.Count - 1))  // if i doesnt reach the end of the array, break up the array.
                        {
                            var temppointa = new PointArray();

                            for (int ss = 0; ss < pointTemp.Points.Count; ss++)
                                temppointa.Points.Add(pointTemp.Points[ss]);

                            // A copy is stored because pointTemp is cleared and reused.
                            Epa.Add(temppointa);
                            pointTemp.Points.RemoveRange(0, pointTemp.Points.Count);
                            continue;
                        }
                    }

                    //building the array of points not encountering -1's,-1's
                    if (edgingPoints[i].X != -1 && edgingPoints[i].Y != -1)
                        pointTemp.Points.Add(edgingPoints[i]);

                    //if i reaches the end of the array, add the piece of the array
                    if (i == edgingPoints.Count - 1)
                    {
                        // Adds the last edging curve without copying it.
                        Epa.Add(pointTemp);
                    }
                }
            }

        }
        #endregion

        #region plant stuffs
        /// <summary>
        /// Duplicates the selected plant 50 units right and down, and selects the copy. Only runs
        /// in plant modes 5 and 6 with a valid selection.
        /// </summary>
        public void CopyPlantObject()
        {
            // The bounds check covers only Points. Type, Name, ObjectID, ColorID and SymbolID are
            // parallel lists and must have the same length.
            if (plantPolygon != null && nSelectIndex >= 0 && plantArray != null && nSelectIndex < plantArray.Points.Count && (nDrawMode == (int)Constants.DrawModes.PLANT || nDrawMode == (int)Constants.DrawModes.PLANTEDIT))
            {
                // A new Point is made so the offset below does not move the original plant.
                var loc = new Point(plantArray.Points[nSelectIndex].X,plantArray.Points[nSelectIndex].Y);
                
                //grab the data from the location of the point in the plant array
                int type = plantArray.Type[nSelectIndex];
                // All attributes are read before anything is appended, while nSelectIndex still
                // points at the source plant.
                string name = plantArray.Name[nSelectIndex];
                int objectID = plantArray.ObjectID[nSelectIndex];
                int colorID = plantArray.ColorID[nSelectIndex];
                int symbolID = plantArray.SymbolID[nSelectIndex];
                
                //add to the location so it doesnt overlap the previous
                loc.X += 50;
                // For example, a plant at (100,200) is copied to (150,250).
                loc.Y += 50;
                
                //Size of the canvas
                int iWidth = plantPolygon.Width;
                // Used as the canvas size only when no usable background image is found.
                int iHeight = plantPolygon.Height;
                
                //Root View
                var root = ((HVScrollView)View).GetChildAt(0);

                // When present, the background image's size takes priority over the polygon's
                // size.
                if (root != null && root.GetType() == typeof(LayerRelativePlanView) && ((LayerRelativePlanView)root).ChildCount > 0)
                {
                    //child back image
                    var back = ((LayerRelativePlanView)root).GetChildAt(0);
                
                    //resize canvas based on back image
                    if (back != null && back.GetType() == typeof(BackImageView) && back.Width > 0 && back.Height > 0)
                    {
                        // A background image that has not been laid out yet (zero width or height)
                        // is ignored.
                        iWidth = back.Width;
                        iHeight = back.Height;
                    }                
                }                        
                
                //if our new location will be within the canvas area
                if (loc.X > 0 && loc.Y > 0 && loc.X < iWidth && loc.Y < iHeight)
                {
                    // The point is added only after the bounds check. The early return below
                    // therefore leaves all parallel lists the same length.
                    plantArray.Points.Add(loc);
                }
                else //show toast not in canvas
                {
                    // The check is strict, so a copy landing exactly on an edge or at 0 is
                    // rejected.
                    Toast.MakeText(View.Context, "Plant symbol not copied, symbol is outside of canvas" +
                                   "\nMove symbol to copy further inside canvas", ToastLength.Short).Show();
                    return;
                }
                
                //set new parameters for the reselected point
                bSelect = true;
                // The copy's attributes become the current drawing settings, so the next plant
                // placed matches it.
                nDrawType = type;
                sCurName = name;
                nCurObjectID = objectID;
                nColorID = colorID;
                nCurSymbolID = symbolID;
                
                //add parameters to the plantArray
                plantArray.Type.Add(type);
                // Appended in the same order as the point, which keeps index nSelectIndex
                // consistent across every list.
                plantArray.Name.Add(name);
                plantArray.ObjectID.Add(objectID);
                plantArray.ColorID.Add(colorID);
                plantArray.SymbolID.Add(symbolID);
                
                //index is now the newly created point
                nSelectIndex = plantArray.Points.Count -1;
            
                //add point array to the plant polygon
                plantPolygon.AddPointArray(plantArray);
            
                // Redrawing is posted to the UI thread.
                Activity.RunOnUiThread(() => { plantPolygon.Invalidate();});
            }
        }
        
        /// <summary>
        /// Renames the selected plant and gives it a new object ID from the current settings. Type,
        /// color and symbol ID are left as they were.
        /// </summary>
        public void ChangePlantObject()
        {
            //If our plant polygon is not null and the selected point is valid, and we are in a valid plant position
            if (plantPolygon != null && nSelectIndex >= 0
                                     && plantArray != null && nSelectIndex < plantArray.Points.Count
                                     && (nDrawMode == (int)Constants.DrawModes.PLANT || nDrawMode == (int)Constants.DrawModes.PLANTEDIT))
            {
                //change name of selected point from the current
                plantArray.Name[nSelectIndex] = ProPresenter.App.Settings.CurrentName;
                
                //chane the object ID from the current
                plantArray.ObjectID[nSelectIndex] = ProPresenter.App.Settings.CurrentID;
                                
                //add point array to the plant polygon
                plantPolygon.AddPointArray(plantArray);
                
                //invalidate the plant polygon
                plantPolygon.Invalidate();
                
                //show info toast
                Toast.MakeText(View.Context,"Selected Symbol Change to Current.\n" 
                             + ProPresenter.App.Settings.CurrentName, ToastLength.Short).Show();
            }                
        }
        #endregion
    }
}

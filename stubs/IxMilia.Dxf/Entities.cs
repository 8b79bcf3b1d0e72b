// Stand-in of IxMilia.Dxf.Entities: the entities the plan's DXF export writes (LWPOLYLINE, SPLINE, CIRCLE).
using System;
using System.Collections.Generic;

namespace IxMilia.Dxf.Entities
{
	public abstract class DxfEntity
	{
		public string Layer = "0";
		public DxfColor Color = DxfColor.ByLayer;
		public bool IsVisible = true;

		internal abstract void Write(DxfWriter w);

		internal DxfWriter Begin(DxfWriter w, string type, string subclass)
		{
			w.Pair(0, type).Handle().Pair(100, "AcDbEntity").Pair(8, Layer).Pair(62, Color.RawValue);
			if (!IsVisible) w.Pair(60, 1);
			return w.Pair(100, subclass);
		}
	}

	public class DxfLwPolylineVertex
	{
		/// <summary>
		/// Holds only X and Y, which are all Write puts out per vertex; IxMilia's vertex also
		/// carries a bulge and a starting and ending width.
		/// </summary>
		public double X, Y;
	}

	public class DxfLwPolyline : DxfEntity
	{
		public List<DxfLwPolylineVertex> Vertices = new List<DxfLwPolylineVertex>();
		public bool IsClosed;
		public double ConstantWidth, Elevation, Thickness;

		internal override void Write(DxfWriter w)
		{
			Begin(w, "LWPOLYLINE", "AcDbPolyline").Pair(90, Vertices.Count).Pair(70, IsClosed ? 1 : 0)
				.Pair(43, ConstantWidth).Pair(38, Elevation).Pair(39, Thickness);
			foreach (var v in Vertices) w.Pair(10, v.X).Pair(20, v.Y);
		}
	}

	public class DxfCircle : DxfEntity
	{
		public DxfPoint Center;
		public double Radius, Thickness;

		public DxfCircle() { }
		public DxfCircle(DxfPoint center, double radius) { Center = center; Radius = radius; }

		internal override void Write(DxfWriter w)
		{
			Begin(w, "CIRCLE", "AcDbCircle").Pair(39, Thickness).Point(10, Center).Pair(40, Radius);
		}
	}

	/// <summary>A spline through its control points; with no knots given it gets a clamped uniform knot vector.</summary>
	public class DxfSpline : DxfEntity
	{
		public List<DxfPoint> ControlPoints = new List<DxfPoint>();
		public List<DxfPoint> FitPoints = new List<DxfPoint>();
		public List<double> KnotValues = new List<double>();
		public int DegreeOfCurve = 3;
		public double Elevation, Weight = 1, KnotTolerance = 0.0000001, ControlPointTolerance = 0.0000001, FitTolerance = 0.0000000001;

		internal override void Write(DxfWriter w)
		{
			int n = ControlPoints.Count;
			int degree = Math.Max(1, Math.Min(DegreeOfCurve, n - 1));
			var knots = KnotValues;
			if (knots.Count == 0 && n > 0)
			{
				knots = new List<double>();
				int inner = n - degree;
				for (int i = 0; i < n + degree + 1; i++)
					knots.Add(i <= degree ? 0 : i >= n ? inner : i - degree);
			}
			Begin(w, "SPLINE", "AcDbSpline").Pair(70, 8 + (Weight != 1 ? 4 : 0)).Pair(71, degree)
				.Pair(72, knots.Count).Pair(73, n).Pair(74, FitPoints.Count)
				.Pair(42, KnotTolerance).Pair(43, ControlPointTolerance).Pair(44, FitTolerance);
			foreach (var k in knots) w.Pair(40, k);
			foreach (var p in ControlPoints)
			{
				w.Point(10, p);
				if (Weight != 1) w.Pair(41, Weight);
			}
			foreach (var p in FitPoints) w.Point(11, p);
		}
	}
}

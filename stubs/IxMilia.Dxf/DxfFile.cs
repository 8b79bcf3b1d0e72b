// Stand-in of IxMilia.Dxf (DxfFile and its header, layers, viewports): writes an ASCII DXF file (R2000).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using IxMilia.Dxf.Entities;

namespace IxMilia.Dxf
{
	public enum DxfAcadVersion { R2000 }

	public enum DxfUnits { Unitless = 0, Inches = 1, Feet = 2, Millimeters = 4, Centimeters = 5, Meters = 6 }

	public struct DxfPoint
	{
		public double X, Y, Z;
		public DxfPoint(double x, double y, double z) { X = x; Y = y; Z = z; }
	}

	public class DxfColor
	{
		public short RawValue { get; private set; }
		public static DxfColor ByLayer { get { return new DxfColor { RawValue = 256 }; } }
		public static DxfColor FromIndex(short index) { return new DxfColor { RawValue = index }; }
	}

	public class DxfLayer
	{
		public string Name;
		public DxfColor Color;
		public DxfLayer(string name) : this(name, DxfColor.FromIndex(7)) { }
		public DxfLayer(string name, DxfColor color) { Name = name; Color = color; }
	}

	public class DxfViewPort
	{
		public string Name = "*ACTIVE";
	}

	public class DxfHeader
	{
		public DxfAcadVersion Version;
		public DxfUnits DefaultDrawingUnits;
		public double Thickness;
		public bool AlignDirection;
		public DxfPoint UCSOrigin;

		public void SetDefaults()
		{
			Version = DxfAcadVersion.R2000;
			DefaultDrawingUnits = DxfUnits.Unitless;
			Thickness = 0;
			AlignDirection = false;
			UCSOrigin = new DxfPoint(0, 0, 0);
		}
	}

	public class DxfFile
	{
		public DxfHeader Header = new DxfHeader();
		public List<DxfLayer> Layers = new List<DxfLayer>();
		public List<DxfViewPort> ViewPorts = new List<DxfViewPort> { new DxfViewPort() };
		public List<DxfEntity> Entities = new List<DxfEntity>();

		public DxfFile() { Header.SetDefaults(); }

		public void Save(string path)
		{
			using (var stream = new FileStream(path, FileMode.Create)) Save(stream, true);
		}

		public void Save(Stream stream, bool asText = true)
		{
			// Binary DXF is refused in this stub; IxMilia.Dxf can also write binary files.
			if (!asText) throw new NotSupportedException("Only ASCII DXF is written");
			var w = new DxfWriter();
			var body = new DxfWriter(w);
			body.Pair(0, "SECTION").Pair(2, "TABLES");
			body.Pair(0, "TABLE").Pair(2, "VPORT").Handle().Pair(100, "AcDbSymbolTable").Pair(70, ViewPorts.Count);
			foreach (var v in ViewPorts)
				body.Pair(0, "VPORT").Handle().Pair(100, "AcDbSymbolTableRecord").Pair(100, "AcDbViewportTableRecord").Pair(2, v.Name).Pair(70, 0);
			body.Pair(0, "ENDTAB");
			var layers = new List<DxfLayer>(Layers);
			if (!layers.Exists(l => l.Name == "0")) layers.Insert(0, new DxfLayer("0"));
			body.Pair(0, "TABLE").Pair(2, "LAYER").Handle().Pair(100, "AcDbSymbolTable").Pair(70, layers.Count);
			foreach (var l in layers)
				body.Pair(0, "LAYER").Handle().Pair(100, "AcDbSymbolTableRecord").Pair(100, "AcDbLayerTableRecord")
					.Pair(2, l.Name).Pair(70, 0).Pair(62, l.Color.RawValue).Pair(6, "CONTINUOUS");
			body.Pair(0, "ENDTAB").Pair(0, "ENDSEC");
			body.Pair(0, "SECTION").Pair(2, "ENTITIES");
			foreach (var e in Entities) e.Write(body);
			body.Pair(0, "ENDSEC").Pair(0, "EOF");

			// Only these five header variables are written, and the version is always AC1015
			// whatever Header.Version holds; IxMilia.Dxf writes the full header for the chosen
			// version.
			w.Pair(0, "SECTION").Pair(2, "HEADER")
				.Pair(9, "$ACADVER").Pair(1, "AC1015")
				.Pair(9, "$HANDSEED").Pair(5, (w.NextHandle).ToString("X"))
				.Pair(9, "$INSUNITS").Pair(70, (int)Header.DefaultDrawingUnits)
				.Pair(9, "$THICKNESS").Pair(40, Header.Thickness)
				.Pair(9, "$UCSORG").Point(10, Header.UCSOrigin)
				.Pair(0, "ENDSEC");
			var bytes = Encoding.ASCII.GetBytes(w.Text.ToString() + body.Text.ToString());
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
		}
	}

	/// <summary>Writes DXF group code / value pairs; handles are numbered from the shared counter.</summary>
	internal class DxfWriter
	{
		internal readonly StringBuilder Text = new StringBuilder();
		readonly DxfWriter counter;
		int next = 1;
		internal DxfWriter() { counter = this; }
		internal DxfWriter(DxfWriter shared) { counter = shared; }
		internal int NextHandle { get { return next; } }

		public DxfWriter Pair(int code, object value)
		{
			var s = value is double d ? d.ToString("0.0###########", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
			Text.Append(code.ToString().PadLeft(3)).Append("\r\n").Append(s).Append("\r\n");
			return this;
		}

		public DxfWriter Handle() { return Pair(5, (counter.next++).ToString("X")); }

		public DxfWriter Point(int code, DxfPoint p) { return Pair(code, p.X).Pair(code + 10, p.Y).Pair(code + 20, p.Z); }
	}
}

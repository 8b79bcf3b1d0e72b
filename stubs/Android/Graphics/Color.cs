// Stand-in of the Android platform: android.graphics.Color as Xamarin.Android binds it (a struct of ARGB).
namespace Android.Graphics
{
	public struct Color
	{
		readonly int argb;
		public Color(int argb) { this.argb = argb; }
		public Color(int r, int g, int b, int a = 255) { argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff); }
		public byte A { get { return (byte)(argb >> 24); } }
		public byte R { get { return (byte)(argb >> 16); } }
		public byte G { get { return (byte)(argb >> 8); } }
		public byte B { get { return (byte)argb; } }
		public static implicit operator int(Color c) { return c.argb; }
		public static Color Argb(int alpha, int red, int green, int blue) { return new Color(red, green, blue, alpha); }
		/// <summary>
		/// Android takes only #RRGGBB, #AARRGGBB or a colour name like "red", else throws
		/// IllegalArgumentException; here up to eight hex digits pass, six get alpha ff, other
		/// lengths stay as read, a name throws FormatException.
		/// </summary>
		public static Color ParseColor(string s)
		{
			var h = s.TrimStart('#');
			uint v = System.Convert.ToUInt32(h, 16);
			return new Color((int)(h.Length == 6 ? v | 0xff000000 : v));
		}
		public static bool operator ==(Color a, Color b) { return a.argb == b.argb; }
		public static bool operator !=(Color a, Color b) { return a.argb != b.argb; }
		public override bool Equals(object o) { return o is Color c && c.argb == argb; }
		public override int GetHashCode() { return argb; }
		public override string ToString() { return "Color [A=" + A + ", R=" + R + ", G=" + G + ", B=" + B + "]"; }
		internal SkiaSharp.SKColor ToSK() { return new SkiaSharp.SKColor((uint)argb); }

		public static readonly Color Transparent = new Color(0);
		public static readonly Color Black = new Color(unchecked((int)0xff000000));
		public static readonly Color White = new Color(unchecked((int)0xffffffff));
		public static readonly Color Red = new Color(unchecked((int)0xffff0000));
		public static readonly Color Green = new Color(unchecked((int)0xff008000));
		public static readonly Color Blue = new Color(unchecked((int)0xff0000ff));
		public static readonly Color Gray = new Color(unchecked((int)0xff808080));
		public static readonly Color LightGray = new Color(unchecked((int)0xffd3d3d3));
		public static readonly Color DarkGray = new Color(unchecked((int)0xffa9a9a9));
		public static readonly Color DarkGreen = new Color(unchecked((int)0xff006400));
		public static readonly Color DarkBlue = new Color(unchecked((int)0xff00008b));
		public static readonly Color WhiteSmoke = new Color(unchecked((int)0xfff5f5f5));
	}
}

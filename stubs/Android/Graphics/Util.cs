// Stand-in of the Android platform: android.util (AttributeSet, DisplayMetrics).
namespace Android.Util
{
	/// <summary>The attributes of a layout XML element.</summary>
	public interface IAttributeSet
	{
		int AttributeCount { get; }
		string GetAttributeName(int index);
		string GetAttributeValue(int index);
		string GetAttributeValue(string namespaceUri, string name);
	}

	public enum DisplayMetricsDensity { Low = 120, Medium = 160, Tv = 213, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }

	/// <summary>
	/// New instances start at density 1 and 160 dpi; Android's start with zeros.
	/// </summary>
	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Density { get; set; } = 1f;
		public float ScaledDensity { get; set; } = 1f;
		public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Medium;
		public float Xdpi { get; set; } = 160f;
		public float Ydpi { get; set; } = 160f;
	}

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }
}

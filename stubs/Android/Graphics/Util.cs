// Stand-in of the Android platform: android.util (AttributeSet, DisplayMetrics, TypedValue, Log).
using System;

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

	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Density { get; set; } = 1f;
		public float ScaledDensity { get; set; } = 1f;
		public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Medium;
		public float Xdpi { get; set; } = 160f;
		public float Ydpi { get; set; } = 160f;
		public void SetTo(DisplayMetrics o)
		{
			WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Density = o.Density; ScaledDensity = o.ScaledDensity;
			DensityDpi = o.DensityDpi; Xdpi = o.Xdpi; Ydpi = o.Ydpi;
		}
	}

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

	public class TypedValue : Java.Lang.Object
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
				case ComplexUnitType.In: return value * metrics.Xdpi;
				case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
				default: return value;
			}
		}
	}

	public enum LogPriority { Verbose = 2, Debug = 3, Info = 4, Warn = 5, Error = 6, Assert = 7 }

	public static class Log
	{
		static int Write(string level, string tag, string msg)
		{
			Android.Host.AndroidHost.Log(level + "/" + tag + ": " + msg);
			return 1;
		}
		static string F(string format, object[] args) { return args == null || args.Length == 0 ? format : string.Format(format, args); }
		public static int Verbose(string tag, string format, params object[] args) { return Write("V", tag, F(format, args)); }
		public static int Debug(string tag, string format, params object[] args) { return Write("D", tag, F(format, args)); }
		public static int Info(string tag, string format, params object[] args) { return Write("I", tag, F(format, args)); }
		public static int Warn(string tag, string format, params object[] args) { return Write("W", tag, F(format, args)); }
		public static int Error(string tag, string format, params object[] args) { return Write("E", tag, F(format, args)); }
		public static int Wtf(string tag, string format, params object[] args) { return Write("A", tag, F(format, args)); }
		public static bool IsLoggable(string tag, LogPriority level) { return true; }
	}
}

// Stand-in of the Android platform: android.content.res (Resources over the app's Resources folder, Configuration, AssetManager).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;

namespace Android.Content.Res
{
	public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

	public class Configuration : Java.Lang.Object
	{
		/// <summary>
		/// A new Configuration starts out landscape here, while Android's starts with an undefined
		/// orientation.
		/// </summary>
		public Orientation Orientation { get; set; } = Orientation.Landscape;
		public int ScreenWidthDp { get; set; }
		public int ScreenHeightDp { get; set; }
		public int SmallestScreenWidthDp { get; set; }
		public int DensityDpi { get; set; }
		public float FontScale { get; set; } = 1f;
		public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
	}

	/// <summary>Files of the app's Assets folder.</summary>
	public class AssetManager : Java.Lang.Object
	{
		static string Full(string path) { return System.IO.Path.Combine(AndroidHost.AppDir ?? ".", "Assets", path ?? ""); }
		public Stream Open(string fileName)
		{
			var f = Full(fileName);
			if (!File.Exists(f)) throw new Java.IO.FileNotFoundException(fileName);
			return File.OpenRead(f);
		}
		public string[] List(string path)
		{
			var d = Full(path);
			return Directory.Exists(d) ? Directory.GetFileSystemEntries(d).Select(System.IO.Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray() : new string[0];
		}
	}

	/// <summary>The app's resources: ids from its Resource class, values from Resources/values*/*.xml, files from the other folders.</summary>
	public class Resources : Java.Lang.Object
	{
		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException() { }
			public NotFoundException(string name) : base(name) { }
		}

		public class Theme : Java.Lang.Object
		{
			/// <summary>
			/// Empty body: no style is applied to the theme here, unlike Android.
			/// </summary>
			public void ApplyStyle(int resId, bool force) { }
		}

		public const int StatusBarHeightId = 17105009;
		static Resources system;
		public static Resources System { get { return system ?? (system = new Resources()); } }
		internal static void Reset() { system = null; }

		readonly AssetManager assets = new AssetManager();
		Dictionary<string, string> values;

		public AssetManager Assets { get { return assets; } }
		public Android.Util.DisplayMetrics DisplayMetrics
		{
			get
			{
				return new Android.Util.DisplayMetrics
				{
					WidthPixels = AndroidHost.DisplayWidth, HeightPixels = AndroidHost.DisplayHeight, Density = AndroidHost.Density,
					ScaledDensity = AndroidHost.Density, DensityDpi = (Android.Util.DisplayMetricsDensity)(int)(AndroidHost.Density * 160),
					Xdpi = AndroidHost.Density * 160, Ydpi = AndroidHost.Density * 160
				};
			}
		}
		public Configuration Configuration
		{
			get
			{
				int w = (int)(AndroidHost.DisplayWidth / AndroidHost.Density), h = (int)(AndroidHost.DisplayHeight / AndroidHost.Density);
				return new Configuration
				{
					Orientation = w >= h ? Orientation.Landscape : Orientation.Portrait, ScreenWidthDp = w, ScreenHeightDp = h,
					SmallestScreenWidthDp = Math.Min(w, h), DensityDpi = (int)(AndroidHost.Density * 160)
				};
			}
		}
		public Theme NewTheme() { return new Theme(); }

		/// <summary>Value of &lt;kind name="name"&gt; (e.g. "string", "dimen", "color") from the values folders, or null.</summary>
		public string Value(string kind, string name)
		{
			if (values == null)
			{
				var v = new Dictionary<string, string>();
				var dir = global::System.IO.Path.Combine(AndroidHost.AppDir ?? ".", "Resources");
				if (Directory.Exists(dir))
					foreach (var folder in Directory.GetDirectories(dir, "values*").OrderBy(f => f.Length))
						foreach (var file in Directory.GetFiles(folder, "*.xml"))
							foreach (var el in XDocument.Load(file).Root.Elements())
							{
								var n = (string)el.Attribute("name");
								if (n == null) continue;
								var k = el.Name.LocalName == "item" ? (string)el.Attribute("type") ?? "item" : el.Name.LocalName;
								var key = k + "/" + n.Replace('.', '_');
								if (!v.ContainsKey(key)) v[key] = el.Value;
							}
				values = v;
			}
			string s;
			name = name.Replace('.', '_');
			for (int i = 0; values.TryGetValue(kind + "/" + name, out s) && s.StartsWith("@") && i < 10; i++)
			{
				var r = s.Substring(1).Split('/');
				if (r.Length != 2) break;
				kind = r[0]; name = r[1].Replace('.', '_');
			}
			return values.TryGetValue(kind + "/" + name, out s) ? s : null;
		}

		string Named(string kind, int id)
		{
			var name = AndroidHost.ResourceName(kind, id);
			var v = name == null ? null : Value(kind.ToLowerInvariant(), name);
			if (v == null) throw new NotFoundException(kind + " resource ID #0x" + id.ToString("x"));
			return v;
		}

		public string GetString(int id)
		{
			var s = Named("String", id).Trim();
			if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"') return s.Substring(1, s.Length - 2);
			return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\'", "'").Replace("\\\"", "\"");
		}
		public string GetString(int id, params Java.Lang.Object[] formatArgs)
		{
			var f = GetString(id);
			int i = 0;
			// Only %s, %d and %f, plain or with an n$ index, become .NET placeholders here.
			// Android formats with full Java syntax, so flags, widths, precision or %% are left
			// unchanged.
			var net = global::System.Text.RegularExpressions.Regex.Replace(f, @"%(\d+\$)?[sdf]", m => "{" + (m.Groups[1].Success ? int.Parse(m.Groups[1].Value.TrimEnd('$')) - 1 : i++) + "}");
			return string.Format(net, formatArgs.Select(o => (object)o?.ToString()).ToArray());
		}
		public string GetText(int id) { return GetString(id); }
		public Java.Lang.ICharSequence GetTextFormatted(int id) { return new Java.Lang.String(GetString(id)); }

		public int GetIdentifier(string name, string defType, string defPackage)
		{
			// Within the "android" package only dimen/status_bar_height resolves and everything
			// else gives 0, while Android finds any framework resource.
			if (defPackage == "android") return name == "status_bar_height" && defType == "dimen" ? StatusBarHeightId : 0;
			return AndroidHost.ResourceId(char.ToUpperInvariant(defType[0]) + defType.Substring(1), name);
		}

		public float GetDimension(int id)
		{
			if (id == StatusBarHeightId) return 0; // the host's display has no status bar
			var s = Named("Dimen", id).Trim();
			var num = new string(s.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
			float f = float.Parse(num, CultureInfo.InvariantCulture);
			switch (s.Substring(num.Length))
			{
				// sp is scaled by density alone, without the font scale that Android applies.
				case "dp": case "dip": case "sp": return f * AndroidHost.Density;
				case "pt": return f * AndroidHost.Density * 160 / 72;
				case "in": return f * AndroidHost.Density * 160;
				case "mm": return f * AndroidHost.Density * 160 / 25.4f;
				default: return f;
			}
		}
		/// <summary>
		/// A negative dimension yields 1 here, while Android rounds it to a negative size, or to -1
		/// when it would round to 0.
		/// </summary>
		public int GetDimensionPixelSize(int id) { var f = GetDimension(id); return f == 0 ? 0 : Math.Max(1, (int)(f + 0.5f)); }
		public int GetDimensionPixelOffset(int id) { return (int)GetDimension(id); }
		public int GetInteger(int id) { return int.Parse(Named("Integer", id).Trim(), CultureInfo.InvariantCulture); }
		public bool GetBoolean(int id) { return bool.Parse(Named("Boolean", id).Trim()); }
		public Color GetColor(int id) { return Color.ParseColor(Named("Color", id).Trim()); }
		/// <summary>
		/// The theme is ignored, so theme attribute references are not resolved as they are on
		/// Android.
		/// </summary>
		public Color GetColor(int id, Theme theme) { return GetColor(id); }

		/// <summary>Bitmap files give a BitmapDrawable; other drawables (XML, placeholders) a transparent ColorDrawable.</summary>
		public Drawable GetDrawable(int id)
		{
			var file = BitmapFactory.ResourceFilePath(id);
			if (file == null) throw new NotFoundException("Drawable resource ID #0x" + id.ToString("x"));
			var ext = global::System.IO.Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".gif" || ext == ".webp" || ext == ".bmp")
			{
				var b = BitmapFactory.DecodeFile(file);
				if (b != null) return new BitmapDrawable(b);
			}
			return new ColorDrawable(Color.Transparent);
		}
		public Drawable GetDrawable(int id, Theme theme) { return GetDrawable(id); }

		public Stream OpenRawResource(int id)
		{
			var name = AndroidHost.ResourceName("Raw", id);
			var file = name == null ? null : AndroidHost.ResourceFile("raw", name);
			if (file == null) throw new NotFoundException("Raw resource ID #0x" + id.ToString("x"));
			return File.OpenRead(file);
		}
		public string GetResourceName(int id)
		{
			foreach (var kind in new[] { "Id", "Layout", "Drawable", "String", "Raw", "Menu", "Style", "Mipmap" })
			{
				var n = AndroidHost.ResourceName(kind, id);
				if (n != null) return AndroidHost.PackageName + ":" + kind.ToLowerInvariant() + "/" + n;
			}
			throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
		}
	}
}

// Stand-in of the Android platform: android.view.LayoutInflater, reading the app's layout XML files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		public LayoutInflater(Context context) { Context = context; }
		public Context Context { get; private set; }
		public static LayoutInflater From(Context context) { return new LayoutInflater(context); }
		public static LayoutInflater FromContext(Context context) { return From(context); }
		public LayoutInflater CloneInContext(Context newContext) { return new LayoutInflater(newContext); }

		public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

		/// <summary>Inflates Resources/layout/&lt;name&gt;.xml; Activity/Dialog.SetContentView(id) call Inflate(id, contentFrame, true).</summary>
		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var name = AndroidHost.ResourceName("Layout", resource);
			var file = name == null ? null : AndroidHost.ResourceFile("layout", name);
			// A missing layout gives InflateException here, where Android's Resources lookup
			// throws Resources.NotFoundException.
			if (file == null) throw new Android.Views.InflateException("Layout resource not found: " + resource + " (" + name + ")");
			// Parses the layout's XML source file at run time; Android reads the compiled binary
			// XML from the app package.
			var el = XDocument.Load(file).Root;
			if (el.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot) throw new Android.Views.InflateException("<merge /> needs a root to attach to");
				InflateChildren(el, root);
				return root;
			}
			var view = CreateView(el, root);
			var lp = root != null ? MakeLayoutParams(el, root) : null;
			InflateChildren(el, view as ViewGroup);
			if (root != null && attachToRoot) { root.AddView(view, lp); return root; }
			if (lp != null) view.LayoutParameters = lp;
			return view;
		}

		void InflateChildren(XElement parentEl, ViewGroup parent)
		{
			if (parent == null) return;
			foreach (var el in parentEl.Elements())
			{
				var tag = el.Name.LocalName;
				if (tag == "requestFocus") continue;
				if (tag == "include")
				{
					var layout = el.Attribute("layout")?.Value;
					int res = ResId(layout);
					// Inflating with attachToRoot false means an included layout whose root is
					// merge throws here, while Android adds the merge's children straight into the
					// parent.
					var inc = Inflate(res, parent, false);
					var id = Attr(el, "id");
					if (id != null) inc.Id = IdOf(id);
					var lp = Attr(el, "layout_width") != null ? MakeLayoutParams(el, parent) : inc.LayoutParameters;
					parent.AddView(inc, lp);
					continue;
				}
				var view = CreateView(el, parent);
				var p = MakeLayoutParams(el, parent);
				InflateChildren(el, view as ViewGroup);
				parent.AddView(view, p);
			}
		}

		static readonly string[] prefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

		public static Type FindViewType(string name)
		{
			if (name.IndexOf('.') < 0)
			{
				foreach (var p in prefixes)
				{
					var t = typeof(View).Assembly.GetType(p + name);
					if (t != null) return t;
				}
				return null;
			}
			// Assemblies the app references may not be loaded yet.
			foreach (var root in new[] { AndroidHost.AppAssembly, System.Reflection.Assembly.GetEntryAssembly() })
				if (root != null)
					foreach (var an in root.GetReferencedAssemblies())
						try { System.Reflection.Assembly.Load(an); } catch (Exception) { }
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = asm.GetType(name);
				if (t != null) return t;
			}
			// This fallback matches the class name ignoring case, unlike Android's class loader,
			// which needs the exact name.
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				foreach (var t in types)
					if (string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) && typeof(View).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		View CreateView(XElement el, ViewGroup parent)
		{
			var tag = el.Name.LocalName;
			if (tag == "view") tag = el.Attribute("class")?.Value ?? "View";
			// Only an empty FrameLayout is made here; Android creates the named fragment and its
			// view.
			if (tag == "fragment" || tag == "androidx.fragment.app.FragmentContainerView") tag = "FrameLayout";
			var type = FindViewType(tag);
			if (type == null) throw new Android.Views.InflateException("Binary XML: Error inflating class " + tag);
			var attrs = new XmlAttributeSet(el);
			View view;
			// Falls back to a (Context) constructor when there is no (Context, IAttributeSet) one;
			// Android requires the two-argument constructor and fails inflation without it.
			var c2 = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
			try
			{
				if (c2 != null) view = (View)c2.Invoke(new object[] { Context, attrs });
				else view = (View)Activator.CreateInstance(type, Context);
			}
			catch (System.Reflection.TargetInvocationException e) { throw new Android.Views.InflateException("Binary XML: Error inflating class " + tag + ": " + e.InnerException.Message, e.InnerException); }
			// Only the attributes handled in ApplyAttributes take effect, set after construction;
			// styles and themes are not applied, unlike Android, where the view's constructor
			// reads its styled attributes.
			ApplyAttributes(view, el);
			return view;
		}

		// Attribute helpers
		internal static string Attr(XElement el, string name)
		{
			var a = el.Attribute(AndroidNs + name) ?? el.Attributes().FirstOrDefault(x => x.Name.LocalName == name);
			return a?.Value;
		}

		/// <summary>"@+id/x", "@id/x" to Resource.Id.x; "@android:id/x" to Android.Resource.Id.X.</summary>
		internal static int IdOf(string value)
		{
			if (string.IsNullOrEmpty(value)) return 0;
			if (value.StartsWith("@android:id/")) return FrameworkId(value.Substring(12));
			int slash = value.IndexOf('/');
			return AndroidHost.ResourceId("Id", slash >= 0 ? value.Substring(slash + 1) : value);
		}

		internal static int FrameworkId(string name)
		{
			var t = typeof(View).Assembly.GetType("Android.Resource+Id");
			var f = t?.GetFields().FirstOrDefault(x => string.Equals(x.Name, name.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
			return f == null ? 0 : Convert.ToInt32(f.GetValue(null));
		}

		static readonly Dictionary<string, string> kinds = new Dictionary<string, string>
		{
			{ "layout", "Layout" }, { "id", "Id" }, { "drawable", "Drawable" }, { "string", "String" }, { "menu", "Menu" },
			{ "raw", "Raw" }, { "style", "Style" }, { "mipmap", "Mipmap" }, { "color", "Color" }, { "dimen", "Dimension" },
		};

		/// <summary>"@drawable/x" and the like to the id of Resource.Drawable.x.</summary>
		internal static int ResId(string value)
		{
			if (string.IsNullOrEmpty(value) || value[0] != '@') return 0;
			var parts = value.Substring(1).Replace("+", "").Split('/');
			if (parts.Length != 2) return 0;
			return AndroidHost.ResourceId(kinds.TryGetValue(parts[0], out var k) ? k : parts[0], parts[1]);
		}

		internal static string ResolveString(Context context, string value)
		{
			if (value == null || !value.StartsWith("@string/")) return value;
			int id = ResId(value);
			if (id != 0 && context != null) return context.Resources.GetString(id);
			var v = ValueFromValues("string", value.Substring(8));
			return v ?? value;
		}

		/// <summary>Looks up &lt;string|color|dimen name="..."&gt; in Resources/values/*.xml.</summary>
		internal static string ValueFromValues(string kind, string name)
		{
			var dir = System.IO.Path.Combine(AndroidHost.AppDir ?? ".", "Resources", "values");
			if (!System.IO.Directory.Exists(dir)) return null;
			foreach (var f in System.IO.Directory.GetFiles(dir, "*.xml"))
			{
				try
				{
					var el = XDocument.Load(f).Root.Elements(kind).FirstOrDefault(e => (string)e.Attribute("name") == name);
					if (el != null) return el.Value;
				}
				catch (System.Xml.XmlException) { }
			}
			return null;
		}

		internal static int Dimension(string value, int fallback = 0)
		{
			if (string.IsNullOrEmpty(value)) return fallback;
			if (value == "match_parent" || value == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
			if (value == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
			return (int)Math.Round(DimensionF(value, fallback));
		}

		internal static float DimensionF(string value, float fallback = 0)
		{
			if (string.IsNullOrEmpty(value)) return fallback;
			if (value.StartsWith("@dimen/")) value = ValueFromValues("dimen", value.Substring(7)) ?? "";
			int i = 0;
			while (i < value.Length && (char.IsDigit(value[i]) || value[i] == '.' || value[i] == '-')) i++;
			if (!float.TryParse(value.Substring(0, i), NumberStyles.Float, CultureInfo.InvariantCulture, out var n)) return fallback;
			switch (value.Substring(i))
			{
				// sp uses the same density as dp here; Android scales sp by the font scale too.
				case "dp": case "dip": case "sp": return n * AndroidHost.Density;
				// Physical units assume density times 160 dots per inch; Android uses the
				// display's real xdpi.
				case "pt": return n * AndroidHost.Density * 160f / 72f;
				case "in": return n * AndroidHost.Density * 160f;
				case "mm": return n * AndroidHost.Density * 160f / 25.4f;
				default: return n;
			}
		}

		internal static bool ParseColor(string value, out Color color)
		{
			color = Color.Transparent;
			var c = ParseArgb(value);
			if (c == null) return false;
			color = new Color(c.Value);
			return true;
		}

		static int? ParseArgb(string value)
		{
			if (string.IsNullOrEmpty(value)) return null;
			if (value.StartsWith("@color/")) value = ValueFromValues("color", value.Substring(7));
			else if (value.StartsWith("@android:color/"))
				switch (value.Substring(15))
				{
					case "white": return -1;
					case "black": return unchecked((int)0xFF000000);
					case "transparent": return 0;
					case "darker_gray": return unchecked((int)0xFFAAAAAA);
					// Only these four framework colours are known here; any other name gives no
					// colour.
					default: return null;
				}
			if (value == null || !value.StartsWith("#")) return null;
			var h = value.Substring(1);
			if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(ch => new string(ch, 2)));
			if (h.Length == 6) h = "FF" + h;
			if (h.Length != 8 || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb)) return null;
			return (int)argb;
		}

		static GravityFlags ParseGravity(string value)
		{
			GravityFlags g = GravityFlags.NoGravity;
			foreach (var part in value.Split('|'))
				switch (part.Trim())
				{
					case "top": g |= GravityFlags.Top; break;
					case "bottom": g |= GravityFlags.Bottom; break;
					// start and end map to fixed left and right here; Android keeps relative flags
					// that follow layout direction.
					case "left": case "start": g |= GravityFlags.Left; break;
					case "right": case "end": g |= GravityFlags.Right; break;
					case "center_vertical": g |= GravityFlags.CenterVertical; break;
					case "center_horizontal": g |= GravityFlags.CenterHorizontal; break;
					case "center": g |= GravityFlags.Center; break;
					case "fill": g |= GravityFlags.Fill; break;
					case "fill_vertical": g |= GravityFlags.FillVertical; break;
					case "fill_horizontal": g |= GravityFlags.FillHorizontal; break;
				}
			return g;
		}

		ViewGroup.LayoutParams MakeLayoutParams(XElement el, ViewGroup parent)
		{
			int w = Dimension(Attr(el, "layout_width"), ViewGroup.LayoutParams.WrapContent);
			int h = Dimension(Attr(el, "layout_height"), ViewGroup.LayoutParams.WrapContent);
			ViewGroup.MarginLayoutParams lp;
			var gravity = Attr(el, "layout_gravity");
			if (parent is LinearLayout)
			{
				var l = new LinearLayout.LayoutParams(w, h);
				l.Weight = Attr(el, "layout_weight") is string wt ? float.Parse(wt, CultureInfo.InvariantCulture) : 0f;
				if (gravity != null) l.Gravity = ParseGravity(gravity);
				lp = l;
			}
			else if (parent is RelativeLayout)
			{
				var r = new RelativeLayout.LayoutParams(w, h);
				foreach (var a in el.Attributes())
				{
					if (!RelativeLayout.XmlRules.TryGetValue(a.Name.LocalName, out var rule)) continue;
					if (a.Value == "true") r.AddRule(rule);
					else if (a.Value.StartsWith("@")) r.AddRule(rule, IdOf(a.Value));
				}
				lp = r;
			}
			else if (parent is FrameLayout)
			{
				var f = new FrameLayout.LayoutParams(w, h);
				if (gravity != null) f.Gravity = ParseGravity(gravity);
				lp = f;
			}
			else lp = new ViewGroup.MarginLayoutParams(w, h);
			// A per-side margin overrides layout_margin here; in Android, layout_margin, when
			// present, wins over the per-side values.
			int m = Dimension(Attr(el, "layout_margin"));
			lp.SetMargins(Dimension(Attr(el, "layout_marginLeft") ?? Attr(el, "layout_marginStart"), m), Dimension(Attr(el, "layout_marginTop"), m),
				Dimension(Attr(el, "layout_marginRight") ?? Attr(el, "layout_marginEnd"), m), Dimension(Attr(el, "layout_marginBottom"), m));
			return lp;
		}

		void ApplyAttributes(View v, XElement el)
		{
			string a;
			if ((a = Attr(el, "id")) != null) v.Id = IdOf(a);
			if ((a = Attr(el, "visibility")) != null) v.Visibility = a == "gone" ? ViewStates.Gone : a == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			if ((a = Attr(el, "background")) != null)
			{
				if (ParseColor(a, out var c)) v.SetBackgroundColor(c);
				else if (ResId(a) is int bg && bg != 0 && a.StartsWith("@drawable/")) v.SetBackgroundResource(bg);
			}
			if ((a = Attr(el, "alpha")) != null) v.Alpha = float.Parse(a, CultureInfo.InvariantCulture);
			if ((a = Attr(el, "enabled")) != null) v.Enabled = a != "false";
			if ((a = Attr(el, "clickable")) != null) v.Clickable = a == "true";
			if ((a = Attr(el, "focusable")) != null) v.Focusable = a == "true";
			if ((a = Attr(el, "tag")) != null) v.Tag = new Java.Lang.String(a);
			if ((a = Attr(el, "minWidth")) != null) v.SetMinimumWidth(Dimension(a));
			if ((a = Attr(el, "minHeight")) != null) v.SetMinimumHeight(Dimension(a));
			// As with margins, per-side padding overrides padding here, whereas Android lets
			// padding win.
			int p = Dimension(Attr(el, "padding"));
			if (p != 0 || Attr(el, "paddingLeft") != null || Attr(el, "paddingTop") != null || Attr(el, "paddingRight") != null || Attr(el, "paddingBottom") != null)
				v.SetPadding(Dimension(Attr(el, "paddingLeft") ?? Attr(el, "paddingStart"), p), Dimension(Attr(el, "paddingTop"), p),
					Dimension(Attr(el, "paddingRight") ?? Attr(el, "paddingEnd"), p), Dimension(Attr(el, "paddingBottom"), p));
			if (v is TextView tv)
			{
				if ((a = Attr(el, "text")) != null) tv.Text = ResolveString(Context, a);
				if ((a = Attr(el, "hint")) != null) tv.Hint = ResolveString(Context, a);
				if ((a = Attr(el, "textSize")) != null) tv.SetTextSize(ComplexUnitType.Px, DimensionF(a, tv.TextSize));
				if ((a = Attr(el, "textColor")) != null && ParseColor(a, out var tc)) tv.SetTextColor(tc);
				if ((a = Attr(el, "gravity")) != null) tv.Gravity = ParseGravity(a);
				if ((a = Attr(el, "singleLine")) != null) tv.SetSingleLine(a == "true");
				if ((a = Attr(el, "textStyle")) != null && a.Contains("bold")) tv.SetTypeface(null, TypefaceStyle.Bold);
				// Any inputType containing number becomes ClassNumber; other input types are
				// ignored in this stub.
				if ((a = Attr(el, "inputType")) != null && a.Contains("number")) tv.InputType = Android.Text.InputTypes.ClassNumber;
			}
			if (v is CompoundButton cb && (a = Attr(el, "checked")) != null) cb.Checked = a == "true";
			if (v is ImageView iv)
			{
				if ((a = Attr(el, "src")) != null && ResId(a) is int src && src != 0) iv.SetImageResource(src);
				if ((a = Attr(el, "scaleType")) != null)
					iv.SetScaleType(a switch
					{
						"fitXY" => ImageView.ScaleType.FitXy, "fitStart" => ImageView.ScaleType.FitStart, "fitEnd" => ImageView.ScaleType.FitEnd,
						"center" => ImageView.ScaleType.Center, "centerCrop" => ImageView.ScaleType.CenterCrop,
						"centerInside" => ImageView.ScaleType.CenterInside, "matrix" => ImageView.ScaleType.Matrix, _ => ImageView.ScaleType.FitCenter,
					});
			}
			if (v is LinearLayout ll)
			{
				if ((a = Attr(el, "orientation")) != null) ll.Orientation = a == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
				if ((a = Attr(el, "gravity")) != null) ll.SetGravity(ParseGravity(a));
				if ((a = Attr(el, "weightSum")) != null) ll.WeightSum = float.Parse(a, CultureInfo.InvariantCulture);
			}
			if (v is GridView gv && (a = Attr(el, "numColumns")) != null && int.TryParse(a, out var cols)) gv.SetNumColumns(cols);
		}
	}

	/// <summary>The attributes of one layout element, handed to view constructors (Context, IAttributeSet).</summary>
	public class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		readonly XElement element;
		public XmlAttributeSet(XElement element) { this.element = element; }
		public XElement Element { get { return element; } }
		public int AttributeCount { get { return element.Attributes().Count(); } }
		public string GetAttributeName(int index) { return element.Attributes().ElementAt(index).Name.LocalName; }
		public string GetAttributeValue(int index) { return element.Attributes().ElementAt(index).Value; }
		public string GetAttributeValue(string @namespace, string name) { return element.Attribute(XName.Get(name, @namespace ?? ""))?.Value ?? LayoutInflater.Attr(element, name); }
		public int GetAttributeResourceValue(string @namespace, string attribute, int defaultValue)
		{
			var v = GetAttributeValue(@namespace, attribute);
			int id = LayoutInflater.ResId(v);
			return id != 0 ? id : defaultValue;
		}
		public int GetAttributeIntValue(string @namespace, string attribute, int defaultValue)
		{
			return int.TryParse(GetAttributeValue(@namespace, attribute), out var n) ? n : defaultValue;
		}
		public bool GetAttributeBooleanValue(string @namespace, string attribute, bool defaultValue)
		{
			return bool.TryParse(GetAttributeValue(@namespace, attribute), out var b) ? b : defaultValue;
		}
		public float GetAttributeFloatValue(string @namespace, string attribute, float defaultValue)
		{
			return float.TryParse(GetAttributeValue(@namespace, attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
		}
		public string IdAttribute { get { return LayoutInflater.Attr(element, "id"); } }
		public int StyleAttribute { get { return LayoutInflater.ResId(element.Attribute("style")?.Value); } }
	}

	public class InflateException : Exception
	{
		public InflateException(string message) : base(message) { }
		public InflateException(string message, Exception inner) : base(message, inner) { }
	}
}

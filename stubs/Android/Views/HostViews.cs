// Stand-in of the Android platform: the host's side of the view system (window layout pass, drawing,
// touch delivery, finding views by text) - what ViewRootImpl and the input system do on a device.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
	public static partial class AndroidHost
	{
		/// <summary>Lays out a window's root view at screen (x, y) with size w x h (measure exactly, then layout).</summary>
		public static void LayoutWindowView(View root, int x, int y, int w, int h)
		{
			if (root == null) return;
			if (root.Parent == null || root.Parent is ViewRootImpl) root.Parent = new ViewRootImpl(x, y);
			root.Measure(View.MeasureSpec.MakeMeasureSpec(Math.Max(0, w), MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(Math.Max(0, h), MeasureSpecMode.Exactly));
			root.Layout(0, 0, w, h);
		}

		/// <summary>Lays out (with WindowX/Y/Width/Height, -1 = display size) the window's view.</summary>
		public static void LayoutWindow(IHostWindow win)
		{
			int w = win.WindowWidth < 0 ? DisplayWidth : win.WindowWidth, h = win.WindowHeight < 0 ? DisplayHeight : win.WindowHeight;
			LayoutWindowView(win.WindowView, win.WindowX, win.WindowY, w, h);
		}

		/// <summary>Draws a laid-out root view onto the screen canvas at its window position (x, y).</summary>
		public static void DrawWindowView(View root, Canvas screen, int x, int y)
		{
			if (root == null || root.Visibility != ViewStates.Visible) return;
			int n = screen.Save();
			screen.Translate(x, y);
			screen.ClipRect(0, 0, root.Width, root.Height);
			root.Draw(screen);
			screen.RestoreToCount(n);
		}

		/// <summary>Delivers a touch given in screen coordinates to a window's root view at (x, y); true if consumed.</summary>
		public static bool DispatchTouch(View root, MotionEvent screenEvent, int x, int y)
		{
			var e = MotionEvent.Obtain(screenEvent);
			e.OffsetLocation(-x, -y);
			return root.DispatchTouchEvent(e);
		}

		/// <summary>Taps a view as a finger would: down then up at its centre, through its window's touch dispatch
		/// (holdMillis >= 500 makes it a long press). The view's window must have been laid out.</summary>
		public static bool TapView(View v, long holdMillis = 50)
		{
			var root = v.RootView;
			var origin = root.Parent as ViewRootImpl;
			int[] loc = new int[2];
			v.GetLocationOnScreen(loc);
			float sx = loc[0] + v.Width / 2f, sy = loc[1] + v.Height / 2f;
			int ox = origin == null ? 0 : origin.OriginX, oy = origin == null ? 0 : origin.OriginY;
			long t = Environment.TickCount64;
			bool r = DispatchTouch(root, MotionEvent.Obtain(t, t, MotionEventActions.Down, sx, sy, MetaKeyStates.None), ox, oy);
			DispatchTouch(root, MotionEvent.Obtain(t, t + holdMillis, MotionEventActions.Up, sx, sy, MetaKeyStates.None), ox, oy);
			return r;
		}

		/// <summary>The view and all its descendants, depth first.</summary>
		public static IEnumerable<View> Descendants(View root)
		{
			if (root == null) yield break;
			yield return root;
			if (root is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
					foreach (var v in Descendants(g.GetChildAt(i))) yield return v;
		}

		/// <summary>Visible views whose text (TextView text or hint, WebView content) equals the text; if none, those that contain it.</summary>
		public static List<View> FindViewsByText(View root, string text)
		{
			var exact = new List<View>();
			var partial = new List<View>();
			foreach (var v in Descendants(root))
			{
				if (!v.IsShown) continue;
				var t = v.TextForSearch;
				if (t == null) continue;
				if (string.Equals(t.Trim(), text, StringComparison.OrdinalIgnoreCase)) exact.Add(v);
				else if (t.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) partial.Add(v);
			}
			return exact.Count > 0 ? exact : partial;
		}

		public static View FindViewByText(View root, string text)
		{
			var list = FindViewsByText(root, text);
			return list.Count > 0 ? list[0] : null;
		}

		/// <summary>One line per visible view (indented by depth): type, id name, text, frame - for the host to print.</summary>
		public static string DumpViews(View root, int depth = 0)
		{
			if (root == null || root.Visibility != ViewStates.Visible) return "";
			var sb = new System.Text.StringBuilder();
			var id = root.Id > 0 ? ResourceName("Id", root.Id) : null;
			sb.Append(' ', depth * 2).Append(root.GetType().Name);
			if (id != null) sb.Append(" #").Append(id);
			if (root.TextForSearch != null) sb.Append(" \"").Append(root.TextForSearch.Replace("\n", "\\n")).Append('"');
			sb.Append(" [").Append((int)root.GetX()).Append(',').Append((int)root.GetY()).Append(' ').Append(root.Width).Append('x').Append(root.Height).Append(']').AppendLine();
			if (root is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++) sb.Append(DumpViews(g.GetChildAt(i), depth + 1));
			return sb.ToString();
		}
	}
}

namespace Android.Views
{
	/// <summary>Parent of a window's root view: gives it its screen position.</summary>
	internal sealed class ViewRootImpl : IViewParent, IWindowOrigin
	{
		public ViewRootImpl(int x, int y) { OriginX = x; OriginY = y; }
		public int OriginX { get; private set; }
		public int OriginY { get; private set; }
		public IViewParent Parent { get { return null; } }
		public void RequestLayout() { }
		public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
	}
}

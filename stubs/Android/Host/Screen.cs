// Stand-in of the Android platform: the host's screen and user - drawing the windows, touches, keys, menu,
// pressing views by their text, typing, and a text description of what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
	public static partial class AndroidHost
	{
		/// <summary>The windows that show: from the top activity up (dialogs, popups), bottom first.</summary>
		public static List<IHostWindow> VisibleWindows()
		{
			List<IHostWindow> all;
			lock (Windows) all = Windows.OfType<IHostWindow>().ToList();
			var top = CurrentActivity;
			int start = top == null ? 0 : Math.Max(0, all.IndexOf(top));
			return all.Skip(start).Where(w => w.WindowView != null && w.WindowView.Visibility == ViewStates.Visible).ToList();
		}

		static void Frame(IHostWindow w, out int x, out int y, out int width, out int height)
		{
			x = w.WindowX; y = w.WindowY;
			width = w.WindowWidth < 0 ? DisplayWidth : w.WindowWidth;
			height = w.WindowHeight < 0 ? DisplayHeight : w.WindowHeight;
		}

		/// <summary>Lays out every visible window (as the device's layout pass before drawing or input).</summary>
		public static void LayoutAll() { foreach (var w in VisibleWindows()) LayoutWindow(w); }

		/// <summary>Draws the screen: the top activity, then the windows above it (a floating dialog dims what is below).</summary>
		public static Bitmap Render()
		{
			var bmp = Bitmap.CreateBitmap(DisplayWidth, DisplayHeight, Bitmap.Config.Argb8888);
			var canvas = new Canvas(bmp);
			canvas.DrawColor(Color.White);
			foreach (var w in VisibleWindows())
			{
				LayoutWindow(w);
				if (w is Dialog d && d.Window.IsFloating) canvas.DrawRect(0, 0, DisplayWidth, DisplayHeight, new Paint { Color = Color.Argb(153, 0, 0, 0) });
				Frame(w, out int x, out int y, out _, out _);
				DrawWindowView(w.WindowView, canvas, x, y);
			}
			return bmp;
		}

		public static void SaveScreenPng(string path)
		{
			using (var bmp = Render())
			using (var f = File.Create(path))
				bmp.Compress(Bitmap.CompressFormat.Png, 100, f);
		}

		// --- touches, at display coordinates
		static IHostWindow touchTarget;
		static long downTime;

		static bool Deliver(IHostWindow w, MotionEvent screenEvent)
		{
			Frame(w, out int x, out int y, out _, out _);
			var e = MotionEvent.Obtain(screenEvent);
			e.OffsetLocation(-x, -y);
			if (w is Activity a) return a.DispatchTouchEvent(e);
			if (w is Dialog d) return d.DispatchTouchEvent(e);
			return w.WindowView.DispatchTouchEvent(e);
		}

		/// <summary>Sends a touch event to the window under it (a gesture stays with the window its down went to).</summary>
		public static bool Dispatch(MotionEvent e)
		{
			LayoutAll();
			var action = e.ActionMasked;
			if (action == MotionEventActions.Down)
			{
				touchTarget = null;
				var wins = VisibleWindows();
				for (int i = wins.Count - 1; i >= 0; i--)
				{
					Frame(wins[i], out int x, out int y, out int w, out int h);
					if (e.GetX() >= x && e.GetX() < x + w && e.GetY() >= y && e.GetY() < y + h) { touchTarget = wins[i]; break; }
					if (wins[i] is IHostOutsideTouch o && o.OnOutsideTouch(e)) return true;
				}
			}
			var target = touchTarget;
			if (target == null) return false;
			if (action == MotionEventActions.Up || action == MotionEventActions.Cancel) touchTarget = null;
			return Deliver(target, e);
		}

		static MotionEvent Event(MotionEventActions a, float x, float y)
		{
			long now = Environment.TickCount64;
			if (a == MotionEventActions.Down) downTime = now;
			return MotionEvent.Obtain(downTime, now, a, x, y, MetaKeyStates.None);
		}
		public static bool TouchDown(float x, float y) { return Dispatch(Event(MotionEventActions.Down, x, y)); }
		public static bool TouchMove(float x, float y) { return Dispatch(Event(MotionEventActions.Move, x, y)); }
		public static bool TouchUp(float x, float y) { return Dispatch(Event(MotionEventActions.Up, x, y)); }

		/// <summary>A tap at (x, y): down, up, then the queue runs.</summary>
		public static bool Touch(float x, float y)
		{
			bool r = TouchDown(x, y);
			TouchUp(x, y);
			Pump();
			return r;
		}

		/// <summary>A two-finger pinch centred at (x, y), horizontal, from 200 px apart to 200*scale px apart, in 10 moves.</summary>
		public static void Pinch(float x, float y, float scale)
		{
			float d0 = 100, d1 = 100 * scale;
			long t0 = Environment.TickCount64;
			MotionEvent M(MotionEventActions a, float d, int n) => MotionEvent.ObtainMulti(a, n == 1 ? new[] { x - d } : new[] { x - d, x + d }, n == 1 ? new[] { y } : new[] { y, y }, t0, Environment.TickCount64);
			Dispatch(M(MotionEventActions.Down, d0, 1));
			Dispatch(M(MotionEventActions.Pointer2Down, d0, 2));
			for (int i = 1; i <= 10; i++) Dispatch(M(MotionEventActions.Move, d0 + (d1 - d0) * i / 10, 2));
			Dispatch(M(MotionEventActions.Pointer2Up, d1, 2));
			Dispatch(M(MotionEventActions.Up, d1, 1));
			Pump();
		}

		// --- keys and menu
		/// <summary>The back key: to the top dialog (cancel), focusable popup (dismiss) or the current activity (OnKeyDown/OnKeyUp, OnBackPressed);
		/// a popup that is not focusable does not take keys.</summary>
		public static void Back()
		{
			var top = VisibleWindows().LastOrDefault(w => !(w is PopupWindow p) || p.Focusable);
			var down = new KeyEvent(KeyEventActions.Down, Keycode.Back);
			var up = new KeyEvent(KeyEventActions.Up, Keycode.Back);
			if (top is Dialog d) { d.DispatchKeyEvent(down); d.DispatchKeyEvent(up); }
			else if (top is PopupWindow p) p.Dismiss();
			else if (top is Activity a) { a.DispatchKeyEvent(down); a.DispatchKeyEvent(up); }
			Pump();
		}

		/// <summary>Chooses the option item Resource.Id.idName ("home" = android.R.id.home) of the current activity.</summary>
		public static bool ChooseMenu(string idName)
		{
			var act = CurrentActivity;
			if (act == null) return false;
			int id = idName == "home" ? Android.Resource.Id.Home : ResourceId("Id", idName);
			if (id == 0) throw new ArgumentException("no Resource.Id." + idName);
			var item = act.menu?.FindItem(id) ?? new MenuImpl(act).Add(0, id, 0, idName);
			bool r = act.OnMenuItemSelected(0, item);
			Pump();
			return r;
		}

		/// <summary>Chooses entry n of the action bar's drop-down (through the LegacyBar stand-in's hook).</summary>
		public static bool DropDown(int n)
		{
			bool r = DropDownHandler != null && DropDownHandler(n);
			Pump();
			return r;
		}

		// --- views by text
		/// <summary>The visible view showing this text (exact, else containing it) in the topmost window that has one.</summary>
		public static View FindText(string text)
		{
			LayoutAll();
			var wins = VisibleWindows();
			for (int i = wins.Count - 1; i >= 0; i--)
			{
				var v = FindViewByText(wins[i].WindowView, text);
				if (v != null) return v;
				if (wins[i] is Dialog) break;  // a dialog is modal
			}
			return null;
		}

		/// <summary>Presses the button, list row or text shown with this text, with a tap at its centre; false if none shows.</summary>
		public static bool Tap(string text)
		{
			var v = FindText(text);
			if (v == null) return false;
			TapView(v);
			Pump();
			return true;
		}

		/// <summary>Types a value into the EditText or SearchView with Resource.Id.idOrText, or showing that text or hint;
		/// a SearchView's query is then submitted, as the keyboard's search key does.</summary>
		public static bool SetText(string idOrText, string value)
		{
			LayoutAll();
			EditText edit = null;
			int id = ResourceId("Id", idOrText);
			foreach (var w in VisibleWindows().AsEnumerable().Reverse())
			{
				var v = id != 0 ? w.WindowView.FindViewById(id) : null;
				edit = v as EditText ?? (v as SearchView)?.edit ?? FindViewsByText(w.WindowView, idOrText).OfType<EditText>().FirstOrDefault();
				if (edit != null) break;
			}
			if (edit == null) return false;
			edit.RequestFocus();
			if (edit.Parent is SearchView search) search.SetQuery(value, true);
			else edit.Text = value;
			Pump();
			return true;
		}

		// --- the screen as text
		public static string Describe()
		{
			var sb = new StringBuilder();
			if (Killed) sb.AppendLine("(the app's process has ended)");
			var act = CurrentActivity;
			if (act == null) sb.AppendLine("(no activity)");
			else
			{
				sb.AppendLine("Activity: " + act.GetType().Name);
				var frags = act.FragmentManager.Fragments;
				if (frags.Count > 0) sb.AppendLine("  Fragments: " + string.Join(", ", frags.Select(f => f.GetType().Name + (f.Id != 0 ? " in #" + (ResourceName("Id", f.Id) ?? f.Id.ToString()) : "") + (f.IsHidden ? " (hidden)" : ""))));
				var bar = Descendants(act.Window.DecorView).FirstOrDefault(v => v.GetType().Name == "LegacyBar");
				if (bar != null) sb.AppendLine("  Bar: " + string.Join(" | ", Texts(bar)));
			}
			foreach (var w in VisibleWindows().Where(w => !(w is Activity)))
			{
				sb.AppendLine("Window: " + w.WindowTitle);
				foreach (var line in Texts(w.WindowView)) sb.AppendLine("  " + line);
			}
			lock (Toasts) foreach (var t in Toasts.Skip(Math.Max(0, Toasts.Count - 3))) sb.AppendLine("Toast: " + t);
			lock (Intents) foreach (var i in Intents) sb.AppendLine("Intent: " + DescribeIntent(i));
			if (Pending != null) sb.AppendLine("Picker waiting: " + DescribeIntent(Pending.Intent));
			return sb.ToString();
		}

		/// <summary>Visible texts of a view tree: buttons as [text], text fields as {text}, rows and labels as they read.</summary>
		static IEnumerable<string> Texts(View root)
		{
			foreach (var v in Descendants(root))
			{
				if (!v.IsShown || !(v is TextView tv)) continue;
				var t = tv.Text;
				if (v is EditText) yield return "{" + (string.IsNullOrEmpty(t) ? tv.Hint : t) + "}";
				else if (string.IsNullOrEmpty(t)) continue;
				else if (v is Button) yield return "[" + t + "]";
				else yield return t.Length > 200 ? t.Substring(0, 200) + "..." : t;
			}
		}
	}
}

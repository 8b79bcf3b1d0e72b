// Stand-in of the Android platform: android.widget PopupWindow, Toast, SearchView.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	/// <summary>A floating window over the screen: shown in AndroidHost.Windows while IsShowing.</summary>
	public class PopupWindow : Java.Lang.Object, IHostWindow
	{
		public interface IOnDismissListener { void OnDismiss(); }

		readonly FrameLayout decor;
		View content;
		int x, y;

		public PopupWindow() : this((View)null, 0, 0) { }
		/// <summary>
		/// The context, and in the next constructor the attributes too, is ignored here and the
		/// decor gets a null context; Android's constructors use them for the window's context and
		/// style.
		/// </summary>
		public PopupWindow(Context context) : this((View)null, 0, 0) { }
		public PopupWindow(Context context, IAttributeSet attrs) : this((View)null, 0, 0) { }
		public PopupWindow(View contentView) : this(contentView, 0, 0) { }
		public PopupWindow(int width, int height) : this((View)null, width, height) { }
		public PopupWindow(View contentView, int width, int height) : this(contentView, width, height, false) { }
		public PopupWindow(View contentView, int width, int height, bool focusable)
		{
			decor = new FrameLayout(contentView?.Context);
			ContentView = contentView;
			Width = width; Height = height; Focusable = focusable;
		}

		public View ContentView
		{
			get { return content; }
			set
			{
				if (IsShowing) return;
				if (content != null) decor.RemoveView(content);
				content = value;
				if (content != null)
				{
					if (content.Parent is ViewGroup p) p.RemoveView(content);
					decor.AddView(content, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
				}
			}
		}
		public int Width { get; set; }
		public int Height { get; set; }
		public bool Focusable { get; set; }
		public bool Touchable { get; set; } = true;
		public bool OutsideTouchable { get; set; }
		public bool SplitTouchEnabled { get; set; }
		public bool ClippingEnabled { get; set; } = true;
		public bool IsShowing { get; private set; }
		/// <summary>
		/// AnimationStyle, Elevation and SoftInputMode are only stored in this stub; Android
		/// applies them to the shown window.
		/// </summary>
		public int AnimationStyle { get; set; }
		public float Elevation { get; set; }
		public SoftInput SoftInputMode { get; set; }
		public Drawable Background { get { return decor.Background; } }
		public void SetBackgroundDrawable(Drawable background) { decor.Background = background; }
		public void SetFocusable(bool focusable) { Focusable = focusable; }
		public void SetTouchable(bool touchable) { Touchable = touchable; }
		public void SetOutsideTouchable(bool touchable) { OutsideTouchable = touchable; }
		/// <summary>
		/// Does nothing in this stub; Android uses the two values as the window's layout width and
		/// height modes.
		/// </summary>
		public void SetWindowLayoutMode(int widthSpec, int heightSpec) { }

		public event EventHandler DismissEvent;
		IOnDismissListener dismissListener;
		public void SetOnDismissListener(IOnDismissListener l) { dismissListener = l; }

		/// <summary>Shows at (x, y) on the screen; gravity places the window as Android does (NoGravity = top left).</summary>
		public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
		{
			var g = gravity == GravityFlags.NoGravity ? GravityFlags.Left | GravityFlags.Top : gravity;
			Size(out int w, out int h);
			var r = new Rect();
			Gravity.Apply(g, w, h, new Rect(0, 0, AndroidHost.DisplayWidth, AndroidHost.DisplayHeight), x, y, r);
			this.x = r.Left; this.y = r.Top;
			Show();
		}
		public void ShowAsDropDown(View anchor) { ShowAsDropDown(anchor, 0, 0); }
		public void ShowAsDropDown(View anchor, int xoff, int yoff) { ShowAsDropDown(anchor, xoff, yoff, GravityFlags.Top | GravityFlags.Left); }
		/// <summary>
		/// The gravity argument is ignored here and the window always opens below the anchor's left
		/// edge plus the offsets, with no shift to keep it on screen; Android aligns by gravity and
		/// moves or flips the popup to fit.
		/// </summary>
		public void ShowAsDropDown(View anchor, int xoff, int yoff, GravityFlags gravity)
		{
			int[] loc = new int[2];
			anchor.GetLocationOnScreen(loc);
			x = loc[0] + xoff; y = loc[1] + anchor.Height + yoff;
			Show();
		}
		void Show()
		{
			if (IsShowing) return;
			IsShowing = true;
			lock (AndroidHost.Windows) AndroidHost.Windows.Add(this);
		}
		void Size(out int w, out int h)
		{
			w = Width == ViewGroup.LayoutParams.MatchParent ? AndroidHost.DisplayWidth : Width;
			h = Height == ViewGroup.LayoutParams.MatchParent ? AndroidHost.DisplayHeight : Height;
			if (w < 0 || h < 0 || (w == 0 && h == 0))
			{
				decor.Measure(View.MeasureSpec.MakeMeasureSpec(AndroidHost.DisplayWidth, MeasureSpecMode.AtMost), View.MeasureSpec.MakeMeasureSpec(AndroidHost.DisplayHeight, MeasureSpecMode.AtMost));
				if (w <= 0) w = decor.MeasuredWidth;
				if (h <= 0) h = decor.MeasuredHeight;
			}
		}

		public void Update() { decor.RequestLayout(); decor.Invalidate(); }
		public void Update(int width, int height) { Width = width; Height = height; Update(); }
		public void Update(int x, int y, int width, int height) { Update(x, y, width, height, false); }
		public void Update(int x, int y, int width, int height, bool force)
		{
			if (x >= 0) this.x = x;
			if (y >= 0) this.y = y;
			if (width >= 0) Width = width;
			if (height >= 0) Height = height;
			Update();
		}
		public void Update(View anchor, int xoff, int yoff, int width, int height)
		{
			int[] loc = new int[2];
			anchor.GetLocationOnScreen(loc);
			Update(loc[0] + xoff, loc[1] + anchor.Height + yoff, width, height);
		}

		public void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			lock (AndroidHost.Windows) AndroidHost.Windows.Remove(this);
			dismissListener?.OnDismiss();
			DismissEvent?.Invoke(this, EventArgs.Empty);
		}

		View IHostWindow.WindowView { get { return decor; } }
		int IHostWindow.WindowX { get { return x; } }
		int IHostWindow.WindowY { get { return y; } }
		int IHostWindow.WindowWidth { get { Size(out int w, out _); return w; } }
		int IHostWindow.WindowHeight { get { Size(out _, out int h); return h; } }
		string IHostWindow.WindowTitle { get { return "PopupWindow"; } }
	}

	public enum ToastLength { Short = 0, Long = 1 }

	/// <summary>Show hands the text to AndroidHost.ShowToast (the host keeps the last toasts).</summary>
	public class Toast : Java.Lang.Object
	{
		public Toast(Context context) { Context = context; }
		public Context Context { get; private set; }
		public string Text { get; private set; }
		public ToastLength Duration { get; set; }
		public View View { get; set; }
		public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(context) { Text = text, Duration = duration }; }
		public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) { return MakeText(context, text?.ToString(), duration); }
		public static Toast MakeText(Context context, int resId, ToastLength duration) { return MakeText(context, context.Resources.GetString(resId), duration); }
		public void SetText(string s) { Text = s; }
		public void SetText(int resId) { Text = Context.Resources.GetString(resId); }
		public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
		public void Show()
		{
			var text = Text;
			if (text == null && View != null) foreach (var v in AndroidHost.Descendants(View)) if (v is TextView tv) text = (text == null ? "" : text + " ") + tv.Text;
			AndroidHost.ShowToast(text ?? "");
		}
		public void Cancel() { }
	}

	public class SearchView : LinearLayout
	{
		public class QueryTextChangeEventArgs : EventArgs
		{
			public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
			public bool Handled { get; set; }
			public string NewText { get; private set; }
		}
		public class QueryTextSubmitEventArgs : EventArgs
		{
			public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; }
			public bool Handled { get; set; }
			public string Query { get; private set; }
		}
		public interface IOnQueryTextListener
		{
			bool OnQueryTextChange(string newText);
			bool OnQueryTextSubmit(string query);
		}

		internal readonly EditText edit;
		public SearchView(Context context) : this(context, null) { }
		public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = Orientation.Horizontal;
			edit = new EditText(context) { ImeOptions = Android.Views.InputMethods.ImeAction.Search };
			edit.TextChanged += (s, e) =>
			{
				var t = edit.Text;
				if (listener != null && listener.OnQueryTextChange(t)) return;
				QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, t));
			};
			AddView(edit, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f));
		}
		public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
		public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
		IOnQueryTextListener listener;
		public void SetOnQueryTextListener(IOnQueryTextListener l) { listener = l; }
		public string Query { get { return edit.Text; } }
		public Java.Lang.ICharSequence QueryFormatted { get { return edit.TextFormatted; } }
		public string QueryHint { get { return edit.Hint; } set { edit.Hint = value; } }
		public void SetQueryHint(string hint) { edit.Hint = hint; }
		public bool Iconified { get; set; }
		public bool IconifiedByDefault { get; private set; }
		public void SetIconifiedByDefault(bool iconified) { IconifiedByDefault = iconified; }
		public bool SubmitButtonEnabled { get; set; }
		public int MaxWidth { get; set; }
		public int ImeOptions { get; set; }
		/// <summary>Sets the query text; with submit, raises QueryTextSubmit as the keyboard's search key does.</summary>
		public void SetQuery(string query, bool submit)
		{
			edit.Text = query;
			if (!submit) return;
			if (listener != null && listener.OnQueryTextSubmit(query)) return;
			QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, query));
		}
		public void SetQuery(Java.Lang.ICharSequence query, bool submit) { SetQuery(query?.ToString(), submit); }
	}
}

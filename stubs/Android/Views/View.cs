// Stand-in of the Android platform: android.view.View, its listeners, event args and enums.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
	/// <summary>
	/// View keeps layout bounds, properties and listeners as plain fields, measures and lays out
	/// through simple overridable hooks, and turns touch, key and focus calls straight into
	/// listener and event calls with no window or frame loop behind them.
	/// </summary>
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = unchecked((int)0x80000000) }
	public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }
	public enum FindViewsFlags { WithText = 1, WithContentDescription = 2 }

	public interface IViewParent
	{
		IViewParent Parent { get; }
		void RequestLayout();
		void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
	}

	public class View : Java.Lang.Object
	{
		public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
		public interface IOnClickListener { void OnClick(View v); }
		public interface IOnLongClickListener { bool OnLongClick(View v); }
		public interface IOnFocusChangeListener { void OnFocusChange(View v, bool hasFocus); }

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; private set; }
		}
		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}
		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
			public bool HasFocus { get; private set; }
		}
		public class KeyEventArgs : EventArgs
		{
			public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
			public bool Handled { get; set; }
			public Keycode KeyCode { get; private set; }
			public KeyEvent Event { get; private set; }
		}

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) { return (size & 0x3fffffff) | (int)mode; }
			public static MeasureSpecMode GetMode(int measureSpec) { return (MeasureSpecMode)(measureSpec & unchecked((int)0xc0000000)); }
			public static int GetSize(int measureSpec) { return measureSpec & 0x3fffffff; }
		}

		public class DragShadowBuilder : Java.Lang.Object
		{
			public DragShadowBuilder() { }
			public DragShadowBuilder(View view) { View = view; }
			public View View { get; private set; }
			public virtual void OnDrawShadow(Canvas canvas) { if (View != null) View.Draw(canvas); }
			public virtual void OnProvideShadowMetrics(Point outShadowSize, Point outShadowTouchPoint) { }
		}

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

		public Context Context { get; private set; }
		public Android.Content.Res.Resources Resources { get { return Context.Resources; } }
		public virtual int Id { get; set; } = -1;
		public virtual Java.Lang.Object Tag { get; set; }
		ViewStates visibility;
		public virtual ViewStates Visibility { get { return visibility; } set { if (visibility != value) { visibility = value; RequestLayout(); } } }
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Clickable { get; set; }
		public virtual bool LongClickable { get; set; }
		public virtual bool Focusable { get; set; }
		public virtual bool FocusableInTouchMode { get; set; }
		public virtual bool Selected { get; set; }
		public virtual bool Activated { get; set; }
		public virtual bool Pressed { get; set; }
		public virtual bool KeepScreenOn { get; set; }
		public virtual bool DrawingCacheEnabled { get; set; }
		public virtual bool SoundEffectsEnabled { get; set; } = true;
		public virtual bool HapticFeedbackEnabled { get; set; } = true;
		public virtual bool VerticalScrollBarEnabled { get; set; } = true;
		public virtual bool HorizontalScrollBarEnabled { get; set; } = true;
		public virtual TextAlignment TextAlignment { get; set; }
		public virtual string ContentDescription { get; set; }
		public virtual float Alpha { get; set; } = 1f;
		public virtual float Elevation { get; set; }
		public virtual float Rotation { get; set; }
		public virtual float ScaleX { get; set; } = 1f;
		public virtual float ScaleY { get; set; } = 1f;
		float? pivotX, pivotY;
		public virtual float PivotX { get { return pivotX ?? Width / 2f; } set { pivotX = value; } }
		public virtual float PivotY { get { return pivotY ?? Height / 2f; } set { pivotY = value; } }
		public virtual float TranslationX { get; set; }
		public virtual float TranslationY { get; set; }
		public virtual float TranslationZ { get; set; }
		public virtual float GetX() { return Left + TranslationX; }
		public virtual float GetY() { return Top + TranslationY; }
		public virtual void SetX(float x) { TranslationX = x - Left; Invalidate(); }
		public virtual void SetY(float y) { TranslationY = y - Top; Invalidate(); }
		public float X { get { return GetX(); } set { SetX(value); } }
		public float Y { get { return GetY(); } set { SetY(value); } }

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width { get { return Right - Left; } }
		public int Height { get { return Bottom - Top; } }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public int MinimumWidth { get; set; }
		public int MinimumHeight { get; set; }
		public void SetMinimumWidth(int w) { MinimumWidth = w; }
		public void SetMinimumHeight(int h) { MinimumHeight = h; }
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; RequestLayout(); }
		public int ScrollX { get; set; }
		public int ScrollY { get; set; }
		public virtual void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; Invalidate(); }
		public virtual void ScrollBy(int x, int y) { ScrollTo(ScrollX + x, ScrollY + y); }

		ViewGroup.LayoutParams layoutParams;
		public virtual ViewGroup.LayoutParams LayoutParameters { get { return layoutParams; } set { layoutParams = value; RequestLayout(); } }
		public IViewParent Parent { get; internal set; }
		public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }
		/// <summary>
		/// True once the view has any parent, not only when it is attached to a window as on
		/// Android.
		/// </summary>
		public bool IsAttachedToWindow { get { return Parent != null; } }
		/// <summary>
		/// Checks visibility up the parent chain only, so a visible view with no window still
		/// counts as shown, unlike Android.
		/// </summary>
		public bool IsShown { get { for (View v = this; v != null; v = v.Parent as View) if (v.Visibility != ViewStates.Visible) return false; return true; } }
		public virtual bool IsFocused { get; private set; }
		/// <summary>
		/// Android also reports true when a descendant has focus; here only the view itself counts.
		/// </summary>
		public bool HasFocus { get { return IsFocused; } }

		Drawable background;
		public virtual Drawable Background { get { return background; } set { background = value; Invalidate(); } }
		public void SetBackgroundDrawable(Drawable d) { Background = d; }
		public virtual void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
		public virtual void SetBackgroundResource(int resid) { Background = resid == 0 ? null : Context.Resources.GetDrawable(resid); }
		public void SetBackground(Drawable d) { Background = d; }

		// Layout
		bool layoutRequested = true;
		public bool IsLayoutRequested { get { return layoutRequested; } }
		public virtual void RequestLayout() { layoutRequested = true; if (Parent != null) Parent.RequestLayout(); }
		/// <summary>
		/// Does nothing in the base view; no redraw is scheduled as on Android.
		/// </summary>
		public virtual void Invalidate() { }
		public void Invalidate(Rect dirty) { Invalidate(); }
		public void Invalidate(int l, int t, int r, int b) { Invalidate(); }
		public void PostInvalidate() { Invalidate(); }
		public void ForceLayout() { layoutRequested = true; }

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) { OnMeasure(widthMeasureSpec, heightMeasureSpec); }
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(GetDefaultSize(SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize(SuggestedMinimumHeight, heightMeasureSpec));
		}
		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight; }
		protected int SuggestedMinimumWidth { get { return Math.Max(MinimumWidth, background == null ? 0 : Math.Max(0, background.IntrinsicWidth)); } }
		protected int SuggestedMinimumHeight { get { return Math.Max(MinimumHeight, background == null ? 0 : Math.Max(0, background.IntrinsicHeight)); } }
		public static int GetDefaultSize(int size, int measureSpec)
		{
			var mode = MeasureSpec.GetMode(measureSpec);
			return mode == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);
		}
		public static int ResolveSize(int size, int measureSpec)
		{
			int specSize = MeasureSpec.GetSize(measureSpec);
			switch (MeasureSpec.GetMode(measureSpec))
			{
				case MeasureSpecMode.AtMost: return Math.Min(size, specSize);
				case MeasureSpecMode.Exactly: return specSize;
				default: return size;
			}
		}

		public void Layout(int l, int t, int r, int b)
		{
			bool changed = l != Left || t != Top || r != Right || b != Bottom;
			int ow = Width, oh = Height;
			Left = l; Top = t; Right = r; Bottom = b;
			if (changed && (ow != Width || oh != Height)) OnSizeChanged(Width, Height, ow, oh);
			OnLayout(changed, l, t, r, b);
			layoutRequested = false;
		}
		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

		// Drawing
		public virtual void Draw(Canvas canvas)
		{
			if (background != null)
			{
				background.SetBounds(0, 0, Width, Height);
				background.Draw(canvas);
			}
			OnDraw(canvas);
			DispatchDraw(canvas);
		}
		protected virtual void OnDraw(Canvas canvas) { }
		protected virtual void DispatchDraw(Canvas canvas) { }
		public Bitmap GetDrawingCache(bool autoScale) { return DrawingCache; }
		public Bitmap DrawingCache
		{
			get
			{
				if (Width <= 0 || Height <= 0) return null;
				var bmp = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
				Draw(new Canvas(bmp));
				return bmp;
			}
		}
		public void BuildDrawingCache() { }
		public void DestroyDrawingCache() { }
		public virtual void RefreshDrawableState() { Invalidate(); }

		// Position
		public void GetLocationOnScreen(int[] location)
		{
			float x = 0, y = 0;
			View v = this;
			while (v != null)
			{
				x += v.GetX(); y += v.GetY();
				var p = v.Parent as View;
				if (p != null) { x -= p.ScrollX; y -= p.ScrollY; }
				else if (v.Parent is IWindowOrigin o) { x += o.OriginX; y += o.OriginY; }
				v = p;
			}
			location[0] = (int)x; location[1] = (int)y;
		}
		/// <summary>
		/// Returns screen coordinates that include the window origin; Android gives coordinates
		/// relative to the window.
		/// </summary>
		public void GetLocationInWindow(int[] location) { GetLocationOnScreen(location); }
		/// <summary>
		/// The rectangle is not clipped by parents or the screen as Android clips it.
		/// </summary>
		public bool GetGlobalVisibleRect(Rect r)
		{
			int[] loc = new int[2];
			GetLocationOnScreen(loc);
			r.Set(loc[0], loc[1], loc[0] + Width, loc[1] + Height);
			return IsShown;
		}
		public void GetHitRect(Rect outRect) { outRect.Set((int)GetX(), (int)GetY(), (int)GetX() + Width, (int)GetY() + Height); }
		public void GetDrawingRect(Rect outRect) { outRect.Set(ScrollX, ScrollY, ScrollX + Width, ScrollY + Height); }

		// Touch
		IOnTouchListener touchListener;
		IOnClickListener clickListener;
		IOnLongClickListener longClickListener;
		EventHandler click;
		EventHandler<LongClickEventArgs> longClick;
		EventHandler<TouchEventArgs> touch;
		public void SetOnTouchListener(IOnTouchListener l) { touchListener = l; }
		public void SetOnClickListener(IOnClickListener l) { clickListener = l; Clickable = true; }
		public void SetOnLongClickListener(IOnLongClickListener l) { longClickListener = l; LongClickable = true; }
		public event EventHandler Click { add { click += value; Clickable = true; } remove { click -= value; } }
		public event EventHandler<LongClickEventArgs> LongClick { add { longClick += value; LongClickable = true; } remove { longClick -= value; } }
		public event EventHandler<TouchEventArgs> Touch { add { touch += value; } remove { touch -= value; } }
		public event EventHandler<FocusChangeEventArgs> FocusChange;
		public event EventHandler<KeyEventArgs> KeyPress;

		public virtual bool PerformClick()
		{
			bool done = false;
			if (clickListener != null) { clickListener.OnClick(this); done = true; }
			if (click != null) { click(this, EventArgs.Empty); done = true; }
			return done;
		}
		public virtual bool PerformLongClick()
		{
			if (longClickListener != null && longClickListener.OnLongClick(this)) return true;
			if (longClick != null) { var a = new LongClickEventArgs(true); longClick(this, a); return a.Handled; }
			return false;
		}
		internal bool HasLongClick { get { return longClickListener != null || longClick != null; } }

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			if (Enabled && touch != null)
			{
				var a = new TouchEventArgs(true, e);
				touch(this, a);
				if (a.Handled) return true;
			}
			if (Enabled && touchListener != null && touchListener.OnTouch(this, e)) return true;
			return OnTouchEvent(e);
		}

		public const int LongPressTimeout = 500;
		long downTime = -1;
		public virtual bool OnTouchEvent(MotionEvent e)
		{
			if (!Clickable && !LongClickable) return false;
			if (!Enabled) return true;
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down: downTime = e.EventTime; Pressed = true; break;
				case MotionEventActions.Cancel: downTime = -1; Pressed = false; break;
				case MotionEventActions.Up:
					Pressed = false;
					if (downTime < 0) break;
					// A long press is decided only at Up from the time since Down, so the long
					// click fires on release, not after the timeout while the finger is still down
					// as on Android.
					bool isLong = e.EventTime - downTime >= LongPressTimeout;
					downTime = -1;
					if (e.GetX() < 0 || e.GetY() < 0 || e.GetX() > Width || e.GetY() > Height) break;
					if (isLong && LongClickable && PerformLongClick()) break;
					if (Clickable) PerformClick();
					break;
			}
			return true;
		}
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { return false; }
		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) { return false; }
		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			if (KeyPress != null) { var a = new KeyEventArgs(true, e.KeyCode, e); KeyPress(this, a); if (a.Handled) return true; }
			return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
		}

		// Focus
		public virtual bool RequestFocus() { SetFocused(true); return true; }
		public virtual void ClearFocus() { SetFocused(false); }
		void SetFocused(bool f)
		{
			if (IsFocused == f) return;
			IsFocused = f;
			FocusChange?.Invoke(this, new FocusChangeEventArgs(f));
		}

		// Threads
		public bool Post(Action action) { Android.Host.AndroidHost.Post(action); return true; }
		public bool PostDelayed(Action action, long delayMillis) { Android.Host.AndroidHost.PostDelayed(action, delayMillis); return true; }
		public bool Post(Java.Lang.IRunnable action) { return Post(action.Run); }
		public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) { return PostDelayed(action.Run, delayMillis); }

		// Finding
		public View FindViewById(int id) { return FindViewTraversal(id); }
		public T FindViewById<T>(int id) where T : View { return FindViewTraversal(id) as T; }
		protected internal virtual View FindViewTraversal(int id) { return id == Id ? this : null; }
		public View FindViewWithTag(Java.Lang.Object tag) { return FindViewWithTagTraversal(tag); }
		internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag) { return tag != null && tag.Equals(Tag) ? this : null; }
		public virtual void FindViewsWithText(IList<View> outViews, Java.Lang.ICharSequence searched, FindViewsFlags flags)
		{
			var text = searched == null ? null : searched.ToString();
			if (string.IsNullOrEmpty(text)) return;
			var mine = (flags & FindViewsFlags.WithText) != 0 ? TextForSearch : null;
			if (mine == null && (flags & FindViewsFlags.WithContentDescription) != 0) mine = ContentDescription;
			if (mine != null && mine.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) outViews.Add(this);
		}
		internal virtual string TextForSearch { get { return null; } }

		public virtual void OnAttachedToWindow() { }
		public virtual void OnDetachedFromWindow() { }
		public Animations.Animation Animation { get; private set; }
		/// <summary>
		/// The animation's start event fires inside this call instead of at the next frame.
		/// </summary>
		public void StartAnimation(Animations.Animation animation) { Animation = animation; animation.Run(this); }
		public void ClearAnimation() { Animation?.Cancel(); Animation = null; }
		public void BringToFront() { if (Parent is ViewGroup g) g.BringChildToFront(this); }
		public override string ToString() { return GetType().Name + (Id != -1 ? "#" + Id : "") + (TextForSearch != null ? " \"" + TextForSearch + "\"" : ""); }
	}

	/// <summary>Implemented by a window's root parent so GetLocationOnScreen adds the window position.</summary>
	internal interface IWindowOrigin { int OriginX { get; } int OriginY { get; } }
}

// Stand-in of the Android platform: android.view.Window, WindowManager (+LayoutParams), Display, Gravity.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0, AxisSpecified = 1, AxisPullBefore = 2, AxisPullAfter = 4, AxisClip = 8, AxisXShift = 0, AxisYShift = 4,
		CenterHorizontal = 1, Left = 3, Right = 5, FillHorizontal = 7, HorizontalGravityMask = 7, ClipHorizontal = 8,
		CenterVertical = 16, Top = 48, Bottom = 80, FillVertical = 112, VerticalGravityMask = 112, ClipVertical = 128,
		Center = 17, Fill = 119, RelativeLayoutDirection = 8388608, Start = 8388611, End = 8388613, RelativeHorizontalGravityMask = 8388615,
		DisplayClipHorizontal = 16777216, DisplayClipVertical = 268435456,
	}

	public static class Gravity
	{
		/// <summary>Places a w x h box in the container (cw x ch) by gravity g, with offsets xAdj/yAdj as Android does.</summary>
		public static void Apply(GravityFlags g, int w, int h, Rect container, int xAdj, int yAdj, Rect outRect)
		{
			// The AxisClip and display clip bits are ignored here, unlike Android, which clips the
			// result to the container when they are set.
			int x, y;
			switch (g & GravityFlags.HorizontalGravityMask)
			{
				case GravityFlags.CenterHorizontal: x = container.Left + (container.Width() - w) / 2 + xAdj; break;
				case GravityFlags.Right: x = container.Right - w - xAdj; break;
				case GravityFlags.FillHorizontal: x = container.Left + xAdj; w = container.Width(); break;
				default: x = container.Left + xAdj; break;
			}
			switch (g & GravityFlags.VerticalGravityMask)
			{
				case GravityFlags.CenterVertical: y = container.Top + (container.Height() - h) / 2 + yAdj; break;
				case GravityFlags.Bottom: y = container.Bottom - h - yAdj; break;
				case GravityFlags.FillVertical: y = container.Top + yAdj; h = container.Height(); break;
				default: y = container.Top + yAdj; break;
			}
			outRect.Set(x, y, x + w, y + h);
		}
	}

	[Flags]
	public enum WindowManagerFlags
	{
		AllowLockWhileScreenOn = 1, DimBehind = 2, BlurBehind = 4, NotFocusable = 8, NotTouchable = 16, NotTouchModal = 32,
		TouchableWhenWaking = 64, KeepScreenOn = 128, LayoutInScreen = 256, LayoutNoLimits = 512, Fullscreen = 1024,
		ForceNotFullscreen = 2048, Dither = 4096, Secure = 8192, Scaled = 16384, IgnoreCheekPresses = 32768,
		LayoutInsetDecor = 65536, AltFocusableIm = 131072, WatchOutsideTouch = 262144, ShowWhenLocked = 524288,
		ShowWallpaper = 1048576, TurnScreenOn = 2097152, DismissKeyguard = 4194304, HardwareAccelerated = 16777216,
		TranslucentStatus = 67108864, TranslucentNavigation = 134217728, DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5,
		MaskState = 15, AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48, MaskAdjust = 240, IsForwardNavigation = 256,
	}

	public enum WindowFeatures
	{
		OptionsPanel = 0, NoTitle = 1, Progress = 2, LeftIcon = 3, RightIcon = 4, IndeterminateProgress = 5, ContextMenu = 6,
		CustomTitle = 7, ActionBar = 8, ActionBarOverlay = 9, ActionModeOverlay = 10, ContentTransitions = 12,
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
		public WindowManagerLayoutParams(int w, int h) : base(w, h) { }
		public int X { get; set; }
		public int Y { get; set; }
		public GravityFlags Gravity { get; set; }
		public float Alpha { get; set; } = 1f;
		public float DimAmount { get; set; }
		public WindowManagerFlags Flags { get; set; }
		public SoftInput SoftInputMode { get; set; }
		public int WindowAnimations { get; set; }
		public float HorizontalMargin { get; set; }
		public float VerticalMargin { get; set; }
		public float ScreenBrightness { get; set; } = -1f;
		public Java.Lang.ICharSequence Title { get; set; }
		/// <summary>
		/// Only size, position, gravity, alpha, dim amount, flags and soft input mode are copied,
		/// unlike Android, which also copies window animations, margins, brightness and title.
		/// </summary>
		public void CopyFrom(WindowManagerLayoutParams o)
		{
			Width = o.Width; Height = o.Height; X = o.X; Y = o.Y; Gravity = o.Gravity; Alpha = o.Alpha; DimAmount = o.DimAmount; Flags = o.Flags; SoftInputMode = o.SoftInputMode;
		}
	}

	public class Window : Java.Lang.Object
	{
		/// <summary>isFloating: true for dialogs (wrap content, centred), false for activities (full screen).</summary>
		public Window(Context context, bool isFloating = false)
		{
			Context = context;
			IsFloating = isFloating;
			Attributes = isFloating ? new WindowManagerLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Gravity = GravityFlags.Center }
				: new WindowManagerLayoutParams();
		}

		public Context Context { get; private set; }
		public bool IsFloating { get; private set; }
		public bool IsActive { get; set; }
		public WindowManagerLayoutParams Attributes { get; set; }
		public WindowFeatures Features { get; private set; }
		public string Title { get; private set; }

		FrameLayout decor;
		/// <summary>The window's root view; the content (SetContentView) is added into it. Its id is android.R.id.content.</summary>
		public View DecorView
		{
			// The stub's decor view is itself the content frame with the content id, unlike
			// Android, whose decor view holds a separate content frame with that id.
			get
			{
				if (decor == null)
				{
					decor = new FrameLayout(Context) { Id = ContentId };
					if (IsFloating) decor.SetBackgroundColor(Color.White);
				}
				return decor;
			}
		}
		public const int ContentId = 16908290;
		public View PeekDecorView() { return decor; }
		public View CurrentFocus { get { foreach (var v in AndroidHost.Descendants(decor)) if (v.IsFocused) return v; return null; } }
		public View FindViewById(int id) { return DecorView.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return DecorView.FindViewById<T>(id); }

		public void SetContentView(View view) { SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)); }
		public void SetContentView(View view, ViewGroup.LayoutParams @params) { ((ViewGroup)DecorView).RemoveAllViews(); ((ViewGroup)DecorView).AddView(view, @params); }
		public void SetContentView(int layoutResId) { ((ViewGroup)DecorView).RemoveAllViews(); LayoutInflater.From(Context).Inflate(layoutResId, (ViewGroup)DecorView, true); }
		public void AddContentView(View view, ViewGroup.LayoutParams @params) { ((ViewGroup)DecorView).AddView(view, @params); }

		public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
		public void SetGravity(GravityFlags gravity) { Attributes.Gravity = gravity; }
		public void SetAttributes(WindowManagerLayoutParams a) { Attributes.CopyFrom(a); }
		public void SetBackgroundDrawable(Drawable drawable) { DecorView.Background = drawable; }
		public void SetBackgroundDrawableResource(int resId) { DecorView.SetBackgroundResource(resId); }
		public void SetDimAmount(float amount) { Attributes.DimAmount = amount; }
		public void AddFlags(WindowManagerFlags flags) { Attributes.Flags |= flags; }
		public void ClearFlags(WindowManagerFlags flags) { Attributes.Flags &= ~flags; }
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask); }
		public void SetSoftInputMode(SoftInput mode) { Attributes.SoftInputMode = mode; }
		/// <summary>
		/// This always succeeds and never checks timing, unlike Android, which throws when a
		/// feature is requested after content has been added.
		/// </summary>
		public bool RequestFeature(WindowFeatures featureId) { Features |= featureId; return true; }
		/// <summary>
		/// This method and the status and navigation bar colour setters have empty bodies, so they
		/// have no effect here.
		/// </summary>
		public void SetFeatureDrawableResource(WindowFeatures featureId, int resId) { }
		public void SetTitle(string title) { Title = title; }
		public void SetWindowAnimations(int resId) { Attributes.WindowAnimations = resId; }
		public void SetStatusBarColor(Color color) { }
		public void SetNavigationBarColor(Color color) { }
		public IWindowManager WindowManager { get { return new WindowManagerImpl(); } }

		/// <summary>Host helper: the window's frame on a display of dispW x dispH from Attributes
		/// (size: MATCH_PARENT = display, WRAP_CONTENT = measured content; place: gravity plus X/Y offsets).</summary>
		public void ComputeFrame(int dispW, int dispH, out int x, out int y, out int w, out int h)
		{
			var a = Attributes;
			w = a.Width == ViewGroup.LayoutParams.MatchParent ? dispW : a.Width;
			h = a.Height == ViewGroup.LayoutParams.MatchParent ? dispH : a.Height;
			if (w < 0 || h < 0)
			{
				DecorView.Measure(w < 0 ? View.MeasureSpec.MakeMeasureSpec(dispW, MeasureSpecMode.AtMost) : View.MeasureSpec.MakeMeasureSpec(w, MeasureSpecMode.Exactly),
					h < 0 ? View.MeasureSpec.MakeMeasureSpec(dispH, MeasureSpecMode.AtMost) : View.MeasureSpec.MakeMeasureSpec(h, MeasureSpecMode.Exactly));
				if (w < 0) w = DecorView.MeasuredWidth;
				if (h < 0) h = DecorView.MeasuredHeight;
			}
			w = Math.Min(w, dispW); h = Math.Min(h, dispH);
			var g = a.Gravity == GravityFlags.NoGravity ? (IsFloating ? GravityFlags.Center : GravityFlags.Left | GravityFlags.Top) : a.Gravity;
			var r = new Rect();
			Gravity.Apply(g, w, h, new Rect(0, 0, dispW, dispH), a.X, a.Y, r);
			x = r.Left; y = r.Top;
		}
	}

	public interface IViewManager
	{
		void AddView(View view, ViewGroup.LayoutParams @params);
		void RemoveView(View view);
		void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
	}

	public interface IWindowManager : IViewManager
	{
		Display DefaultDisplay { get; }
		void RemoveViewImmediate(View view);
	}

	/// <summary>
	/// Adding and removing views do nothing in this stub, unlike Android, which adds or removes a
	/// window for the view.
	/// </summary>
	public class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get { return new Display(); } }
		public void AddView(View view, ViewGroup.LayoutParams @params) { }
		public void RemoveView(View view) { }
		public void RemoveViewImmediate(View view) { }
		public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; }
	}

	public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

	public class Display : Java.Lang.Object
	{
		/// <summary>
		/// Id, rotation and refresh rate are fixed values here, unlike Android, which reports those
		/// of the real display.
		/// </summary>
		public int DisplayId { get { return 0; } }
		public int Width { get { return AndroidHost.DisplayWidth; } }
		public int Height { get { return AndroidHost.DisplayHeight; } }
		public SurfaceOrientation Rotation { get { return SurfaceOrientation.Rotation0; } }
		public float RefreshRate { get { return 60f; } }
		public void GetSize(Point outSize) { outSize.X = AndroidHost.DisplayWidth; outSize.Y = AndroidHost.DisplayHeight; }
		/// <summary>
		/// The stub gives the same size as GetSize, unlike Android, where the real size also takes
		/// in areas taken by system decorations.
		/// </summary>
		public void GetRealSize(Point outSize) { GetSize(outSize); }
		public void GetRectSize(Rect outSize) { outSize.Set(0, 0, AndroidHost.DisplayWidth, AndroidHost.DisplayHeight); }
		public void GetMetrics(DisplayMetrics outMetrics)
		{
			outMetrics.WidthPixels = AndroidHost.DisplayWidth;
			outMetrics.HeightPixels = AndroidHost.DisplayHeight;
			outMetrics.Density = AndroidHost.Density;
			// Scaled density is set equal to density here, unlike Android, which also applies the
			// user's font scale.
			outMetrics.ScaledDensity = AndroidHost.Density;
			outMetrics.DensityDpi = (DisplayMetricsDensity)(int)(AndroidHost.Density * 160);
			outMetrics.Xdpi = outMetrics.Ydpi = AndroidHost.Density * 160;
		}
		public void GetRealMetrics(DisplayMetrics outMetrics) { GetMetrics(outMetrics); }
	}
}

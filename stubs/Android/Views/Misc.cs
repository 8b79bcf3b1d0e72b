// Stand-in of the Android platform: android.view.inputmethod, android.view.animation, android.animation,
// android.webkit and android.gesture (the few types the app and the other stubs name).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Views.InputMethods
{
	/// <summary>
	/// Input method, animation, web view and gesture overlay classes that render nothing:
	/// animations jump to their end state on the host's main loop after delay plus duration, and
	/// the web view only records what it was told to load.
	/// </summary>
	public enum ImeAction { ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7, ImeFlagNoExtractUi = 268435456, ImeFlagNoFullscreen = 33554432 }
	[Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
	[Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
	public enum ShowSoftInputResult { UnchangedShown = 0, UnchangedHidden = 1, Shown = 2, Hidden = 3 }

	/// <summary>No soft keyboard here: the host types by setting EditText.Text.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool IsActive { get { return false; } }
		public bool IsAcceptingText { get { return false; } }
		/// <summary>
		/// Reports success without showing anything, and IsActive and IsAcceptingText are fixed at
		/// false.
		/// </summary>
		public bool ShowSoftInput(View view, ShowFlags flags) { return true; }
		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
		public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, HideSoftInputFlags flags) { return true; }
		public void RestartInput(View view) { }
	}
}

namespace Android.Views.Animations
{
	public interface IInterpolator : Android.Runtime.IJavaObject { float GetInterpolation(float input); }
	public class LinearInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) { return input; } }
	public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) { return (float)(Math.Cos((input + 1) * Math.PI) / 2 + 0.5); } }

	/// <summary>An animation runs to its end at once (on the main loop after Duration): start, then end events.</summary>
	public abstract class Animation : Java.Lang.Object
	{
		public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation animation) { Animation = animation; } public Animation Animation { get; private set; } }
		public class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation animation) { Animation = animation; } public Animation Animation { get; private set; } }
		public class AnimationRepeatEventArgs : EventArgs { public AnimationRepeatEventArgs(Animation animation) { Animation = animation; } public Animation Animation { get; private set; } }
		public long Duration { get; set; }
		public long StartOffset { get; set; }
		public bool FillAfter { get; set; }
		public bool FillBefore { get; set; } = true;
		public int RepeatCount { get; set; }
		public IInterpolator Interpolator { get; set; }
		public event EventHandler<AnimationStartEventArgs> AnimationStart;
		public event EventHandler<AnimationEndEventArgs> AnimationEnd;
		public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;
		public bool HasStarted { get; private set; }
		public bool HasEnded { get; private set; }
		/// <summary>
		/// Start fires at once and end after StartOffset plus Duration, with no frames between;
		/// RepeatCount is unused and AnimationRepeat is never raised.
		/// </summary>
		internal void Run(View v)
		{
			HasStarted = true; HasEnded = false;
			AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
			AndroidHost.PostDelayed(() =>
			{
				if (HasEnded) return;
				HasEnded = true;
				// The end values are written into the view's own properties, whereas an Android
				// view animation leaves them unchanged.
				if (FillAfter) ApplyEnd(v);
				AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
			}, StartOffset + Duration);
		}
		internal virtual void ApplyEnd(View v) { }
		public void Cancel() { HasEnded = true; }
		public void Reset() { HasStarted = HasEnded = false; }
	}

	public class AlphaAnimation : Animation
	{
		readonly float to;
		public AlphaAnimation(float fromAlpha, float toAlpha) { to = toAlpha; }
		internal override void ApplyEnd(View v) { v.Alpha = to; }
	}
	public class TranslateAnimation : Animation
	{
		readonly float dx, dy;
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { dx = toXDelta; dy = toYDelta; }
		internal override void ApplyEnd(View v) { v.TranslationX = dx; v.TranslationY = dy; v.Invalidate(); }
	}
	public class ScaleAnimation : Animation
	{
		readonly float sx, sy;
		public ScaleAnimation(float fromX, float toX, float fromY, float toY) { sx = toX; sy = toY; }
		public ScaleAnimation(float fromX, float toX, float fromY, float toY, float pivotX, float pivotY) : this(fromX, toX, fromY, toY) { }
		internal override void ApplyEnd(View v) { v.ScaleX = sx; v.ScaleY = sy; v.Invalidate(); }
	}
	public class AnimationSet : Animation
	{
		readonly List<Animation> list = new List<Animation>();
		public AnimationSet(bool shareInterpolator) { }
		public void AddAnimation(Animation a) { list.Add(a); Duration = Math.Max(Duration, a.Duration); }
		internal override void ApplyEnd(View v) { foreach (var a in list) a.ApplyEnd(v); }
	}
	public static class AnimationUtils
	{
		public static long CurrentAnimationTimeMillis() { return Environment.TickCount64; }
	}
}

namespace Android.Animation
{
	/// <summary>Animators jump to their end value on the main loop after Duration, firing Update and End.</summary>
	public abstract class Animator : Java.Lang.Object
	{
		public virtual long Duration { get; set; } = 300;
		public long StartDelay { get; set; }
		public bool IsRunning { get; protected set; }
		public bool IsStarted { get; protected set; }
		public Android.Views.Animations.IInterpolator Interpolator { get; set; }
		public event EventHandler AnimationStart;
		public event EventHandler AnimationEnd;
		public event EventHandler AnimationCancel;
		bool cancelled;
		public virtual Animator SetDuration(long duration) { Duration = duration; return this; }
		public virtual void Start()
		{
			cancelled = false; IsStarted = IsRunning = true;
			AnimationStart?.Invoke(this, EventArgs.Empty);
			AndroidHost.PostDelayed(() => { if (!cancelled) End(); }, StartDelay + Duration);
		}
		public virtual void End()
		{
			if (!IsRunning) return;
			Finish();
			IsStarted = IsRunning = false;
			AnimationEnd?.Invoke(this, EventArgs.Empty);
		}
		public virtual void Cancel() { if (!IsRunning) return; cancelled = true; IsStarted = IsRunning = false; AnimationCancel?.Invoke(this, EventArgs.Empty); AnimationEnd?.Invoke(this, EventArgs.Empty); }
		internal virtual void Finish() { }
	}

	public class ValueAnimator : Animator
	{
		public class AnimatorUpdateEventArgs : EventArgs { public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; } public ValueAnimator Animation { get; private set; } }
		protected float[] values = new float[0];
		public event EventHandler<AnimatorUpdateEventArgs> Update;
		public Java.Lang.Object AnimatedValue { get; private set; }
		public float AnimatedFraction { get; private set; }
		public static ValueAnimator OfFloat(params float[] values) { return new ValueAnimator { values = values }; }
		public static ValueAnimator OfInt(params int[] values) { return new ValueAnimator { values = Array.ConvertAll(values, v => (float)v), ints = true }; }
		bool ints;
		public void SetFloatValues(params float[] values) { this.values = values; }
		public new ValueAnimator SetDuration(long duration) { Duration = duration; return this; }
		/// <summary>
		/// A single Update is raised with the final value and a fraction of 1, rather than one per
		/// frame.
		/// </summary>
		internal override void Finish()
		{
			AnimatedFraction = 1f;
			if (values.Length > 0) AnimatedValue = ints ? (Java.Lang.Object)(int)values[values.Length - 1] : values[values.Length - 1];
			Apply();
			Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
		}
		internal virtual void Apply() { }
	}

	public sealed class ObjectAnimator : ValueAnimator
	{
		Java.Lang.Object target;
		string property;
		public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) { return new ObjectAnimator { target = target, property = propertyName, values = values }; }
		public new ObjectAnimator SetDuration(long duration) { Duration = duration; return this; }
		internal override void Apply()
		{
			if (target == null || property == null || values.Length == 0) return;
			// Only a writable float property whose name is the capitalized property name is set;
			// any other target property is silently left alone.
			var p = target.GetType().GetProperty(char.ToUpperInvariant(property[0]) + property.Substring(1));
			if (p != null && p.CanWrite && p.PropertyType == typeof(float)) p.SetValue(target, values[values.Length - 1]);
			(target as View)?.Invalidate();
		}
	}

	public sealed class AnimatorSet : Animator
	{
		readonly List<Animator> items = new List<Animator>();
		public void PlayTogether(params Animator[] items) { this.items.AddRange(items); foreach (var a in items) Duration = Math.Max(Duration, a.Duration); }
		public void PlaySequentially(params Animator[] items) { this.items.AddRange(items); long d = 0; foreach (var a in items) d += a.Duration; Duration = d; }
		/// <summary>
		/// Children all start and end together when the set finishes, even after PlaySequentially.
		/// </summary>
		internal override void Finish() { foreach (var a in items) { a.Start(); a.End(); } }
	}
}

namespace Android.Webkit
{
	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool BuiltInZoomControls { get; set; }
		public bool DisplayZoomControls { get; set; }
		public bool LoadWithOverviewMode { get; set; }
		public bool UseWideViewPort { get; set; }
		public bool AllowFileAccess { get; set; }
		public bool DomStorageEnabled { get; set; }
		public void SetSupportZoom(bool support) { }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
		public virtual void OnPageFinished(WebView view, string url) { }
	}

	public class WebChromeClient : Java.Lang.Object { }

	/// <summary>Shows no web content: it remembers what it was asked to load (Url / Data) for the host to print.</summary>
	public class WebView : Android.Widget.FrameLayout
	{
		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		public string Data { get; private set; }
		WebViewClient client;
		public void SetWebViewClient(WebViewClient c) { client = c; }
		public void SetWebChromeClient(WebChromeClient c) { }
		public void LoadUrl(string url)
		{
			// The client is asked even for LoadUrl calls, which Android does not route through
			// ShouldOverrideUrlLoading, and OnPageFinished follows synchronously.
			if (client != null && client.ShouldOverrideUrlLoading(this, url)) return;
			Url = url; Data = null;
			AndroidHost.Log("WebView: load " + url);
			client?.OnPageFinished(this, url);
		}
		public void LoadData(string data, string mimeType, string encoding) { Data = data; Url = null; client?.OnPageFinished(this, null); }
		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Data = data; Url = baseUrl; client?.OnPageFinished(this, baseUrl); }
		public bool CanGoBack() { return false; }
		public void GoBack() { }
		public void Reload() { }
		public void StopLoading() { }
		public void ClearCache(bool includeDiskFiles) { }
		internal override string TextForSearch { get { return Data ?? Url; } }
	}
}

namespace Android.Gestures
{
	public class GestureOverlayView : Android.Widget.FrameLayout
	{
		public GestureOverlayView(Context context) : base(context) { }
		public GestureOverlayView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool GestureVisible { get; set; }
	}
}

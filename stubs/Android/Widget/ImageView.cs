// Stand-in of the Android platform: android.widget ImageView, ImageButton, ProgressBar, SeekBar.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class ImageView : View
	{
		public enum ScaleType { Matrix, FitXy, FitStart, FitCenter, FitEnd, Center, CenterCrop, CenterInside }

		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		Drawable drawable;
		ScaleType scaleType = ScaleType.FitCenter;
		public Drawable Drawable { get { return drawable; } }
		public int ImageResource { get; private set; }
		public bool AdjustViewBounds { get; private set; }
		public Matrix ImageMatrix { get; set; }
		public int ImageAlpha { get; set; } = 255;
		public int MaxWidth { get; private set; } = int.MaxValue;
		public int MaxHeight { get; private set; } = int.MaxValue;
		public ColorFilter ColorFilter { get; private set; }

		public virtual void SetImageDrawable(Drawable d) { drawable = d; RequestLayout(); Invalidate(); }
		public virtual void SetImageBitmap(Bitmap bm) { ImageResource = 0; SetImageDrawable(bm == null ? null : new BitmapDrawable(bm)); }
		public virtual void SetImageResource(int resId)
		{
			ImageResource = resId;
			SetImageDrawable(resId == 0 ? null : Context.Resources.GetDrawable(resId));
		}
		/// <summary>
		/// Only the URI's path is decoded as a file here, while Android also opens content and
		/// resource URIs through the content resolver.
		/// </summary>
		public virtual void SetImageURI(Android.Net.Uri uri)
		{
			var path = uri == null ? null : uri.Path;
			SetImageBitmap(path == null ? null : BitmapFactory.DecodeFile(path));
		}
		public void SetScaleType(ScaleType st) { scaleType = st; Invalidate(); }
		public ScaleType GetScaleType() { return scaleType; }
		public void SetAdjustViewBounds(bool adjust) { AdjustViewBounds = adjust; RequestLayout(); }
		public void SetMaxWidth(int w) { MaxWidth = w; }
		public void SetMaxHeight(int h) { MaxHeight = h; }
		public void SetColorFilter(Color color) { ColorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop); Invalidate(); }
		public void SetColorFilter(ColorFilter cf) { ColorFilter = cf; Invalidate(); }
		public void ClearColorFilter() { ColorFilter = null; Invalidate(); }
		public void SetAlpha(int alpha) { ImageAlpha = alpha; Invalidate(); }
		public void SetImageAlpha(int alpha) { ImageAlpha = alpha; Invalidate(); }

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			int dw = drawable == null ? 0 : Math.Max(0, drawable.IntrinsicWidth), dh = drawable == null ? 0 : Math.Max(0, drawable.IntrinsicHeight);
			int w = ResolveSize(Math.Max(Math.Min(dw, MaxWidth) + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec);
			int h = ResolveSize(Math.Max(Math.Min(dh, MaxHeight) + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec);
			if (AdjustViewBounds && dw > 0 && dh > 0)
			{
				if (View.MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Exactly && View.MeasureSpec.GetMode(heightMeasureSpec) != MeasureSpecMode.Exactly)
					h = ResolveSize(w * dh / dw, heightMeasureSpec);
				else if (View.MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Exactly && View.MeasureSpec.GetMode(widthMeasureSpec) != MeasureSpecMode.Exactly)
					w = ResolveSize(h * dw / dh, widthMeasureSpec);
			}
			SetMeasuredDimension(w, h);
		}

		/// <summary>
		/// ImageAlpha and ColorFilter are stored but never reach the drawable here, unlike Android,
		/// which draws the image with both.
		/// </summary>
		protected override void OnDraw(Canvas canvas)
		{
			if (drawable == null) return;
			int vw = Width - PaddingLeft - PaddingRight, vh = Height - PaddingTop - PaddingBottom;
			int dw = drawable.IntrinsicWidth, dh = drawable.IntrinsicHeight;
			int l = 0, t = 0, r = vw, b = vh;
			if (dw > 0 && dh > 0 && scaleType != ScaleType.FitXy)
			{
				float s;
				switch (scaleType)
				{
					case ScaleType.Matrix: s = 1; break;
					case ScaleType.Center: s = 1; break;
					case ScaleType.CenterCrop: s = Math.Max((float)vw / dw, (float)vh / dh); break;
					case ScaleType.CenterInside: s = Math.Min(1f, Math.Min((float)vw / dw, (float)vh / dh)); break;
					default: s = Math.Min((float)vw / dw, (float)vh / dh); break;
				}
				int sw = (int)(dw * s), sh = (int)(dh * s);
				l = scaleType == ScaleType.Matrix || scaleType == ScaleType.FitStart ? 0 : scaleType == ScaleType.FitEnd ? vw - sw : (vw - sw) / 2;
				t = scaleType == ScaleType.Matrix || scaleType == ScaleType.FitStart ? 0 : scaleType == ScaleType.FitEnd ? vh - sh : (vh - sh) / 2;
				r = l + sw; b = t + sh;
			}
			int n = canvas.Save();
			canvas.ClipRect(PaddingLeft, PaddingTop, PaddingLeft + vw, PaddingTop + vh);
			canvas.Translate(PaddingLeft, PaddingTop);
			if (scaleType == ScaleType.Matrix && ImageMatrix != null) canvas.Concat(ImageMatrix);
			drawable.SetBounds(l, t, r, b);
			drawable.Draw(canvas);
			canvas.RestoreToCount(n);
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { Clickable = true; Focusable = true; }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; Focusable = true; }
		public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; Focusable = true; }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		int progress;
		/// <summary>
		/// This calls OnProgress on every set, even when the value does not change, while Android
		/// notifies only on a change; setting Max here does not clamp a larger current progress as
		/// Android does.
		/// </summary>
		public virtual int Progress { get { return progress; } set { progress = Math.Max(0, Math.Min(value, Max)); OnProgress(); Invalidate(); } }
		public int Max { get; set; } = 100;
		/// <summary>
		/// Defaults to false here, while a ProgressBar built with Android's default style is
		/// indeterminate.
		/// </summary>
		public bool Indeterminate { get; set; }
		public void IncrementProgressBy(int diff) { Progress += diff; }
		internal virtual void OnProgress() { }
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			int s = (int)(48 * Android.Host.AndroidHost.Density);
			SetMeasuredDimension(ResolveSize(s, widthMeasureSpec), ResolveSize(Indeterminate ? s : s / 4, heightMeasureSpec));
		}
		protected override void OnDraw(Canvas canvas)
		{
			using (var p = new Paint { Color = Color.Gray })
			{
				if (Indeterminate) { p.SetStyle(Paint.Style.Stroke); p.StrokeWidth = 4; canvas.DrawCircle(Width / 2f, Height / 2f, Math.Min(Width, Height) / 2f - 4, p); return; }
				canvas.DrawRect(0, 0, Width, Height, p);
				p.Color = Color.Blue;
				canvas.DrawRect(0, 0, Max == 0 ? 0 : Width * (float)progress / Max, Height, p);
			}
		}
	}

	public class SeekBar : ProgressBar
	{
		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
			public SeekBar SeekBar { get; private set; }
			public int Progress { get; private set; }
			public bool FromUser { get; private set; }
		}
		public SeekBar(Context context) : base(context) { }
		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
		bool fromUser;
		internal override void OnProgress() { ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser)); }
		/// <summary>
		/// Maps the touch x over the whole width and ignores padding; it also consumes the event
		/// when the view is disabled, where Android returns false.
		/// </summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			if (e.ActionMasked == MotionEventActions.Down || e.ActionMasked == MotionEventActions.Move || e.ActionMasked == MotionEventActions.Up)
			{
				fromUser = true;
				Progress = Width <= 0 ? 0 : (int)Math.Round(Max * Math.Max(0, Math.Min(1, e.GetX() / Width)));
				fromUser = false;
			}
			return true;
		}
	}
}

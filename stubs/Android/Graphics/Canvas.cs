// Stand-in of the Android platform: android.graphics.Canvas over SkiaSharp's SKCanvas.
using SkiaSharp;

namespace Android.Graphics
{
	/// <summary>
	/// Android's Canvas also has a constructor without a bitmap and many more drawing calls (arcs,
	/// ovals, rounded rectangles, points and others); this stub offers only the ones below.
	/// </summary>
	public class Canvas : Java.Lang.Object
	{
		readonly bool ownsCanvas;
		/// <summary>The Skia canvas behind this one.</summary>
		public SKCanvas SKCanvas { get; private set; }
		public int Width { get; }
		public int Height { get; }

		public Canvas(Bitmap bitmap) : this(new SKCanvas(bitmap.SKBitmap), bitmap.Width, bitmap.Height) { ownsCanvas = true; }
		/// <summary>Draws into a Skia canvas of the given size (for the host and other stand-ins).</summary>
		public Canvas(SKCanvas canvas, int width, int height) { SKCanvas = canvas; Width = width; Height = height; }

		public int Save() { return SKCanvas.Save(); }
		public void Restore() { SKCanvas.Restore(); }
		public void RestoreToCount(int saveCount) { SKCanvas.RestoreToCount(saveCount); }
		public void Translate(float dx, float dy) { SKCanvas.Translate(dx, dy); }
		public void Scale(float sx, float sy) { SKCanvas.Scale(sx, sy); }
		public void Scale(float sx, float sy, float px, float py) { SKCanvas.Scale(sx, sy, px, py); }
		public void Rotate(float degrees) { SKCanvas.RotateDegrees(degrees); }
		public void Rotate(float degrees, float px, float py) { SKCanvas.RotateDegrees(degrees, px, py); }
		public void Concat(Matrix matrix) { if (matrix != null) SKCanvas.Concat(in matrix.SKMatrix); }
		public bool ClipRect(Rect rect) { SKCanvas.ClipRect(rect.ToSK()); return !SKCanvas.IsClipEmpty; }
		public bool ClipRect(float left, float top, float right, float bottom) { SKCanvas.ClipRect(new SKRect(left, top, right, bottom)); return !SKCanvas.IsClipEmpty; }
		public bool ClipRect(int left, int top, int right, int bottom) { return ClipRect((float)left, top, right, bottom); }

		public void DrawColor(Color color) { SKCanvas.DrawColor(color.ToSK()); }
		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { SKCanvas.DrawLine(startX, startY, stopX, stopY, paint.SKPaint); }
		public void DrawCircle(float cx, float cy, float radius, Paint paint) { SKCanvas.DrawCircle(cx, cy, radius, paint.SKPaint); }
		public void DrawRect(Rect r, Paint paint) { SKCanvas.DrawRect(r.ToSK(), paint.SKPaint); }
		public void DrawRect(float left, float top, float right, float bottom, Paint paint) { SKCanvas.DrawRect(new SKRect(left, top, right, bottom), paint.SKPaint); }
		public void DrawPath(Path path, Paint paint) { SKCanvas.DrawPath(path.SKPath, paint.SKPaint); }
		public void DrawText(string text, float x, float y, Paint paint)
		{
			// A null text draws nothing here, where Android's drawText throws a
			// NullPointerException.
			if (string.IsNullOrEmpty(text)) return;
			var align = paint.TextAlign == Paint.Align.Center ? SKTextAlign.Center : paint.TextAlign == Paint.Align.Right ? SKTextAlign.Right : SKTextAlign.Left;
			SKCanvas.DrawText(text, x, y, align, paint.SKFont, paint.SKPaint);
		}

		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			using (var img = SKImage.FromBitmap(bitmap.SKBitmap))
				SKCanvas.DrawImage(img, left, top, Bitmap.Sampling(paint != null && paint.FilterBitmap), paint == null ? null : paint.SKPaint);
		}
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
		{
			var s = src == null ? new SKRect(0, 0, bitmap.Width, bitmap.Height) : src.ToSK();
			using (var img = SKImage.FromBitmap(bitmap.SKBitmap))
				SKCanvas.DrawImage(img, s, dst.ToSK(), Bitmap.Sampling(paint == null || paint.FilterBitmap), paint == null ? null : paint.SKPaint);
		}
		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
		{
			int n = Save();
			Concat(matrix);
			DrawBitmap(bitmap, 0, 0, paint);
			RestoreToCount(n);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && ownsCanvas && SKCanvas != null) { SKCanvas.Dispose(); SKCanvas = null; }
			base.Dispose(disposing);
		}
	}
}

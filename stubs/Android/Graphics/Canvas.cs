// Stand-in of the Android platform: android.graphics.Canvas over SkiaSharp's SKCanvas.
using SkiaSharp;

namespace Android.Graphics
{
	public class Canvas : Java.Lang.Object
	{
		SKCanvas canvas;
		Bitmap bitmap;
		int width, height;
		/// <summary>The Skia canvas behind this one.</summary>
		public SKCanvas SKCanvas { get { return canvas; } }

		public Canvas() { }
		public Canvas(Bitmap bitmap) { SetBitmap(bitmap); }
		/// <summary>Draws into a Skia canvas of the given size (for the host and other stand-ins).</summary>
		public Canvas(SKCanvas canvas, int width, int height) { this.canvas = canvas; this.width = width; this.height = height; }

		public void SetBitmap(Bitmap bitmap)
		{
			if (this.bitmap != null) canvas.Dispose();
			this.bitmap = bitmap;
			canvas = bitmap == null ? null : new SKCanvas(bitmap.SKBitmap);
			width = bitmap == null ? 0 : bitmap.Width;
			height = bitmap == null ? 0 : bitmap.Height;
		}
		public int Width { get { return width; } }
		public int Height { get { return height; } }
		public int Density { get; set; }
		public bool IsHardwareAccelerated { get { return false; } }

		public int Save() { return canvas.Save(); }
		public void Restore() { canvas.Restore(); }
		public void RestoreToCount(int saveCount) { canvas.RestoreToCount(saveCount); }
		public int SaveCount { get { return canvas.SaveCount; } }
		public void Translate(float dx, float dy) { canvas.Translate(dx, dy); }
		public void Scale(float sx, float sy) { canvas.Scale(sx, sy); }
		public void Scale(float sx, float sy, float px, float py) { canvas.Scale(sx, sy, px, py); }
		public void Rotate(float degrees) { canvas.RotateDegrees(degrees); }
		public void Rotate(float degrees, float px, float py) { canvas.RotateDegrees(degrees, px, py); }
		public void Concat(Matrix matrix) { if (matrix != null) { var m = matrix.SKMatrix; canvas.Concat(in m); } }
		public Matrix Matrix { get { return new Matrix(canvas.TotalMatrix); } }

		public bool ClipRect(Rect rect) { canvas.ClipRect(rect.ToSK()); return !canvas.IsClipEmpty; }
		public bool ClipRect(RectF rect) { canvas.ClipRect(rect.ToSK()); return !canvas.IsClipEmpty; }
		public bool ClipRect(float left, float top, float right, float bottom) { canvas.ClipRect(new SKRect(left, top, right, bottom)); return !canvas.IsClipEmpty; }
		public bool ClipRect(int left, int top, int right, int bottom) { return ClipRect((float)left, top, right, bottom); }
		public bool ClipPath(Path path) { canvas.ClipPath(path.SKPath); return !canvas.IsClipEmpty; }
		public bool GetClipBounds(Rect bounds)
		{
			var r = canvas.LocalClipBounds;
			bounds.Set((int)System.Math.Floor(r.Left), (int)System.Math.Floor(r.Top), (int)System.Math.Ceiling(r.Right), (int)System.Math.Ceiling(r.Bottom));
			return !r.IsEmpty;
		}
		public Rect ClipBounds { get { var r = new Rect(); GetClipBounds(r); return r; } }

		public void DrawColor(Color color) { canvas.DrawColor(color.ToSK()); }
		public void DrawARGB(int a, int r, int g, int b) { DrawColor(Color.Argb(a, r, g, b)); }
		public void DrawRGB(int r, int g, int b) { DrawColor(Color.Rgb(r, g, b)); }
		public void DrawPaint(Paint paint) { canvas.DrawPaint(paint.SKPaint); }
		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { canvas.DrawLine(startX, startY, stopX, stopY, paint.SKPaint); }
		public void DrawLines(float[] pts, Paint paint) { for (int i = 0; i + 3 < pts.Length; i += 4) DrawLine(pts[i], pts[i + 1], pts[i + 2], pts[i + 3], paint); }
		public void DrawPoint(float x, float y, Paint paint) { canvas.DrawPoint(x, y, paint.SKPaint); }
		public void DrawCircle(float cx, float cy, float radius, Paint paint) { canvas.DrawCircle(cx, cy, radius, paint.SKPaint); }
		public void DrawOval(RectF oval, Paint paint) { canvas.DrawOval(oval.ToSK(), paint.SKPaint); }
		public void DrawRect(Rect r, Paint paint) { canvas.DrawRect(r.ToSK(), paint.SKPaint); }
		public void DrawRect(RectF r, Paint paint) { canvas.DrawRect(r.ToSK(), paint.SKPaint); }
		public void DrawRect(float left, float top, float right, float bottom, Paint paint) { canvas.DrawRect(new SKRect(left, top, right, bottom), paint.SKPaint); }
		public void DrawRoundRect(RectF r, float rx, float ry, Paint paint) { canvas.DrawRoundRect(r.ToSK(), rx, ry, paint.SKPaint); }
		public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) { canvas.DrawArc(oval.ToSK(), startAngle, sweepAngle, useCenter, paint.SKPaint); }
		public void DrawPath(Path path, Paint paint) { canvas.DrawPath(path.SKPath, paint.SKPaint); }

		public void DrawText(string text, float x, float y, Paint paint)
		{
			if (string.IsNullOrEmpty(text)) return;
			var align = paint.TextAlign == Paint.Align.Center ? SKTextAlign.Center : paint.TextAlign == Paint.Align.Right ? SKTextAlign.Right : SKTextAlign.Left;
			canvas.DrawText(text, x, y, align, paint.SKFont, paint.SKPaint);
		}

		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			using (var img = SKImage.FromBitmap(bitmap.SKBitmap))
				canvas.DrawImage(img, left, top, Bitmap.Sampling(paint != null && paint.FilterBitmap), paint == null ? null : paint.SKPaint);
		}
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) { DrawBitmap(bitmap, src, dst.ToSK(), paint); }
		public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) { DrawBitmap(bitmap, src, dst.ToSK(), paint); }
		void DrawBitmap(Bitmap bitmap, Rect src, SKRect dst, Paint paint)
		{
			var s = src == null ? new SKRect(0, 0, bitmap.Width, bitmap.Height) : src.ToSK();
			using (var img = SKImage.FromBitmap(bitmap.SKBitmap))
				canvas.DrawImage(img, s, dst, Bitmap.Sampling(paint == null || paint.FilterBitmap), paint == null ? null : paint.SKPaint);
		}
		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
		{
			canvas.Save();
			Concat(matrix);
			DrawBitmap(bitmap, 0, 0, paint);
			canvas.Restore();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && bitmap != null && canvas != null) { canvas.Dispose(); canvas = null; }
			base.Dispose(disposing);
		}
	}
}

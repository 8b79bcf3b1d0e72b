// Stand-in of the Android platform: android.graphics.drawable.* (Drawable, ColorDrawable, BitmapDrawable, ShapeDrawable) and shapes.
using Android.Graphics.Drawables.Shapes;

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		Rect bounds = new Rect();
		public Rect Bounds { get { return bounds; } set { SetBounds(value.Left, value.Top, value.Right, value.Bottom); } }
		public void SetBounds(Rect r) { SetBounds(r.Left, r.Top, r.Right, r.Bottom); }
		public virtual void SetBounds(int left, int top, int right, int bottom) { bounds = new Rect(left, top, right, bottom); }
		public abstract void Draw(Canvas canvas);
		public virtual int IntrinsicWidth { get { return -1; } }
		public virtual int IntrinsicHeight { get { return -1; } }
		public virtual int Alpha { get; set; } = 255;
		public void SetAlpha(int alpha) { Alpha = alpha; }
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable() { }
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; set; }
		public override int Alpha { get { return Color.A; } set { var c = Color; Color = Color.Argb(value, c.R, c.G, c.B); } }
		public override void Draw(Canvas canvas)
		{
			using (var p = new Paint { Color = Color }) canvas.DrawRect(Bounds, p);
		}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
		public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public Paint Paint { get; } = new Paint(Paint.PaintFlags.FilterBitmap);
		public override int IntrinsicWidth { get { return Bitmap == null ? -1 : Bitmap.Width; } }
		public override int IntrinsicHeight { get { return Bitmap == null ? -1 : Bitmap.Height; } }
		public override int Alpha { get { return Paint.Alpha; } set { Paint.Alpha = value; } }
		public override void Draw(Canvas canvas)
		{
			if (Bitmap != null && !Bitmap.IsRecycled) canvas.DrawBitmap(Bitmap, null, Bounds, Paint);
		}
	}

	public class ShapeDrawable : Drawable
	{
		public ShapeDrawable() { }
		public ShapeDrawable(Shape shape) { Shape = shape; }
		public Shape Shape { get; set; }
		public Paint Paint { get; } = new Paint(Paint.PaintFlags.AntiAlias);
		public override int Alpha { get { return Paint.Alpha; } set { Paint.Alpha = value; } }
		public override void Draw(Canvas canvas)
		{
			var b = Bounds;
			if (Shape == null) { canvas.DrawRect(b, Paint); return; }
			Shape.Resize(b.Width(), b.Height());
			int n = canvas.Save();
			canvas.Translate(b.Left, b.Top);
			Shape.Draw(canvas, Paint);
			canvas.RestoreToCount(n);
		}
	}
}

namespace Android.Graphics.Drawables.Shapes
{
	public abstract class Shape : Java.Lang.Object
	{
		public float Width { get; private set; }
		public float Height { get; private set; }
		public void Resize(float width, float height) { Width = width; Height = height; }
		public abstract void Draw(Canvas canvas, Paint paint);
	}

	public class RectShape : Shape
	{
		public override void Draw(Canvas canvas, Paint paint) { canvas.DrawRect(0, 0, Width, Height, paint); }
	}

	public class OvalShape : Shape
	{
		public override void Draw(Canvas canvas, Paint paint) { canvas.DrawOval(new RectF(0, 0, Width, Height), paint); }
	}
}

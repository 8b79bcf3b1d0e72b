// Stand-in of the Android platform: android.graphics.drawable (Drawable, ColorDrawable, BitmapDrawable) and drawable.shapes.
namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		public Rect Bounds { get; private set; } = new Rect();
		public void SetBounds(int left, int top, int right, int bottom) { Bounds = new Rect(left, top, right, bottom); }
		public abstract void Draw(Canvas canvas);
		public virtual int IntrinsicWidth { get { return -1; } }
		public virtual int IntrinsicHeight { get { return -1; } }
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; set; }
		public override void Draw(Canvas canvas)
		{
			using (var p = new Paint { Color = Color }) canvas.DrawRect(Bounds, p);
		}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public override int IntrinsicWidth { get { return Bitmap == null ? -1 : Bitmap.Width; } }
		public override int IntrinsicHeight { get { return Bitmap == null ? -1 : Bitmap.Height; } }
		public override void Draw(Canvas canvas)
		{
			// A recycled bitmap is skipped here; on Android drawing one throws a RuntimeException.
			if (Bitmap != null && !Bitmap.IsRecycled)
				using (var p = new Paint(Paint.PaintFlags.FilterBitmap)) canvas.DrawBitmap(Bitmap, null, Bounds, p);
		}
	}
}

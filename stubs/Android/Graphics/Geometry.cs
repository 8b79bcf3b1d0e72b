// Stand-in of the Android platform: android.graphics.Point, PointF, Rect, RectF (Java objects, compared by reference).
namespace Android.Graphics
{
	/// <summary>
	/// Android's Point and Rect override equals to compare coordinates; these classes don't, so two
	/// rectangles with the same edges are equal only when they are the same object.
	/// </summary>
	public class Point : Java.Lang.Object
	{
		public int X { get; set; }
		public int Y { get; set; }
		public Point() { }
		public Point(int x, int y) { X = x; Y = y; }
		public Point(Point src) { X = src.X; Y = src.Y; }
		public void Set(int x, int y) { X = x; Y = y; }
		public override string ToString() { return "Point(" + X + ", " + Y + ")"; }
	}

	public class PointF : Java.Lang.Object
	{
		public float X { get; set; }
		public float Y { get; set; }
		public PointF() { }
		public PointF(float x, float y) { X = x; Y = y; }
		public PointF(Point p) { X = p.X; Y = p.Y; }
		public void Set(float x, float y) { X = x; Y = y; }
		public override string ToString() { return "PointF(" + X + ", " + Y + ")"; }
	}

	public class Rect : Java.Lang.Object
	{
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public Rect() { }
		public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }
		public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public int Width() { return Right - Left; }
		public int Height() { return Bottom - Top; }
		public override string ToString() { return "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")"; }
		internal SkiaSharp.SKRect ToSK() { return new SkiaSharp.SKRect(Left, Top, Right, Bottom); }
	}

	public class RectF : Java.Lang.Object
	{
		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
		public RectF() { }
		public RectF(float left, float top, float right, float bottom) { Set(left, top, right, bottom); }
		public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public float Width() { return Right - Left; }
		public float Height() { return Bottom - Top; }
		public override string ToString() { return "RectF(" + Left + ", " + Top + ", " + Right + ", " + Bottom + ")"; }
		internal SkiaSharp.SKRect ToSK() { return new SkiaSharp.SKRect(Left, Top, Right, Bottom); }
	}
}

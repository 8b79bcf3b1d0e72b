// Stand-in of the Android platform: android.graphics.Path and Matrix over SkiaSharp's SKPath and SKMatrix.
using SkiaSharp;
#pragma warning disable CS0618 // SKPath is mutated in place as android.graphics.Path is

namespace Android.Graphics
{
	public class Path : Java.Lang.Object
	{
		public SKPath SKPath { get; } = new SKPath();

		public void MoveTo(float x, float y) { SKPath.MoveTo(x, y); }
		public void LineTo(float x, float y) { SKPath.LineTo(x, y); }
		public void QuadTo(float x1, float y1, float x2, float y2) { SKPath.QuadTo(x1, y1, x2, y2); }
		public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) { SKPath.CubicTo(x1, y1, x2, y2, x3, y3); }
		public void Close() { SKPath.Close(); }
		public enum FillType { Winding, EvenOdd, InverseWinding, InverseEvenOdd }
		public void SetFillType(FillType ft) { SKPath.FillType = (SKPathFillType)(int)ft; }
		public void Reset() { SKPath.Reset(); }
		public void AddPath(Path src) { SKPath.AddPath(src.SKPath); }
		public void ComputeBounds(RectF bounds, bool exact)
		{
			// Android ignores exact and gives the bounds of the control points; here exact = true
			// gives Skia's tight bounds of the curves, which can be smaller.
			var r = exact ? SKPath.TightBounds : SKPath.Bounds;
			bounds.Set(r.Left, r.Top, r.Right, r.Bottom);
		}

		protected override void Dispose(bool disposing) { if (disposing) SKPath.Dispose(); base.Dispose(disposing); }
	}

	public class Matrix : Java.Lang.Object
	{
		public SKMatrix SKMatrix = SKMatrix.Identity;

		public void Reset() { SKMatrix = SKMatrix.Identity; }
		public bool PostTranslate(float dx, float dy) { SKMatrix = SKMatrix.PostConcat(SKMatrix.CreateTranslation(dx, dy)); return true; }
		public bool PostScale(float sx, float sy) { SKMatrix = SKMatrix.PostConcat(SKMatrix.CreateScale(sx, sy)); return true; }
		public bool PostRotate(float degrees) { SKMatrix = SKMatrix.PostConcat(SKMatrix.CreateRotationDegrees(degrees)); return true; }
		public bool PostRotate(float degrees, float px, float py) { SKMatrix = SKMatrix.PostConcat(SKMatrix.CreateRotationDegrees(degrees, px, py)); return true; }
		public void MapPoints(float[] pts)
		{
			for (int i = 0; i + 1 < pts.Length; i += 2)
			{
				var p = SKMatrix.MapPoint(pts[i], pts[i + 1]);
				pts[i] = p.X; pts[i + 1] = p.Y;
			}
		}
	}
}

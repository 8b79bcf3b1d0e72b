// Stand-in of the Android platform: android.graphics.Path and Matrix over SkiaSharp's SKPath and SKMatrix.
using SkiaSharp;
#pragma warning disable CS0618 // SKPath is mutated in place as android.graphics.Path is

namespace Android.Graphics
{
	public class Path : Java.Lang.Object
	{
		public enum Direction { Cw, Ccw }
		public enum FillType { Winding, EvenOdd, InverseWinding, InverseEvenOdd }

		public SKPath SKPath { get; private set; } = new SKPath();
		public Path() { }
		public Path(Path src) { SKPath = new SKPath(src.SKPath); }

		public void MoveTo(float x, float y) { SKPath.MoveTo(x, y); }
		public void LineTo(float x, float y) { SKPath.LineTo(x, y); }
		public void RMoveTo(float dx, float dy) { SKPath.RMoveTo(dx, dy); }
		public void RLineTo(float dx, float dy) { SKPath.RLineTo(dx, dy); }
		public void QuadTo(float x1, float y1, float x2, float y2) { SKPath.QuadTo(x1, y1, x2, y2); }
		public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) { SKPath.CubicTo(x1, y1, x2, y2, x3, y3); }
		public void ArcTo(RectF oval, float startAngle, float sweepAngle) { SKPath.ArcTo(oval.ToSK(), startAngle, sweepAngle, false); }
		public void Close() { SKPath.Close(); }
		public void Reset() { SKPath.Reset(); }
		public void Rewind() { SKPath.Rewind(); }
		public bool IsEmpty { get { return SKPath.IsEmpty; } }
		public void SetFillType(FillType ft) { SKPath.FillType = ft == FillType.EvenOdd ? SKPathFillType.EvenOdd : ft == FillType.InverseWinding ? SKPathFillType.InverseWinding : ft == FillType.InverseEvenOdd ? SKPathFillType.InverseEvenOdd : SKPathFillType.Winding; }
		static SKPathDirection Dir(Direction d) { return d == Direction.Ccw ? SKPathDirection.CounterClockwise : SKPathDirection.Clockwise; }
		public void AddPath(Path src) { SKPath.AddPath(src.SKPath); }
		public void AddPath(Path src, float dx, float dy) { SKPath.AddPath(src.SKPath, dx, dy); }
		public void AddCircle(float x, float y, float radius, Direction dir) { SKPath.AddCircle(x, y, radius, Dir(dir)); }
		public void AddRect(RectF rect, Direction dir) { SKPath.AddRect(rect.ToSK(), Dir(dir)); }
		public void AddRect(float left, float top, float right, float bottom, Direction dir) { SKPath.AddRect(new SKRect(left, top, right, bottom), Dir(dir)); }
		public void AddOval(RectF oval, Direction dir) { SKPath.AddOval(oval.ToSK(), Dir(dir)); }
		public void Offset(float dx, float dy) { SKPath.Offset(dx, dy); }
		public void Transform(Matrix matrix) { SKPath.Transform(matrix.SKMatrix); }
		public void ComputeBounds(RectF bounds, bool exact)
		{
			var r = exact ? SKPath.TightBounds : SKPath.Bounds;
			bounds.Set(r.Left, r.Top, r.Right, r.Bottom);
		}

		protected override void Dispose(bool disposing) { if (disposing) SKPath.Dispose(); base.Dispose(disposing); }
	}

	public class Matrix : Java.Lang.Object
	{
		public SKMatrix SKMatrix = SKMatrix.Identity;
		public Matrix() { }
		public Matrix(Matrix src) { if (src != null) SKMatrix = src.SKMatrix; }
		internal Matrix(SKMatrix m) { SKMatrix = m; }

		public bool IsIdentity { get { return SKMatrix.IsIdentity; } }
		public void Reset() { SKMatrix = SKMatrix.Identity; }
		public void Set(Matrix src) { SKMatrix = src == null ? SKMatrix.Identity : src.SKMatrix; }
		public void SetTranslate(float dx, float dy) { SKMatrix = SKMatrix.CreateTranslation(dx, dy); }
		public void SetScale(float sx, float sy) { SKMatrix = SKMatrix.CreateScale(sx, sy); }
		public void SetScale(float sx, float sy, float px, float py) { SKMatrix = SKMatrix.CreateScale(sx, sy, px, py); }
		public void SetRotate(float degrees) { SKMatrix = SKMatrix.CreateRotationDegrees(degrees); }
		public void SetRotate(float degrees, float px, float py) { SKMatrix = SKMatrix.CreateRotationDegrees(degrees, px, py); }
		public bool PostTranslate(float dx, float dy) { return Post(SKMatrix.CreateTranslation(dx, dy)); }
		public bool PostScale(float sx, float sy) { return Post(SKMatrix.CreateScale(sx, sy)); }
		public bool PostScale(float sx, float sy, float px, float py) { return Post(SKMatrix.CreateScale(sx, sy, px, py)); }
		public bool PostRotate(float degrees) { return Post(SKMatrix.CreateRotationDegrees(degrees)); }
		public bool PostRotate(float degrees, float px, float py) { return Post(SKMatrix.CreateRotationDegrees(degrees, px, py)); }
		public bool PostConcat(Matrix other) { return Post(other.SKMatrix); }
		public bool PreTranslate(float dx, float dy) { return Pre(SKMatrix.CreateTranslation(dx, dy)); }
		public bool PreScale(float sx, float sy) { return Pre(SKMatrix.CreateScale(sx, sy)); }
		public bool PreRotate(float degrees) { return Pre(SKMatrix.CreateRotationDegrees(degrees)); }
		public bool PreConcat(Matrix other) { return Pre(other.SKMatrix); }
		bool Post(SKMatrix m) { SKMatrix = SKMatrix.PostConcat(m); return true; }
		bool Pre(SKMatrix m) { SKMatrix = SKMatrix.PreConcat(m); return true; }
		public bool Invert(Matrix inverse)
		{
			if (!SKMatrix.TryInvert(out var inv)) return false;
			inverse.SKMatrix = inv;
			return true;
		}
		public void MapPoints(float[] pts)
		{
			for (int i = 0; i + 1 < pts.Length; i += 2)
			{
				var p = SKMatrix.MapPoint(pts[i], pts[i + 1]);
				pts[i] = p.X; pts[i + 1] = p.Y;
			}
		}
		public bool MapRect(RectF rect)
		{
			var r = SKMatrix.MapRect(rect.ToSK());
			rect.Set(r.Left, r.Top, r.Right, r.Bottom);
			return SKMatrix.SkewX == 0 && SKMatrix.SkewY == 0;
		}
		public void GetValues(float[] values) { SKMatrix.Values.CopyTo(values, 0); }
		public void SetValues(float[] values) { SKMatrix = new SKMatrix((float[])values.Clone()); }
	}
}

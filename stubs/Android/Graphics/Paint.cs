// Stand-in of the Android platform: android.graphics.Paint, Typeface, Shader, PathEffect, ColorFilter over SkiaSharp.
using SkiaSharp;

namespace Android.Graphics
{
	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

	public class Paint : Java.Lang.Object
	{
		public enum Style { Fill, Stroke, FillAndStroke }
		public enum Cap { Butt, Round, Square }
		public enum Join { Miter, Round, Bevel }
		public enum Align { Left, Center, Right }
		/// <summary>
		/// Only two of Android's paint flags exist here, with Android's values: ANTI_ALIAS_FLAG is
		/// 1 and FILTER_BITMAP_FLAG is 2.
		/// </summary>
		[System.Flags]
		public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2 }

		public SKPaint SKPaint { get; } = new SKPaint { IsAntialias = false, Color = SKColors.Black };
		public SKFont SKFont { get; } = new SKFont { Size = 12, Typeface = Typeface.Default.SKTypeface };

		public Paint() { }
		public Paint(PaintFlags flags) { AntiAlias = (flags & PaintFlags.AntiAlias) != 0; FilterBitmap = (flags & PaintFlags.FilterBitmap) != 0; }

		public Color Color
		{
			get { var c = SKPaint.Color; return new Color(c.Red, c.Green, c.Blue, c.Alpha); }
			set { SKPaint.Color = value.ToSK(); }
		}
		public int Alpha { get { return SKPaint.Color.Alpha; } set { SKPaint.Color = SKPaint.Color.WithAlpha((byte)value); } }
		public bool AntiAlias { get { return SKPaint.IsAntialias; } set { SKPaint.IsAntialias = value; SKFont.Edging = value ? SKFontEdging.Antialias : SKFontEdging.Alias; } }
		public bool FilterBitmap { get; set; }
		public float StrokeWidth { get { return SKPaint.StrokeWidth; } set { SKPaint.StrokeWidth = value; } }
		public Cap StrokeCap
		{
			get { return SKPaint.StrokeCap == SKStrokeCap.Round ? Cap.Round : SKPaint.StrokeCap == SKStrokeCap.Square ? Cap.Square : Cap.Butt; }
			set { SKPaint.StrokeCap = value == Cap.Round ? SKStrokeCap.Round : value == Cap.Square ? SKStrokeCap.Square : SKStrokeCap.Butt; }
		}
		public Join StrokeJoin
		{
			get { return SKPaint.StrokeJoin == SKStrokeJoin.Round ? Join.Round : SKPaint.StrokeJoin == SKStrokeJoin.Bevel ? Join.Bevel : Join.Miter; }
			set { SKPaint.StrokeJoin = value == Join.Round ? SKStrokeJoin.Round : value == Join.Bevel ? SKStrokeJoin.Bevel : SKStrokeJoin.Miter; }
		}
		public void SetStyle(Style value)
		{
			SKPaint.Style = value == Style.Stroke ? SKPaintStyle.Stroke : value == Style.Fill ? SKPaintStyle.Fill : SKPaintStyle.StrokeAndFill;
		}
		public Shader SetShader(Shader value) { SKPaint.Shader = value == null ? null : value.SKShader; return value; }
		public PathEffect SetPathEffect(PathEffect value) { SKPaint.PathEffect = value == null ? null : value.SKPathEffect; return value; }
		public ColorFilter SetColorFilter(ColorFilter value) { SKPaint.ColorFilter = value == null ? null : value.SKColorFilter; return value; }
		public Typeface SetTypeface(Typeface value) { SKFont.Typeface = (value ?? Typeface.Default).SKTypeface; return value; }

		// Text
		public float TextSize { get { return SKFont.Size; } set { SKFont.Size = value; } }
		public Align TextAlign { get; set; }
		public bool FakeBoldText { get { return SKFont.Embolden; } set { SKFont.Embolden = value; } }
		/// <summary>
		/// A null text measures 0 here, where Android's measureText throws
		/// IllegalArgumentException.
		/// </summary>
		public float MeasureText(string text) { return string.IsNullOrEmpty(text) ? 0 : SKFont.MeasureText(text, SKPaint); }
		public float Ascent() { return SKFont.Metrics.Ascent; }
		public float Descent() { return SKFont.Metrics.Descent; }

		protected override void Dispose(bool disposing)
		{
			if (disposing) { SKPaint.Dispose(); SKFont.Dispose(); }
			base.Dispose(disposing);
		}
	}

	public class Typeface : Java.Lang.Object
	{
		public SKTypeface SKTypeface { get; }
		public TypefaceStyle Style { get; }
		Typeface(SKTypeface tf, TypefaceStyle style) { SKTypeface = tf; Style = style; }
		public bool IsBold { get { return (Style & TypefaceStyle.Bold) != 0; } }

		public static Typeface Create(string familyName, TypefaceStyle style)
		{
			var st = new SKFontStyle((style & TypefaceStyle.Bold) != 0 ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal, SKFontStyleWidth.Normal,
				(style & TypefaceStyle.Italic) != 0 ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
			foreach (var n in familyName == null || familyName == "sans-serif" ? new[] { "sans-serif", "DejaVu Sans" } : new[] { familyName })
			{
				var t = SKFontManager.Default.MatchFamily(n, st);
				if (t != null) return new Typeface(t, style);
			}
			return new Typeface(SKTypeface.FromFamilyName(familyName, st) ?? SKTypeface.Default, style);
		}
		public static Typeface Create(Typeface family, TypefaceStyle style) { return Create(family == null ? null : family.SKTypeface.FamilyName, style); }
		public static readonly Typeface Default = Create((string)null, TypefaceStyle.Normal);
	}

	public class Shader : Java.Lang.Object
	{
		public enum TileMode { Clamp, Repeat, Mirror }
		public SKShader SKShader { get; protected set; }
	}

	public class BitmapShader : Shader
	{
		public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY) { SKShader = SKShader.CreateBitmap(bitmap.SKBitmap, ToSK(tileX), ToSK(tileY)); }
		static SKShaderTileMode ToSK(TileMode m) { return m == TileMode.Repeat ? SKShaderTileMode.Repeat : m == TileMode.Mirror ? SKShaderTileMode.Mirror : SKShaderTileMode.Clamp; }
	}

	public class PathEffect : Java.Lang.Object
	{
		public SKPathEffect SKPathEffect { get; protected set; }
	}

	public class DashPathEffect : PathEffect
	{
		public DashPathEffect(float[] intervals, float phase) { SKPathEffect = SKPathEffect.CreateDash(intervals, phase); }
	}

	public class PathDashPathEffect : PathEffect
	{
		public enum Style { Translate, Rotate, Morph }
		public PathDashPathEffect(Path shape, float advance, float phase, Style style)
		{
			SKPathEffect = SKPathEffect.Create1DPath(shape.SKPath, advance, phase,
				style == Style.Rotate ? SKPath1DPathEffectStyle.Rotate : style == Style.Morph ? SKPath1DPathEffectStyle.Morph : SKPath1DPathEffectStyle.Translate);
		}
	}

	public class PorterDuff : Java.Lang.Object
	{
		/// <summary>
		/// Android's PorterDuff.Mode also has Add, Darken, Lighten and Overlay; here the members
		/// carry SKBlendMode's numbers, which PorterDuffColorFilter casts straight to a blend mode.
		/// </summary>
		public enum Mode { Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Multiply = (int)SKBlendMode.Multiply, Screen = (int)SKBlendMode.Screen }
	}

	public class ColorFilter : Java.Lang.Object
	{
		public SKColorFilter SKColorFilter { get; protected set; }
	}

	public class PorterDuffColorFilter : ColorFilter
	{
		public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { SKColorFilter = SKColorFilter.CreateBlendMode(color.ToSK(), (SKBlendMode)(int)mode); }
	}
}

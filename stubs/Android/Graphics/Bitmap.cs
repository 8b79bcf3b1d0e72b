// Stand-in of the Android platform: android.graphics.Bitmap over SkiaSharp's SKBitmap.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
	public class Bitmap : Java.Lang.Object
	{
		public enum Config { Alpha8, Rgb565, Argb4444, Argb8888 }
		public enum CompressFormat { Jpeg, Png, Webp }

		SKBitmap bitmap;
		/// <summary>The Skia bitmap behind this one (null once recycled).</summary>
		public SKBitmap SKBitmap { get { return bitmap; } }
		Bitmap(SKBitmap b) { bitmap = b; }
		/// <summary>Wraps a Skia bitmap (for other stand-ins and the host).</summary>
		public static Bitmap FromSkia(SKBitmap b) { return b == null ? null : new Bitmap(b); }

		public int Width { get { return bitmap == null ? 0 : bitmap.Width; } }
		public int Height { get { return bitmap == null ? 0 : bitmap.Height; } }
		public int ByteCount { get { return bitmap == null ? 0 : bitmap.ByteCount; } }
		public bool IsRecycled { get { return bitmap == null; } }
		public bool HasAlpha { get { return bitmap != null && bitmap.AlphaType != SKAlphaType.Opaque; } }
		public Config GetConfig() { return bitmap != null && bitmap.ColorType == SKColorType.Rgb565 ? Config.Rgb565 : Config.Argb8888; }

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			var info = config == Config.Rgb565 ? new SKImageInfo(width, height, SKColorType.Rgb565, SKAlphaType.Opaque) : new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
			var b = new SKBitmap(info);
			b.Erase(config == Config.Rgb565 ? SKColors.Black : SKColors.Transparent);
			return new Bitmap(b);
		}
		public static Bitmap CreateBitmap(Bitmap source) { return new Bitmap(source.bitmap.Copy()); }
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
		{
			var b = new SKBitmap(new SKImageInfo(width, height, source.bitmap.ColorType, source.bitmap.AlphaType));
			source.bitmap.ExtractSubset(b, new SKRectI(x, y, x + width, y + height));
			return new Bitmap(b.Copy());
		}
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			if (m == null || m.IsIdentity) return CreateBitmap(source, x, y, width, height);
			var sk = m.SKMatrix;
			var dst = sk.MapRect(new SKRect(0, 0, width, height));
			var b = new SKBitmap((int)System.Math.Round(dst.Width), (int)System.Math.Round(dst.Height));
			using (var c = new SKCanvas(b))
			using (var paint = new SKPaint { IsAntialias = filter })
			{
				c.Clear(SKColors.Transparent);
				c.Translate(-dst.Left, -dst.Top);
				c.Concat(in sk);
				using (var img = SKImage.FromBitmap(source.bitmap))
					c.DrawImage(img, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), Sampling(filter), paint);
			}
			return new Bitmap(b);
		}
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			var b = new SKBitmap(new SKImageInfo(dstWidth, dstHeight, src.bitmap.ColorType, src.bitmap.AlphaType));
			src.bitmap.ScalePixels(b, Sampling(filter));
			return new Bitmap(b);
		}
		internal static SKSamplingOptions Sampling(bool filter) { return filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest); }

		public Bitmap Copy(Config config, bool isMutable) { return new Bitmap(bitmap.Copy(config == Config.Rgb565 ? SKColorType.Rgb565 : SKColorType.Rgba8888)); }
		public int GetPixel(int x, int y) { return (int)(uint)bitmap.GetPixel(x, y); }
		public void SetPixel(int x, int y, int color) { bitmap.SetPixel(x, y, new SKColor((uint)color)); }
		public void EraseColor(int color) { bitmap.Erase(new SKColor((uint)color)); }

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			var f = format == CompressFormat.Png ? SKEncodedImageFormat.Png : format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Webp;
			using (var data = bitmap.Encode(f, quality))
			{
				if (data == null) return false;
				data.SaveTo(stream);
				return true;
			}
		}

		public void Recycle() { if (bitmap != null) { bitmap.Dispose(); bitmap = null; } }
	}

	public class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public Bitmap.Config InPreferredConfig { get; set; } = Bitmap.Config.Argb8888;
			public bool InMutable { get; set; }
			public bool InScaled { get; set; } = true;
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
			public string OutMimeType { get; set; }
		}

		public static Bitmap DecodeFile(string pathName) { return DecodeFile(pathName, null); }
		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (!File.Exists(pathName)) return null;
			using (var s = File.OpenRead(pathName)) return DecodeStream(s, null, opts);
		}
		public static Bitmap DecodeStream(Stream stream) { return DecodeStream(stream, null, null); }
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			if (stream == null) return null;
			using (var codec = SKCodec.Create(stream is MemoryStream || stream.CanSeek ? stream : Copy(stream)))
			{
				if (codec == null) return null;
				if (opts != null)
				{
					opts.OutWidth = codec.Info.Width;
					opts.OutHeight = codec.Info.Height;
					opts.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
					if (opts.InJustDecodeBounds) return null;
				}
				var b = SKBitmap.Decode(codec, codec.Info.WithColorType(SKColorType.Rgba8888).WithAlphaType(SKAlphaType.Premul));
				if (b == null) return null;
				int n = opts == null || opts.InSampleSize <= 1 ? 1 : opts.InSampleSize;
				if (n > 1)
				{
					var s = new SKBitmap(new SKImageInfo(System.Math.Max(1, b.Width / n), System.Math.Max(1, b.Height / n), b.ColorType, b.AlphaType));
					b.ScalePixels(s, Bitmap.Sampling(true));
					b.Dispose();
					b = s;
					if (opts != null) { opts.OutWidth = b.Width; opts.OutHeight = b.Height; }
				}
				return Bitmap.FromSkia(b);
			}
		}
		static Stream Copy(Stream s) { var m = new MemoryStream(); s.CopyTo(m); m.Position = 0; return m; }
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) { return DecodeStream(new MemoryStream(data, offset, length)); }

		/// <summary>Decodes the app's drawable or mipmap bitmap file with this Resource id; null if there is none or it is no bitmap.</summary>
		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) { return DecodeResource(res, id, null); }
		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts)
		{
			var file = ResourceFilePath(id);
			return file == null ? null : DecodeFile(file, opts);
		}

		/// <summary>Path of the app's drawable/mipmap file for a Resource.Drawable or Resource.Mipmap id, or null.</summary>
		public static string ResourceFilePath(int id)
		{
			foreach (var kind in new[] { "Drawable", "Mipmap" })
			{
				var name = Android.Host.AndroidHost.ResourceName(kind, id);
				if (name == null) continue;
				var dir = System.IO.Path.Combine(Android.Host.AndroidHost.AppDir ?? ".", "Resources");
				if (!Directory.Exists(dir)) return null;
				var folders = Directory.GetDirectories(dir, kind.ToLowerInvariant() + "*");
				System.Array.Sort(folders);
				foreach (var f in folders)
				{
					var file = Android.Host.AndroidHost.ResourceFile(System.IO.Path.GetFileName(f), name);
					if (file != null) return file;
				}
			}
			return null;
		}
	}
}

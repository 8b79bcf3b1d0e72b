// Stand-in of the Android platform: android.graphics.Bitmap and BitmapFactory over SkiaSharp's SKBitmap.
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
		public bool IsRecycled { get { return bitmap == null; } }

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			// Alpha8 and Argb4444 both get an RGBA 8888 bitmap here, not the narrower formats
			// Android allocates.
			var b = new SKBitmap(config == Config.Rgb565 ? new SKImageInfo(width, height, SKColorType.Rgb565, SKAlphaType.Opaque) : new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
			b.Erase(config == Config.Rgb565 ? SKColors.Black : SKColors.Transparent);
			return new Bitmap(b);
		}
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			var b = new SKBitmap(new SKImageInfo(dstWidth, dstHeight, src.bitmap.ColorType, src.bitmap.AlphaType));
			src.bitmap.ScalePixels(b, Sampling(filter));
			return new Bitmap(b);
		}
		internal static SKSamplingOptions Sampling(bool filter) { return filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest); }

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

		public void EraseColor(int color) { bitmap.Erase(new SKColor((uint)color)); }
		public void Recycle() { if (bitmap != null) { bitmap.Dispose(); bitmap = null; } }
	}

	public class BitmapFactory : Java.Lang.Object
	{
		public static Bitmap DecodeFile(string pathName)
		{
			if (!File.Exists(pathName)) return null;
			using (var s = File.OpenRead(pathName)) return DecodeStream(s);
		}
		public static Bitmap DecodeStream(Stream stream)
		{
			var b = stream == null ? null : SKBitmap.Decode(stream);
			if (b == null || b.ColorType == SKColorType.Rgba8888 || b.ColorType == SKColorType.Rgb565) return Bitmap.FromSkia(b);
			var c = b.Copy(SKColorType.Rgba8888);
			b.Dispose();
			return Bitmap.FromSkia(c);
		}

		/// <summary>Decodes the app's drawable or mipmap bitmap file with this Resource id; null if there is none or it is no bitmap.</summary>
		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
		{
			// The Resources argument is ignored and the file is found from the id alone, with none
			// of the density scaling Android applies.
			var file = ResourceFilePath(id);
			return file == null ? null : DecodeFile(file);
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

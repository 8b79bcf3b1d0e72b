// Stand-in of XamSvg (SvgFactory): renders an SVG resource of the app (res/raw or res/drawable) into a bitmap
// of the size asked, through Svg.Skia.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.Res;
using Android.Host;
using SkiaSharp;
using Svg;
using Svg.Skia;

namespace XamSvg
{
	public static class SvgFactory
	{
		public static Android.Graphics.Bitmap GetBitmap(Resources resources, int svgResourceId, int width, int height, ref bool hasFill)
		{
			return GetBitmap(resources, svgResourceId, width, height, out hasFill, null);
		}

		/// <summary>The SVG drawn to fit width x height (centred), or null when the resource is no readable SVG.
		/// hasFill tells whether any shape of the SVG is filled. Each key of replaceStrings is replaced in the SVG text first.</summary>
		public static Android.Graphics.Bitmap GetBitmap(Resources resources, int svgResourceId, int width, int height, out bool hasFill, IDictionary<string, string> replaceStrings)
		{
			hasFill = false;
			var file = FindFile("Raw", "raw", svgResourceId) ?? FindFile("Drawable", "drawable", svgResourceId);
			if (file == null || width <= 0 || height <= 0) return null;
			try
			{
				var text = File.ReadAllText(file);
				if (replaceStrings != null)
					foreach (var kv in replaceStrings) text = text.Replace(kv.Key, kv.Value);
				var doc = SvgDocument.FromSvg<SvgDocument>(text);
				hasFill = doc.Descendants().OfType<SvgPathBasedElement>().Any(e => e.Fill != SvgPaintServer.None);
				using (var svg = SKSvg.CreateFromSvgDocument(doc))
				{
					var picture = svg.Picture;
					if (picture == null || picture.CullRect.Width <= 0 || picture.CullRect.Height <= 0) return null;
					var r = picture.CullRect;
					float scale = Math.Min(width / r.Width, height / r.Height);
					var bitmap = new SKBitmap(width, height);
					using (var canvas = new SKCanvas(bitmap))
					{
						canvas.Clear(SKColors.Transparent);
						canvas.Translate((width - r.Width * scale) / 2, (height - r.Height * scale) / 2);
						canvas.Scale(scale);
						canvas.Translate(-r.Left, -r.Top);
						canvas.DrawPicture(picture);
					}
					return Android.Graphics.Bitmap.FromSkia(bitmap);
				}
			}
			catch (Exception) { hasFill = false; return null; }
		}

		static string FindFile(string kind, string folder, int id)
		{
			var name = AndroidHost.ResourceName(kind, id);
			return name == null ? null : AndroidHost.ResourceFile(folder, name);
		}
	}
}

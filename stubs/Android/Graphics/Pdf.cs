// Stand-in of the Android platform: android.graphics.pdf.PdfDocument over SkiaSharp's PDF document.
using System.IO;
using SkiaSharp;

namespace Android.Graphics.Pdf
{
	public class PdfDocument : Java.Lang.Object
	{
		readonly MemoryStream buffer = new MemoryStream();
		SKDocument doc;
		public PdfDocument() { doc = SKDocument.CreatePdf(buffer); }

		public class PageInfo : Java.Lang.Object
		{
			public int PageWidth { get; internal set; }
			public int PageHeight { get; internal set; }
			public int PageNumber { get; internal set; }
			public class Builder : Java.Lang.Object
			{
				readonly PageInfo info = new PageInfo();
				public Builder(int pageWidth, int pageHeight, int pageNumber) { info.PageWidth = pageWidth; info.PageHeight = pageHeight; info.PageNumber = pageNumber; }
				public PageInfo Create() { return info; }
			}
		}

		public class Page : Java.Lang.Object
		{
			public Canvas Canvas { get; internal set; }
			public PageInfo Info { get; internal set; }
		}

		public Page StartPage(PageInfo pageInfo)
		{
			var c = doc.BeginPage(pageInfo.PageWidth, pageInfo.PageHeight);
			return new Page { Canvas = new Canvas(c, pageInfo.PageWidth, pageInfo.PageHeight), Info = pageInfo };
		}
		public void FinishPage(Page page) { doc.EndPage(); }
		public void WriteTo(Stream output)
		{
			if (doc != null) { doc.Close(); doc.Dispose(); doc = null; }
			buffer.Position = 0;
			buffer.CopyTo(output);
		}
		public void Close() { if (doc != null) { doc.Close(); doc.Dispose(); doc = null; } }
	}
}

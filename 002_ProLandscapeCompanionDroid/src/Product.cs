using System.IO;
using Android.Graphics;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// One product of the design screen's product gallery.
	/// </summary>
	public class Product
	{
		public string Name = string.Empty;
		public string Category = string.Empty;
		public int nObjectID = 0;
		public Bitmap Image = null;

		/// <summary>
		/// Places a picked image (product or catalogue) on the design, centred: the image is kept as
		/// App.libraryDir/sFileName, the file the item names.
		/// </summary>
		public static DesignItemView Place(InteractiveDesignActivity ida, Bitmap image, string sFileName, DesignItem item)
		{
			using (var stream = File.Create(System.IO.Path.Combine(App.libraryDir, sFileName)))
				image.Compress(Bitmap.CompressFormat.Png, 100, stream);
			item.ImageDirectory = App.libraryDir;
			item.ImageFileName = sFileName;
			item.X = (ida.View.Width - image.Width) / 2;
			item.Y = (ida.View.Height - image.Height) / 2;
			return ida.AddDesignItem(item, image);
		}
	}
}

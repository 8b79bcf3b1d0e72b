using Android.Graphics;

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
	}
}

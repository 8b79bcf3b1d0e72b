using Android.Graphics;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// One symbol of the plan's symbol gallery.
	/// </summary>
	public class PlanProduct
	{
		public string Name = string.Empty;
		public string Category = string.Empty;
		public string Subcategory = string.Empty;
		public int nCategoryID = 0;
		public int nSymbolID = 0;
		public int nObjectID = 0;
		public Bitmap Image = null;
	}
}

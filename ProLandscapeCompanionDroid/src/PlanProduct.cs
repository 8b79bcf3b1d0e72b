namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// One symbol of the plan's symbol gallery.
	/// </summary>
	public class PlanProduct : Product
	{
		public string Subcategory = string.Empty;
		public int nCategoryID = 0;
		public int nSymbolID = 0;
	}
}

/*
 * Two field-only records: a category, and a subcategory that holds its category's id and a count.
 */
namespace ProPresenter
{
	public class LandscapeCategory
	{
		public int Id;
		public string CategoryName;
		public string Subcategories;
	}

	public class LandscapeSubCategory {
		public int CategoryId;
		public int SubCategoryId;
		public string SubCategoryName;
		public int Count;
	}
}

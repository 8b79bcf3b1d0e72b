using System.Collections.Generic;

namespace ProPresenter
{
	/// <summary>
	/// One catalogue category with its sub-categories, as the image library lists them.
	/// </summary>
	public class HttpCategories
	{
		public LandscapeCategory Category;
		public List<LandscapeSubCategory> SubCategories = new List<LandscapeSubCategory>();
	}
}

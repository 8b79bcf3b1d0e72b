/*
 * A favorite's names and ids, made sortable by Name through IComparable.
 */
using System;

namespace ProPresenter
{
	public class LandscapeFavObject : IComparable<LandscapeFavObject>
	{
		public string Name;
		public int ObjectID;
		public string Category;
		public string SubCategory;
		public string SymbolName;
		public int SymbolID;
		public int nCategoryID;
		public int CompareTo(LandscapeFavObject obj) {
			// Uses the culture-sensitive string comparison; a null Name on this instance throws.
			return Name.CompareTo(obj.Name);
		}
		
	}
}

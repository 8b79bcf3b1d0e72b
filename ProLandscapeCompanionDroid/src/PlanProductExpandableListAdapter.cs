using System.Collections.Generic;
using Android.Views;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The symbol gallery list: one group per category, a row (image and name) per symbol.
	/// </summary>
	public class PlanProductExpandableListAdapter : ProductExpandableListAdapter<PlanProduct>
	{
		public PlanProductExpandableListAdapter(LayoutInflater inflater, List<PlanProduct> list, int nGallerySize) : base(inflater, list, nGallerySize)
		{
		}
	}
}

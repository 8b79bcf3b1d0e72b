using System;
using Android.Content;
using Android.Widget;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The view of one design object (DesignItem) on the design screen.
	/// </summary>
	public class DesignItemView : ImageView
	{
		public DesignItem Item = null;

		public DesignItemView(Context context, DesignItem item) : base(context)
		{
			Item = item;
		}

		// issue 8: the object's data (ObjectsInfoItem from ObjectFinder).
		public void ShowObjectInfoDialog()
		{
			throw new NotImplementedException();
		}
	}
}

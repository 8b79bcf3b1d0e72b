/*
 * Dialog that shows image categories in an expandable list under a search field and a Cancel
 * button. The constructor inflates the layout, looks up and styles each view, and keeps the design
 * activity. GetData then builds an adapter from the category list and gallery size and attaches
 * it. GetData relies on the list view found in the constructor.
 */
using System.Net.Http;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	public class HttpImageExpandableListView : HttpDialog
	{
		public InteractiveDesignActivity _ida = null;
		public ExpandableListView expandableListView = null;
		public SearchView searchView = null;
		public Button exitButton = null;
		public HttpImageExpandableListAdapter iela = null;
	 
		public HttpImageExpandableListView(Context context, InteractiveDesignActivity ida)
			: base(context, ida)
		{
			SetContentView(Resource.Layout.HttpImageExpandableListViewLayout);

			searchView = FindViewById<SearchView>(Resource.Id.httpsearchview);
			searchView.SetQueryHint("Press for name search");
			// The search field cannot take focus, either through key navigation or through touch
			// mode.
			searchView.Focusable = false;
			searchView.FocusableInTouchMode = false;

			exitButton = FindViewById<Button>(Resource.Id.exitButton);
			exitButton.Text = "Cancel";
			exitButton.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
			exitButton.SetTextColor(Android.Graphics.Color.Blue);
			exitButton.TextSize = 18f;
			exitButton.Gravity = (GravityFlags.CenterVertical | GravityFlags.Right);

			expandableListView = FindViewById<ExpandableListView>(Resource.Id.grid_view);
			expandableListView.SetDrawSelectorOnTop(true);
			// A transparent cache colour hint makes the list draw no solid colour behind its rows
			// while scrolling.
			expandableListView.CacheColorHint = Color.Transparent;

			_ida = ida;
		}

		public void GetData(List<HttpCategories> list, int nGallerySize)
		{
			// Each call replaces any earlier adapter with a new one, which inflates rows through
			// the dialog's own Context.
			iela = new HttpImageExpandableListAdapter(Android.Views.LayoutInflater.FromContext(Context), list, nGallerySize);
			expandableListView.SetAdapter(iela);
		}
	}
}

using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The saved designs of the documents folder (a MonoCross fragment view despite its name).
	/// </summary>
	public class InteractiveDesignListActivity : MXFragmentView<InteractiveDesignList>
	{
		LinearLayout listLayout = null;

		public InteractiveDesignListActivity()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			listLayout = new LinearLayout(container.Context);
			listLayout.Orientation = Orientation.Vertical;
			listLayout.SetBackgroundColor(Color.White);
			return listLayout;
		}

		public override void OnStart()
		{
			base.OnStart();
			MainActivity.designList = this;
			MainActivity.SetDesignListBar();
			Render();
			// MainActivity opens "Finding existing designs" before navigating here.
			App.DisposeLoadingView();
		}

		public override void OnDestroyView()
		{
			if (MainActivity.designList == this)
				MainActivity.designList = null;
			listLayout = null;
			base.OnDestroyView();
		}

		// issue 7: rows that open the design (single-design URL), or delete it in delete mode.
		public override void Render()
		{
			if (listLayout == null || Model == null) return;
			listLayout.RemoveAllViews();
			foreach (string sFile in Model.Files)
			{
				TextView row = new TextView(listLayout.Context);
				row.Text = System.IO.Path.GetFileNameWithoutExtension(sFile);
				row.TextSize = 20f;
				row.SetTextColor(Color.Black);
				listLayout.AddView(row);
			}
		}

		// issue 7: opens an empty design.
		public void NewDesign()
		{
			throw new NotImplementedException();
		}

		// issue 7: the next tap deletes the design after an alert.
		public void SetDeleteMode()
		{
			throw new NotImplementedException();
		}

		// issue 7: hands the design files to the Dropbox app (send-multiple intent).
		public void StartDropBox()
		{
			throw new NotImplementedException();
		}
	}
}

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
	/// The presentation files of the presentations folder (the misspelt name is the code's).
	/// </summary>
	public class PresentationListFragement : MXFragmentView<PresentationList>
	{
		LinearLayout listLayout = null;

		public PresentationListFragement()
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
			MainActivity.presentationList = this;
			MainActivity.SetPresentationListBar();
			Render();
		}

		public override void OnDestroyView()
		{
			if (MainActivity.presentationList == this)
				MainActivity.presentationList = null;
			listLayout = null;
			base.OnDestroyView();
		}

		// issue 7: rows that open the file in a viewer (and delete it in delete mode).
		public override void Render()
		{
			if (listLayout == null || Model == null) return;
			listLayout.RemoveAllViews();
			foreach (Presentation p in Model.Items)
			{
				TextView row = new TextView(listLayout.Context);
				row.Text = p.Name;
				row.TextSize = 20f;
				row.SetTextColor(Color.Black);
				listLayout.AddView(row);
			}
		}

		// issue 7: the next tap deletes the file after an alert.
		public void SetDeleteMode()
		{
			throw new NotImplementedException();
		}

		// issue 7: hands the files to the Dropbox app (send-multiple intent).
		public void StartDropBox()
		{
			throw new NotImplementedException();
		}
	}
}

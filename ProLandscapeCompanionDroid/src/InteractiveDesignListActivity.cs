using System;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using MonoCross.Navigation;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The saved designs of the documents folder (a MonoCross fragment view despite its name): a tap
	/// opens the design, a long press (or a tap in delete mode) deletes it after an alert.
	/// </summary>
	public class InteractiveDesignListActivity : MXFragmentView<InteractiveDesignList>
	{
		ListView listView = null;
		bool bDeleteMode = false;

		public InteractiveDesignListActivity()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			listView = new ListView(container.Context);
			listView.SetBackgroundColor(Color.White);
			listView.ItemClick += (s, e) =>
			{
				if (bDeleteMode)
				{
					bDeleteMode = false;
					AskDelete(Model.Files[e.Position]);
				}
				else MXContainer.Navigate(this, "InteractiveDesigns/" + Uri.EscapeDataString(System.IO.Path.GetFileName(Model.Files[e.Position])));
			};
			listView.ItemLongClick += (s, e) => AskDelete(Model.Files[e.Position]);
			return listView;
		}

		public override void OnStart()
		{
			base.OnStart();
			MainActivity.designList = this;
			MainActivity.SetDesignListBar();
			// The files as they are now, also when the back stack brings the list back after a design was saved.
			var controller = new InteractiveDesignListController();
			controller.Load(null);
			Model = controller.Model;
			Render();
			// MainActivity opens "Finding existing designs" before navigating here.
			App.DisposeLoadingView();
		}

		public override void OnDestroyView()
		{
			if (MainActivity.designList == this)
				MainActivity.designList = null;
			listView = null;
			base.OnDestroyView();
		}

		public override void Render()
		{
			if (listView == null || Model == null) return;
			listView.Adapter = new ArrayAdapter<string>(listView.Context, Android.Resource.Layout.SimpleListItem1, Model.Files.Select(f => System.IO.Path.GetFileNameWithoutExtension(f)).ToList());
		}

		void AskDelete(string sFile)
		{
			PresentationListFragement.AskDelete(Activity, "Design", System.IO.Path.GetFileNameWithoutExtension(sFile), sFile, () => { Model.Files.Remove(sFile); Render(); });
		}

		public void NewDesign()
		{
			MXContainer.Navigate(this, "InteractiveDesigns/New");
		}

		/// <summary>
		/// The next tap deletes the design after an alert.
		/// </summary>
		public void SetDeleteMode()
		{
			bDeleteMode = true;
		}

		public void StartDropBox()
		{
			PresentationListFragement.SendToDropbox(Activity, Model.Files);
		}
	}
}

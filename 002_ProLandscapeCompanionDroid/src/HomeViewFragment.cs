using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// The Account page: the account details from App.Settings and the trial state. Its first
	/// show asks the permissions; once they are granted FirstRun opens the app (App.bCanRun).
	/// </summary>
	public class HomeViewFragment : MXFragmentView<HomeInfo>
	{
		TextView accountText = null;
		// The permissions are asked once from here; after a refusal MainActivity's alert asks again.
		static bool bAsked = false;

		public HomeViewFragment()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			LinearLayout layout = new LinearLayout(container.Context);
			layout.Orientation = Orientation.Vertical;
			layout.SetBackgroundColor(Color.White);
			layout.SetPadding(40, 40, 40, 40);

			accountText = new TextView(container.Context);
			accountText.SetTextColor(Color.Black);
			accountText.TextSize = 20f;
			layout.AddView(accountText, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
			return layout;
		}

		public override void OnStart()
		{
			base.OnStart();
			MainActivity.homeView = this;
			MainActivity.SetHomeViewBar();
		}

		public override void OnResume()
		{
			base.OnResume();

			// TryToGetPermissions asks nothing when the permissions are already granted, so the
			// first run is started here in that case; otherwise OnRequestPermissionsResult starts it.
			if (!App.bPermissionsRun)
			{
				if (Granted(Android.Manifest.Permission.ReadExternalStorage) && Granted(Android.Manifest.Permission.WriteExternalStorage)
					&& Granted(Android.Manifest.Permission.Camera))
				{
					App.bPermissionsRun = true;
					FirstRun();
				}
				else if (!bAsked)
				{
					bAsked = true;
					_ = MainActivity.GetPermissionFirst();
				}
			}

			Render();
		}

		public override void OnDestroyView()
		{
			if (MainActivity.homeView == this)
				MainActivity.homeView = null;
			accountText = null;
			base.OnDestroyView();
		}

		bool Granted(string permission)
		{
			return App._lastcontext.CheckSelfPermission(permission) == Android.Content.PM.Permission.Granted;
		}

		public override void Render()
		{
			if (accountText == null) return;

			AppSettings s = App.Settings;
			string sText = "Account" + System.Environment.NewLine + System.Environment.NewLine;
			foreach (string sLine in new[] { s.Name, s.Company, s.Address1, s.Address2, (s.City + " " + s.State + " " + s.Zip).Trim(), s.Phone, s.UserEmail })
				if (!String.IsNullOrEmpty(sLine)) sText += sLine + System.Environment.NewLine;
			if (!String.IsNullOrEmpty(s.Salesperson))
				sText += "Salesperson: " + s.Salesperson + " " + s.SalespersonEmail + System.Environment.NewLine;

			sText += System.Environment.NewLine + "Subscription: " + (App.bIsInTrial ? "Trial" : "Active");
			if (!App.bCanRun)
				sText += System.Environment.NewLine + "Waiting for the permissions to start.";
			accountText.Text = sText;
		}

		/// <summary>
		/// Runs once permissions are granted: makes the folders, reads the settings, loads the trial
		/// state (a valid purchase licence ends it) and opens the other screens (App.bCanRun).
		/// </summary>
		public void FirstRun()
		{
			App.InitFolders(App._lastcontext);
			App.Settings.Read();

			App.bIsInTrial = App.Settings.IsInTrial;
			if (App.bIsInTrial)
			{
				try
				{
					MainActivity.CheckLicense();
				}
				catch
				{
				}
			}

			App.bCanRun = true;
			Render();
		}

		// issue 7: the Android.Dialog form of the contact fields, saved by Settings.Write.
		public void AccountDialog()
		{
			throw new NotImplementedException();
		}

		// issue 7: a chooser of the three help files that calls MainActivity.ShowHelpFile(1|2|3).
		public void PresentHelpOptions()
		{
			throw new NotImplementedException();
		}
	}
}

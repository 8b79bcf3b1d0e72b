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
		static readonly string[] accountFields = { "Name", "Company", "Address1", "Address2", "City", "State", "Zip", "Phone", "UserEmail", "Salesperson", "SalespersonEmail" };
		static readonly string[] accountLabels = { "Name", "Company", "Address 1", "Address 2", "City", "State", "Zip", "Phone", "Email", "Salesperson", "Salesperson Email" };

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
				else if (App.bFirstRun)
				{
					// asked once from here (TryToGetPermissions clears bFirstRun); after a refusal MainActivity's alert asks again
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
		/// state (a valid purchase licence, or one the licence server grants, ends it) and opens the other screens (App.bCanRun).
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
					if (App.bIsInTrial) MainActivity.CheckEmergencyLicense();
				}
				catch
				{
				}
			}

			App.bCanRun = true;
			Render();

			// files of the old external folder are migrated once the user picks it
			string sExternal = Android.OS.Environment.ExternalStorageDirectory.ToString();
			string sDocuments = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).Path;
			if (MainActivity.StorageUri == null && (System.IO.Directory.Exists(System.IO.Path.Combine(sExternal, App.sdcardFolder))
				|| System.IO.Directory.Exists(System.IO.Path.Combine(sDocuments, App.sdcardFolder))))
				MainActivity.StartBrowser();
		}

		/// <summary>
		/// The contact fields the quote uses, saved in App.Settings by Settings.Write.
		/// </summary>
		public void AccountDialog()
		{
			Android.App.Dialog dialog = null;
			var fields = new Android.Dialog.Section("Contact Information");
			var entries = new Android.Dialog.EntryElement[accountFields.Length];
			for (int i = 0; i < accountFields.Length; i++)
			{
				entries[i] = new Android.Dialog.EntryElement(accountLabels[i] + ":", (string)typeof(AppSettings).GetField(accountFields[i]).GetValue(App.Settings));
				entries[i].Hint = accountLabels[i];
				fields.Add(entries[i]);
			}
			var buttons = new Android.Dialog.Section();
			buttons.Add(new Android.Dialog.ButtonElement("Save", delegate
			{
				for (int i = 0; i < accountFields.Length; i++)
					typeof(AppSettings).GetField(accountFields[i]).SetValue(App.Settings, entries[i].Value ?? "");
				App.Settings.Write();
				dialog.Dismiss();
				Render();
			}));
			buttons.Add(new Android.Dialog.ButtonElement("Cancel", delegate { dialog.Dismiss(); }));

			var list = new ListView(Activity);
			list.Adapter = new Android.Dialog.DialogAdapter(Activity, new Android.Dialog.RootElement("Account") { fields, buttons });
			dialog = new Android.App.Dialog(Activity);
			dialog.SetTitle("Account Settings");
			dialog.SetContentView(list);
			dialog.Window.SetLayout((int)(Resources.DisplayMetrics.WidthPixels * 0.6), Resources.DisplayMetrics.HeightPixels);
			dialog.Show();
		}

		/// <summary>
		/// A chooser of the three help files.
		/// </summary>
		public void PresentHelpOptions()
		{
			var builder = new AlertDialog.Builder(Activity);
			builder.SetTitle("Help");
			builder.SetItems(new[] { "User Guide", "Hardiness Zones", "About" }, (s, e) => MainActivity.ShowHelpFile(e.Which + 1));
			builder.SetNegativeButton("Cancel", (s, e) => { });
			builder.Create().Show();
		}
	}
}

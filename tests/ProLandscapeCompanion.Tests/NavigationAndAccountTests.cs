/*
 * Drop-down positions map to screens: 0 home, 1 presentations, 2 designs, 3 plan. Tests read the
 * current fragment, the screen text and the recorded intents through the host. App keeps static
 * state such as bIsInTrial, so Dispose restores trial mode and granted permissions and deletes the
 * temporary vendor folder and the old external folder. Tests that need the network start a
 * VendorServer in vendorDir for a using block only; outside it, calls report no internet access.
 * The Screen, Text, Shows and WaitFor helpers are internal static so ListsTests can import them.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Host;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;

namespace ProLandscapeCompanion.Tests
{
	/// <summary>J2-J6, J25: navigation, the Account screen's actions, subscription and migration.</summary>
	public class NavigationAndAccountTests : IDisposable
	{
		/// <summary>
		/// A unique temp folder per test instance, so vendor server runs do not share files.
		/// </summary>
		readonly string vendorDir = Path.Combine(Path.GetTempPath(), "vendor-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The old external folder named App.sdcardFolder that J25 fills before the first start.
		/// </summary>
		readonly string oldFolder = Path.Combine(AppHost.DataDir, "external", App.sdcardFolder);

		public void Dispose()
		{
			// Tests switch these flags off, and the static state would otherwise carry into the
			// next test.
			App.bIsInTrial = true;
			AndroidHost.AllowPermissions = true;
			foreach (var d in new[] { vendorDir, oldFolder })
				if (Directory.Exists(d)) Directory.Delete(d, true);
		}

		/// <summary>
		/// The fragment currently shown in the activity's fragment container.
		/// </summary>
		internal static Android.App.Fragment Screen { get { return AndroidHost.CurrentActivity.FragmentManager.FindFragmentById(Resource.Id.fragment); } }
		internal static string Text { get { return AndroidHost.Describe(); } }
		internal static bool Shows(string text) { return AndroidHost.FindText(text) != null; }

		/// <summary>
		/// Checks done up to 100 times, pumping the host between checks, then asserts it once more
		/// so a timeout fails the test.
		/// </summary>
		internal static void WaitFor(Func<bool> done)
		{
			for (int i = 0; i < 100 && !done(); i++) AndroidHost.Pump(50, 100);
			Assert.True(done());
		}

		[Fact]
		public void J2_DropDownShowsEachScreenBackReturnsToAccountAndBackOnAccountEndsTheRun()
		{
			AppHost.Start();
			AndroidHost.DropDown(1);
			Assert.IsType<PresentationListFragement>(Screen);
			AndroidHost.DropDown(2);
			Assert.IsType<InteractiveDesignListActivity>(Screen);
			AndroidHost.DropDown(3);
			Assert.IsType<PlanViewFragment>(Screen);
			// Dismisses the plan screen's tip dialog before pressing back.
			Assert.True(AndroidHost.Tap("OK"));   // the plan's tip
			AndroidHost.Back();   // past the plan's tool popups, which take no keys
			Assert.IsType<HomeViewFragment>(Screen);
			Assert.IsType<HomeViewFragment>(Screen);
			AndroidHost.DropDown(1);
			AndroidHost.Back();
			Assert.IsType<HomeViewFragment>(Screen);
			AndroidHost.DropDown(2);
			AndroidHost.Back();
			Assert.IsType<HomeViewFragment>(Screen);
			// Going back to home also resets the drop-down selection to position 0.
			Assert.Equal(0, MainActivity._legacybar.DropDownSelectedItemPosition);
			Assert.False(AndroidHost.Killed);
			// Back on the home screen ends the run, which the host reports as Killed.
			AndroidHost.Back();
			Assert.True(AndroidHost.Killed);
		}

		[Fact]
		public void BeforeTheFirstRunTheDropDownShowsNotActivatedUntilThePermissionsAreGranted()
		{
			// With permissions refused, the app starts unable to run and shows the permissions
			// prompt.
			AndroidHost.AllowPermissions = false;
			AppHost.Start();
			Assert.False(App.bCanRun);
			Assert.Contains("Permissions Needed", Text);

			AndroidHost.DropDown(2);
			// A blocked screen choice leaves home showing and resets the drop-down to 0.
			Assert.Contains("PRO Landscape Contractor Not Activated", Text);
			Assert.IsType<HomeViewFragment>(Screen);
			Assert.Equal(0, MainActivity._legacybar.DropDownSelectedItemPosition);
			Assert.True(AndroidHost.Tap("OK"));

			AndroidHost.AllowPermissions = true;
			Assert.True(AndroidHost.Tap("Request Permissions"));
			// Polled because bCanRun turns true only after the host has pumped the grant through.
			WaitFor(() => App.bCanRun);
			AndroidHost.DropDown(2);
			Assert.IsType<InteractiveDesignListActivity>(Screen);
		}

		[Fact]
		public void LeavingADirtyPlanAsksToSaveOnlyOutOfTrialAndNoCarriesOnToTheChosenScreen()
		{
			AppHost.Start();
			AndroidHost.DropDown(3);
			// A dirty plan in trial mode is left without any save prompt.
			MainActivity.planView.bIsDirty = true;
			AndroidHost.DropDown(0);
			Assert.IsType<HomeViewFragment>(Screen);
			Assert.DoesNotContain("Before Leaving Save?", Text);

			// Out of trial, the same change asks to save, keeping the plan and drop-down position
			// 3 until answered; No drops the changes and goes on to position 1.
			App.bIsInTrial = false;
			AndroidHost.DropDown(3);
			var plan = MainActivity.planView;
			plan.bIsDirty = true;
			AndroidHost.DropDown(1);
			Assert.Contains("Before Leaving Save?", Text);
			Assert.Same(plan, Screen);
			Assert.Equal(3, MainActivity._legacybar.DropDownSelectedItemPosition);

			Assert.True(AndroidHost.Tap("No"));
			Assert.IsType<PresentationListFragement>(Screen);
			Assert.Equal(1, MainActivity._legacybar.DropDownSelectedItemPosition);
		}

		[Fact]
		public void J3_AccountSettingsAreSavedAndReadBackOnTheNextStart()
		{
			AppHost.Start();
			AndroidHost.ChooseMenu("action_settings_mi");
			Assert.True(AndroidHost.SetText("Company", "Green Yards"));
			Assert.True(AndroidHost.SetText("Salesperson Email", "sam@green.example"));
			Assert.True(AndroidHost.Tap("Save"));
			Assert.Equal("Green Yards", App.Settings.Company);
			Assert.True(Shows("Green Yards"));

			AndroidHost.ChooseMenu("action_settings_mi");
			Assert.True(AndroidHost.SetText("Green Yards", "Other"));
			// Cancel leaves the saved company unchanged even though the field was edited.
			Assert.True(AndroidHost.Tap("Cancel"));
			Assert.Equal("Green Yards", App.Settings.Company);

			// A fresh AppSettings before restarting shows the values are read back from storage
			// rather than kept in memory.
			App.Settings = new AppSettings();
			AppHost.Start();
			Assert.Equal("Green Yards", App.Settings.Company);
			Assert.Equal("sam@green.example", App.Settings.SalespersonEmail);
		}

		[Fact]
		public void J4_HelpIsCopiedFromAssetsAndHandedToAViewerThenOffersTheChooser()
		{
			AppHost.Start();
			string help = Path.Combine(App.documentDir, App.helpFile);
			// Deleting the help file first shows it is copied from the assets again, byte for
			// byte.
			File.Delete(help);
			AndroidHost.ChooseMenu("action_help_mi");
			Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Assets", "help.pdf")), File.ReadAllBytes(help));
			var view = AndroidHost.Intents.Last();
			Assert.Equal(Intent.ActionView, view.Action);
			Assert.Equal("application/pdf", view.Type);
			Assert.Equal(help, AndroidHost.IntentFiles(view).Single());

			AndroidHost.ChooseMenu("action_help_mi");
			// The second help choice offers a chooser; About opens the same file, making two view
			// intents in all.
			Assert.True(AndroidHost.Tap("About"));
			Assert.Equal(2, AndroidHost.Intents.Count(i => i.Action == Intent.ActionView));
			Assert.Equal(help, AndroidHost.IntentFiles(AndroidHost.Intents.Last()).Single());
		}

		[Fact]
		public void J5_FeedbackMailCarriesTheAccountTheDeviceAndTheTrialMarker()
		{
			AppHost.Start();
			App.Settings.Name = "Pat Green";
			AndroidHost.ChooseMenu("action_share_mi");
			var mail = AndroidHost.Intents.Last();
			Assert.Equal(Intent.ActionSendto, mail.Action);
			Assert.Equal(new[] { "contractor@vendor.example" }, mail.GetStringArrayExtra(Intent.ExtraEmail));
			string body = mail.GetStringExtra(Intent.ExtraText);
			foreach (var part in new[] { "Pat Green", AndroidHost.DeviceId, AndroidHost.Model, "Version = 2.5.1" }) Assert.Contains(part, body);
			// The mail body ends with A0 in trial and A1 once the trial flag is cleared.
			Assert.EndsWith(" A0", body);

			App.bIsInTrial = false;
			AndroidHost.ChooseMenu("action_share_mi");
			Assert.EndsWith(" A1", AndroidHost.Intents.Last().GetStringExtra(Intent.ExtraText));
		}

		[Fact]
		public void J6_SubscriptionDialogIsInactiveAPurchaseEndsUnpaidAndManageOpensTheStore()
		{
			AppHost.Start();
			AndroidHost.ChooseMenu("action_purchase_mi");
			// Without the vendor server running, the purchase menu reports no internet access.
			Assert.Contains("No Internet Access", Text);
			Assert.True(AndroidHost.Tap("OK"));

			using (Vendor.Start(vendorDir))
			{
				AndroidHost.ChooseMenu("action_purchase_mi");
				WaitFor(() => Text.Contains("Subscription Status"));
				Assert.Contains("Inactive", Text);
				Assert.True(AndroidHost.Tap("contractor.subscription.duration1month"));
				// The purchase cannot complete, so the trial flag stays set.
				WaitFor(() => Text.Contains("Unable to process purchase."));
				Assert.True(AndroidHost.Tap("OK"));
				Assert.True(App.bIsInTrial);

				// the plan gate's Purchase button leads to the same dialog
				Assert.False(MainActivity.IsPlanRegistered(MainActivity.homeView.View, 1));
				Assert.True(AndroidHost.Tap("Purchase"));
				WaitFor(() => Text.Contains("Subscription Status"));
				Assert.True(AndroidHost.Tap("Manage Subscription"));
				WaitFor(() => AndroidHost.Intents.Any(i => i.Action == Intent.ActionView && i.Data.ToString().StartsWith("https://play.google.com/store/account/subscriptions")));
			}
			Assert.True(App.bIsInTrial);
		}

		[Fact]
		public void J25_FirstRunAsksForTheOldFolderAndItsFilesLandInTheDocuments()
		{
			// Lays out the old folder: a design at the top and its thumbnail in thumbFolder; the
			// first start then asks for a document tree.
			Directory.CreateDirectory(Path.Combine(oldFolder, App.thumbFolder));
			File.WriteAllText(Path.Combine(oldFolder, "Backyard.plcs"), "<Design name=\"Backyard\" />");
			File.WriteAllText(Path.Combine(oldFolder, App.thumbFolder, "Backyard.jpg"), "jpg");
			AppHost.Start();
			Assert.Equal("android.intent.action.OPEN_DOCUMENT_TREE", AndroidHost.Pending.Intent.Action);

			Assert.True(AndroidHost.Pick(oldFolder));
			// Pumps so the migration can copy the picked folder's files before they are checked.
			AndroidHost.Pump(1500);
			Assert.Equal("<Design name=\"Backyard\" />", File.ReadAllText(Path.Combine(App.documentDir, "Backyard.plcs")));
			Assert.True(File.Exists(Path.Combine(App.thumbnailDir, "Backyard.jpg")));
			Assert.Contains("Contractor Files Successfully Migrated", AndroidHost.Toasts);
		}

		[Fact]
		public void AFolderWithoutTheOldNameIsRefusedAndTheUserMayPickAgain()
		{
			AppHost.Start();
			// Opens the folder picker directly; a folder without the old name is refused, Yes
			// opens the picker again, and Cancel closes it.
			MainActivity.StartBrowser();
			Assert.True(AndroidHost.Pick(AndroidHost.DataFolder("external/Pictures").Path));
			AndroidHost.Pump();
			Assert.Contains("PRO Landscape Contractor Folder Not Selected", Text);
			Assert.True(AndroidHost.Tap("Yes"));
			Assert.NotNull(AndroidHost.Pending);
			Assert.True(AndroidHost.Cancel());
		}
	}
}

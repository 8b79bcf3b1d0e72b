/*
 * Starts the app host and checks the launch: MainActivity is current, the bar and home fragment
 * exist with home in the fragment container, the app can run, the document folder exists and
 * storage writing is granted.
 */
using Android.Host;
using ProLandscapeCompanion.Droid;
using Xunit;

namespace ProLandscapeCompanion.Tests
{
	public class StartTests
	{
		[Fact]
		public void J1_LauncherOpensMainActivityWithBarAndHomeAndRunsFirstRun()
		{
			AppHost.Start();

			Assert.IsType<MainActivity>(AndroidHost.CurrentActivity);
			Assert.NotNull(MainActivity._legacybar);
			Assert.NotNull(MainActivity.homeView);
			Assert.Same(MainActivity.homeView.View.Parent, AndroidHost.CurrentActivity.FindViewById(Resource.Id.fragment));
			Assert.True(ProPresenter.App.bCanRun);
			Assert.True(System.IO.Directory.Exists(ProPresenter.App.documentDir));
			Assert.Equal(Android.Content.PM.Permission.Granted,
				AndroidHost.CheckPermission(Android.Manifest.Permission.WriteExternalStorage));
		}
	}
}

using System;
using System.IO;
using Android.Host;
using ProLandscapeCompanion.Droid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProLandscapeCompanion.Tests
{
	/// <summary>Starts the app on the host stand-in as a fresh install, the way the launcher does.</summary>
	static class AppHost
	{
		// one device data folder per test run: the app keeps its folders in statics, as a process would
		public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "plc-test-" + Guid.NewGuid().ToString("N"));

		public static void Start()
		{
			// a new process would start with these statics at their initial values
			ProPresenter.App.bCanRun = false;
			ProPresenter.App.bFirstRun = true;
			ProPresenter.App.bPermissionsRun = false;
			ProPresenter.App.bIsInTrial = true;
			MainActivity.homeView = null; MainActivity.planView = null; MainActivity.designView = null;
			MainActivity.designList = null; MainActivity.presentationList = null;
			ProPresenter.App.Settings = new ProPresenter.AppSettings();
			AndroidHost.Install(typeof(MainActivity).Assembly, AppContext.BaseDirectory, DataDir);
			AndroidHost.Start();
			for (int i = 0; i < 50 && !ProPresenter.App.bCanRun; i++) AndroidHost.Pump(100, 1000);
		}
	}
}

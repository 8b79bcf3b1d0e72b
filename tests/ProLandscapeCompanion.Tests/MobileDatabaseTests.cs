using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Host;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;

namespace ProLandscapeCompanion.Tests
{
	static class Vendor
	{
		/// <summary>The vendor server stand-in, started off the host's main thread (whose context runs only when the host pumps).</summary>
		public static VendorServer.Server Start(string dir) { return Task.Run(() => VendorServer.Server.StartAsync(dir)).Result; }
	}

	/// <summary>J14: the mobile database downloads over FTP from the vendor server; with no network, "No Internet Access".</summary>
	public class MobileDatabaseTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "vendor-" + Guid.NewGuid().ToString("N"));

		public void Dispose() { if (Directory.Exists(dir)) Directory.Delete(dir, true); }

		[Fact]
		public void J14_GetDatabaseDownloadsFromTheVendorServerAndWithoutItShowsNoInternetAccess()
		{
			AppHost.Start();
			string db = Path.Combine(App.appdataDir, App.DBFile);
			if (File.Exists(db)) File.Delete(db);
			Assert.True(AndroidHost.DropDown(2));
			Assert.True(AndroidHost.ChooseMenu("action_new_mi"));
			AndroidHost.Pump();

			// the design screen's overflow "get database": the app's confirm dialog, then OK
			Assert.True(AndroidHost.ChooseMenu("action_getdatabase_mi"));
			Assert.Contains("Press OK To download", AndroidHost.Describe());
			Assert.True(AndroidHost.Tap("OK"));
			Assert.Contains("No Internet Access", AndroidHost.Describe());
			Assert.True(AndroidHost.Tap("OK"));
			Assert.False(File.Exists(db));

			using (Vendor.Start(dir))
			{
				Assert.True(AndroidHost.ChooseMenu("action_getdatabase_mi"));
				Assert.True(AndroidHost.Tap("OK"));
				AndroidHost.Pump(1500, 30000);
				Assert.True(File.Exists(db));
				Assert.DoesNotContain("Downloading Mobile Database", AndroidHost.Describe());
			}
			var favs = ObjectFinder.Instance.GetFavoriteObjects();
			Assert.Equal(Resource.Raw.tree_1, favs.Single(f => f.Name == "Apple Serviceberry").SymbolID);
		}
	}
}

/*
 * Drives the design screen's product gallery, built from the mobile database, and its image
 * library, whose thumbnails and images come over HTTP from the vendor server. Each test starts the
 * app fresh, rebuilds the database at App.appdataDir/App.DBFile and opens a new design. The vendor
 * server runs only inside using blocks, so downloads attempted outside them fail. Dispose
 * dismisses leftover dialogs and deletes the database and the vendor folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Host;
using Android.Widget;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;

namespace ProLandscapeCompanion.Tests
{
	/// <summary>J11: the design screen's product gallery and image library place DesignItems.</summary>
	public class DesignLibraryTests : IDisposable
	{
		/// <summary>
		/// A fresh folder for each test instance, holding the vendor server's FTP root and mail
		/// outbox; Dispose deletes it.
		/// </summary>
		readonly string vendorDir = Path.Combine(Path.GetTempPath(), "vendor-" + Guid.NewGuid().ToString("N"));
		string db;

		/// <summary>Starts the app, puts the mobile database (shipped schema and the vendor's rows) where App keeps it, opens a new design.</summary>
		InteractiveDesignActivity OpenNewDesign()
		{
			MainActivity.designView = null;  // a new process starts without the last test's (dirty) design
			AppHost.Start();
			Assert.True(PumpUntil(() => App.bCanRun));  // the first run follows the permissions, off the main thread
			// BuildDatabase deletes any file already there, then runs mobile.sql and seed.sql, so
			// each test starts from the same rows.
			db = Path.Combine(App.appdataDir, App.DBFile);
			VendorServer.Server.BuildDatabase(db);
			ObjectFinder.DatabaseFile = db;  // as App.InitFolders sets it (other tests point it elsewhere)
			Assert.True(AndroidHost.DropDown(2));
			Assert.True(AndroidHost.ChooseMenu("action_new_mi"), AndroidHost.Describe());
			var ida = MainActivity.designView;
			Assert.NotNull(ida);
			return ida;
		}

		public void Dispose()
		{
			// A dialog left open would stay in VisibleWindows, and Top would return it in the next
			// test.
			foreach (var w in AndroidHost.VisibleWindows().OfType<Android.App.Dialog>().ToList()) w.Dismiss();
			if (db != null && File.Exists(db)) File.Delete(db);
			if (Directory.Exists(vendorDir)) Directory.Delete(vendorDir, true);
		}

		/// <summary>
		/// Only the topmost window is checked: this gives null when that window is of another type,
		/// even if a window of type T lies beneath it.
		/// </summary>
		static T Top<T>() where T : class { return AndroidHost.VisibleWindows().LastOrDefault() as T; }

		[Fact]
		public void J11_PicksFromTheProductGalleryAndTheImageLibraryArePlacedOnTheDesign()
		{
			var ida = OpenNewDesign();

			Assert.True(AndroidHost.ChooseMenu("action_media_mi"));
			// The first press shows the gallery as the topmost window; the second hides it and the
			// third shows it again, ready for the taps.
			Assert.Same(ida.GetPELV(), Top<PopoverExpandableListView>());
			Assert.True(AndroidHost.ChooseMenu("action_media_mi"));  // the action toggles the gallery
			Assert.False(ida.GetPELV().IsShowing);
			Assert.True(AndroidHost.ChooseMenu("action_media_mi"));
			Assert.True(AndroidHost.Tap("Trees"));
			Assert.True(AndroidHost.Tap("Red Maple"));
			Assert.False(ida.GetPELV().IsShowing);
			var product = ida.selectedView.Item;
			Assert.Equal(("Red Maple", 2f), (product.Common, product.ObjectID));
			Assert.True(File.Exists(Path.Combine(InteractiveDesignActivity.ImageFolder, product.ImageFileName)));

			// Disposing the server at the end of the block stops it, so everything the pick needs
			// from the server has to finish inside the block.
			using (Task.Run(() => VendorServer.Server.StartAsync(vendorDir)).Result)
			{
				Assert.True(AndroidHost.ChooseMenu("action_images_mi"));
				Assert.True(PumpUntil(() => Top<HttpImageExpandableListView>() != null));
				Assert.True(AndroidHost.Tap("Trees"));
				Assert.True(AndroidHost.Tap("Evergreen Trees (1)"));
				var grid = Top<HttpImageGridView>();
				Assert.Equal("1 results in Evergreen Trees", grid.textView.Text);
				// Each grid cell is a LinearLayout whose first child is the thumbnail ImageView;
				// cell 0 holds the only result.
				var thumb = (ImageView)((LinearLayout)grid.gridView.GetChildAt(0)).GetChildAt(0);
				Assert.True(PumpUntil(() => thumb.Drawable != null));
				Assert.True(AndroidHost.Tap("Colorado Blue Spruce"));
				// Once no HttpDialog is left, the picked image has been downloaded, and only then
				// can the server be disposed.
				Assert.True(PumpUntil(() => !AndroidHost.VisibleWindows().OfType<HttpDialog>().Any()));
			}
			var image = ida.selectedView.Item;
			Assert.Equal(("Colorado Blue Spruce", "Picea pungens", 3f, "103.png"), (image.Common, image.Botanical, image.ObjectID, image.ImageFileName));
			// A width of 200 matches the vendor server's blank 200x200 placeholder, so the saved
			// 103.png was fetched from it.
			Assert.Equal(200, BitmapSize(Path.Combine(InteractiveDesignActivity.ImageFolder, "103.png")));
		}

		[Fact]
		public void LibraryListsBySubCategoryOrNameSearchAndItsButtonsClose()
		{
			var ida = OpenNewDesign();  // no vendor server: no thumbnails, no images
			Assert.True(AndroidHost.ChooseMenu("action_images_mi"));
			Assert.True(PumpUntil(() => Top<HttpImageExpandableListView>() != null));
			var library = Top<HttpImageExpandableListView>();

			Assert.True(AndroidHost.SetText("httpsearchview", "acer"));  // botanical names match too
			var grid = Top<HttpImageGridView>();
			Assert.Equal("1 results for search 'acer'", grid.textView.Text);
			Assert.Equal(new[] { "Red Maple" }, grid.hila.list.Select(o => o.Name));
			Assert.True(AndroidHost.Tap("Back"));
			Assert.Same(library, Top<HttpImageExpandableListView>());

			Assert.True(AndroidHost.SetText("httpsearchview", "zzz"));
			Assert.Equal("No results found", Top<HttpImageGridView>().textView.Text);
			Assert.True(AndroidHost.Tap("No results found"));
			Assert.NotNull(Top<HttpImageGridView>());

			Assert.True(AndroidHost.Tap("Cancel"));  // the grid's Cancel closes the library too
			Assert.Empty(AndroidHost.VisibleWindows().OfType<HttpDialog>());

			Assert.True(AndroidHost.ChooseMenu("action_images_mi"));
			Assert.True(PumpUntil(() => Top<HttpImageExpandableListView>() != null));
			Assert.True(AndroidHost.Tap("Trees"));
			Assert.True(AndroidHost.Tap("Deciduous Trees (2)"));
			grid = Top<HttpImageGridView>();
			Assert.Equal("2 results in Deciduous Trees", grid.textView.Text);
			Assert.Equal(new[] { "Apple Serviceberry", "Red Maple" }, grid.hila.list.Select(o => o.Name));
			// No server runs here, so this pump gives the thumbnail requests time to fail before
			// their images are checked.
			AndroidHost.Pump(300);
			// the thumbnails failed to load: the grid still works, a pick that can't load says so and places nothing
			Assert.Null(((ImageView)((LinearLayout)grid.gridView.GetChildAt(1)).GetChildAt(0)).Drawable);
			Assert.True(AndroidHost.Tap("Red Maple"));
			Assert.True(PumpUntil(() => AndroidHost.Toasts.Contains("Unable to load the image of Red Maple")));
			Assert.Same(grid, Top<HttpImageGridView>());
			Assert.Null(ida.selectedView);
			Assert.True(AndroidHost.Tap("Back"));
			Assert.True(AndroidHost.Tap("Cancel"));
			Assert.Empty(AndroidHost.VisibleWindows().OfType<HttpDialog>());
		}

		[Fact]
		public void WithoutTheMobileDatabaseTheGalleryIsEmptyAndTheLibraryOpensOnceItIsDownloaded()
		{
			var ida = OpenNewDesign();
			// Deleting the database after the design has opened leaves the app without it for both
			// menus below.
			File.Delete(db);
			Assert.True(AndroidHost.ChooseMenu("action_images_mi"));
			Assert.Contains("Press OK To download", AndroidHost.Describe());
			Assert.True(AndroidHost.Tap("Cancel"));
			Assert.Empty(AndroidHost.VisibleWindows().OfType<HttpDialog>());
			Assert.DoesNotContain("Loading", AndroidHost.Describe());

			Assert.True(AndroidHost.ChooseMenu("action_media_mi"));
			Assert.Null(ida.GetPELV());
			Assert.Contains("no favorites", AndroidHost.Toasts.Last());

			using (Task.Run(() => VendorServer.Server.StartAsync(vendorDir)).Result)
			{
				Assert.True(AndroidHost.ChooseMenu("action_images_mi"));
				// OK fetches the database from the vendor server, and the library opens only after
				// it arrives.
				Assert.True(AndroidHost.Tap("OK"));
				Assert.True(PumpUntil(() => Top<HttpImageExpandableListView>() != null));
			}
			Assert.True(File.Exists(db));
			Assert.Contains("Mobile database downloaded", AndroidHost.Toasts);
		}

		/// <summary>
		/// The check runs before each pump, so a condition that is already true returns at once;
		/// returning false after 20 seconds lets Assert.True fail instead of hanging.
		/// </summary>
		static bool PumpUntil(Func<bool> done)
		{
			for (var end = DateTime.UtcNow.AddSeconds(20); !done(); AndroidHost.Pump(50, 500))
				if (DateTime.UtcNow > end) return false;
			return true;
		}

		static int BitmapSize(string file) { using (var b = Android.Graphics.BitmapFactory.DecodeFile(file)) return b.Width; }
	}
}

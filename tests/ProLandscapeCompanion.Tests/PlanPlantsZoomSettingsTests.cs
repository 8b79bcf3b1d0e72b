/*
 * Drives the plan screen end to end through the hosted Android UI. Each test resets process state,
 * builds the mobile database, writes fixed settings and opens the plan. It then works the left
 * popups, canvas touches and bar menu items, and checks the plant array, settings and scroll and
 * zoom state. The field pv is set only by OpenPlan, so every test calls it first. The other
 * instance helpers read the canvas through pv.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Host;
using Android.Views;
using Android.Widget;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;
using Xunit.Abstractions;

namespace ProLandscapeCompanion.Tests
{
	/// <summary>J19-J21: plants, zoom and settings of the plan screen, driven through the popups, canvas touches and bar actions.</summary>
	public class PlanPlantsZoomSettingsTests
	{
		readonly ITestOutputHelper log;
		public PlanPlantsZoomSettingsTests(ITestOutputHelper log) { this.log = log; }

		/// <summary>
		/// The plan fragment captured at the end of OpenPlan; Canvas, Screen, Tap and Plants all
		/// read through it.
		/// </summary>
		PlanViewFragment pv;

		// the plan screen as a user reaches it, over the mobile database the vendor ships (its favourites and symbols,
		// or only the one favourite named)
		void OpenPlan(string onlyFavourite = null)
		{
			// Clearing the static reference lets the NotNull check after the dropdown prove that
			// opening the plan set it again.
			MainActivity.planView = null;  // as in a new process
			AppHost.Start();
			var db = System.IO.Path.Combine(App.appdataDir, App.DBFile);
			VendorServer.Server.BuildDatabase(db);
			// With a name given, every favourite row whose ObjectID differs from that plant's is
			// deleted, so the gallery and symbol dialog hold only it; Pooling=False keeps no
			// pooled connection on the file after the using block.
			if (onlyFavourite != null)
				using (var c = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + db + ";Pooling=False"))
				{
					c.Open();
					var cmd = c.CreateCommand();
					cmd.CommandText = "DELETE FROM Favorites WHERE ObjectID <> (SELECT ObjectID FROM Objects WHERE CommonName = $name)";
					cmd.Parameters.AddWithValue("$name", onlyFavourite);
					cmd.ExecuteNonQuery();
				}
			var s = App.Settings;
			// Fixed start state: scale row 2 and snap row 2 chosen, imperial units and no current
			// plant, written before the plan opens so the plan reads these values.
			s.Snap1 = s.Snap3 = s.Scale1 = s.Scale3 = s.Scale4 = s.ShowMetric = false;
			s.Snap2 = s.Scale2 = true;
			s.CurrentID = -1;
			s.Write();
			Assert.True(AndroidHost.DropDown(3));
			AndroidHost.Tap("OK");
			// The pump lets the plan fragment be created and laid out before pv is read.
			AndroidHost.Pump(1200);
			pv = MainActivity.planView;
			Assert.NotNull(pv);
		}

		// rows of the left popups: popup 0 = layers (0 property, 1 house, 2 plants, ... 9 settings),
		// popup 1 = plant tools (2 gallery, 3 symbol dialog, 4 current symbol, 5 quote)
		static void Press(int popup, int row, long hold = 50)
		{
			// Takes the popup'th visible PopupWindow and the first ListView inside it, then the
			// row'th child; GetChildAt counts only laid-out rows, so the row must be on screen.
			var list = AndroidHost.Descendants(((IHostWindow)AndroidHost.VisibleWindows().OfType<PopupWindow>().ElementAt(popup)).WindowView).OfType<ListView>().First();
			AndroidHost.TapView(list.GetChildAt(row), hold);
			AndroidHost.Pump(800);
		}

		// plan point (pixels of the canvas image) -> display point, at the canvas' zoom (scaled from its top left)
		int[] Screen(int x, int y)
		{
			var loc = new int[2];
			Canvas().GetLocationOnScreen(loc);
			float s = Canvas().ScaleX;
			var back = Canvas().GetChildAt(0);
			// Example: canvas at screen (0,100), scale 2, background child at (10,20); plan point
			// (300,300) gives (0+(10+300)*2, 100+(20+300)*2) = (620,740).
			return new[] { (int)(loc[0] + (back.GetX() + x) * s), (int)(loc[1] + (back.GetY() + y) * s) };
		}
		LayerRelativePlanView Canvas() => (LayerRelativePlanView)((HVScrollView)pv.View).GetChildAt(0);
		void Tap(int x, int y) { var p = Screen(x, y); AndroidHost.Touch(p[0], p[1]); }
		static void Drag(int[] p, int[] q)
		{
			AndroidHost.TouchDown(p[0], p[1]);
			// The midpoint move gives the handlers a move sequence between down and up rather than
			// a single jump.
			AndroidHost.TouchMove((p[0] + q[0]) / 2, (p[1] + q[1]) / 2);
			AndroidHost.TouchMove(q[0], q[1]);
			AndroidHost.TouchUp(q[0], q[1]);
			AndroidHost.Pump();
		}
		/// <summary>
		/// Flattens the plant layer to "x,y name" pairs so a whole layer is checked with one
		/// string; Points and Name are read at the same index.
		/// </summary>
		string Plants() => string.Join(" ", pv.plantArray.Points.Select((p, i) => p.X + "," + p.Y + " " + pv.plantArray.Name[i]));
		// symbol gallery: a tap sets the current symbol, a long press places it
		static void Gallery(string plant, long hold = 50, string group = "Trees")
		{
			Press(1, 2);
			// The plant's group is tapped only when the plant is not already visible in the opened
			// gallery.
			if (AndroidHost.FindText(plant) == null) AndroidHost.Tap(group);
			AndroidHost.TapView(AndroidHost.FindText(plant), hold);
			AndroidHost.Pump(800);
		}
		static int Raw(string name) => AndroidHost.ResourceId("Raw", name);
		/// <summary>
		/// Single fails the test when no favourite, or more than one, carries the name.
		/// </summary>
		static int FavouriteSymbol(string name) => ObjectFinder.Instance.GetFavoriteObjects().Single(f => f.Name == name).SymbolID;
		/// <summary>
		/// Dragging 600 px upward scrolls the open dialog so its lower rows can be tapped.
		/// </summary>
		static void ScrollDialogUp() => Drag(new[] { 700, 900 }, new[] { 700, 300 });

		[Fact]
		public void J19_PlantsArePlacedMovedCopiedDeletedAndTakeAChangedSymbol()
		{
			OpenPlan();
			// Leaving trial lets the symbol dialog change the favourite instead of showing the
			// purchase prompt.
			App.bIsInTrial = false;
			Press(0, 2);
			Assert.Equal(5, pv.nDrawMode);
			Gallery("Red Maple");
			Assert.Equal(("Red Maple", Raw("tree")), (App.Settings.CurrentName, App.Settings.CurrentSymbolID));
			Tap(300, 300);
			Gallery("Common Lilac", 600, "Tall Shrubs");   // a shrub, placed with its own symbol
			Assert.Equal(("300,300 Red Maple 672,672 Common Lilac", "Common Lilac", Raw("shrub")), (Plants(), App.Settings.CurrentName, pv.plantArray.SymbolID[1]));

			AndroidHost.ChooseMenu("action_editmode_mi");
			Assert.Equal(6, pv.nDrawMode);
			// In edit mode, dragging from the maple's point moves it to 360,420.
			Drag(Screen(300, 300), Screen(360, 420));
			AndroidHost.ChooseMenu("action_copy_mi2");
			// The copy is appended 50 px right and down of the moved plant: 360+50=410,
			// 420+50=470.
			Assert.Equal("360,420 Red Maple 672,672 Common Lilac 410,470 Red Maple", Plants());
			Press(1, 4);
			Assert.NotNull(AndroidHost.FindText("Symbol: Red Maple"));
			AndroidHost.Tap("OK");
			// Cancelling the point removes the last plant, the copy.
			AndroidHost.ChooseMenu("action_cancelpoint_plan_mi");
			Assert.Equal("360,420 Red Maple 672,672 Common Lilac", Plants());

			// plant symbol dialog: the favourite's symbol changes in the database, on the drawn plants and in the gallery
			Press(1, 3);
			AndroidHost.Tap("Red Maple");
			AndroidHost.Pump(800);
			AndroidHost.Tap("Tree: tree_1");
			AndroidHost.Pump(800);
			Assert.Equal(Raw("tree_1"), FavouriteSymbol("Red Maple"));
			// Only the maple's drawn symbol changes; the lilac keeps its shrub symbol.
			Assert.Equal(new[] { Raw("tree_1"), Raw("shrub") }, pv.plantArray.SymbolID);
			// Two exits close the two nested symbol dialogs before the gallery is opened again.
			AndroidHost.Tap("Exit");
			AndroidHost.Tap("Exit");
			Gallery("Red Maple");
			Assert.Equal(Raw("tree_1"), App.Settings.CurrentSymbolID);
			AndroidHost.SaveScreenPng(System.IO.Path.Combine(AppHost.DataDir, "plants.png"));

			AndroidHost.ChooseMenu("action_deleteplan_mi");
			AndroidHost.Tap("Yes");
			Assert.Empty(pv.plantArray.Points);
		}

		[Fact]
		public void InTrialTheSymbolChangeShowsThePurchasePromptAndChangesNothing()
		{
			OpenPlan();
			// The fresh start leaves the app in trial without the test setting it.
			Assert.True(App.bIsInTrial);
			Press(0, 2);
			Press(1, 3);
			AndroidHost.Tap("Red Maple");
			AndroidHost.Pump(800);
			Assert.NotNull(AndroidHost.FindText("Purchase"));
			Assert.Null(AndroidHost.FindText("Tree: tree_1"));
			// The favourite keeps its original tree symbol.
			Assert.Equal(Raw("tree"), FavouriteSymbol("Red Maple"));
		}

		[Fact]
		public void OneFavouriteFillsTheGalleryAndThePlantSymbolDialog()
		{
			OpenPlan("Red Maple");
			Press(0, 2);
			Gallery("Red Maple");
			Assert.Equal("Red Maple", App.Settings.CurrentName);
			Press(1, 3);
			Assert.NotNull(AndroidHost.FindText("Red Maple"));
			// One favourite must suffice; no toast may report an empty plant list.
			Assert.DoesNotContain(AndroidHost.Toasts, t => t.StartsWith("No Plant Objects Found"));
		}

		[Fact]
		public void CurrentSymbolInfoTellsWhenNoSymbolIsSet()
		{
			OpenPlan();
			Press(0, 2);
			// Clearing the name alone makes the current symbol info report that none is set.
			App.Settings.CurrentName = "";
			Press(1, 4);
			Assert.StartsWith("No Current Symbol Selected", AndroidHost.Toasts.Last());
		}

		[Fact]
		public void J20_PinchZoomsAboutTheFingersDragScrollsTapsDrawAndResetCentresAtOneToOne()
		{
			OpenPlan();
			var hv = (HVScrollView)pv.View;
			// Example: a 1920 px wide view starts scrolled 480 px right.
			Assert.Equal(hv.Width / 4, hv.ScrollX);   // the plan first shows centred, its tools below the bar
			Assert.All(AndroidHost.VisibleWindows().OfType<PopupWindow>(), p => Assert.InRange(((IHostWindow)p).WindowY, MainActivity._legacybar.Height, 1080));
			Press(0, 2);
			Tap(600, 396);
			Press(0, 2);
			// Pressing the plants row a second time returns draw mode to 0, so the pinch that
			// follows only zooms.
			Assert.Equal(0, pv.nDrawMode);
			var c = Screen(600, 396);
			AndroidHost.Pinch(c[0], c[1], 2f);
			Assert.Equal(2f, hv.GetScaleFactor(), 2);
			// At 2x the canvas layout width doubles from 2880 to 5760; ApproxComparer allows 0.01
			// on scale and 2 px on width.
			Assert.Equal((2f, 5760), (Canvas().ScaleX, Canvas().LayoutParameters.Width), new ApproxComparer());
			var c2 = Screen(600, 396);
			// The same plan point stays within 6 px (x and y differences summed) of the pinch
			// centre, so zoom is about the fingers.
			Assert.InRange(Math.Abs(c2[0] - c[0]) + Math.Abs(c2[1] - c[1]), 0, 6);
			AndroidHost.SaveScreenPng(System.IO.Path.Combine(AppHost.DataDir, "zoomed.png"));

			int sx = hv.ScrollX, sy = hv.ScrollY;
			Drag(new[] { 1000, 600 }, new[] { 800, 500 });
			// Dragging by (-200,-100) scrolls by (+200,+100), so the content follows the finger.
			Assert.Equal((sx + 200, sy + 100), (hv.ScrollX, hv.ScrollY));

			// in a draw mode one finger draws on the zoomed canvas and does not scroll
			Press(0, 2);
			AndroidHost.ChooseMenu("action_drawmode_mi");
			Tap(800, 600);
			Assert.Equal("600,396 Apple Serviceberry 804,600 Apple Serviceberry", Plants());
			// The new plant is appended and the scroll position is unchanged.
			Assert.Equal((sx + 200, sy + 100), (hv.ScrollX, hv.ScrollY));

			AndroidHost.Pinch(960, 600, 0.25f);
			Assert.Equal(1f, hv.GetScaleFactor());   // no zoom below 1:1, where the plan would be cut off
			AndroidHost.ChooseMenu("action_resetzoom_mi");
			Assert.Equal((1f, 1f, 2880), (hv.GetScaleFactor(), Canvas().ScaleX, Canvas().LayoutParameters.Width));
			// Reset centres the 2880x1620 canvas; for example, a 1920x1080 view gives scroll
			// ((2880-1920)/2, (1620-1080)/2) = (480,270).
			Assert.Equal(((2880 - hv.Width) / 2, (1620 - hv.Height) / 2), (hv.ScrollX, hv.ScrollY));
		}

		[Fact]
		public void J21_SettingsChangeTheDrawingAndAreSaved()
		{
			OpenPlan();
			Press(0, 2);
			Tap(300, 300);
			// Both toggles are read before the taps flip them, so the saved values can be checked
			// against their negation.
			bool close = App.Settings.CloseShape, text = App.Settings.ShowText;
			Press(0, 9);
			AndroidHost.Tap("1/8\"");
			AndroidHost.Tap("Snap points to 1 foot");
			AndroidHost.Tap("Automatically close");
			AndroidHost.Tap("Always show line dimensions");
			ScrollDialogUp();
			AndroidHost.Tap("Show metric");
			AndroidHost.Tap("Use simple symbols");
			AndroidHost.Tap("Exit Settings");
			Assert.DoesNotContain(AndroidHost.VisibleWindows(), w => w is Android.App.Dialog);

			// A fresh AppSettings read from storage proves the changes were written, not only held
			// in App.Settings.
			var saved = new AppSettings();
			saved.Read();
			// The 1/8" tap sets Scale1 and clears Scale2; the 1-foot snap sets Snap3 and clears
			// Snap2.
			Assert.Equal((true, false, true, false, !close, !text, true, true),
				(saved.Scale1, saved.Scale2, saved.Snap3, saved.Snap2, saved.CloseShape, saved.ShowText, saved.ShowMetric, saved.UseNoSVG));
			Assert.Equal(24, ((BackImageView)Canvas().GetChildAt(0)).GridSize);
			Assert.Contains(192, pv.symbolArray.SizeXY);
			// the plant layer now snaps to 24 px (1 foot at 1/8")
			Press(0, 2);
			AndroidHost.ChooseMenu("action_drawmode_mi");
			// 341/24 is about 14.2, so the point snaps to 14*24 = 336 on both axes.
			Tap(341, 341);
			Assert.Equal("300,300 Apple Serviceberry 336,336 Apple Serviceberry", Plants());
		}

		[Fact]
		public void ScaleAndSnapRowsAlwaysKeepOneChoiceAndTheSnapCaptionsFollowTheScale()
		{
			OpenPlan();
			Press(0, 9);
			AndroidHost.Tap("1/16\"");
			// Choosing 1/16" leaves Scale3 as the only scale set.
			Assert.Equal((false, false, true, false), (App.Settings.Scale1, App.Settings.Scale2, App.Settings.Scale3, App.Settings.Scale4));
			Assert.Equal(6, ((BackImageView)Canvas().GetChildAt(0)).GridSize);
			// The snap captions are rewritten for the new scale.
			Assert.NotNull(AndroidHost.FindText("Snap points to 4 feet"));
			AndroidHost.Tap("Snap points to 2 feet");
			// Choosing the 2-foot row leaves Snap3 as the only snap set.
			Assert.Equal((false, false, true), (App.Settings.Snap1, App.Settings.Snap2, App.Settings.Snap3));
		}

		/// <summary>
		/// Compares (scale, width) pairs within a tolerance; the constant hash keeps pairs that are
		/// equal within tolerance from being told apart by their hash.
		/// </summary>
		class ApproxComparer : IEqualityComparer<(float, int)>
		{
			public bool Equals((float, int) a, (float, int) b) => Math.Abs(a.Item1 - b.Item1) < 0.01 && Math.Abs(a.Item2 - b.Item2) <= 2;
			public int GetHashCode((float, int) a) => 0;
		}
	}
}

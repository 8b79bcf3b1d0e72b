using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Android.Graphics;
using Android.Host;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;

namespace ProLandscapeCompanion.Tests
{
	/// <summary>J10-J13 (design screen: background, objects, pattern and scissor, files, share, proposal, settings) and their rules.</summary>
	public class DesignScreenTests : IDisposable
	{
		static InteractiveDesignActivity Design { get { return MainActivity.designView; } }

		// the screens' statics outlive AppHost.Start (a new process would start without them): no design screen before or after a test
		public DesignScreenTests() { Dispose(); }
		public void Dispose() { MainActivity.designView = null; MainActivity.designList = null; }

		/// <summary>A PNG of w x h, its left half red and right half blue.</summary>
		static string Png(string name, int w, int h)
		{
			var b = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
			b.EraseColor(Color.Blue);
			using (var c = new Canvas(b)) c.DrawRect(0, 0, w / 2, h, new Paint { Color = Color.Red });
			string path = System.IO.Path.Combine(AppHost.DataDir, name);
			using (var f = File.Create(path)) b.Compress(Bitmap.CompressFormat.Png, 100, f);
			return path;
		}

		/// <summary>Starts the app with the vendor's mobile database; writes design "Yard": a 400x200 background, Red Maple at (0,0) and Black-eyed Susan at (100,0), 200x200 each.</summary>
		static void StartWithYard()
		{
			AppHost.Start();
			VendorServer.Server.BuildDatabase(ObjectFinder.DatabaseFile);
			Directory.CreateDirectory(InteractiveDesignActivity.ImageFolder);
			File.Copy(Png("bg.png", 400, 200), System.IO.Path.Combine(App.documentDir, "Yard.jpg"), true);
			File.Copy(Png("item.png", 50, 50), System.IO.Path.Combine(InteractiveDesignActivity.ImageFolder, "item.png"), true);
			var design = new InteractiveDesign { Name = "Yard", BackgroundImage = "Yard.jpg" };
			design.Items.Add(new DesignItem { ImageFileName = "item.png", ObjectID = 2, Common = "Red Maple", Width = 200, Height = 200 });
			design.Items.Add(new DesignItem { ImageFileName = "item.png", ObjectID = 6, Common = "Black-eyed Susan", X = 100, Width = 200, Height = 200 });
			Write(design, "Yard");
		}

		static void Write(InteractiveDesign design, string name)
		{
			using (var f = File.Create(System.IO.Path.Combine(App.documentDir, name + InteractiveDesign.Extension)))
				new XmlSerializer(typeof(InteractiveDesign)).Serialize(f, design);
		}

		static InteractiveDesign Read(string name)
		{
			using (var f = File.OpenRead(System.IO.Path.Combine(App.documentDir, name + InteractiveDesign.Extension)))
				return (InteractiveDesign)new XmlSerializer(typeof(InteractiveDesign)).Deserialize(f);
		}

		/// <summary>Drop-down Design, then a tap on the design's row of the list.</summary>
		static void OpenDesign(string name)
		{
			AndroidHost.DropDown(2);
			Assert.True(AndroidHost.Tap(name));
			Assert.NotNull(Design);
		}

		/// <summary>Screen point of a design point (the background fitted into the design view, zoom 1, no pan).</summary>
		static (float, float) Screen(float x, float y, int bw = 400, int bh = 200)
		{
			var v = Design.View;
			var loc = new int[2];
			v.GetLocationOnScreen(loc);
			float s = Math.Min((float)v.Width / bw, (float)v.Height / bh);
			return (loc[0] + (v.Width - bw * s) / 2 + x * s, loc[1] + (v.Height - bh * s) / 2 + y * s);
		}

		static void Touch((float X, float Y) p) { AndroidHost.Touch(p.X, p.Y); }

		/// <summary>The screen's pixel at a fraction of the design view.</summary>
		static SkiaSharp.SKColor Pixel(float fx, float fy)
		{
			var v = Design.View;
			var loc = new int[2];
			v.GetLocationOnScreen(loc);
			using (var b = AndroidHost.Render()) return b.SKBitmap.GetPixel((int)(loc[0] + v.Width * fx), (int)(loc[1] + v.Height * fy));
		}

		static SkiaSharp.SKColor At((float X, float Y) p)
		{
			using (var b = AndroidHost.Render()) return b.SKBitmap.GetPixel((int)p.X, (int)p.Y);
		}

		static void Drag((float X, float Y) a, (float X, float Y) b)
		{
			AndroidHost.TouchDown(a.X, a.Y);
			AndroidHost.TouchMove(b.X, b.Y);
			AndroidHost.TouchUp(b.X, b.Y);
			AndroidHost.Pump();
		}

		static DesignItem Item(string name) { return Design.Model.Items.Single(i => i.Common == name); }

		static void Outline(params (float X, float Y)[] points) { foreach (var p in points) Touch(Screen(p.X, p.Y)); }

		static bool Shows(string text) { return AndroidHost.Describe().Contains(text); }

		[Fact]
		public void J10_PickedPhotoBecomesTheBackgroundAndRotatesLocksAndZooms()
		{
			AppHost.Start();
			AndroidHost.DropDown(2);
			AndroidHost.ChooseMenu("action_new_mi");
			Assert.NotNull(Design);

			AndroidHost.ChooseMenu("action_camera_mi");
			Assert.True(AndroidHost.Tap("Gallery"));
			Assert.True(AndroidHost.Pick(Png("photo.png", 300, 200)));
			AndroidHost.Pump();
			Assert.True(Design.bIsDirty);
			Assert.Equal(SkiaSharp.SKColors.Red, Pixel(0.4f, 0.5f));
			Assert.Equal(SkiaSharp.SKColors.Blue, Pixel(0.6f, 0.5f));
			var edge = Pixel(0.05f, 0.5f);
			Assert.NotEqual(SkiaSharp.SKColors.Red, edge);

			// a quarter turn clockwise puts the left (red) half on top; two three-quarter turns more put it below
			AndroidHost.ChooseMenu("action_rotate90_mi");
			Assert.Equal(SkiaSharp.SKColors.Red, Pixel(0.5f, 0.3f));
			Assert.Equal(SkiaSharp.SKColors.Blue, Pixel(0.5f, 0.7f));
			AndroidHost.ChooseMenu("action_rotate270_mi");
			AndroidHost.ChooseMenu("action_rotate270_mi");
			Assert.Equal(SkiaSharp.SKColors.Blue, Pixel(0.5f, 0.3f));
			Assert.Equal(SkiaSharp.SKColors.Red, Pixel(0.5f, 0.7f));
			AndroidHost.ChooseMenu("action_rotate90_mi");

			// unlocked, a drag on the design moves it; locked, it stays
			var before = Pixel(0.45f, 0.5f);
			AndroidHost.ChooseMenu("action_lock_background_mi");
			Assert.True(Design.bLockBackground);
			Assert.True(AndroidHost.TouchDown(960, 600)); AndroidHost.TouchMove(1060, 600); AndroidHost.TouchUp(1060, 600); AndroidHost.Pump();
			Assert.Equal(before, Pixel(0.45f, 0.5f));
			AndroidHost.ChooseMenu("action_lock_background_mi");
			Assert.False(Design.bLockBackground);
			AndroidHost.TouchDown(960, 600); AndroidHost.TouchMove(1260, 600); AndroidHost.TouchUp(1260, 600); AndroidHost.Pump();
			Assert.Equal(SkiaSharp.SKColors.Red, Pixel(0.55f, 0.5f));

			// zoom in: the photo grows over the grey margin
			AndroidHost.ChooseMenu("action_zoomin_mi");
			AndroidHost.ChooseMenu("action_zoomin_mi");
			Assert.NotEqual(edge, Pixel(0.05f, 0.5f));
		}
	

		[Fact]
		public void J11_ObjectsShowTheirInfoAndAreLockedHiddenSelectedAndBroughtToFront()
		{
			StartWithYard();
			OpenDesign("Yard");

			// the two overlap between x 100 and 200; the later one (Black-eyed Susan) is on top
			Touch(Screen(150, 100));
			Assert.Equal("Black-eyed Susan", Design.selectedView.Item.Common);
			Assert.NotNull(AndroidHost.FindText("Delete"));
			AndroidHost.ChooseMenu("action_objectinfo_mi");
			Assert.True(Shows("Botanical Name: Rudbeckia hirta"));
			Assert.True(Shows("Price: 12.50"));
			AndroidHost.Tap("OK");

			// select the one below by the list, bring it to the front: it now takes the tap
			AndroidHost.ChooseMenu("action_select_mi");
			Assert.True(AndroidHost.Tap("Red Maple"));
			Assert.Equal("Red Maple", Design.selectedView.Item.Common);
			AndroidHost.ChooseMenu("action_backtotop_mi");
			Touch(Screen(350, 100));
			Touch(Screen(150, 100));
			Assert.Equal("Red Maple", Design.selectedView.Item.Common);

			// a locked object keeps its place when dragged; an unlocked one follows
			AndroidHost.ChooseMenu("action_lock_mi");
			Assert.True(AndroidHost.Tap("Red Maple - Unlocked"));
			var (x, y) = Screen(50, 100);
			var (x2, y2) = Screen(50, 150);
			AndroidHost.TouchDown(x, y); AndroidHost.TouchMove(x2, y2); AndroidHost.TouchUp(x2, y2); AndroidHost.Pump();
			Assert.Equal(0f, Design.selectedView.Item.Y);
			AndroidHost.ChooseMenu("action_lock_mi");
			Assert.True(AndroidHost.Tap("Red Maple - Locked"));
			AndroidHost.TouchDown(x, y); AndroidHost.TouchMove(x2, y2); AndroidHost.TouchUp(x2, y2); AndroidHost.Pump();
			Assert.Equal(50f, Design.selectedView.Item.Y, 1);

			// a hidden object no longer takes taps; the tools go with the selection
			AndroidHost.ChooseMenu("action_hide_mi");
			Assert.True(AndroidHost.Tap("Red Maple - Shown"));
			Assert.Null(Design.selectedView);
			Assert.Null(AndroidHost.FindText("Delete"));
			Touch(Screen(50, 100));
			Assert.Null(Design.selectedView);
			Touch(Screen(250, 100));
			Assert.Equal("Black-eyed Susan", Design.selectedView.Item.Common);
		}
	

		[Fact]
		public void J12_AnOutlineMakesThePatternAndTheScissorCutsTheObject()
		{
			StartWithYard();
			OpenDesign("Yard");
			Touch(Screen(250, 100));
			Assert.True(AndroidHost.Tap("Pattern"));
			Assert.True(Shows("[Cancel Pattern]"));
			Assert.False(Shows("[Save]"));

			// four points, the last taken back, then a tap on the first closes the outline
			Outline((20, 20), (380, 20), (380, 180), (200, 150));
			AndroidHost.ChooseMenu("action_cancelpoint_mi");
			Assert.Equal(SkiaSharp.SKColors.Blue, At(Screen(370, 30)));
			Outline((20, 20));
			var susan = Design.selectedView.Item;
			Assert.Equal(1f, susan.IsPattern);
			Assert.Equal(3, susan.Var2.Split(';').Length);
			Assert.Equal((20f, 20f, 360f, 160f), (susan.X, susan.Y, susan.Width, susan.Height), new Near());
			Assert.True(Shows("[Save]"));
			Assert.False(Shows("[Cancel Pattern]"));
			// the object's image (red left, blue right, 50 wide) now tiles the outline over the blue background
			Assert.Equal(SkiaSharp.SKColors.Red, At(Screen(370, 30)));

			// the scissor keeps the part of Red Maple inside the outline: its left (red) half
			Touch(Screen(10, 100));
			Assert.Equal("Red Maple", Design.selectedView.Item.Common);
			AndroidHost.ChooseMenu("action_scissor_mi");
			Assert.True(AndroidHost.Tap("Keep Inside Outline"));
			Outline((2, 2), (100, 2), (100, 198), (2, 198), (2, 2));
			var maple = Design.selectedView.Item;
			Assert.NotEqual("item.png", maple.ImageFileName);
			var cut = BitmapFactory.DecodeFile(System.IO.Path.Combine(InteractiveDesignActivity.ImageFolder, maple.ImageFileName));
			Assert.Equal(SkiaSharp.SKColors.Red, cut.SKBitmap.GetPixel(10, 25));
			Assert.Equal(0, cut.SKBitmap.GetPixel(40, 25).Alpha);
			Assert.True(Design.bIsDirty);
		}

		class Near : System.Collections.Generic.IEqualityComparer<(float, float, float, float)>
		{
			public bool Equals((float, float, float, float) a, (float, float, float, float) b)
			{
				return Math.Abs(a.Item1 - b.Item1) < 0.5 && Math.Abs(a.Item2 - b.Item2) < 0.5 && Math.Abs(a.Item3 - b.Item3) < 0.5 && Math.Abs(a.Item4 - b.Item4) < 0.5;
			}
			public int GetHashCode((float, float, float, float) a) { return 0; }
		}

		[Fact]
		public void PatternPoints_TheOutlineClosesFromThreePointsAndCancelLeavesTheModeWithoutAChange()
		{
			StartWithYard();
			OpenDesign("Yard");
			Touch(Screen(250, 100));
			Assert.True(AndroidHost.Tap("Pattern"));
			AndroidHost.ChooseMenu("action_cancelpoint_mi");
			// with two points a tap on the first adds a point; taken back, the outline goes on
			Outline((120, 20), (280, 20), (120, 20));
			AndroidHost.ChooseMenu("action_cancelpoint_mi");
			Outline((280, 180), (120, 20));
			Assert.Equal("0,0;160,0;160,160", Item("Black-eyed Susan").Var2);

			// cancel: the points go, the object stays as it was, taps select again
			Touch(Screen(10, 100));
			Assert.True(AndroidHost.Tap("Pattern"));
			Outline((20, 20), (60, 20), (60, 60));
			AndroidHost.ChooseMenu("action_cancelpattern_mi");
			Assert.Equal("Cancel Pattern Operation", AndroidHost.Toasts.Last());
			Assert.False(Shows("[Cancel Pattern]"));
			Outline((20, 20));
			Assert.Equal(0f, Item("Red Maple").IsPattern);
			Assert.Null(Item("Red Maple").Var2);
			Assert.Equal("Red Maple", Design.selectedView.Item.Common);
			Assert.NotNull(AndroidHost.FindText("Delete"));

			// the scissor's other choice cuts away what lies inside the outline
			AndroidHost.ChooseMenu("action_scissor_mi");
			Assert.True(AndroidHost.Tap("Cut Away Inside Outline"));
			Outline((2, 2), (100, 2), (100, 198), (2, 198), (2, 2));
			var cut = BitmapFactory.DecodeFile(System.IO.Path.Combine(InteractiveDesignActivity.ImageFolder, Item("Red Maple").ImageFileName));
			Assert.Equal(0, cut.SKBitmap.GetPixel(10, 25).Alpha);
			Assert.Equal(SkiaSharp.SKColors.Blue, cut.SKBitmap.GetPixel(40, 25));
		}

		[Fact]
		public void J13_TheDesignSavesAsANameAndOpensAgainAndLeavingAsksToSave()
		{
			StartWithYard();
			OpenDesign("Yard");
			Drag(Screen(50, 100), Screen(50, 150));
			Assert.True(Design.bIsDirty);

			AndroidHost.ChooseMenu("action_save_mi");
			Assert.True(AndroidHost.SetText("Yard", "Front/Yard"));
			Assert.True(AndroidHost.Tap("Save As"));
			Assert.True(Shows("The name has an invalid character of: \"/\""));
			AndroidHost.Tap("OK");
			AndroidHost.ChooseMenu("action_save_mi");
			AndroidHost.SetText("Yard", "Front Yard");
			Assert.True(AndroidHost.Tap("Save As"));
			Assert.False(Design.bIsDirty);
			Assert.True(File.Exists(System.IO.Path.Combine(App.documentDir, "Front Yard.jpg")));
			Assert.Equal(50f, Read("Front Yard").Items.Single(i => i.Common == "Red Maple").Y, 1);
			Assert.Equal("Front Yard", MainActivity._legacybar.Title);

			// leaving with changes: Cancel stays, No leaves them unsaved
			Drag(Screen(50, 150), Screen(50, 190));
			AndroidHost.DropDown(0);
			Assert.True(Shows("Before Leaving Save"));
			Assert.True(AndroidHost.Tap("Cancel"));
			AndroidHost.DropDown(0);
			Assert.True(AndroidHost.Tap("No"));
			Assert.Contains("HomeViewFragment", AndroidHost.Describe());

			// opened again from the list, with its items; back with changes: Yes saves, then back to the list
			OpenDesign("Front Yard");
			Assert.Equal(new[] { "Red Maple", "Black-eyed Susan" }, Design.Model.Items.Select(i => i.Common));
			Assert.Equal(50f, Item("Red Maple").Y, 1);
			Drag(Screen(50, 150), Screen(50, 100));
			AndroidHost.Back();
			Assert.True(AndroidHost.Tap("Yes"));
			Assert.Equal(0f, Read("Front Yard").Items.Single(i => i.Common == "Red Maple").Y, 1);
			Assert.Contains("InteractiveDesignListActivity", AndroidHost.Describe());
		}

		[Fact]
		public void J13_TheDesignIsEmailedSharedAndPricedAndItsSettingsKept()
		{
			StartWithYard();
			OpenDesign("Yard");

			AndroidHost.ChooseMenu("action_sharedrawing_mi");
			Assert.True(AndroidHost.Tap("Email Design"));
			var mail = AndroidHost.Intents.Last();
			Assert.Contains("Landscape Design: Yard", AndroidHost.DescribeIntent(mail));
			var image = BitmapFactory.DecodeFile(AndroidHost.IntentFiles(mail).Single());
			Assert.Equal((400, 200), (image.Width, image.Height));
			AndroidHost.ChooseMenu("action_sharedrawing_mi");
			Assert.True(AndroidHost.Tap("Save Design To Gallery"));
			Assert.True(File.Exists(System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath, "Yard.jpg")));

			AndroidHost.ChooseMenu("action_shareintent_mi");
			var share = AndroidHost.Intents.Last();
			Assert.StartsWith("chooser \"Share Design\" -> action=android.intent.action.SEND type=image/jpeg", AndroidHost.DescribeIntent(share));
			Assert.NotNull(BitmapFactory.DecodeFile(AndroidHost.IntentFiles(share.GetParcelableExtra(Android.Content.Intent.ExtraIntent) as Android.Content.Intent).Single()));

			AndroidHost.ChooseMenu("action_instantproposal_mi");
			Assert.True(Shows("1 x Red Maple 2 in cal at $149.00 = $149.00"));
			Assert.True(Shows("1 x Black-eyed Susan 1 gal at $12.50 = $12.50"));
			Assert.True(Shows("Total: $161.50"));
			AndroidHost.Tap("OK");

			AndroidHost.ChooseMenu("action_designsettings_mi");
			Assert.True(AndroidHost.SetText("350", "420"));
			Assert.True(AndroidHost.Tap("OK"));
			Assert.Equal(420f, Design.fGalleryWidth);
			AndroidHost.DropDown(2);
			AndroidHost.ChooseMenu("action_new_mi");
			Assert.Equal(420f, Design.fGalleryWidth);
		}

		[Fact]
		public void SaveAndReopen_KeepsEveryDesignItemFieldThatIsSaved()
		{
			AppHost.Start();
			Directory.CreateDirectory(InteractiveDesignActivity.ImageFolder);
			File.Copy(Png("item.png", 50, 50), System.IO.Path.Combine(InteractiveDesignActivity.ImageFolder, "item.png"), true);
			var item = new DesignItem
			{
				ImageFileName = "item.png", Angle = 30, IsPattern = 1, IsHidden = 1, IsLocked = 1, PictureIndex = 4, Var1 = 5, Var2 = "0,0;10,0;10,10", ObjectID = 6,
				Spanish = "Ojo de poeta", Botanical = "Rudbeckia hirta", Common = "Black-eyed Susan", X = 11, Y = 12, Width = 13, Height = 14
			};
			var design = new InteractiveDesign { Name = "All" };
			design.Items.Add(item);
			design.Items.Add(new DesignItem { ImageFileName = "item.png", Common = "Plain", Width = 20, Height = 20 });
			Write(design, "All");

			OpenDesign("All");
			AndroidHost.ChooseMenu("action_save_mi");
			Assert.True(AndroidHost.Tap("Save"));
			var saved = typeof(DesignItem).GetProperties().Where(p => p.GetCustomAttributes(typeof(XmlAttributeAttribute), false).Length > 0).ToList();
			Assert.Equal(16, saved.Count);
			Assert.Equal(saved.Select(p => p.GetValue(item)), saved.Select(p => p.GetValue(Read("All").Items[0])));

			AndroidHost.DropDown(0);
			AndroidHost.DropDown(2);
			OpenDesign("All");
			Assert.Equal(2, Design.Model.Items.Count);
			Assert.Equal(saved.Select(p => p.GetValue(item)), saved.Select(p => p.GetValue(Design.Model.Items[0])));
		}
	}
}

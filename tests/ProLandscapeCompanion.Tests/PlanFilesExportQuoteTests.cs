/*
 * Drives the plan screen through the host's simulated taps, menus and dialogs to check .plcx files
 * (save, open, overwrite prompts, both XML formats), the share rows (JPEG, gallery PNG, DXF, PDF)
 * and the price quote (totals, row editors, email, server share, PDF). Each test starts with
 * OpenPlan, which restarts the app host, records the settings file and builds the database;
 * Dispose then restores the settings and removes the database and the vendor folder. Tool buttons
 * are found by drawable in the visible view trees, layers are drawn by screen taps, and Layers
 * flattens the plan's point lists into one string so that whole plans can be compared.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.Host;
using Android.Views;
using Android.Widget;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;

namespace ProLandscapeCompanion.Tests
{
	/// <summary>J22-J24: plan files, share and export, price quote - and the rules they rest on.</summary>
	public class PlanFilesExportQuoteTests : IDisposable
	{
		/// <summary>
		/// A fresh folder per test instance, so one run's outbox never holds another's mail; only
		/// the test that starts the vendor server passes it on, so Dispose deletes it only if it
		/// exists.
		/// </summary>
		readonly string vendorDir = Path.Combine(Path.GetTempPath(), "plan-vendor-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Settings file bytes captured in OpenPlan before the test changes anything; null means
		/// there was no file, and Dispose then deletes the one the test wrote.
		/// </summary>
		byte[] settings;

		/// <summary>Leaves the shared data folder as it was: no database, the settings before the test.</summary>
		public void Dispose()
		{
			if (Directory.Exists(vendorDir)) Directory.Delete(vendorDir, true);
			// File.Delete does not throw when the file is missing, so this also covers tests that
			// never opened the plan.
			File.Delete(Path.Combine(App.appdataDir, App.DBFile));
			if (settings != null) File.WriteAllBytes(AppSettings.FileName, settings); else File.Delete(AppSettings.FileName);
			// Reloads the in-memory settings from the restored file, so scales, prices or versions
			// set by a test do not carry into the next.
			App.Settings = new AppSettings();
			App.Settings.Read();
		}

		/// <summary>The plan screen of a fresh install with the mobile database in place, the help alert closed.</summary>
		PlanViewFragment OpenPlan(bool trial = false)
		{
			MainActivity.planView = null;   // a new process starts without the last test's plan
			AppHost.Start();
			// Read after the host has started but before the test writes any setting, so Dispose
			// puts back exactly this state.
			settings = File.Exists(AppSettings.FileName) ? File.ReadAllBytes(AppSettings.FileName) : null;
			VendorServer.Server.BuildDatabase(Path.Combine(App.appdataDir, App.DBFile));
			Assert.True(AndroidHost.DropDown(3));
			AndroidHost.Tap("OK");
			// Set after the screen opens, so the flag governs the tools used later; J22 uses it to
			// see Save refused.
			App.bIsInTrial = trial;
			return MainActivity.planView;
		}

		/// <summary>
		/// Pre-order walk: the view itself, then every descendant depth first.
		/// </summary>
		static IEnumerable<View> Tree(View v)
		{
			yield return v;
			if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) foreach (var c in Tree(g.GetChildAt(i))) yield return c;
		}

		/// <summary>Taps the plan's tool button showing this drawable.</summary>
		static void Tool(int drawable)
		{
			// Searches every visible window, popups included, and skips hidden copies of the same
			// image; First throws when no shown button matches, which fails the test.
			AndroidHost.TapView(AndroidHost.VisibleWindows().SelectMany(w => Tree(w.WindowView)).OfType<ImageView>().First(i => i.ImageResource == drawable && i.IsShown));
			// Lets the tool's handler and any dialog it opens run before the next step.
			AndroidHost.Pump(600, 10000);
		}

		/// <summary>Selects a layer tool, taps its points on the screen, deselects it.</summary>
		static void Draw(int tool, params (int x, int y)[] taps)
		{
			// The first tap selects the layer tool and the second, after the points, deselects it,
			// so each Draw starts and ends with no tool selected.
			Tool(tool);
			foreach (var t in taps) AndroidHost.Touch(t.x, t.y);
			Tool(tool);
		}

		static void DrawAllLayers()
		{
			// Each layer gets at least two points; the edging run is three points 120 units apart
			// in a straight line, 240 units in all.
			Draw(Resource.Drawable.propertyline, (900, 300), (1500, 300), (1500, 900));
			Draw(Resource.Drawable.houseline, (1000, 400), (1200, 400), (1200, 500));
			Draw(Resource.Drawable.pavingline, (1000, 700), (1100, 700), (1100, 800));
			Draw(Resource.Drawable.edgingline, (1000, 1000), (1120, 1000), (1240, 1000));
			Draw(Resource.Drawable.plant, (1300, 600), (1400, 600));
		}

		static string Layers(PlanViewFragment p)
		{
			// "-" marks a null list, so a layer that was never drawn reads differently from an
			// empty one, which joins to "".
			string S(List<Android.Graphics.Point> l) => l == null ? "-" : string.Join("|", l.Select(q => q.X + "," + q.Y));
			// Plant names and types come after the five point layers, so the first five " / "
			// parts are the drawable layers.
			return string.Join(" / ", S(p.propertyPoints), S(p.housePoints), S(p.paverPoints), S(p.edgingPoints), S(p.plantArray?.Points),
				string.Join("|", p.plantArray?.Name ?? new List<string>()), string.Join("|", p.plantArray?.Type ?? new List<int>()));
		}

		static void TapTopOf(View v)
		{
			var loc = new int[2];
			v.GetLocationOnScreen(loc);
			// Touches 20 px below the top edge, centred across, for tall views whose middle may be
			// off the screen.
			AndroidHost.Touch(loc[0] + v.Width / 2, loc[1] + 20);
		}

		/// <summary>The price quote button; the dialog comes after a delay and a worker thread.</summary>
		static void Quote()
		{
			Tool(Resource.Drawable.estimate2);
			// The dialog opens after a delay and a worker thread, so a single pump is not enough.
			PumpUntil(() => AndroidHost.VisibleWindows().Any(w => w.WindowTitle?.Contains("Price Quote") == true));
		}

		/// <summary>
		/// Reads the newest intent under the list's own lock; Last throws when nothing was sent,
		/// which fails the test.
		/// </summary>
		static Intent LastIntent() { lock (AndroidHost.Intents) return AndroidHost.Intents.Last(); }

		static void PumpUntil(Func<bool> done)
		{
			// At most 60 rounds of pumping; the final assert carries the screen description, so a
			// timeout shows what was visible.
			for (int i = 0; i < 60 && !done(); i++) AndroidHost.Pump(500, 1000);
			Assert.True(done(), AndroidHost.Describe());
		}

		[Fact]
		public void J22_SaveOpenNewDeleteAndSaveBeforeLeavingWriteAndReadPlcxFiles()
		{
			var plan = OpenPlan(trial: true);
			Tool(Resource.Drawable.save);
			Assert.Contains("only available after purchasing", AndroidHost.Describe());
			// Back closes the purchase message before trial mode is switched off.
			AndroidHost.Back();
			App.bIsInTrial = false;

			DrawAllLayers();
			string drawn = Layers(plan);
			// Only the five point layers are checked; none may be null after DrawAllLayers.
			Assert.DoesNotContain("-", drawn.Split(" / ").Take(5));
			Tool(Resource.Drawable.save);
			Assert.DoesNotContain("[Save Plan]", AndroidHost.Describe());   // no file yet: only Save Plan As
			Assert.True(AndroidHost.SetText("Plan Name", "Patio"));
			Assert.True(AndroidHost.Tap("Save Plan As"));
			string file = Path.Combine(App.documentDir, "Patio.plcx");
			Assert.True(File.Exists(file));
			Assert.Equal("Patio", plan.Title);

			Tool(Resource.Drawable.open);
			Assert.True(AndroidHost.Tap("Start a New Plan"));
			Assert.True(AndroidHost.Tap("Yes"));
			// A new plan resets the title, clears the property layer to null and empties the plant
			// list.
			Assert.Equal(("untitled", null, 0), (plan.Title, plan.propertyPoints, plan.plantArray.Points.Count));

			Tool(Resource.Drawable.open);
			Assert.True(AndroidHost.Tap("Patio.plcx"));
			// Reopening must give the same layer string as drawn, so every layer survives the
			// round trip.
			Assert.Equal(drawn, Layers(plan));
			Assert.Equal("Patio", plan.Title);

			// the next Save writes the same file again (not "Patio.plcx.plcx")
			Tool(Resource.Drawable.save);
			Assert.True(AndroidHost.Tap("Save Plan"));
			Assert.Equal(new[] { "Patio.plcx" }, Directory.GetFiles(App.documentDir, "*.plcx").Select(Path.GetFileName));

			Tool(Resource.Drawable.open);
			// Delete Plan asks for the file next; tapping its name removes it.
			Assert.True(AndroidHost.Tap("Delete Plan"));
			Assert.True(AndroidHost.Tap("Patio.plcx"));
			Assert.False(File.Exists(file));

			// leaving a changed plan asks to save it first
			Tool(Resource.Drawable.plant);   // a layer with objects opens in edit mode
			Assert.True(AndroidHost.Tap("Draw Mode"));
			AndroidHost.Touch(1300, 800);
			// The third plant marks the plan as changed even though the file was deleted.
			Assert.True(plan.bIsDirty);
			AndroidHost.DropDown(0);
			Assert.Contains("Before Leaving Save?", AndroidHost.Describe());
			// The name field is found by its current text, the plan's title.
			Assert.True(AndroidHost.SetText("Patio", "Yard"));
			Assert.True(AndroidHost.Tap("Save Plan As"));
			// Two plants from DrawAllLayers plus the one just drawn make three '|'-joined names;
			// this save writes symbolNames as an element, not an attribute.
			Assert.Equal(3, XDocument.Load(Path.Combine(App.documentDir, "Yard.plcx")).Root.Element("symbolNames").Value.Split('|').Length);
			Assert.False(plan.bIsDirty);
		}

		[Fact]
		public void SavingUnderAnExistingNameOverwritesOnlyOnYes()
		{
			var plan = OpenPlan();
			Draw(Resource.Drawable.plant, (1300, 600));
			var file = WriteOldPlan("Patio");
			var old = File.ReadAllText(file);
			Tool(Resource.Drawable.save);
			Assert.True(AndroidHost.SetText("Plan Name", "Patio"));
			Assert.True(AndroidHost.Tap("Save Plan As"));
			// Cancel on the overwrite prompt leaves the old file byte for byte.
			Assert.True(AndroidHost.Tap("Cancel"));
			Assert.Equal(old, File.ReadAllText(file));
			Assert.True(AndroidHost.Tap("Save Plan As"));   // the save dialog still shows
			Assert.True(AndroidHost.Tap("Yes"));
			// After Yes the file holds the one drawn plant, type "1", instead of the old file's
			// "1|2|3".
			Assert.Equal(("Patio", "1"), (plan.Title, XDocument.Load(file).Root.Element("symbolTypes")?.Value));
			Assert.DoesNotContain("[Save Plan As]", AndroidHost.Describe());

			// Save Plan under another plan's name asks too
			var lawn = WriteOldPlan("Lawn");
			var lawnText = File.ReadAllText(lawn);
			Tool(Resource.Drawable.save);
			Assert.True(AndroidHost.SetText("Patio", "Lawn"));
			Assert.True(AndroidHost.Tap("Save Plan"));
			Assert.Contains("Plan Name 'Lawn' Already Exists", AndroidHost.Describe());
			Assert.True(AndroidHost.Tap("Cancel"));
			Assert.Equal(lawnText, File.ReadAllText(lawn));
		}

		[Fact]
		public void J23_ShareRowsWriteValidFilesAndHandThemToTheHost()
		{
			var plan = OpenPlan();
			Draw(Resource.Drawable.propertyline, (900, 300), (1500, 300), (1500, 900));
			Draw(Resource.Drawable.plant, (1300, 600));
			// Written directly and titled by hand, so the share rows take their names from "Yard".
			plan.SavePlanXml(Path.Combine(App.documentDir, "Yard.plcx"));
			plan.Title = "Yard";

			string Row(string text)
			{
				// Each row reopens the share menu and returns the last file attached to the newest
				// intent, or null.
				Tool(Resource.Drawable.share);
				Assert.True(AndroidHost.Tap(text));
				return AndroidHost.IntentFiles(LastIntent()).LastOrDefault();
			}
			string jpg = Row("Email Image of Plan");
			Assert.Equal(Intent.ActionSend, LastIntent().Action);
			Assert.Equal("Yard.jpg", Path.GetFileName(jpg));
			Assert.NotNull(Android.Graphics.BitmapFactory.DecodeFile(jpg));
			Assert.Equal(Path.Combine(App.documentDir, "Yard.plcx"), Row("Email Contractor Plan File"));

			Row("Save Image of Plan to Gallery");
			var png = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim).AbsolutePath, "Plans", "Yard.png");
			Assert.NotNull(Android.Graphics.BitmapFactory.DecodeFile(png));
			lock (AndroidHost.Broadcasts) Assert.Contains(AndroidHost.Broadcasts, b => b.Action == Intent.ActionMediaScannerScanFile && b.Data.Path == png);
			// more saves number the copies; a deleted copy's number does not make the next save overwrite another
			Row("Save Image of Plan to Gallery");
			Row("Save Image of Plan to Gallery");
			File.Delete(png.Replace("Yard", "Yard1"));
			Row("Save Image of Plan to Gallery");
			Assert.Equal(new[] { "Yard.png", "Yard2.png", "Yard3.png" }, Directory.GetFiles(Path.GetDirectoryName(png), "*.png").Select(Path.GetFileName).OrderBy(n => n));

			string dxf = Row("Email Plan File as DXF");
			Assert.Equal(Path.Combine(App.documentDir, "Yard.dxf"), dxf);
			// Deleted so that the next row must write the DXF itself; that row's return value is
			// not used.
			File.Delete(dxf);
			Row("Save Plan File As DXF in Documents");
			var pairs = DxfPairs(dxf);
			Assert.Equal(("0", "EOF"), pairs.Last());
			Assert.Contains(("8", "propertyline"), pairs);

			string pdf = Row("Email Plan as PDF");
			Assert.Equal(Path.Combine(App.documentDir, "Yard.pdf"), pdf);
			File.Delete(pdf);
			Assert.Equal(pdf, Row("Save Plan As PDF in Documents"));
			Assert.Equal(Intent.ActionView, LastIntent().Action);
			// ActionView opens the saved PDF; it must be one page.
			Assert.Equal(1, new iTextSharp.text.pdf.PdfReader(pdf).NumberOfPages);
		}

		[Fact]
		public void J24_PriceQuoteRowsCountsEmailShareAndPdf()
		{
			var plan = OpenPlan();
			Draw(Resource.Drawable.plant, (1300, 600), (1400, 600));
			Draw(Resource.Drawable.edgingline, (1000, 1000), (1120, 1000), (1240, 1000));
			Tool(Resource.Drawable.plant);
			Quote();
			string screen = AndroidHost.Describe();
			Assert.Contains("Apple Serviceberry", screen);
			// Two plants at 89.00 make 178.00, and the 240-unit edging run quotes as 20' at 0.50,
			// which is 10.00; the total is 188.00.
			Assert.Contains("2 - " + string.Format("{0:C}", 89.0) + " 6-8 ft", screen);
			Assert.Contains("20' @ " + string.Format("{0:C}", 0.5) + " linear foot", screen);
			Assert.Contains("Total: " + string.Format("{0:C}", 178 + 10.0), screen);

			Assert.True(AndroidHost.Tap("Apple Serviceberry"));
			// The count row opens an editor where the plan's plant count can be changed.
			TapTopOf(AndroidHost.FindText("2"));   // the count, a tall text whose top shows
			Assert.True(AndroidHost.SetText("1", "3"));
			Assert.True(AndroidHost.Tap("OK"));
			// Changing the count adds a plant to the plan itself, not only to the quote.
			Assert.Equal(3, plan.plantArray.Name.Count(n => n == "Apple Serviceberry"));
			// 3 × 89 = 267, plus the 10.00 of edging.
			Assert.Contains("Total: " + string.Format("{0:C}", 267 + 10.0), AndroidHost.Describe());
			Assert.NotNull(AndroidHost.FindText(string.Format("{0:C}", 267.0)));   // the row's line total

			Assert.True(AndroidHost.Tap("Email"));
			// The Email button sends a chooser; the mail intent sits inside its ExtraIntent.
			var mail = (Intent)LastIntent().GetParcelableExtra(Intent.ExtraIntent);
			Assert.Contains("Total: " + string.Format("{0:C}", 277.0) + "\n\n3 Serviceberry " + string.Format("{0:C}", 89.0) + " 6-8 ft", mail.GetStringExtra(Intent.ExtraText));

			// with no server the send fails: the error shows and the progress dialog goes
			Quote();
			Assert.True(AndroidHost.Tap("Share"));
			PumpUntil(() => AndroidHost.Describe().Contains("An error occurred while sending this email."));
			// A failed send must also close the progress dialog.
			Assert.DoesNotContain("Sending data...", AndroidHost.Describe());
			AndroidHost.Tap("OK");
			AndroidHost.Tap("Exit");

			// The share runs while the server is up; disposing the server's handle ends the block.
			using (Task.Run(() => VendorServer.Server.StartAsync(vendorDir)).Result)
			{
				Quote();
				Assert.True(AndroidHost.Tap("Share"));
				PumpUntil(() => AndroidHost.Describe().Contains("This email was sent successfully."));
			}
			// The first message in the outbox holds the quote text and its image.
			Assert.Contains("Total: " + string.Format("{0:C}", 277.0) + "\n\n3 Serviceberry", File.ReadAllText(Path.Combine(vendorDir, "outbox", "mail-1.txt")));
			Assert.True(File.Exists(Path.Combine(vendorDir, "outbox", "mail-1.png")));
			AndroidHost.Tap("OK");

			Quote();
			Assert.True(AndroidHost.Tap("PDF"));
			// The plan was never named, so the PDF takes the default title.
			var pdf = Path.Combine(App.documentDir, "untitled.pdf");
			var reader = new iTextSharp.text.pdf.PdfReader(pdf);
			Assert.Equal(1, reader.NumberOfPages);
			// Latin-1 keeps every byte of the raw page stream, so PDF string literals can be
			// matched as text.
			string text = System.Text.Encoding.Latin1.GetString(reader.GetPageContent(1));
			string edging = "20' @ " + string.Format("{0:C}", 0.5) + " linear foot", edgingTotal = string.Format("{0:C}", 10.0);
			// Each line is padded so that text plus total fill 80 characters: the edging text is
			// padded to 80 minus the length of "10.00" in currency, then the total follows, inside
			// PDF parentheses.
			Assert.Contains("(" + edging.PadRight(80 - edgingTotal.Length) + edgingTotal + ")", text);   // padded as the plant lines are
			Assert.Contains("(Quote Total " + string.Format("{0:C}", 277.0) + ")", text);
			Assert.Equal(pdf, AndroidHost.IntentFiles(LastIntent()).Single());
		}

		// An old-format plan (attributes): two property shapes split by (-1,-1), a house, a paver area, an edging run, plants of types 1-3.
		const string Layered = "240,120|480,120|480,360|-1,-1|600,120|720,120|720,240 / 300,200|400,200|400,300 / 500,400|600,400|600,500 / 240,600|360,600|480,600 / 300,300|400,300|500,300";
		const string Plants = "Apple Serviceberry|Bigleaf Hydrangea|Black-eyed Susan";

		/// <summary>
		/// All layers go into attributes with Version 3.0; the property argument lets a test swap
		/// in a malformed point string.
		/// </summary>
		static string WriteOldPlan(string name, string property = null)
		{
			var l = Layered.Split(" / ");
			var file = Path.Combine(App.documentDir, name + ".plcx");
			new XElement("Plan", new XAttribute("Title", name), new XAttribute("Scale", "1/16"), new XAttribute("CloseShape", "0"), new XAttribute("Version", "3.0"),
				new XAttribute("propertyPoints", property ?? l[0]), new XAttribute("buildingPoints", l[1]), new XAttribute("paverPoints", l[2]),
				new XAttribute("edgingPoints", l[3]), new XAttribute("symbolPoints", l[4]), new XAttribute("symbolNames", Plants),
				new XAttribute("symbolTypes", "1|2|3"), new XAttribute("symbolIDs", "1|4|6"), new XAttribute("symbolColors", "1|1|1")).Save(file);
			return file;
		}

		[Fact]
		public void PlcxRoundTripsInBothFormatsAndPointStringsParseOrRefuse()
		{
			var plan = OpenPlan();
			// Reopened plans must read back the five layers, then the names and types 1|2|3.
			string layers = Layered + " / " + Plants + " / 1|2|3";
			plan.OpenPlanXml(WriteOldPlan("Old"));
			Assert.Equal(("Old", layers), (plan.Title, Layers(plan)));

			foreach (var (version, elements) in new[] { ("24.0.1", true), ("22.1", false) })
			{
				// The stored companion version picks the save format: "24.0.1" writes elements
				// with Version 3.1, "22.1" writes attributes with 3.0; both must reopen the same.
				App.Settings.CompanionVersion = version;
				App.Settings.Write();
				var file = Path.Combine(App.documentDir, "Copy.plcx");
				plan.SavePlanXml(file);
				var root = XDocument.Load(file).Root;
				Assert.Equal(elements ? "3.1" : "3.0", elements ? root.Element("Version").Value : root.Attribute("Version").Value);
				Assert.Equal(Layered.Split(" / ")[0], elements ? root.Element("propertyPoints").Value : root.Attribute("propertyPoints").Value);
				plan.OpenPlanXml(file);
				// The title after opening is "Copy", the file's name, not "Old".
				Assert.Equal(("Copy", layers), (plan.Title, Layers(plan)));
			}

			// a plan without some layers leaves none of the last plan's on the canvas
			var only = XDocument.Load(WriteOldPlan("Boundary"));
			foreach (var a in new[] { "buildingPoints", "paverPoints", "edgingPoints", "symbolPoints", "symbolNames", "symbolTypes", "symbolIDs", "symbolColors" })
				only.Root.Attribute(a).Value = "";
			only.Save(Path.Combine(App.documentDir, "Boundary.plcx"));
			plan.OpenPlanXml(Path.Combine(App.documentDir, "Boundary.plcx"));
			// Empty point attributes open as null layers ("-") and empty names and types as "", so
			// nothing of the layered plan stays.
			Assert.Equal(Layered.Split(" / ")[0] + " / - / - / - /  /  / ", Layers(plan));

			// One pair lacks a y value and one has a non-number; each must be refused.
			foreach (var bad in new[] { "240,120|480", "240,120|x,5" })
			{
				plan.OpenPlanXml(WriteOldPlan("Bad", bad));
				Assert.StartsWith("Couldn't open plan", AndroidHost.Toasts.Last());
				// A refused file leaves the plan that was open before, title included.
				Assert.Equal("Boundary", plan.Title);
			}
		}

		[Fact]
		public void QuoteTotalsAddEdgingByScaleAndTheRowEditorsChangePriceSizeAndEdgingPrice()
		{
			var plan = OpenPlan();
			Draw(Resource.Drawable.plant, (1300, 600));
			Draw(Resource.Drawable.edgingline, (1000, 1000), (1120, 1000), (1240, 1000));   // 240 plan units
			Tool(Resource.Drawable.plant);
			string C(double v) => string.Format("{0:C}", v);
			// The 240-unit run measures 10, 20, 40 and 80 feet at scales 1 to 4; e.g. scale 3
			// quotes 40' × 0.50 = 20.00, so the total is 109.00.
			foreach (var (scale, feet) in new[] { (1, 10.0), (2, 20.0), (3, 40.0), (4, 80.0) })
			{
				(App.Settings.Scale1, App.Settings.Scale2, App.Settings.Scale3, App.Settings.Scale4) = (scale == 1, scale == 2, scale == 3, scale == 4);
				App.Settings.Write();
				Quote();
				Assert.Contains(feet + "' @ " + C(0.5) + " linear foot", AndroidHost.Describe());
				Assert.Contains("Total: " + C(89 + feet * 0.5), AndroidHost.Describe());
				Assert.True(AndroidHost.Tap("Exit"));
			}

			// at 1/64 (80'): a long press on a row opens its editors
			Quote();
			void Edit(string row, string choice, string old, string value)
			{
				// A long press on the row opens its menu of editors.
				Assert.True(AndroidHost.TapView(AndroidHost.FindText(row), 600));
				AndroidHost.Pump();
				AndroidHost.TapView(AndroidHost.FindViewsByText(AndroidHost.VisibleWindows().Last().WindowView, choice).Last());   // the row, not the title
				AndroidHost.Pump(600, 10000);
				// The editor's field is found by its current value.
				Assert.True(AndroidHost.SetText(old, value));
				Assert.True(AndroidHost.Tap("Change"));
			}
			Edit("Apple Serviceberry", "Edit Price", "89.00", "100");
			// Price 100 plus 80' × 0.50 = 40.
			Assert.Contains("Total: " + C(100 + 40), AndroidHost.Describe());
			Edit("Apple Serviceberry", "Edit Size", "6-8 ft", "10 ft");
			var item = new ObjectsDataItem();
			ObjectFinder.Instance.GetObjectData(item, 1, "");
			// The new price and size are written back to object 1 in the catalogue, not only shown
			// in the quote.
			Assert.Equal(("100", "10 ft"), (item.Price, item.Size));
			Edit("Edging", "Edit Edging Price", "0.50", "1");
			Assert.Equal("1", App.Settings.EdgingPrice);
			// At 1.00 a foot the 80' run costs 80, so the total is 180.
			Assert.Contains("Total: " + C(100 + 80), AndroidHost.Describe());
		}

		[Fact]
		public void AnEmptyCataloguePriceQuotesAsZero()
		{
			OpenPlan();
			// Blanks object 1's price in the catalogue.
			ObjectFinder.Instance.EditPrice(1, "", "");
			Draw(Resource.Drawable.plant, (1300, 600), (1400, 600));
			Tool(Resource.Drawable.plant);
			Quote();
			string zero = string.Format("{0:C}", 0.0);
			Assert.Contains("2 - " + zero + " 6-8 ft", AndroidHost.Describe());
			Assert.True(AndroidHost.Tap("Apple Serviceberry"));
			// The row editor's header shows name, price and size, with the blank price read as
			// zero.
			Assert.NotNull(AndroidHost.FindText("Apple Serviceberry\n" + zero + " 6-8 ft"));
			AndroidHost.Back();
			Assert.True(AndroidHost.Tap("Email"));
			var mail = (Intent)LastIntent().GetParcelableExtra(Intent.ExtraIntent);
			Assert.Contains("2 Serviceberry " + zero + " 6-8 ft - " + zero, mail.GetStringExtra(Intent.ExtraText));
		}

		[Fact]
		public void TheEdgingRowEditorStartsFromTheLengthAndTheEmailTakesTheEditedLength()
		{
			OpenPlan();
			Draw(Resource.Drawable.plant, (1300, 600));
			Draw(Resource.Drawable.edgingline, (1000, 1000), (1120, 1000), (1240, 1000));   // 20'
			Tool(Resource.Drawable.plant);
			Quote();
			Assert.True(AndroidHost.Tap("Edging"));
			TapTopOf(AndroidHost.FindText("20"));
			Assert.True(AndroidHost.SetText("20", "25"));
			Assert.True(AndroidHost.Tap("OK"));
			// 25' × 0.50 = 12.50, plus the 89.00 plant.
			Assert.Contains("Total: " + string.Format("{0:C}", 89 + 12.5), AndroidHost.Describe());
			Assert.True(AndroidHost.Tap("Email"));
			var mail = (Intent)LastIntent().GetParcelableExtra(Intent.ExtraIntent);
			// The email uses the edited length, 25, with the price written as plain 0.50.
			Assert.Contains("Edging: 25 @ 0.50 linear foot", mail.GetStringExtra(Intent.ExtraText));
		}

		[Fact]
		public void TheDefaultEdgingPriceReadsInTheDevicesNumberFormat()
		{
			var culture = CultureInfo.CurrentCulture;
			// Both are set so threads started later also format with de-DE.
			CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
			try
			{
				OpenPlan();
				ObjectFinder.Instance.EditPrice(1, "", "89,00");   // prices are kept in the device's format, as the price editor writes them
				Draw(Resource.Drawable.plant, (1300, 600));
				Draw(Resource.Drawable.edgingline, (1000, 1000), (1120, 1000), (1240, 1000));   // 20'
				Tool(Resource.Drawable.plant);
				Quote();
				Assert.Contains("20' @ 0,50 € linear foot", AndroidHost.Describe());
				// The 0.50 default edging price read in German format: 20' × 0.50 = 10, plus 89
				// gives 99,00 €.
				Assert.Contains("Total: 99,00 €", AndroidHost.Describe());
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
				// Restores the default thread culture for later tests.
				CultureInfo.DefaultThreadCurrentCulture = null;
			}
		}

		[Fact]
		public void DxfHoldsOneEntityPerShapeOnItsLayer()
		{
			var plan = OpenPlan();
			plan.OpenPlanXml(WriteOldPlan("Layers"));
			var file = Path.Combine(App.documentDir, "Layers.dxf");
			// The layered plan is opened first, so the DXF holds every layer of the old-format
			// file.
			plan.SavePlanDXF(file);
			var pairs = DxfPairs(file);
			int start = pairs.IndexOf(("2", "ENTITIES"));
			var entities = new List<(string type, string layer, List<(string, string)> data)>();
			// Inside ENTITIES, code 0 starts an entity, code 8 names its layer, and every other
			// pair is its data.
			foreach (var p in pairs.Skip(start + 1).TakeWhile(p => p != ("0", "ENDSEC")))
				if (p.code == "0") entities.Add((p.value, null, new List<(string, string)>()));
				else if (p.code == "8") entities[^1] = (entities[^1].type, p.value, entities[^1].data);
				else entities[^1].data.Add(p);
			// Gathers the x codes and their matching y codes (code + 10, e.g. 10 and 20) in file
			// order.
			string Xy(List<(string code, string value)> d, string x) => string.Join("|", d.Where(q => q.code == x || q.code == (int.Parse(x) + 10).ToString()).Select(q => q.value));
			// The (-1,-1) separator splits the property into two polylines; the three plants
			// become three circles.
			Assert.Equal(new[] { "LWPOLYLINE propertyline", "LWPOLYLINE propertyline", "LWPOLYLINE house", "LWPOLYLINE paver", "SPLINE edging", "CIRCLE plant", "CIRCLE plant", "CIRCLE plant" },
				entities.Select(e => e.type + " " + e.layer));
			// Y values are negated, and the first shape's vertices end with its first point again.
			Assert.Equal("240.0|-120.0|480.0|-120.0|480.0|-360.0|240.0|-120.0", Xy(entities[0].data, "10"));
			// Group 73 of the spline is its control point count, the three points of the edging
			// run.
			Assert.Equal("3", entities[4].data.First(q => q.Item1 == "73").Item2);
			// The three circles' radii, in the order of the plants of types 1, 2 and 3.
			Assert.Equal(new[] { "48.0", "24.0", "12.0" }, entities.Skip(5).Select(e => e.data.First(q => q.Item1 == "40").Item2));
			// The first circle is centred on the first plant point, y negated.
			Assert.Equal("300.0|-300.0", Xy(entities[5].data, "10"));
		}

		static List<(string code, string value)> DxfPairs(string file)
		{
			var lines = File.ReadAllLines(file);
			// A DXF file alternates code and value lines, so an odd count fails here.
			Assert.Equal(0, lines.Length % 2);
			// Codes are trimmed because they may be written with padding; values are kept as they
			// are.
			return Enumerable.Range(0, lines.Length / 2).Select(i => (lines[2 * i].Trim(), lines[2 * i + 1])).ToList();
		}
	}
}

/*
 * Each test drives the app through the Android host: it picks a drop-down entry, chooses menu
 * items, taps text and then checks the intents the host recorded, the files on disk and the text
 * on screen. The Screen, Text and Shows helpers come from NavigationAndAccountTests through the
 * static import, so both test classes read the UI the same way. Delete mode is entered with a menu
 * item and an OK on its notice, after which the next tapped row asks for deletion instead of
 * opening. The presentation tests seed their files through Presentations, while J9 seeds the
 * designs folder with serialized designs.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Android.Content;
using Android.Host;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;
using static ProLandscapeCompanion.Tests.NavigationAndAccountTests;

namespace ProLandscapeCompanion.Tests
{
	/// <summary>J8, J9: the presentation and design lists, their delete mode and the Dropbox hand-off.</summary>
	public class ListsTests
	{
		/// <summary>
		/// Empties the presentation folder first, so the rows seen come only from these names. It
		/// then writes each file with its own name as content and returns the full paths in the
		/// order given, so files[0] is the first name passed.
		/// </summary>
		static string[] Presentations(params string[] names)
		{
			foreach (var f in Directory.GetFiles(App.presentationDir)) File.Delete(f);
			foreach (var n in names) File.WriteAllText(Path.Combine(App.presentationDir, n), n);
			return names.Select(n => Path.Combine(App.presentationDir, n)).ToArray();
		}

		/// <summary>
		/// The newest recorded intent aimed at the Dropbox package; Last throws when none was sent,
		/// which fails the test.
		/// </summary>
		static Intent Dropbox { get { return AndroidHost.Intents.Last(i => i.Package == "com.dropbox.android"); } }

		[Fact]
		public void J8_PresentationsAreListedOpenedDeletedInDeleteModeAndSentToDropbox()
		{
			AppHost.Start();
			// notes.txt is written but expected to stay off the list, while the pdf, mp4 and jpg
			// files appear with their kind in brackets.
			var files = Presentations("Brochure.pdf", "Tour.mp4", "Yard.jpg", "notes.txt");
			AndroidHost.DropDown(1);
			foreach (var row in new[] { "Brochure  (PDF)", "Tour  (Movie)", "Yard  (ImageGallery)" }) Assert.True(Shows(row));
			Assert.False(Shows("notes"));

			Assert.True(AndroidHost.Tap("Brochure  (PDF)"));
			// The tap on the PDF row is the last recorded intent, a view of that file with the PDF
			// MIME type.
			var view = AndroidHost.Intents.Last();
			Assert.Equal(Intent.ActionView, view.Action);
			Assert.Equal("application/pdf", view.Type);
			Assert.Equal(files[0], AndroidHost.IntentFiles(view).Single());

			// Entering delete mode also sends the listed files in one send-multiple intent: the
			// first three paths in order, without notes.txt.
			AndroidHost.ChooseMenu("action_deletemode2_mi");
			Assert.Equal(Intent.ActionSendMultiple, Dropbox.Action);
			Assert.Equal(files.Take(3), AndroidHost.IntentFiles(Dropbox));

			AndroidHost.ChooseMenu("action_delete2_mi");
			Assert.True(AndroidHost.Tap("OK"));
			Assert.True(AndroidHost.Tap("Yard  (ImageGallery)"));
			Assert.True(AndroidHost.Tap("Delete"));
			Assert.False(File.Exists(files[2]));
			Assert.False(Shows("Yard"));
		}

		[Fact]
		public void J9_DesignsAreListedOpenedCreatedDeletedInDeleteModeAndSentToDropbox()
		{
			AppHost.Start();
			// Removes designs left by other tests, so only the two written below are listed and
			// handed off.
			foreach (var f in Directory.GetFiles(App.documentDir, "*" + InteractiveDesign.Extension)) File.Delete(f);
			string front = Path.Combine(App.documentDir, "Front Yard.plcs"), patio = Path.Combine(App.documentDir, "Patio.plcs");
			// Each design file holds a serialized InteractiveDesign whose Name is the file name
			// without its extension.
			foreach (var f in new[] { front, patio })
				using (var s = File.Create(f)) new XmlSerializer(typeof(InteractiveDesign)).Serialize(s, new InteractiveDesign { Name = Path.GetFileNameWithoutExtension(f) });
			AndroidHost.DropDown(2);
			Assert.True(Shows("Front Yard"));
			// The loading message must be gone, so the list has finished reading the folder.
			Assert.DoesNotContain("Finding existing designs", Text);

			AndroidHost.ChooseMenu("action_deletemode_mi");
			Assert.Equal(new[] { front, patio }, AndroidHost.IntentFiles(Dropbox));

			AndroidHost.ChooseMenu("action_delete_mi");
			Assert.Contains("Design List Is In Delete Mode", Text);
			Assert.True(AndroidHost.Tap("OK"));
			Assert.True(AndroidHost.Tap("Patio"));
			Assert.True(AndroidHost.Tap("Delete"));
			Assert.False(File.Exists(patio));

			Assert.True(AndroidHost.Tap("Front Yard"));
			var design = Assert.IsType<InteractiveDesignActivity>(Screen);
			Assert.Equal(front, design.Model.FileName);
			Assert.Equal("Front Yard", design.Model.Name);

			// Leaving the list and coming back returns to the design list before a new design is
			// started.
			AndroidHost.DropDown(0);
			AndroidHost.DropDown(2);
			AndroidHost.ChooseMenu("action_new_mi");
			// A new design has an empty FileName until it is saved under a name.
			Assert.Equal("", Assert.IsType<InteractiveDesignActivity>(Screen).Model.FileName);
			AndroidHost.ChooseMenu("action_save_mi");
			// Saves under the name of the file just deleted, so the list shows Patio again only if
			// the save wrote it.
			Assert.True(AndroidHost.SetText("Design Name", "Patio"));
			Assert.True(AndroidHost.Tap("Save As"));
			AndroidHost.Back();
			Assert.True(Shows("Patio"));   // back on the list, the design just saved is there
		}

		[Fact]
		public void DeleteModeTakesOnlyTheNextTapAndCancelKeepsTheFile()
		{
			AppHost.Start();
			var files = Presentations("Brochure.pdf");
			AndroidHost.DropDown(1);
			AndroidHost.ChooseMenu("action_delete2_mi");
			Assert.True(AndroidHost.Tap("OK"));
			Assert.True(AndroidHost.Tap("Brochure  (PDF)"));
			Assert.Contains("Permanently delete 'Brochure'?", Text);
			Assert.True(AndroidHost.Tap("Cancel"));
			Assert.True(File.Exists(files[0]));

			// Counts view intents before the second tap; exactly one more proves delete mode ended
			// after the cancelled tap and the row opens normally again.
			int opened = AndroidHost.Intents.Count(i => i.Action == Intent.ActionView);
			Assert.True(AndroidHost.Tap("Brochure  (PDF)"));
			Assert.Equal(opened + 1, AndroidHost.Intents.Count(i => i.Action == Intent.ActionView));
			Assert.True(File.Exists(files[0]));
		}
	}
}

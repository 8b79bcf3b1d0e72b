/*
 * Builds the model for each route in App's navigation map. Each controller's Load replaces Model
 * with a fresh object and returns ViewPerspective.Default. The list controllers read
 * App.presentationDir or App.documentDir, so App.InitFolders must have set those folders before
 * any list route loads. The design controller also reads a design file from App.documentDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MonoCross.Navigation;

namespace ProPresenter
{
	/// <summary>
	/// Controllers of the navigation map (App.OnAppLoad): each fills its model from the app's
	/// folders; MonoCross then shows the view registered for the model.
	/// </summary>
	public class HomeController : MXController<HomeInfo>
	{
		public override string Load(Dictionary<string, string> parameters)
		{
			Model = new HomeInfo();
			return ViewPerspective.Default;
		}
	}

	public class PresentationListController : MXController<PresentationList>
	{
		public override string Load(Dictionary<string, string> parameters)
		{
			Model = new PresentationList();
			foreach (string file in MonoCross.Utilities.MXDevice.File.GetFileNames(App.presentationDir).OrderBy(f => f))
			{
				// Lower-casing the extension lets ".PDF" or ".Mov" match too; for example
				// "Tour.MOV" becomes a Movie entry named "Tour".
				string ext = Path.GetExtension(file).ToLowerInvariant();
				// A file with any other extension hits the continue below and is left out of the
				// list.
				PresentionType type;
				if (ext == ".pdf") type = PresentionType.PDF;
				else if (ext == ".mp4" || ext == ".m4v" || ext == ".mov" || ext == ".3gp") type = PresentionType.Movie;
				else if (ext == ".jpg" || ext == ".jpeg" || ext == ".png") type = PresentionType.ImageGallery;
				else continue;
				Model.Items.Add(new Presentation { Name = Path.GetFileNameWithoutExtension(file), FileName = file, Type = type });
			}
			return ViewPerspective.Default;
		}
	}

	public class InteractiveDesignListController : MXController<InteractiveDesignList>
	{
		public override string Load(Dictionary<string, string> parameters)
		{
			Model = new InteractiveDesignList();
			Model.Files.AddRange(MonoCross.Utilities.MXDevice.File.GetFileNames(App.documentDir)
				.Where(f => f.EndsWith(InteractiveDesign.Extension, StringComparison.OrdinalIgnoreCase)).OrderBy(f => f));
			return ViewPerspective.Default;
		}
	}

	/// <summary>
	/// "InteractiveDesigns/New" gives an empty design; "InteractiveDesigns/{Design}" reads the
	/// design file of that name (escaped with Uri.EscapeDataString) from App.documentDir.
	/// </summary>
	public class InteractiveDesignController : MXController<InteractiveDesign>
	{
		public override string Load(Dictionary<string, string> parameters)
		{
			string name;
			// Starting with an empty design means the "New" route, a missing parameter or an empty
			// name all give a blank design with empty Name and FileName.
			Model = new InteractiveDesign { Name = string.Empty, FileName = string.Empty };
			if (parameters != null && parameters.TryGetValue("Design", out name) && !string.IsNullOrEmpty(name))
			{
				string file = Path.Combine(App.documentDir, name);
				// When the file does not exist yet, the empty design is kept but still gets the
				// path and a name taken from the file name.
				if (File.Exists(file))
					using (var stream = File.OpenRead(file))
						Model = (InteractiveDesign)new XmlSerializer(typeof(InteractiveDesign)).Deserialize(stream);
				Model.FileName = file;
				// A design read from disk keeps its stored Name; only an empty one falls back to
				// the file name without its extension.
				if (string.IsNullOrEmpty(Model.Name)) Model.Name = Path.GetFileNameWithoutExtension(file);
			}
			return ViewPerspective.Default;
		}
	}

	public class InteractivePlanController : MXController<InteractivePlan>
	{
		public override string Load(Dictionary<string, string> parameters)
		{
			Model = new InteractivePlan();
			return ViewPerspective.Default;
		}
	}
}

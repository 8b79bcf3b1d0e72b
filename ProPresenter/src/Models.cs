using System.Collections.Generic;
using System.Xml.Serialization;

namespace ProPresenter
{
	/// <summary>
	/// Model of the Home (Account) screen.
	/// </summary>
	public class HomeInfo
	{
		public string Title = "Account";
	}

	public class Presentation
	{
		public string Name;
		public string FileName;
		public PresentionType Type;
	}

	/// <summary>
	/// The presentation files (PDF, movies, images) of the presentations folder.
	/// </summary>
	public class PresentationList
	{
		public List<Presentation> Items = new List<Presentation>();
	}

	/// <summary>
	/// The saved designs: full paths of the design files (InteractiveDesign.Extension).
	/// </summary>
	public class InteractiveDesignList
	{
		public List<string> Files = new List<string>();
	}

	/// <summary>
	/// A design: a background photo and the items placed on it. FileName is empty for a new
	/// design. Serialized as the design file.
	/// </summary>
	[XmlRoot("Design")]
	public class InteractiveDesign
	{
		public const string Extension = ".plcs";

		[XmlAttribute("name")]
		public string Name;
		[XmlIgnore]
		public string FileName;
		[XmlAttribute("background")]
		public string BackgroundImage;
		[XmlArray("Items")]
		public List<DesignItem> Items = new List<DesignItem>();
	}

	/// <summary>
	/// Model of the plan screen; the plan's state lives in PlanViewFragment and its .plcx files.
	/// </summary>
	public class InteractivePlan
	{
		public string Title = string.Empty;
	}
}

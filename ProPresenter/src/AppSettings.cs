using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace ProPresenter
{
	/// <summary>
	/// The app's stored settings (App.Settings): contact details, plan drawing options and the
	/// trial/subscription state. Kept as XML in FileName; a new install starts in trial.
	/// </summary>
	public class AppSettings
	{
		[XmlIgnore]
		public static string FileName;

		public string Name = "", Company = "", Address1 = "", Address2 = "", City = "", State = "", Zip = "", Phone = "";
		public string UserEmail = "", Salesperson = "", SalespersonEmail = "";
		public string UserCode = "", CompanionVersion = "", EdgingPrice = "";
		public bool IsInTrial = true, ActiveSub = false;

		public string CurrentName = "";
		public int CurrentID = 0, CurrentSymbolID = 0, DrawType = 0, ColorID = 0;
		public bool Scale1 = false, Scale2 = true, Scale3 = false, Scale4 = false;
		public bool Snap1 = false, Snap2 = true, Snap3 = false;
		public bool CloseShape = true, ShowText = false, ShowMetric = false, UseNoSVG = false, TipPlanView = true;

		/// <summary>
		/// Loads the stored values into this instance; with no file (or an unreadable one) the
		/// current values stay.
		/// </summary>
		public void Read()
		{
			if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName)) return;
			try
			{
				AppSettings s;
				using (var stream = File.OpenRead(FileName))
					s = (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(stream);
				foreach (FieldInfo f in typeof(AppSettings).GetFields(BindingFlags.Public | BindingFlags.Instance))
					f.SetValue(this, f.GetValue(s));
			}
			catch
			{
			}
		}

		public void Write()
		{
			if (string.IsNullOrEmpty(FileName)) return;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FileName));
				using (var stream = File.Create(FileName))
					new XmlSerializer(typeof(AppSettings)).Serialize(stream, this);
			}
			catch
			{
			}
		}
	}
}

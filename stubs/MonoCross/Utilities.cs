// Stand-in of MonoCross.Utilities: device services (file access).
using System.IO;

namespace MonoCross.Utilities
{
	public static class MXDevice
	{
		public static readonly MXFile File = new MXFile();
	}

	public class MXFile
	{
		/// <summary>Full paths of the files in the folder (none when it does not exist).</summary>
		public string[] GetFileNames(string directory) { return Directory.Exists(directory) ? Directory.GetFiles(directory) : new string[0]; }
	}
}

// Stand-in of PortableStorage (StorageRoot, StorageEntry, StorageOptions) and PortableStorage.Droid
// (SafStorgeProvider): the document tree the user picked is a plain folder of the host.
using System;
using System.IO;
using System.Linq;

namespace PortableStorage
{
	public class StorageOptions
	{
	}

	public class StorageEntry
	{
		public string Name { get; internal set; }
		public long Size { get; internal set; }
		public bool IsStream { get; internal set; }
		internal string FullPath;

		public Stream OpenStreamRead() { return new FileStream(FullPath, FileMode.Open, FileAccess.Read); }
	}

	public class StorageRoot
	{
		readonly string folder;
		internal StorageRoot(string folder) { this.folder = folder; }

		/// <summary>The files (streams) directly in the folder.</summary>
		public StorageEntry[] GetStreamEntries()
		{
			return new DirectoryInfo(folder).GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal)
				.Select(f => new StorageEntry { Name = f.Name, Size = f.Length, IsStream = true, FullPath = f.FullName }).ToArray();
		}
	}
}

namespace PortableStorage.Droid
{
	public static class SafStorgeProvider
	{
		public static StorageRoot CreateStorage(Android.Content.Context context, Uri uri, StorageOptions options = null)
		{
			var folder = Android.Host.AndroidHost.UriPath(Android.Net.Uri.Parse(uri.OriginalString));
			if (!Directory.Exists(folder)) throw new DirectoryNotFoundException(folder);
			return new StorageRoot(folder);
		}
	}
}

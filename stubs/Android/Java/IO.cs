// Stand-in of the Android platform: java.io.File over the host's file system.
using System.Linq;

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string pathname) { Path = pathname; }
		public File(string parent, string child) { Path = System.IO.Path.Combine(parent ?? "", child); }
		public File(File parent, string child) : this(parent == null ? null : parent.Path, child) { }

		public string Path { get; }
		public string AbsolutePath { get { return System.IO.Path.GetFullPath(Path); } }
		public string CanonicalPath { get { return AbsolutePath; } }
		public string Name { get { return System.IO.Path.GetFileName(Path.TrimEnd('/')); } }
		/// <summary>
		/// This works from the absolute path, so a bare relative name still has a parent here,
		/// where java.io.File.getParent gives null.
		/// </summary>
		public string Parent { get { return System.IO.Path.GetDirectoryName(AbsolutePath); } }
		public File ParentFile { get { var p = Parent; return p == null ? null : new File(p); } }
		public bool IsDirectory { get { return System.IO.Directory.Exists(Path); } }
		public bool IsFile { get { return System.IO.File.Exists(Path); } }
		public bool Exists() { return IsFile || IsDirectory; }
		/// <summary>
		/// Directory.CreateDirectory also creates missing parent directories, so Mkdir succeeds
		/// here where java.io.File.mkdir fails.
		/// </summary>
		public bool Mkdir() { if (Exists()) return false; System.IO.Directory.CreateDirectory(Path); return true; }
		public bool Mkdirs() { return Mkdir(); }
		public long Length() { return IsFile ? new System.IO.FileInfo(Path).Length : 0; }
		public bool Delete()
		{
			if (IsFile) { System.IO.File.Delete(Path); return true; }
			if (IsDirectory && !System.IO.Directory.EnumerateFileSystemEntries(Path).Any()) { System.IO.Directory.Delete(Path); return true; }
			return false;
		}
		public bool CreateNewFile() { if (Exists()) return false; System.IO.File.Create(Path).Dispose(); return true; }
		public File[] ListFiles() { return IsDirectory ? System.IO.Directory.GetFileSystemEntries(Path).Select(p => new File(p)).ToArray() : null; }
		public string[] List() { return IsDirectory ? System.IO.Directory.GetFileSystemEntries(Path).Select(System.IO.Path.GetFileName).ToArray() : null; }
		public override string ToString() { return Path; }
		public override bool Equals(object obj) { return obj is File f && f.Path == Path; }
		public override int GetHashCode() { return Path.GetHashCode(); }
	}

	public class IOException : Java.Lang.Exception { public IOException(string message) : base(message) { } }
	public class FileNotFoundException : IOException { public FileNotFoundException(string message) : base(message) { } }
}

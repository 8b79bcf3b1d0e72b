// Stand-in of the Android platform: android.content (Context, ContextWrapper, dialog interface, content resolver).
using System;
using System.IO;
using Android.Host;

namespace Android.Content
{
	public enum FileCreationMode { Private = 0, Append = 32768 }

	/// <summary>The app's context: everything lives in the host (one app, one process).</summary>
	public abstract class Context : Java.Lang.Object
	{
		public const string WindowService = "window", LayoutInflaterService = "layout_inflater", InputMethodService = "input_method",
			ConnectivityService = "connectivity", WifiService = "wifi", TelephonyService = "phone", ActivityService = "activity",
			ClipboardService = "clipboard", PrintService = "print", StorageService = "storage", BluetoothService = "bluetooth",
			AccountService = "account", AudioService = "audio", VibratorService = "vibrator", DownloadService = "download", LocationService = "location";

		public virtual Android.Content.Res.Resources Resources { get { return AndroidHost.Resources; } }
		public virtual Android.Content.Res.AssetManager Assets { get { return Resources.Assets; } }
		public virtual Context ApplicationContext { get { return AndroidHost.Application; } }
		public virtual ContentResolver ContentResolver { get { return ContentResolver.Instance; } }
		public virtual Android.Content.PM.PackageManager PackageManager { get { return Android.Content.PM.PackageManager.Instance; } }
		public virtual string PackageName { get { return AndroidHost.PackageName; } }
		public virtual Android.Content.Res.Resources.Theme Theme { get { return Resources.NewTheme(); } }
		public virtual Android.Content.PM.ApplicationInfo ApplicationInfo { get { return new Android.Content.PM.ApplicationInfo(); } }

		public virtual Java.IO.File FilesDir { get { return AndroidHost.DataFolder("files"); } }
		public virtual Java.IO.File CacheDir { get { return AndroidHost.DataFolder("cache"); } }
		public virtual Java.IO.File ExternalCacheDir { get { return AndroidHost.DataFolder("external/Android/data/" + PackageName + "/cache"); } }
		public virtual Java.IO.File GetExternalFilesDir(string type) { return AndroidHost.DataFolder("external/Android/data/" + PackageName + "/files" + (type == null ? "" : "/" + type)); }
		public virtual Java.IO.File GetDir(string name, FileCreationMode mode) { return AndroidHost.DataFolder("app_" + name); }
		public virtual Java.IO.File GetDatabasePath(string name) { return new Java.IO.File(AndroidHost.DataFolder("databases"), name); }

		public virtual Java.Lang.Object GetSystemService(string name) { return AndroidHost.GetSystemService(this, name); }
		public string GetString(int resId) { return Resources.GetString(resId); }
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) { return Resources.GetString(resId, formatArgs); }

		public virtual void StartActivity(Intent intent) { AndroidHost.StartActivity(this, intent, -1); }
		public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }
		public virtual void SendBroadcast(Intent intent) { AndroidHost.Broadcasts.Add(intent); }
		public virtual Android.Content.PM.Permission CheckSelfPermission(string permission) { return AndroidHost.CheckPermission(permission); }
		public virtual Android.Content.PM.Permission CheckCallingOrSelfPermission(string permission) { return AndroidHost.CheckPermission(permission); }
		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return SharedPreferences.Get(name); }
		public virtual Stream OpenFileInput(string name) { return File.OpenRead(Path.Combine(FilesDir.Path, name)); }
		public virtual Stream OpenFileOutput(string name, FileCreationMode mode) { return new FileStream(Path.Combine(FilesDir.Path, name), mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create); }
		public virtual bool DeleteFile(string name) { return new Java.IO.File(FilesDir, name).Delete(); }
	}

	public class ContextWrapper : Context
	{
		Context baseContext;
		public ContextWrapper(Context @base) { baseContext = @base; }
		protected ContextWrapper() { }
		public Context BaseContext { get { return baseContext; } }
		protected virtual void AttachBaseContext(Context @base) { baseContext = @base; }
	}

	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException(string message) : base(message) { }
	}

	public interface IDialogInterface : Android.Runtime.IJavaObject
	{
		void Cancel();
		void Dismiss();
	}

	public interface IDialogInterfaceOnClickListener : Android.Runtime.IJavaObject { void OnClick(IDialogInterface dialog, int which); }
	public interface IDialogInterfaceOnDismissListener : Android.Runtime.IJavaObject { void OnDismiss(IDialogInterface dialog); }
	public interface IDialogInterfaceOnCancelListener : Android.Runtime.IJavaObject { void OnCancel(IDialogInterface dialog); }

	public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public class DialogMultiChoiceClickEventArgs : EventArgs
	{
		public DialogMultiChoiceClickEventArgs(int which, bool isChecked) { Which = which; IsChecked = isChecked; }
		public int Which { get; }
		public bool IsChecked { get; }
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
		public ComponentName(Context pkg, Type cls) : this(AndroidHost.PackageName, cls.FullName) { Type = cls; }
		public string PackageName { get; }
		public string ClassName { get; }
		internal Type Type { get; }
		public override string ToString() { return "ComponentInfo{" + PackageName + "/" + ClassName + "}"; }
	}

	/// <summary>Content URIs of the host are file:// URIs or document URIs whose id is a host path.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver();
		public Stream OpenInputStream(Android.Net.Uri uri) { return File.OpenRead(AndroidHost.UriPath(uri)); }
		public Stream OpenOutputStream(Android.Net.Uri uri) { return File.Create(AndroidHost.UriPath(uri)); }
		public string GetType(Android.Net.Uri uri) { return AndroidHost.MimeType(AndroidHost.UriPath(uri)); }
		/// <summary>
		/// Empty in this stub, so no persisted grant is recorded, unlike Android, which keeps the
		/// URI permission across restarts.
		/// </summary>
		public void TakePersistableUriPermission(Android.Net.Uri uri, ActivityFlags modeFlags) { }
		/// <summary>
		/// Empty in this stub, so no observer is told of the change, unlike Android.
		/// </summary>
		public void NotifyChange(Android.Net.Uri uri, Android.Database.ContentObserver observer) { }
		/// <summary>
		/// Always gives null in this stub without consulting any provider, where Android returns
		/// the provider's cursor.
		/// </summary>
		public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) { return null; }
	}

	public interface ISharedPreferences : Android.Runtime.IJavaObject
	{
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		bool GetBoolean(string key, bool defValue);
		bool Contains(string key);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
		void Apply();
	}

	/// <summary>Preferences kept in memory for the run, saved as key=value lines under DataDir/shared_prefs.</summary>
	class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
	{
		static readonly System.Collections.Generic.Dictionary<string, SharedPreferences> all = new System.Collections.Generic.Dictionary<string, SharedPreferences>();
		readonly System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>();
		string file;

		internal static SharedPreferences Get(string name)
		{
			lock (all)
			{
				if (all.TryGetValue(name, out var p)) return p;
				p = new SharedPreferences { file = Path.Combine(AndroidHost.DataFolder("shared_prefs").Path, name + ".txt") };
				if (File.Exists(p.file))
					foreach (var line in File.ReadAllLines(p.file)) { int i = line.IndexOf('='); if (i > 0) p.values[line.Substring(0, i)] = Uri.UnescapeDataString(line.Substring(i + 1)); }
				return all[name] = p;
			}
		}
		public string GetString(string key, string defValue) { return values.TryGetValue(key, out var v) ? v : defValue; }
		public int GetInt(string key, int defValue) { return values.TryGetValue(key, out var v) ? int.Parse(v) : defValue; }
		public bool GetBoolean(string key, bool defValue) { return values.TryGetValue(key, out var v) ? bool.Parse(v) : defValue; }
		public bool Contains(string key) { return values.ContainsKey(key); }
		/// <summary>
		/// Edit returns the preferences themselves, so a Put or Remove is visible to readers before
		/// Commit, unlike Android's editor, which holds changes until commit or apply.
		/// </summary>
		public ISharedPreferencesEditor Edit() { return this; }
		public ISharedPreferencesEditor PutString(string key, string value) { values[key] = value; return this; }
		public ISharedPreferencesEditor PutInt(string key, int value) { values[key] = value.ToString(); return this; }
		public ISharedPreferencesEditor PutBoolean(string key, bool value) { values[key] = value.ToString(); return this; }
		public ISharedPreferencesEditor Remove(string key) { values.Remove(key); return this; }
		public bool Commit() { var lines = new System.Collections.Generic.List<string>(); foreach (var kv in values) lines.Add(kv.Key + "=" + Uri.EscapeDataString(kv.Value ?? "")); File.WriteAllLines(file, lines); return true; }
		/// <summary>
		/// Android's Apply writes to disk in the background, while here it writes synchronously
		/// through Commit.
		/// </summary>
		public void Apply() { Commit(); }
	}
}

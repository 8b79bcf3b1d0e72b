// Stand-in of the Android platform: the host's device side - installing and starting the app, the activity
// stack, intents to other apps and the pickers, permissions, system services, files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Host
{
	public static partial class AndroidHost
	{
		static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

		public static string PackageName = "com.companyname.app";
		public static string VersionName = "1.0";
		public static int VersionCode = 1;
		public static Application Application;
		public static Android.Content.Res.Resources Resources { get { return Android.Content.Res.Resources.System; } }
		static readonly List<string> manifestActivities = new List<string>();

		/// <summary>Set by Process.KillProcess(MyPid()): the app is gone, the queue stops.</summary>
		public static bool Killed;
		/// <summary>The host's user answers permission requests with Allow (true) or Deny.</summary>
		public static bool AllowPermissions = true;
		/// <summary>The LegacyBar stand-in sets it: selects drop-down entry n; false if there is no such entry.</summary>
		public static Func<int, bool> DropDownHandler;

		/// <summary>The activity stack, bottom first.</summary>
		public static readonly List<Activity> Activities = new List<Activity>();
		public static Activity CurrentActivity { get { lock (Activities) return Activities.LastOrDefault(); } }

		/// <summary>Intents the app sent to other apps (email, share, view, pickers ...), in order; and broadcasts.</summary>
		public static readonly List<Intent> Intents = new List<Intent>();
		public static readonly List<Intent> Broadcasts = new List<Intent>();

		/// <summary>Loads the app's manifest (AppDir/Properties/AndroidManifest.xml) and sets up the device folders.</summary>
		public static void Install(Assembly appAssembly, string appDir, string dataDir = null)
		{
			AppAssembly = appAssembly;
			AppDir = appDir;
			DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "androidhost-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(DataDir);
			BecomeMainThread();
			// a fresh device: nothing left from an earlier run in this process
			Killed = false;
			Pending = null;
			styles = null;
			DropDownHandler = null;
			lock (queue) queue.Clear();
			lock (Activities) Activities.Clear();
			lock (Windows) Windows.Clear();
			lock (Intents) Intents.Clear();
			lock (Toasts) Toasts.Clear();
			lock (granted) granted.Clear();
			Broadcasts.Clear();
			manifestActivities.Clear();
			Android.Content.Res.Resources.Reset();
			var manifest = Path.Combine(appDir, "Properties", "AndroidManifest.xml");
			if (File.Exists(manifest))
			{
				var root = XDocument.Load(manifest).Root;
				PackageName = (string)root.Attribute("package") ?? PackageName;
				VersionName = (string)root.Attribute(A + "versionName") ?? VersionName;
				int.TryParse((string)root.Attribute(A + "versionCode"), out VersionCode);
				foreach (var act in root.Descendants("activity"))
				{
					var n = (string)act.Attribute(A + "name");
					if (n != null) manifestActivities.Add(n.Substring(n.LastIndexOfAny(new[] { '.', '/' }) + 1));
				}
			}
			var appType = appAssembly.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
			Application = appType == null ? new Application() : (Application)Activator.CreateInstance(appType);
		}

		/// <summary>Starts the app as the launcher does: Application.OnCreate, then the MainLauncher activity; pumps the queue.</summary>
		public static void Start()
		{
			var main = AppAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			if (main == null) throw new InvalidOperationException("no [Activity(MainLauncher = true)] in " + AppAssembly.GetName().Name);
			Application.OnCreate();
			var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetFlags(ActivityFlags.NewTask);
			intent.Component = new ComponentName(Application, main);
			Post(() => Launch(main, intent, null, -1, null));
			Pump();
		}

		public static string ActivityLabel(Type t) { return t.GetCustomAttribute<ActivityAttribute>()?.Label; }

		static bool Registered(Type t) { return t.GetCustomAttribute<ActivityAttribute>() != null || manifestActivities.Contains(t.Name); }

		/// <summary>Context.StartActivity(ForResult): an app activity starts later on the main loop; an intent for another app is recorded.</summary>
		public static void StartActivity(Context context, Intent intent, int requestCode, Fragment fragment = null)
		{
			var caller = context as Activity;
			if (intent.Component != null)
			{
				var c = intent.Component;
				var type = c.Type ?? AppAssembly?.GetType(c.ClassName) ?? AppAssembly?.GetTypes().FirstOrDefault(t => t.Name == c.ClassName.Substring(c.ClassName.LastIndexOf('.') + 1));
				if (type == null || !typeof(Activity).IsAssignableFrom(type) || !Registered(type))
					throw new ActivityNotFoundException("Unable to find explicit activity class {" + c.PackageName + "/" + c.ClassName + "}; have you declared this activity in your AndroidManifest.xml?");
				if (caller == null && (intent.Flags & ActivityFlags.NewTask) == 0)
					throw new Java.Lang.RuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
				Post(() => Launch(type, intent, caller, requestCode, fragment));
				return;
			}
			if (intent.Action == null) throw new ActivityNotFoundException("No Activity found to handle " + DescribeIntent(intent));
			// Every non-null action counts as handled by another app here; on a device an intent
			// that no installed app resolves throws ActivityNotFoundException.
			lock (Intents) Intents.Add(intent);
			Log("intent: " + DescribeIntent(intent));
			if (requestCode >= 0 && caller != null) Pending = new PendingRequest { Activity = caller, Fragment = fragment, RequestCode = requestCode, Intent = intent };
		}

		static void Launch(Type type, Intent intent, Activity caller, int requestCode, Fragment fragment)
		{
			var prev = CurrentActivity;
			var attr = type.GetCustomAttribute<ActivityAttribute>();
			if (prev != null && prev.GetType() == type && (attr?.LaunchMode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0))
			{
				prev.PerformPause();
				// On Android getIntent still returns the old intent after onNewIntent until the
				// activity calls setIntent; here the new intent replaces it first.
				prev.Intent = intent;
				prev.PerformNewIntent(intent);
				prev.PerformResume();
				return;
			}
			// Android clears the task only when NEW_TASK is set as well; here ClearTask alone
			// finishes every activity in the stack.
			if ((intent.Flags & ActivityFlags.ClearTask) != 0) FinishAll();
			var act = (Activity)Activator.CreateInstance(type);
			act.Intent = intent;
			if (requestCode >= 0) { act.caller = caller; act.requestCode = requestCode; act.resultFragment = fragment; }
			if (attr != null && attr.ScreenOrientation != ScreenOrientation.Unspecified) act.RequestedOrientation = attr.ScreenOrientation;
			if (prev != null && prev.state == Activity.State.Resumed) prev.PerformPause();
			lock (Activities) Activities.Add(act);
			lock (Windows) Windows.Add(act);
			act.PerformCreate(null);
			act.PerformStart();
			act.PerformPostCreate(null);
			act.PerformResume();
			Post(() => { if (act.state == Activity.State.Resumed) act.BuildMenu(); });
			if (prev != null && !prev.IsDestroyed)
			{
				prev.PerformStop();
				if (prev.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true || (prev.Intent != null && (prev.Intent.Flags & ActivityFlags.NoHistory) != 0))
					FinishNow(prev);
			}
		}

		public static void FinishActivity(Activity act)
		{
			act.IsFinishing = true;
			Post(() => FinishNow(act));
		}

		public static void FinishAll() { foreach (var a in Activities.ToList()) FinishActivity(a); }

		static void FinishNow(Activity act)
		{
			if (act.IsDestroyed) return;
			act.IsFinishing = true;
			bool wasTop = act == CurrentActivity;
			if (act.state == Activity.State.Resumed) act.PerformPause();
			lock (Activities) Activities.Remove(act);
			var next = CurrentActivity;
			if (wasTop && next != null && next.state != Activity.State.Resumed)
			{
				if (next.state == Activity.State.Stopped) { next.PerformRestart(); next.PerformStart(); }
				DeliverResult(act);
				next.PerformResume();
				Post(() => { if (next.state == Activity.State.Resumed) next.BuildMenu(); });
			}
			else DeliverResult(act);
			if (act.state != Activity.State.Stopped) act.PerformStop();
			act.PerformDestroy();
			lock (Windows) Windows.RemoveAll(w => w == act || (w is Dialog d && d.Context == act));
			if (Activities.Count == 0) Log("the app has no more activities");
		}

		static void DeliverResult(Activity act)
		{
			if (act.caller == null || act.requestCode < 0 || act.caller.IsDestroyed) return;
			if (act.resultFragment != null) act.resultFragment.OnActivityResult(act.requestCode, act.resultCode, act.resultData);
			else act.caller.PerformActivityResult(act.requestCode, act.resultCode, act.resultData);
		}

		/// <summary>Ends the app's process: nothing more runs.</summary>
		public static void Kill()
		{
			Killed = true;
			Log("process killed");
			lock (queue) queue.Clear();
		}

		// --- pickers: camera, gallery, documents, folder (StartActivityForResult to another app)
		public class PendingRequest { public Activity Activity; public Fragment Fragment; public int RequestCode; public Intent Intent; }
		public static PendingRequest Pending;

		/// <summary>The host's user picks a file (camera: the photo taken; gallery/document: the file; folder picker: the folder).</summary>
		public static bool Pick(string path)
		{
			var p = Pending;
			if (p == null) return false;
			Pending = null;
			path = Path.GetFullPath(path);
			var data = new Intent();
			var action = p.Intent.Action == Intent.ActionChooser ? (p.Intent.GetParcelableExtra(Intent.ExtraIntent) as Intent)?.Action : p.Intent.Action;
			var output = p.Intent.ExtrasRef.GetParcelable(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
			if (action == Intent.ActionOpenDocumentTree)
			{
				data.Data = TreeUri(path);
				data.Flags = ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission | ActivityFlags.GrantPersistableUriPermission;
			}
			else if (output != null)
			{
				var dest = UriPath(output);
				Directory.CreateDirectory(Path.GetDirectoryName(dest));
				File.Copy(path, dest, true);
				data.Data = output;
			}
			else
			{
				data.Data = Android.Net.Uri.FromFile(new Java.IO.File(path));
				data.Flags = ActivityFlags.GrantReadUriPermission;
			}
			Post(() => Answer(p, Result.Ok, data));
			return true;
		}

		/// <summary>The host's user backs out of the picker.</summary>
		public static bool Cancel()
		{
			var p = Pending;
			if (p == null) return false;
			Pending = null;
			Post(() => Answer(p, Result.Canceled, null));
			return true;
		}

		static void Answer(PendingRequest p, Result result, Intent data)
		{
			if (p.Activity.IsDestroyed) return;
			if (p.Fragment != null) p.Fragment.OnActivityResult(p.RequestCode, result, data);
			else p.Activity.PerformActivityResult(p.RequestCode, result, data);
		}

		/// <summary>A storage-access-framework tree URI for a host folder: document id "primary:&lt;path under external storage&gt;" or the absolute path.</summary>
		public static Android.Net.Uri TreeUri(string folder)
		{
			return Android.Net.Uri.Parse("content://com.android.externalstorage.documents/tree/" + Android.Net.Uri.Encode(DocumentId(folder)));
		}
		static string DocumentId(string path)
		{
			var ext = Path.GetFullPath(DataFolder("external").Path).TrimEnd('/') + "/";
			path = Path.GetFullPath(path);
			// On a device a document id is a storage root and a path under it; a folder outside
			// external storage gets its absolute host path as the id here.
			return path.StartsWith(ext) ? "primary:" + path.Substring(ext.Length) : path;
		}

		/// <summary>The host file behind a URI: file:// paths, document/tree ids ("primary:x" = external storage/x, or an absolute path).</summary>
		public static string UriPath(Android.Net.Uri uri)
		{
			if (uri == null) return null;
			if (uri.Scheme == null || uri.Scheme == "file") return uri.Path;
			var seg = uri.PathSegments.ToList();
			int i = seg.LastIndexOf("document");
			if (i < 0) i = seg.LastIndexOf("tree");
			if (i < 0 || i + 1 >= seg.Count) return uri.Path;
			var id = seg[i + 1];
			if (id.StartsWith("primary:")) return Path.Combine(DataFolder("external").Path, id.Substring(8));
			return id;
		}

		public static string MimeType(string path)
		{
			switch (Path.GetExtension(path ?? "").ToLowerInvariant())
			{
				case ".jpg": case ".jpeg": return "image/jpeg";
				case ".png": return "image/png";
				case ".pdf": return "application/pdf";
				case ".txt": return "text/plain";
				case ".xml": return "text/xml";
				case ".html": case ".htm": return "text/html";
				default: return "application/octet-stream";
			}
		}

		/// <summary>Action, type, data, component, extras and the files an intent carries, on one line (a chooser shows its target).</summary>
		public static string DescribeIntent(Intent intent)
		{
			if (intent == null) return "null";
			var parts = new List<string>();
			if (intent.Action == Intent.ActionChooser)
				return "chooser \"" + intent.GetStringExtra(Intent.ExtraTitle) + "\" -> " + DescribeIntent(intent.GetParcelableExtra(Intent.ExtraIntent) as Intent);
			if (intent.Action != null) parts.Add("action=" + intent.Action);
			if (intent.Type != null) parts.Add("type=" + intent.Type);
			if (intent.Data != null) parts.Add("data=" + intent.Data);
			if (intent.Component != null) parts.Add("component=" + intent.Component.ClassName);
			if (intent.Package != null) parts.Add("package=" + intent.Package);
			var extras = intent.Extras;
			if (extras != null)
				foreach (var key in extras.KeySet().OrderBy(k => k, StringComparer.Ordinal))
					parts.Add(key + "=" + DescribeValue(extras.Raw(key)));
			var files = IntentFiles(intent);
			if (files.Count > 0) parts.Add("files=[" + string.Join(", ", files) + "]");
			return string.Join(" ", parts);
		}

		static string DescribeValue(object v)
		{
			switch (v)
			{
				case null: return "null";
				case string s: return "\"" + s.Replace("\n", "\\n") + "\"";
				case string[] a: return "[" + string.Join(", ", a.Select(DescribeValue)) + "]";
				case System.Collections.IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(DescribeValue)) + "]";
				default: return v.ToString();
			}
		}

		/// <summary>Host paths of the files attached to an intent (EXTRA_STREAM, data).</summary>
		public static List<string> IntentFiles(Intent intent)
		{
			var list = new List<string>();
			var raw = intent.Extras?.Raw(Intent.ExtraStream);
			var uris = raw is Android.Net.Uri u ? new[] { u } : raw is System.Collections.IEnumerable e ? e.OfType<Android.Net.Uri>() : Enumerable.Empty<Android.Net.Uri>();
			if (intent.Data != null && (intent.Data.Scheme == "file" || intent.Data.Scheme == "content")) uris = uris.Concat(new[] { intent.Data });
			foreach (var x in uris) { var p = UriPath(x); if (p != null) list.Add(p); }
			return list;
		}

		// --- permissions
		static readonly HashSet<string> granted = new HashSet<string>();
		/// <summary>
		/// Android counts more permissions as dangerous, such as those for SMS, calls and
		/// calendars; any missing from this set reads as granted from the start.
		/// </summary>
		static readonly HashSet<string> dangerous = new HashSet<string>
		{
			Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage, Manifest.Permission.Camera, Manifest.Permission.GetAccounts,
			Manifest.Permission.ReadPhoneState, Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation, "android.permission.RECORD_AUDIO",
			"android.permission.READ_CONTACTS", "android.permission.WRITE_CONTACTS"
		};

		/// <summary>Normal permissions are granted at install; dangerous ones start denied until the user allows them.</summary>
		public static Permission CheckPermission(string permission)
		{
			// The manifest is not consulted: a dangerous permission the app never declares can be
			// granted here, where Android reports it denied.
			lock (granted) return !dangerous.Contains(permission) || granted.Contains(permission) ? Permission.Granted : Permission.Denied;
		}

		/// <summary>The permission dialog: the activity pauses, the user answers (AllowPermissions), the result goes to OnRequestPermissionsResult, the activity resumes.</summary>
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode, Fragment fragment = null)
		{
			Post(() =>
			{
				if (activity.IsDestroyed) return;
				bool resumed = activity.state == Activity.State.Resumed;
				if (resumed) activity.PerformPause();
				var results = new Permission[permissions.Length];
				for (int i = 0; i < permissions.Length; i++)
				{
					if (AllowPermissions) lock (granted) granted.Add(permissions[i]);
					results[i] = CheckPermission(permissions[i]);
				}
				if (fragment != null) fragment.OnRequestPermissionsResult(requestCode, permissions, results);
				else activity.OnRequestPermissionsResult(requestCode, permissions, results);
				if (resumed && !activity.IsDestroyed) activity.PerformResume();
			});
		}

		// --- services and files
		public static Java.Lang.Object GetSystemService(Context context, string name)
		{
			switch (name)
			{
				case Context.WindowService: return (Java.Lang.Object)(context as Activity)?.WindowManager ?? new Android.Views.WindowManagerImpl();
				case Context.LayoutInflaterService: return Android.Views.LayoutInflater.From(context);
				case Context.InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
				case Context.AccountService: return Android.Accounts.AccountManager.Get(context);
				case Context.WifiService: return new Android.Net.Wifi.WifiManager();
				// Any other name gives null here, where a device returns a service for each
				// documented name, such as clipboard or notification.
				default: return null;
			}
		}

		/// <summary>DataDir/relative as a (created) folder.</summary>
		public static Java.IO.File DataFolder(string relative)
		{
			var p = Path.Combine(DataDir ?? Path.GetTempPath(), relative);
			Directory.CreateDirectory(p);
			return new Java.IO.File(p);
		}

		/// <summary>Whether a dialog theme gives a floating (wrap-content, centred) window: the default and *Dialog* themes do.</summary>
		public static bool IsFloatingTheme(int themeResId)
		{
			if (themeResId == 0 || themeResId == Android.Resource.Style.ThemeDialog || themeResId == Android.Resource.Style.ThemeHoloLightDialog) return true;
			var name = ResourceName("Style", themeResId);
			return name != null && StyleItem(name, "android:windowIsFloating", 0) == "true";
		}

		/// <summary>Whether a theme hides the window title (android:windowNoTitle).</summary>
		public static bool IsNoTitleTheme(int themeResId)
		{
			var name = themeResId == 0 ? null : ResourceName("Style", themeResId);
			return name != null && StyleItem(name, "android:windowNoTitle", 0) == "true";
		}

		static List<XElement> styles;
		/// <summary>An item of an app style, looked up through its parents; framework parents answer by their name.</summary>
		static string StyleItem(string name, string item, int depth)
		{
			if (styles == null)
			{
				styles = new List<XElement>();
				var dir = Path.Combine(AppDir ?? ".", "Resources");
				if (Directory.Exists(dir))
					foreach (var f in Directory.GetDirectories(dir, "values*").SelectMany(d => Directory.GetFiles(d, "*.xml")))
						styles.AddRange(XDocument.Load(f).Root.Elements("style"));
			}
			var s = styles.FirstOrDefault(e => ((string)e.Attribute("name"))?.Replace('.', '_') == name.Replace('.', '_'));
			if (s == null || depth > 10)
			{
				if (item == "android:windowIsFloating") return name.Contains("Dialog") ? "true" : "false";
				if (item == "android:windowNoTitle") return name.Contains("NoTitle") || name.Contains("NoActionBar") ? "true" : "false";
				return null;
			}
			var it = s.Elements("item").FirstOrDefault(e => (string)e.Attribute("name") == item);
			if (it != null) return it.Value.Trim();
			var parent = (string)s.Attribute("parent");
			if (parent == null) { int dot = name.LastIndexOf('.'); if (dot < 0) return StyleItem("", item, 11); parent = name.Substring(0, dot); }
			return StyleItem(parent.Replace("@style/", "").Replace("@android:style/", "android:"), item, depth + 1);
		}
	}
}

// Stand-in of the Android platform: android.content.Intent.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 1, GrantWriteUriPermission = 2, GrantPersistableUriPermission = 64, GrantPrefixUriPermission = 128,
		NoHistory = 0x40000000, SingleTop = 0x20000000, NewTask = 0x10000000, MultipleTask = 0x08000000, ClearTop = 0x04000000,
		ForwardResult = 0x02000000, ClearTask = 0x00008000, ReorderToFront = 0x00020000, NoAnimation = 0x00010000
	}

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW", ActionEdit = "android.intent.action.EDIT",
			ActionSend = "android.intent.action.SEND", ActionSendMultiple = "android.intent.action.SEND_MULTIPLE", ActionSendto = "android.intent.action.SENDTO",
			ActionGetContent = "android.intent.action.GET_CONTENT", ActionPick = "android.intent.action.PICK", ActionChooser = "android.intent.action.CHOOSER",
			ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT", ActionOpenDocumentTree = "android.intent.action.OPEN_DOCUMENT_TREE",
			ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT", ActionDial = "android.intent.action.DIAL",
			ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE",
			ExtraText = "android.intent.extra.TEXT", ExtraSubject = "android.intent.extra.SUBJECT", ExtraEmail = "android.intent.extra.EMAIL",
			ExtraCc = "android.intent.extra.CC", ExtraBcc = "android.intent.extra.BCC", ExtraStream = "android.intent.extra.STREAM",
			ExtraTitle = "android.intent.extra.TITLE", ExtraIntent = "android.intent.extra.INTENT", ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE",
			ExtraLocalOnly = "android.intent.extra.LOCAL_ONLY", ExtraMimeTypes = "android.intent.extra.MIME_TYPES",
			CategoryDefault = "android.intent.category.DEFAULT", CategoryLauncher = "android.intent.category.LAUNCHER",
			CategoryOpenable = "android.intent.category.OPENABLE", CategoryBrowsable = "android.intent.category.BROWSABLE";

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }
		public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type) : this(packageContext, type) { Action = action; Data = uri; }
		public Intent(Intent o)
		{
			Action = o.Action; Data = o.Data; Type = o.Type; Flags = o.Flags; Component = o.Component; Package = o.Package;
			Categories.AddRange(o.Categories);
			if (o.extras != null) extras = new Bundle(o.extras);
		}

		Bundle extras;
		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }
		public ComponentName Component { get; set; }
		public string Package { get; set; }
		public List<string> Categories { get; } = new List<string>();
		public Bundle Extras { get { return extras == null ? null : new Bundle(extras); } }
		internal Bundle ExtrasRef { get { return extras ?? (extras = new Bundle()); } }

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
		public Intent SetType(string type) { Type = type; Data = null; return this; }
		public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		/// <summary>
		/// Duplicate categories are kept here as separate entries, while Android stores categories
		/// in a set, so adding one twice has no extra effect there.
		/// </summary>
		public Intent AddCategory(string category) { Categories.Add(category); return this; }
		public Intent SetPackage(string packageName) { Package = packageName; return this; }
		public Intent SetClass(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); return this; }
		public Intent SetComponent(ComponentName component) { Component = component; return this; }
		/// <summary>
		/// The package manager argument is ignored and a component is always returned, made from
		/// "host" and the action when no component is set. Android returns null when no activity
		/// can handle the intent, so code that checks for null never takes that branch here.
		/// </summary>
		public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm) { return Component ?? new ComponentName("host", Action ?? ""); }

		public Intent PutExtra(string name, string value) { ExtrasRef.PutString(name, value); return this; }
		public Intent PutExtra(string name, string[] value) { ExtrasRef.PutStringArray(name, value); return this; }
		public Intent PutExtra(string name, int value) { ExtrasRef.PutInt(name, value); return this; }
		public Intent PutExtra(string name, long value) { ExtrasRef.PutLong(name, value); return this; }
		public Intent PutExtra(string name, bool value) { ExtrasRef.PutBoolean(name, value); return this; }
		public Intent PutExtra(string name, float value) { ExtrasRef.PutFloat(name, value); return this; }
		public Intent PutExtra(string name, double value) { ExtrasRef.PutDouble(name, value); return this; }
		public Intent PutExtra(string name, IParcelable value) { ExtrasRef.PutParcelable(name, value); return this; }
		public Intent PutExtra(string name, Bundle value) { ExtrasRef.PutBundle(name, value); return this; }
		public Intent PutExtras(Bundle extras) { ExtrasRef.PutAll(extras); return this; }
		public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) { ExtrasRef.PutParcelableArrayList(name, value); return this; }
		public Intent PutStringArrayListExtra(string name, IList<string> value) { ExtrasRef.PutStringArrayList(name, value); return this; }

		public bool HasExtra(string name) { return extras != null && extras.ContainsKey(name); }
		public string GetStringExtra(string name) { return extras == null ? null : extras.GetString(name); }
		public string[] GetStringArrayExtra(string name) { return extras == null ? null : extras.GetStringArray(name); }
		public IList<string> GetStringArrayListExtra(string name) { return extras == null ? null : extras.GetStringArrayList(name); }
		public int GetIntExtra(string name, int defaultValue) { return extras == null ? defaultValue : extras.GetInt(name, defaultValue); }
		public long GetLongExtra(string name, long defaultValue) { return extras == null ? defaultValue : extras.GetLong(name, defaultValue); }
		public bool GetBooleanExtra(string name, bool defaultValue) { return extras == null ? defaultValue : extras.GetBoolean(name, defaultValue); }
		public Java.Lang.Object GetParcelableExtra(string name) { return extras == null ? null : extras.GetParcelable(name) as Java.Lang.Object; }
		public IList<IParcelable> GetParcelableArrayListExtra(string name) { return extras == null ? null : extras.GetParcelableArrayList(name); }
		public Bundle GetBundleExtra(string name) { return extras == null ? null : extras.GetBundle(name); }

		public static Intent CreateChooser(Intent target, string title)
		{
			var i = new Intent(ActionChooser);
			i.PutExtra(ExtraIntent, target);
			if (title != null) i.PutExtra(ExtraTitle, title);
			return i;
		}

		public override string ToString() { return Android.Host.AndroidHost.DescribeIntent(this); }
	}

	public class IntentFilter : Java.Lang.Object
	{
		public IntentFilter() { }
		public IntentFilter(string action) { Actions.Add(action); }
		public List<string> Actions { get; } = new List<string>();
		public void AddAction(string action) { Actions.Add(action); }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}
}

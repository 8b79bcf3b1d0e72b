// Stand-in of the Android platform: android.provider, android.accounts, android.net.wifi, android.database, android.print,
// android.bluetooth, android.hardware and the AndroidX helpers the app calls.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Host;

namespace Android.Provider
{
	public class MediaStore : Java.Lang.Object
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE", ExtraOutput = "output";
		public class Images : Java.Lang.Object
		{
			public class Media : Java.Lang.Object
			{
				public static readonly Android.Net.Uri ExternalContentUri = Android.Net.Uri.Parse("content://media/external/images/media");
			}
		}
		public class MediaColumns { public const string Data = "_data", DisplayName = "_display_name", MimeType = "mime_type"; }
	}

	/// <summary>Document URIs of the host: content://authority/tree/&lt;id&gt;[/document/&lt;id&gt;], id "primary:path" or a host path.</summary>
	public static class DocumentsContract
	{
		public static Android.Net.Uri BuildDocumentUri(string authority, string documentId) { return Android.Net.Uri.Parse("content://" + authority + "/document/" + Android.Net.Uri.Encode(documentId)); }
		public static Android.Net.Uri BuildTreeDocumentUri(string authority, string documentId) { return Android.Net.Uri.Parse("content://" + authority + "/tree/" + Android.Net.Uri.Encode(documentId)); }
		public static Android.Net.Uri BuildDocumentUriUsingTree(Android.Net.Uri treeUri, string documentId)
		{
			var t = treeUri.ToString();
			int i = t.IndexOf("/document/");
			return Android.Net.Uri.Parse((i < 0 ? t : t.Substring(0, i)) + "/document/" + Android.Net.Uri.Encode(documentId));
		}
		public static Android.Net.Uri BuildChildDocumentsUriUsingTree(Android.Net.Uri treeUri, string parentDocumentId) { return Android.Net.Uri.Parse(BuildDocumentUriUsingTree(treeUri, parentDocumentId) + "/children"); }
		static string After(Android.Net.Uri uri, string key)
		{
			var s = uri.PathSegments;
			int i = s.IndexOf(key);
			if (i < 0 || i + 1 >= s.Count) throw new Java.Lang.IllegalArgumentException("Invalid URI: " + uri);
			return s[i + 1];
		}
		public static string GetTreeDocumentId(Android.Net.Uri documentUri) { return After(documentUri, "tree"); }
		public static string GetDocumentId(Android.Net.Uri documentUri) { return After(documentUri, "document"); }
		/// <summary>
		/// Android also requires the authority to belong to an installed documents provider; this
		/// stub only looks for a document segment and ignores context.
		/// </summary>
		public static bool IsDocumentUri(Context context, Android.Net.Uri uri) { return uri != null && uri.PathSegments.Contains("document"); }
	}

	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";
			/// <summary>
			/// Every name but android_id gives null here; Android looks up any secure setting.
			/// </summary>
			public static string GetString(ContentResolver resolver, string name) { return name == AndroidId ? AndroidHost.DeviceId : null; }
		}
	}
}

namespace Android.Accounts
{
	public class Account : Java.Lang.Object
	{
		public Account(string name, string type) { Name = name; Type = type; }
		public string Name { get; }
		public string Type { get; }
	}

	/// <summary>The host device has no accounts.</summary>
	public class AccountManager : Java.Lang.Object
	{
		public static AccountManager Get(Context context) { return new AccountManager(); }
		public Account[] GetAccounts() { return new Account[0]; }
		public Account[] GetAccountsByType(string type) { return new Account[0]; }
	}
}

namespace Android.Net.Wifi
{
	public class WifiInfo : Java.Lang.Object
	{
		public string MacAddress { get { return AndroidHost.MacAddress; } }
		public string SSID { get { return "<unknown ssid>"; } }
	}
	public class WifiManager : Java.Lang.Object
	{
		public WifiInfo ConnectionInfo { get { return new WifiInfo(); } }
		/// <summary>
		/// Always true here, whatever the host's network.
		/// </summary>
		public bool IsWifiEnabled { get { return true; } }
	}
}

namespace Android.Database
{
	public interface ICursor : Android.Runtime.IJavaObject
	{
		int Count { get; }
		bool MoveToFirst();
		bool MoveToNext();
		int GetColumnIndex(string columnName);
		int GetColumnIndexOrThrow(string columnName);
		string GetString(int columnIndex);
		void Close();
	}

	public abstract class ContentObserver : Java.Lang.Object
	{
		protected ContentObserver(Android.OS.Handler handler) { }
		public virtual void OnChange(bool selfChange) { }
	}
}

namespace Android.Database.Sqlite
{
	public class SQLiteException : Java.Lang.RuntimeException { public SQLiteException(string message) : base(message) { } }
}

namespace Android.Print
{
	public class PrintAttributes : Java.Lang.Object { }
}

namespace Android.Bluetooth
{
	/// <summary>The host device has no Bluetooth adapter.</summary>
	public sealed class BluetoothAdapter : Java.Lang.Object
	{
		public static BluetoothAdapter DefaultAdapter { get { return null; } }
	}
}

namespace Android.Hardware
{
	public enum SensorType { Accelerometer = 1, MagneticField = 2, Orientation = 3, Gyroscope = 4 }
}

namespace AndroidX.Core.App
{
	public class ActivityCompat : AndroidX.Core.Content.ContextCompat
	{
		public interface IOnRequestPermissionsResultCallback : Android.Runtime.IJavaObject
		{
			void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults);
		}
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) { AndroidHost.RequestPermissions(activity, permissions, requestCode); }
		public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) { return activity.ShouldShowRequestPermissionRationale(permission); }
	}
}

namespace AndroidX.Core.Content
{
	public class ContextCompat : Java.Lang.Object
	{
		public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) { return context.CheckSelfPermission(permission); }
		public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) { return context.Resources.GetDrawable(id); }
		public static Android.Graphics.Color GetColor(Context context, int id) { return context.Resources.GetColor(id); }
	}

	/// <summary>content://authority/document/&lt;path&gt; URIs for the app's own files.</summary>
	public class FileProvider : Java.Lang.Object
	{
		/// <summary>
		/// Android maps the file through the provider's configured paths and throws for a file
		/// outside them; this stub encodes the absolute path as a document id with no check.
		/// </summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) { return Android.Provider.DocumentsContract.BuildDocumentUri(authority, file.AbsolutePath); }
	}
}

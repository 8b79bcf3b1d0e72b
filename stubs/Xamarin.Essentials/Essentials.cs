// Stand-in of Xamarin.Essentials: Platform, Preferences (a file in the app's data folder), Connectivity,
// Email and Launcher (their intents go to the current activity's StartActivity, so the host records them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Host;
using Android.OS;

namespace Xamarin.Essentials
{
	public static class Platform
	{
		static Activity initActivity;

		public static void Init(Activity activity, Bundle bundle) { initActivity = activity; }

		/// <summary>The topmost activity the host shows, else the one given to Init.</summary>
		public static Activity CurrentActivity
		{
			get { return AndroidHost.CurrentActivity ?? initActivity; }
		}

		internal static void StartActivity(Intent intent)
		{
			var activity = CurrentActivity;
			if (activity == null) throw new InvalidOperationException("No current activity: call Platform.Init first");
			activity.StartActivity(intent);
		}
	}

	public static class Preferences
	{
		static readonly object gate = new object();
		static string FilePath { get { return Path.Combine(AndroidHost.DataDir ?? Path.GetTempPath(), "shared_prefs", "xamarin.essentials.json"); } }

		static Dictionary<string, string> Read()
		{
			var path = FilePath;
			return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
		}

		public static string Get(string key, string defaultValue)
		{
			lock (gate) { string v; return Read().TryGetValue(key, out v) ? v : defaultValue; }
		}

		public static void Set(string key, string value)
		{
			lock (gate)
			{
				var all = Read();
				if (value == null) all.Remove(key); else all[key] = value;
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
			}
		}
	}

	public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

	/// <summary>
	/// The value stays Internet unless code sets it; Xamarin.Essentials has no setter and reads the
	/// device's current connection.
	/// </summary>
	public static class Connectivity
	{
		/// <summary>Internet unless the host sets otherwise; whether a server answers is left to the app's own checks.</summary>
		public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
	}

	public class EmailAttachment
	{
		public string FullPath { get; private set; }
		public EmailAttachment(string fullPath) { FullPath = fullPath; }
	}

	public class EmailMessage
	{
		public string Subject { get; set; }
		public string Body { get; set; }
		public List<string> To { get; set; } = new List<string>();
		public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
	}

	public static class Email
	{
		public static Task ComposeAsync(EmailMessage message)
		{
			var files = message.Attachments ?? new List<EmailAttachment>();
			var intent = new Intent(files.Count == 0 ? Intent.ActionSendto : files.Count == 1 ? Intent.ActionSend : Intent.ActionSendMultiple);
			if (files.Count == 0) intent.SetData(Android.Net.Uri.Parse("mailto:")); else intent.SetType("message/rfc822");
			if (!string.IsNullOrEmpty(message.Subject)) intent.PutExtra(Intent.ExtraSubject, message.Subject);
			if (!string.IsNullOrEmpty(message.Body)) intent.PutExtra(Intent.ExtraText, message.Body);
			if (message.To != null && message.To.Count > 0) intent.PutExtra(Intent.ExtraEmail, message.To.ToArray());
			var uris = files.Select(f => (IParcelable)Android.Net.Uri.FromFile(new Java.IO.File(f.FullPath))).ToList();
			if (files.Count == 1) intent.PutExtra(Intent.ExtraStream, uris[0]);
			else if (files.Count > 1) intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
			intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
			Platform.StartActivity(intent);
			return Task.CompletedTask;
		}
	}

	public class ReadOnlyFile
	{
		public string FullPath { get; private set; }
		public string ContentType { get; private set; }

		public ReadOnlyFile(string fullPath)
		{
			FullPath = fullPath;
			ContentType = AndroidHost.MimeType(fullPath);
		}
	}

	public class OpenFileRequest
	{
		public string Title { get; set; }
		public ReadOnlyFile File { get; set; }
	}

	public static class Launcher
	{
		public static Task OpenAsync(string uri)
		{
			var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri));
			intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
			Platform.StartActivity(intent);
			return Task.CompletedTask;
		}

		public static Task OpenAsync(OpenFileRequest request)
		{
			if (!System.IO.File.Exists(request.File.FullPath)) throw new FileNotFoundException(request.File.FullPath);
			// request.Title is ignored and no chooser is shown; Xamarin.Essentials wraps this
			// intent in a chooser with that title and passes a FileProvider content URI.
			var intent = new Intent(Intent.ActionView);
			intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(request.File.FullPath)), request.File.ContentType);
			intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
			Platform.StartActivity(intent);
			return Task.CompletedTask;
		}
	}
}

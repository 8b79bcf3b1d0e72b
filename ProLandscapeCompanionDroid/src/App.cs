using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Android.App;
using Android.Content;
using Android.Widget;
using MonoCross.Navigation;

namespace ProPresenter
{
	/// <summary>
	/// The application: its navigation map, the app-wide state (current activity, folders,
	/// settings, licence and trial flags) and the shared dialogs.
	/// </summary>
	public class App : MXApplication
	{
		public static Context _lastcontext = null;
		public static Context MainContext = null;

		public static AppSettings Settings = new AppSettings();

		public static bool bFirstRun = true;
		public static bool bPermissionsRun = false;
		// First-run gate: set by the Home screen once permissions are granted and settings read.
		public static bool bCanRun = false;
		public static bool bIsInTrial = true;
		public static bool bShowCountTip = false;

		// Hidden strings: declared with no value, nothing is decoded.
		public static string sMagicP1, sMagicP2, sMagicP3, sLicPassword;
		static string magicPassword;
		// Empty parts give no password: null never equals a Company that was entered.
		public static string sMagicPassword
		{
			get { return string.IsNullOrEmpty(magicPassword) ? null : magicPassword; }
			set { magicPassword = value; }
		}

		public static string cacheDir, libraryDir, baseDir, regDir, documentDir, appdataDir, thumbnailDir, symbolDir, presentationDir;
		public static string sdcardFolder = "PRO Landscape Contractor";
		public static string thumbFolder = "Thumbnails";
		public static string symbolFolder = "Symbols";
		public static string presentationFolder = "Presentations";
		public static string helpFile = "help.pdf";
		public static string helpFileContractorZones = "Zones.pdf";
		public static string helpFileContractorAbout = "About.pdf";
		public static string DBFile = "mobile.db";

		static ProgressDialog loadingView = null;
		static ProgressDialog progressDialog = null;

		public override void OnAppLoad()
		{
			NavigationMap.Add("HomeView", new HomeController());
			NavigationMap.Add("Presentations", new PresentationListController());
			NavigationMap.Add("InteractiveDesigns", new InteractiveDesignListController());
			NavigationMap.Add("InteractiveDesigns/New", new InteractiveDesignController());
			NavigationMap.Add("InteractiveDesigns/{Design}", new InteractiveDesignController());
			NavigationMap.Add("PlanView", new InteractivePlanController());
		}

		public static void SetLastContext(Context context)
		{
			_lastcontext = context;
			MainContext = context;
			if (documentDir == null && context != null) InitFolders(context);
		}

		/// <summary>
		/// Sets the folder fields under the app's data (FilesDir, CacheDir; the documents on the
		/// app's external storage), creates them, and points the settings file and the mobile
		/// database into appdataDir.
		/// </summary>
		public static void InitFolders(Context context)
		{
			cacheDir = context.CacheDir.AbsolutePath;
			libraryDir = Path.Combine(cacheDir, "Library");
			baseDir = context.FilesDir.AbsolutePath;
			regDir = Path.Combine(baseDir, "Reg");
			appdataDir = Path.Combine(baseDir, "AppData");
			documentDir = Path.Combine((context.GetExternalFilesDir(null) ?? context.FilesDir).AbsolutePath, "Documents");
			thumbnailDir = Path.Combine(documentDir, thumbFolder);
			symbolDir = Path.Combine(documentDir, symbolFolder);
			presentationDir = Path.Combine(documentDir, presentationFolder);
			foreach (string dir in new[] { libraryDir, regDir, appdataDir, documentDir, thumbnailDir, symbolDir, presentationDir })
				Directory.CreateDirectory(dir);
			AppSettings.FileName = Path.Combine(appdataDir, "settings.xml");
			ObjectFinder.DatabaseFile = Path.Combine(appdataDir, DBFile);
			ObjectFinder.SymbolResource = name => context.Resources.GetIdentifier(name, "raw", context.PackageName);
		}

		/// <summary>
		/// Fails closed: nothing is decoded, and the empty result matches no id.
		/// </summary>
		public static string AppDeCryptString(string sText)
		{
			return string.Empty;
		}

		static void OnUiThread(Action action)
		{
			var activity = _lastcontext as Activity;
			if (activity != null) activity.RunOnUiThread(action);
		}

		/// <summary>
		/// An alert with an OK button; with bFinish, OK also closes the current activity.
		/// </summary>
		public static void ShowAlertDialog(string sTitle, string sMessage, bool bFinish)
		{
			OnUiThread(() =>
			{
				var activity = (Activity)_lastcontext;
				var alert = new AlertDialog.Builder(activity);
				alert.SetTitle(sTitle);
				alert.SetMessage(sMessage);
				alert.SetPositiveButton("OK", (sender, e) => { if (bFinish) activity.Finish(); });
				alert.Create().Show();
			});
		}

		/// <summary>
		/// A tip with OK and "Don't Show Again" (which turns the plan view tip off in the settings).
		/// </summary>
		public static void ShowTipMessage(string sTitle, string sMessage, Context context, int nTipID)
		{
			var alert = new AlertDialog.Builder(context ?? _lastcontext);
			alert.SetTitle(sTitle);
			alert.SetMessage(sMessage);
			alert.SetPositiveButton("OK", (sender, e) => { });
			alert.SetNegativeButton("Don't Show Again", (sender, e) =>
			{
				Settings.TipPlanView = false;
				Settings.Write();
			});
			alert.Create().Show();
		}

		public static void ShowLoadingView(string sMessage, Context context)
		{
			DisposeLoadingView();
			loadingView = ShowProgress(context, null, sMessage);
		}

		public static void DisposeLoadingView()
		{
			Dismiss(ref loadingView);
		}

		public static void startDialog(string sMessage, string sTitle)
		{
			stopDialog();
			progressDialog = ShowProgress(_lastcontext, sTitle, sMessage);
		}

		public static void stopDialog()
		{
			Dismiss(ref progressDialog);
		}

		static ProgressDialog ShowProgress(Context context, string sTitle, string sMessage)
		{
			var dialog = new ProgressDialog(context ?? _lastcontext);
			if (sTitle != null) dialog.SetTitle(sTitle);
			dialog.SetMessage(sMessage);
			dialog.SetCancelable(false);
			dialog.Show();
			return dialog;
		}

		static void Dismiss(ref ProgressDialog dialog)
		{
			var d = dialog;
			dialog = null;
			if (d != null) d.Dismiss();
		}

		public static string sNTPServer = "www.ntp.org";

		/// <summary>
		/// True when a TCP connection to the host ("name" or a URL; port 80 unless the URL names
		/// another) opens within 3 seconds.
		/// </summary>
		public static bool IsReachable(string sHost, Activity activity)
		{
			try
			{
				var uri = new Uri(sHost.Contains("://") ? sHost : "http://" + sHost);
				using (var client = new TcpClient())
					return client.ConnectAsync(uri.Host, uri.Port).Wait(3000) && client.Connected;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The time from an SNTP query to sNTPServer, as local time; DateTime.MinValue on failure.
		/// </summary>
		public static DateTime GetNTPTime()
		{
			try
			{
				var data = new byte[48];
				data[0] = 0x1B;
				using (var udp = new UdpClient())
				{
					udp.Client.ReceiveTimeout = 3000;
					udp.Connect(sNTPServer, 123);
					udp.Send(data, data.Length);
					var remote = new IPEndPoint(IPAddress.Any, 0);
					data = udp.Receive(ref remote);
				}
				uint seconds = (uint)data[40] << 24 | (uint)data[41] << 16 | (uint)data[42] << 8 | data[43];
				return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
			}
			catch
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// The device's Wi-Fi MAC address, or with bSecure its ANDROID_ID.
		/// </summary>
		public static string GetMACID(Activity activity, bool bSecure)
		{
			if (bSecure)
				return Android.Provider.Settings.Secure.GetString(activity.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
			var wifi = (Android.Net.Wifi.WifiManager)activity.GetSystemService(Context.WifiService);
			return wifi.ConnectionInfo.MacAddress;
		}

		// The vendor's FTP server of the mobile database and the app's account on it.
		const string sDBFtpServer = "ftp.vendor.example", sDBFtpUser = "FTP_USER", sDBFtpPassword = "FTP_PASSWORD";

		/// <summary>
		/// Downloads the mobile database sRemoteFile from the vendor's FTP server into sDir/sLocalFile;
		/// false when the server can't be reached, refuses the login or has no such file.
		/// </summary>
		public static bool DownloadDBFromFTP(string sDir, string sRemoteFile, string sLocalFile, bool bForce)
		{
			try
			{
				using (var ftp = new Rebex.Net.Ftp())
				{
					ftp.Connect(sDBFtpServer);
					ftp.Login(sDBFtpUser, sDBFtpPassword);
					Directory.CreateDirectory(sDir);
					ftp.GetFile("/" + sRemoteFile, Path.Combine(sDir, sLocalFile));
					ftp.Disconnect();
					return true;
				}
			}
			catch (Rebex.Net.FtpException)
			{
				return false;
			}
		}

		/// <summary>
		/// The modification time of the database file on the vendor's FTP server; DateTime.MinValue on failure.
		/// </summary>
		public static DateTime CheckDBFileDateFTP(string sFileName)
		{
			try
			{
				using (var ftp = new Rebex.Net.Ftp())
				{
					ftp.Connect(sDBFtpServer);
					ftp.Login(sDBFtpUser, sDBFtpPassword);
					var dt = ftp.GetFileDateTime("/" + sFileName);
					ftp.Disconnect();
					return dt;
				}
			}
			catch (Rebex.Net.FtpException)
			{
				return DateTime.MinValue;
			}
		}
	}
}

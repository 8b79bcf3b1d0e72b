// Stand-in of the Android platform: android.content.pm (package manager, permissions, manifest enums).
using System;
using Android.Host;

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }
	public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
	public enum ScreenOrientation
	{
		Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorLandscape = 6, SensorPortrait = 7,
		ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10, UserLandscape = 11, UserPortrait = 12, FullUser = 13, Locked = 14
	}
	[Flags]
	public enum ConfigChanges
	{
		Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128,
		ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, Density = 4096, LayoutDirection = 8192, FontScale = 1073741824
	}
	[Flags]
	public enum PackageInfoFlags { Activities = 1, MetaData = 128, Permissions = 4096, Signatures = 64 }

	public class ApplicationInfo : Java.Lang.Object
	{
		public string PackageName { get { return AndroidHost.PackageName; } }
		public string DataDir { get { return AndroidHost.DataFolder("").Path; } }
		/// <summary>
		/// Always 29 here, whereas Android reports the target SDK from the app's manifest.
		/// </summary>
		public int TargetSdkVersion { get { return 29; } }
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
		public long LongVersionCode { get { return VersionCode; } }
		public ApplicationInfo ApplicationInfo { get; set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		internal static readonly PackageManager Instance = new PackageManager();
		public class NameNotFoundException : Java.Lang.Exception { public NameNotFoundException(string name) : base(name) { } }

		/// <summary>The host knows the app's own package (from its manifest) only.</summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			// Any package other than the app's own throws NameNotFoundException here, even one
			// that would be installed on a device, and the flags are ignored.
			if (packageName != AndroidHost.PackageName) throw new NameNotFoundException(packageName);
			return new PackageInfo { PackageName = packageName, VersionName = AndroidHost.VersionName, VersionCode = AndroidHost.VersionCode, ApplicationInfo = new ApplicationInfo() };
		}
		public PackageInfo GetPackageInfo(string packageName, int flags) { return GetPackageInfo(packageName, (PackageInfoFlags)flags); }
		/// <summary>
		/// Every feature is reported present here, while Android answers per device.
		/// </summary>
		public bool HasSystemFeature(string name) { return true; }
		/// <summary>
		/// Always null here, while Android gives the launch intent of an installed package that has
		/// a launcher activity.
		/// </summary>
		public Intent GetLaunchIntentForPackage(string packageName) { return null; }
		public const string FeatureCamera = "android.hardware.camera", FeatureCameraAny = "android.hardware.camera.any";
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE", WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE",
				Camera = "android.permission.CAMERA", Internet = "android.permission.INTERNET", AccessWifiState = "android.permission.ACCESS_WIFI_STATE",
				AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE", GetAccounts = "android.permission.GET_ACCOUNTS",
				ReadPhoneState = "android.permission.READ_PHONE_STATE", Bluetooth = "android.permission.BLUETOOTH",
				AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION", AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
		}
	}

	/// <summary>The framework's own resource ids (android.R).</summary>
	public static class Resource
	{
		public static class Id { public const int Home = 16908332, Text1 = 16908308, Text2 = 16908309, Content = 16908290, List = 16908298, Icon = 16908294, Title = 16908310, Button1 = 16908313, Button2 = 16908314, Button3 = 16908315, Message = 16908299, Empty = 16908292; }
		public static class Style { public const int Theme = 16973829, ThemeDeviceDefaultLight = 16974123, ThemeDeviceDefault = 16974120, ThemeDialog = 16973835, ThemeNoTitleBar = 16973830, ThemeTranslucentNoTitleBar = 16973841, ThemeHoloLight = 16973934, ThemeHoloLightDialog = 16973939, ThemeBlackNoTitleBarFullscreen = 16973833; }
		public static class Layout { public const int SimpleListItem1 = 17367043, SimpleListItem2 = 17367044, SimpleSpinnerItem = 17367048, SimpleSpinnerDropDownItem = 17367049, SimpleListItemSingleChoice = 17367055, SimpleListItemMultipleChoice = 17367056, SimpleDropDownItem1Line = 17367050, SelectDialogItem = 17367057; }
		public static class Drawable { public const int IcDialogAlert = 17301543, IcDialogInfo = 17301659, IcMenuCamera = 17301558, IcMenuGallery = 17301567, IcDelete = 17301564; }
		public static class Color { public const int Transparent = 17170445, White = 17170443, Black = 17170444; }
		public static class String { public const int Ok = 17039370, Cancel = 17039360, Yes = 17039379, No = 17039369; }
	}
}

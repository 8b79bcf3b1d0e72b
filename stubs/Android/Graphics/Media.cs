// Stand-in of the Android platform: android.media.MediaScannerConnection (the host's media scanner).
namespace Android.Media
{
	public class MediaScannerConnection : Java.Lang.Object
	{
		public interface IOnScanCompletedListener
		{
			void OnScanCompleted(string path, Android.Net.Uri uri);
		}

		/// <summary>Hands the files to the host's media scanner; the listener hears of each one.</summary>
		public static void ScanFile(Android.Content.Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
		{
			foreach (var p in paths)
			{
				Android.Host.AndroidHost.Log("media scan: " + p);
				if (callback != null)
				{
					var path = p;
					Android.Host.AndroidHost.Post(() => callback.OnScanCompleted(path, Android.Net.Uri.FromFile(new Java.IO.File(path))));
				}
			}
		}
	}
}

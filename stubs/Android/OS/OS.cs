// Stand-in of the Android platform: android.os (Bundle, Handler, Looper, Build, Environment, Process, StatFs).
using System;
using System.Collections.Generic;
using Android.Host;

namespace Android.OS
{
	public interface IParcelable : Android.Runtime.IJavaObject { }

	public class Bundle : Java.Lang.Object, IParcelable
	{
		readonly Dictionary<string, object> map = new Dictionary<string, object>();
		public Bundle() { }
		public Bundle(Bundle b) { if (b != null) PutAll(b); }

		T Get<T>(string key, T defaultValue) { return map.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
		public bool ContainsKey(string key) { return map.ContainsKey(key); }
		public ICollection<string> KeySet() { return map.Keys; }
		public bool IsEmpty { get { return map.Count == 0; } }
		public int Size() { return map.Count; }
		public void Remove(string key) { map.Remove(key); }
		public void Clear() { map.Clear(); }
		public void PutAll(Bundle b) { foreach (var kv in b.map) map[kv.Key] = kv.Value; }
		public Java.Lang.Object Get(string key) { return map.TryGetValue(key, out var v) ? v as Java.Lang.Object ?? Wrap(v) : null; }
		static Java.Lang.Object Wrap(object v)
		{
			switch (v) { case string s: return s; case int i: return i; case long l: return l; case bool b: return b; case float f: return f; case double d: return d; }
			return v == null ? null : v.ToString();
		}
		internal object Raw(string key) { return map.TryGetValue(key, out var v) ? v : null; }

		public void PutString(string key, string value) { map[key] = value; }
		public void PutStringArray(string key, string[] value) { map[key] = value; }
		public void PutStringArrayList(string key, IList<string> value) { map[key] = value; }
		public void PutInt(string key, int value) { map[key] = value; }
		public void PutLong(string key, long value) { map[key] = value; }
		public void PutBoolean(string key, bool value) { map[key] = value; }
		public void PutFloat(string key, float value) { map[key] = value; }
		public void PutDouble(string key, double value) { map[key] = value; }
		public void PutParcelable(string key, IParcelable value) { map[key] = value; }
		public void PutParcelableArrayList(string key, IList<IParcelable> value) { map[key] = value; }
		public void PutBundle(string key, Bundle value) { map[key] = value; }

		public string GetString(string key) { return Get<string>(key, null); }
		public string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public string[] GetStringArray(string key) { return Get<string[]>(key, null); }
		public IList<string> GetStringArrayList(string key) { return Get<IList<string>>(key, null); }
		public int GetInt(string key) { return Get(key, 0); }
		public int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public long GetLong(string key) { return Get(key, 0L); }
		public long GetLong(string key, long defaultValue) { return Get(key, defaultValue); }
		public bool GetBoolean(string key) { return Get(key, false); }
		public bool GetBoolean(string key, bool defaultValue) { return Get(key, defaultValue); }
		public float GetFloat(string key) { return Get(key, 0f); }
		public double GetDouble(string key) { return Get(key, 0d); }
		public IParcelable GetParcelable(string key) { return Get<IParcelable>(key, null); }
		public IList<IParcelable> GetParcelableArrayList(string key) { return Get<IList<IParcelable>>(key, null); }
		public Bundle GetBundle(string key) { return Get<Bundle>(key, null); }
	}

	/// <summary>The host has one looper: the main (UI) thread's queue in AndroidHost.</summary>
	public class Looper : Java.Lang.Object
	{
		static readonly Looper main = new Looper();
		public static Looper MainLooper { get { return main; } }
		public static Looper MyLooper() { return AndroidHost.IsMainThread ? main : null; }
		/// <summary>
		/// Does nothing, so MyLooper still gives null off the main thread; on Android it would then
		/// return that thread's new looper.
		/// </summary>
		public static void Prepare() { }
	}

	public class Message : Java.Lang.Object
	{
		public int What, Arg1, Arg2;
		public Java.Lang.Object Obj;
		public Bundle Data { get; set; }
		internal Handler Target;
		public static Message Obtain() { return new Message(); }
		public static Message Obtain(Handler h, int what) { return new Message { Target = h, What = what }; }
		public void SendToTarget() { Target.SendMessage(this); }
	}

	public class Handler : Java.Lang.Object
	{
		readonly Action<Message> handle;
		public Handler() { }
		/// <summary>
		/// The looper is ignored: every handler here posts to the host's main queue, and Looper
		/// answers MainLooper.
		/// </summary>
		public Handler(Looper looper) { }
		public Handler(Action<Message> handler) { handle = handler; }
		public Handler(Looper looper, Action<Message> handler) { handle = handler; }
		public Looper Looper { get { return Looper.MainLooper; } }
		public bool Post(Action action) { AndroidHost.Post(action); return true; }
		public bool Post(Java.Lang.IRunnable r) { AndroidHost.Post(r.Run); return true; }
		public bool PostDelayed(Action action, long delayMillis) { AndroidHost.PostDelayed(action, delayMillis); return true; }
		public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) { AndroidHost.PostDelayed(r.Run, delayMillis); return true; }
		public void RemoveCallbacks(Action action) { AndroidHost.RemoveCallbacks(action); }
		/// <summary>
		/// Removes nothing here, so queued work still runs; Android drops the pending callbacks and
		/// messages with this token, or all of them for null.
		/// </summary>
		public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
		public bool SendMessage(Message msg) { msg.Target = this; AndroidHost.Post(() => HandleMessage(msg)); return true; }
		public bool SendEmptyMessage(int what) { return SendMessage(new Message { What = what }); }
		public Message ObtainMessage(int what) { return Message.Obtain(this, what); }
		public virtual void HandleMessage(Message msg) { handle?.Invoke(msg); }
	}

	public enum BuildVersionCodes
	{
		Base = 1, Kitkat = 19, Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30, S = 31,
		IceCreamSandwich = 14, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18, Honeycomb = 11
	}

	public static class Build
	{
		public static string Model { get { return AndroidHost.Model; } }
		public static string Manufacturer { get { return AndroidHost.Manufacturer; } }
		/// <summary>
		/// Brand reuses the manufacturer, and Device and Product reuse the model; Android reports
		/// separate values.
		/// </summary>
		public static string Brand { get { return AndroidHost.Manufacturer; } }
		public static string Device { get { return AndroidHost.Model; } }
		public static string Product { get { return AndroidHost.Model; } }
		public static string Serial { get { return "unknown"; } }
		public static string Id { get { return "QP1A"; } }
		public static class VERSION
		{
			/// <summary>
			/// Fixed at API 29, with Release "10", whatever the host runs.
			/// </summary>
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.Q; } }
			public static string Release { get { return "10"; } }
			public static string Sdk { get { return "29"; } }
		}
	}

	/// <summary>External storage is DataDir/external.</summary>
	public static class Environment
	{
		public const string DirectoryDcim = "DCIM", DirectoryDocuments = "Documents", DirectoryPictures = "Pictures", DirectoryDownloads = "Download",
			DirectoryMovies = "Movies", DirectoryMusic = "Music", MediaMounted = "mounted";
		public static Java.IO.File ExternalStorageDirectory { get { return AndroidHost.DataFolder("external"); } }
		public static Java.IO.File DataDirectory { get { return AndroidHost.DataFolder("data"); } }
		public static Java.IO.File RootDirectory { get { return new Java.IO.File("/system"); } }
		public static string ExternalStorageState { get { return MediaMounted; } }
		public static Java.IO.File GetExternalStoragePublicDirectory(string type) { return new Java.IO.File(ExternalStorageDirectory, type); }
		public static bool IsExternalStorageEmulated { get { return true; } }
	}

	public static class Process
	{
		public static int MyPid() { return System.Environment.ProcessId; }
		/// <summary>
		/// Other pids are ignored; Android would signal that process if the app may kill it.
		/// </summary>
		public static void KillProcess(int pid) { if (pid == MyPid()) AndroidHost.Kill(); }
	}

	public class StatFs : Java.Lang.Object
	{
		readonly System.IO.DriveInfo drive;
		public StatFs(string path) { drive = new System.IO.DriveInfo(System.IO.Path.GetFullPath(path)); }
		/// <summary>
		/// The block size is fixed at 4096, not read from the file system; the counts below divide
		/// the drive's byte totals by it, so 10,000,000 bytes free give 2441 blocks.
		/// </summary>
		public long BlockSizeLong { get { return 4096; } }
		public int BlockSize { get { return 4096; } }
		public long BlockCountLong { get { return drive.TotalSize / 4096; } }
		public int BlockCount { get { return (int)Math.Min(int.MaxValue, BlockCountLong); } }
		public long AvailableBlocksLong { get { return drive.AvailableFreeSpace / 4096; } }
		public int AvailableBlocks { get { return (int)Math.Min(int.MaxValue, AvailableBlocksLong); } }
		public long FreeBlocksLong { get { return drive.TotalFreeSpace / 4096; } }
		public int FreeBlocks { get { return (int)Math.Min(int.MaxValue, FreeBlocksLong); } }
	}

	/// <summary>Developer checks of the device; the host checks nothing.</summary>
	public sealed class StrictMode : Java.Lang.Object
	{
		public sealed class VmPolicy : Java.Lang.Object
		{
			public sealed class Builder : Java.Lang.Object
			{
				public Builder() { }
				public Builder(VmPolicy @base) { }
				public VmPolicy Build() { return new VmPolicy(); }
			}
		}
		public static VmPolicy GetVmPolicy() { return new VmPolicy(); }
		public static void SetVmPolicy(VmPolicy policy) { }
	}

	public static class SystemClock
	{
		public static long UptimeMillis() { return System.Environment.TickCount64; }
		/// <summary>
		/// Same count as UptimeMillis here; on Android only this one includes time spent in deep
		/// sleep.
		/// </summary>
		public static long ElapsedRealtime() { return System.Environment.TickCount64; }
	}
}

// Stand-in of the Android platform: the host machinery (the device and its user).
// It installs and starts the app, owns the main (UI) thread's message queue, the window list
// (activities, dialogs, popups), the last toasts and the intents the app sent to other apps.
// Both stubs/AndroidHost (the console program) and the tests drive the app through this class.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.Host
{
	public static partial class AndroidHost
	{
		// Device settings
		public static int DisplayWidth = 1920;
		public static int DisplayHeight = 1080;
		public static float Density = 2f;
		public static string DataDir;          // files, cache, external storage, DCIM live under it
		public static string AppDir;           // folder holding the app's Resources/ and Assets/
		public static System.Reflection.Assembly AppAssembly;
		public static string DeviceId = "0123456789abcdef";
		public static string MacAddress = "02:00:00:00:00:00";
		public static string Manufacturer = "Host";
		public static string Model = "Host Device";

		// The main thread's message queue
		class Message { public Action Action; public DateTime Due; public long Seq; }
		static readonly List<Message> queue = new List<Message>();
		static long seq;
		public static Thread MainThread;

		public static void Post(Action action) { PostDelayed(action, 0); }

		public static void PostDelayed(Action action, long delayMillis)
		{
			lock (queue)
			{
				queue.Add(new Message { Action = action, Due = DateTime.UtcNow.AddMilliseconds(delayMillis), Seq = seq++ });
				Monitor.PulseAll(queue);
			}
		}

		/// <summary>Takes out the queued messages that run this action (Handler.RemoveCallbacks).</summary>
		public static void RemoveCallbacks(Action action) { lock (queue) queue.RemoveAll(m => m.Action == action); }

		/// <summary>The main thread's SynchronizationContext: await continuations come back through the queue, as on a device.</summary>
		sealed class MainLoopContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) { AndroidHost.Post(() => d(state)); }
			public override void Send(SendOrPostCallback d, object state)
			{
				if (IsMainThread) { d(state); return; }
				using (var done = new ManualResetEventSlim())
				{
					AndroidHost.Post(() => { try { d(state); } finally { done.Set(); } });
					done.Wait();
				}
			}
			public override SynchronizationContext CreateCopy() { return this; }
		}

		/// <summary>Makes the calling thread the app's main (UI) thread.</summary>
		public static void BecomeMainThread()
		{
			MainThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new MainLoopContext());
		}

		public static bool IsMainThread { get { return MainThread == null || Thread.CurrentThread == MainThread; } }

		/// <summary>Runs every message that is due now, laying out before each; returns how many ran.</summary>
		public static int PumpOnce()
		{
			int n = 0;
			while (!Killed)
			{
				LayoutRequested();
				Message next = null;
				lock (queue)
				{
					var now = DateTime.UtcNow;
					foreach (var m in queue)
						if (m.Due <= now && (next == null || m.Due < next.Due || (m.Due == next.Due && m.Seq < next.Seq)))
							next = m;
					if (next != null) queue.Remove(next);
				}
				if (next == null) return n;
				next.Action();
				n++;
			}
			return n;
		}

		/// <summary>Lays out each visible window whose views asked for it, as the device does within a frame.</summary>
		static void LayoutRequested()
		{
			foreach (var w in VisibleWindows()) if (w.WindowView.IsLayoutRequested) LayoutWindow(w);
		}

		/// <summary>Pumps the queue until it has been idle (no due message) for idleMillis, or timeoutMillis passed.</summary>
		public static void Pump(int idleMillis = 200, int timeoutMillis = 10000)
		{
			var end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
			var idleSince = DateTime.UtcNow;
			while (DateTime.UtcNow < end && !Killed)
			{
				if (PumpOnce() > 0) { idleSince = DateTime.UtcNow; continue; }
				if ((DateTime.UtcNow - idleSince).TotalMilliseconds >= idleMillis) return;
				lock (queue) Monitor.Wait(queue, 10);
			}
		}

		// What the screen shows, bottom first: activities, dialogs, popup windows.
		public static readonly List<object> Windows = new List<object>();
		public static readonly List<string> Toasts = new List<string>();
		public static void ShowToast(string text) { lock (Toasts) { Toasts.Add(text); if (Toasts.Count > 10) Toasts.RemoveAt(0); } }
		public static void Log(string text) { Console.WriteLine(text); }

		// The app's resources: its generated class ProLandscapeCompanion.Droid.Resource with nested classes
		// Layout, Id, Drawable, String, Menu, Raw, Style, Mipmap of int constants; files under AppDir/Resources.
		public static Type ResourceClass { get { return AppAssembly == null ? null : AppAssembly.GetType("ProLandscapeCompanion.Droid.Resource"); } }

		/// <summary>Name of the resource constant with this id in Resource.{kind} (kind e.g. "Layout", "Id"), or null.</summary>
		public static string ResourceName(string kind, int id)
		{
			var t = ResourceClass == null ? null : ResourceClass.GetNestedType(kind);
			if (t == null) return null;
			foreach (var f in t.GetFields())
				if (f.IsLiteral && (int)f.GetRawConstantValue() == id) return f.Name;
			return null;
		}

		/// <summary>Id of Resource.{kind}.{name}, or 0.</summary>
		public static int ResourceId(string kind, string name)
		{
			var t = ResourceClass == null ? null : ResourceClass.GetNestedType(kind);
			var f = t == null ? null : t.GetField(name);
			return f == null ? 0 : (int)f.GetRawConstantValue();
		}

		/// <summary>Path of AppDir/Resources/{folder}/{name}.* (first match; Android resource file names are lower case,
		/// so Resource.Raw.Tree finds tree.svg), or null.</summary>
		public static string ResourceFile(string folder, string name)
		{
			var dir = System.IO.Path.Combine(AppDir ?? ".", "Resources", folder);
			if (!System.IO.Directory.Exists(dir)) return null;
			foreach (var f in System.IO.Directory.GetFiles(dir, name + ".*", new System.IO.EnumerationOptions { MatchCasing = System.IO.MatchCasing.CaseInsensitive })) return f;
			return null;
		}
	}

	/// <summary>
	/// A window the host shows and draws, bottom first in AndroidHost.Windows: implemented (explicitly) by
	/// Activity, Dialog and PopupWindow. The host lays the view out at (X, Y) with the given size
	/// (a size of -1 means the display's), draws it, and dispatches touches to the topmost window under a point.
	/// </summary>
	public interface IHostWindow
	{
		Android.Views.View WindowView { get; }
		int WindowX { get; }
		int WindowY { get; }
		int WindowWidth { get; }
		int WindowHeight { get; }
		string WindowTitle { get; }
	}

	/// <summary>Optional for a window: a touch outside its frame went to it first; true = consumed (modal windows).</summary>
	public interface IHostOutsideTouch
	{
		bool OnOutsideTouch(Android.Views.MotionEvent e);
	}
}

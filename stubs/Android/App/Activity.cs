// Stand-in of the Android platform: android.app.Activity, Application, the manifest attributes, ContextThemeWrapper.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Views
{
	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper() { }
		public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { ThemeResId = themeResId; }
		internal int ThemeResId;
		/// <summary>
		/// Only records the id in this stub. On Android, setting a theme also changes the styles of
		/// views inflated after the call.
		/// </summary>
		public virtual void SetTheme(int resid) { ThemeResId = resid; }
	}
}

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string RoundIcon { get; set; }
		public string Theme { get; set; }
		public string Name { get; set; }
		public string TaskAffinity { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public bool Exported { get; set; }
		public bool Enabled { get; set; } = true;
		public bool AlwaysRetainTaskState { get; set; }
		public bool ClearTaskOnLaunch { get; set; }
		public bool ExcludeFromRecents { get; set; }
		public bool HardwareAccelerated { get; set; }
		public bool ResizeableActivity { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
		public ConfigChanges ConfigurationChanges { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
		public Type ParentActivity { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool Debuggable { get; set; }
		public bool AllowBackup { get; set; }
		public bool LargeHeap { get; set; }
		public bool HardwareAccelerated { get; set; }
		public bool UsesCleartextTraffic { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string DataMimeType { get; set; }
		public string DataScheme { get; set; }
		public string DataHost { get; set; }
		public string Label { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name) { Name = name; }
		public string Name { get; }
		public string Value { get; set; }
		public string Resource { get; set; }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class UsesPermissionAttribute : Attribute
	{
		public UsesPermissionAttribute() { }
		public UsesPermissionAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}

	public class Application : ContextWrapper
	{
		public Application() { }
		protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }
		public static Context Context { get { return AndroidHost.Application; } }
		/// <summary>
		/// Returns a new Handler on the main looper on every call. Xamarin.Android's property is
		/// instead a System.Threading.SynchronizationContext that posts to the UI thread.
		/// </summary>
		public static Handler SynchronizationContext { get { return new Handler(Looper.MainLooper); } }
		public virtual void OnCreate() { }
		public virtual void OnTerminate() { }
		public virtual void OnLowMemory() { }
	}

	public class Activity : ContextThemeWrapper, IHostWindow
	{
		internal enum State { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }
		internal State state;
		internal Activity caller;           // who started it for a result
		internal int requestCode = -1;
		internal Result resultCode = Result.Canceled;
		internal Intent resultData;
		internal IMenu menu;
		internal Fragment resultFragment;

		public Activity() { }
		protected Activity(IntPtr javaReference, JniHandleOwnership transfer) { }

		Window window;
		FragmentManager fragmentManager;
		string title;

		public Window Window { get { return window ?? (window = new Window(this)); } }
		public IWindowManager WindowManager { get { return Window.WindowManager; } }
		public Intent Intent { get; set; }
		public Application Application { get { return AndroidHost.Application; } }
		public FragmentManager FragmentManager { get { return fragmentManager ?? (fragmentManager = new FragmentManager(this)); } }
		public virtual ActionBar ActionBar { get { return null; } }   // the app draws its own bar; the host shows no platform action bar
		public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
		public virtual MenuInflater MenuInflater { get { return new MenuInflater(this); } }
		public LayoutInflater LayoutInflater { get { return LayoutInflater.From(this); } }
		public View CurrentFocus { get { return Window.CurrentFocus; } }
		public bool IsFinishing { get; internal set; }
		public bool IsDestroyed { get { return state == State.Destroyed; } }
		/// <summary>
		/// Always false in this stub. On Android it is true while the activity is being destroyed
		/// to be recreated for a configuration change.
		/// </summary>
		public bool IsChangingConfigurations { get { return false; } }
		public Activity Parent { get { return null; } }
		public ComponentName CallingActivity { get { return caller == null ? null : new ComponentName(caller, caller.GetType()); } }
		public ComponentName ComponentName { get { return new ComponentName(this, GetType()); } }
		public string Title { get { return title ?? AndroidHost.ActivityLabel(GetType()); } set { title = value; } }
		public void SetTitle(int titleId) { Title = GetString(titleId); }
		public override Context ApplicationContext { get { return AndroidHost.Application; } }

		public virtual void SetContentView(int layoutResID) { Window.SetContentView(layoutResID); }
		public virtual void SetContentView(View view) { Window.SetContentView(view); }
		public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) { Window.SetContentView(view, @params); }
		public void AddContentView(View view, ViewGroup.LayoutParams @params) { Window.AddContentView(view, @params); }
		public View FindViewById(int id) { return Window.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return Window.FindViewById<T>(id); }
		public bool RequestWindowFeature(WindowFeatures featureId) { return Window.RequestFeature(featureId); }

		public void RunOnUiThread(Action action) { if (AndroidHost.IsMainThread) action(); else AndroidHost.Post(action); }
		public void RunOnUiThread(Java.Lang.IRunnable action) { RunOnUiThread(action.Run); }

		public override void StartActivity(Intent intent) { AndroidHost.StartActivity(this, intent, -1); }
		public virtual void StartActivityForResult(Intent intent, int requestCode) { AndroidHost.StartActivity(this, intent, requestCode); }
		public void StartActivityForResult(Type activityType, int requestCode) { StartActivityForResult(new Intent(this, activityType), requestCode); }
		public void SetResult(Result resultCode) { SetResult(resultCode, null); }
		public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }
		public virtual void Finish() { AndroidHost.FinishActivity(this); }
		public void FinishAffinity() { AndroidHost.FinishAll(); }
		/// <summary>
		/// Does nothing in this stub. On Android it moves the activity's task to the back of the
		/// activity stack and reports whether it did.
		/// </summary>
		public void MoveTaskToBack(bool nonRoot) { }

		public void RequestPermissions(string[] permissions, int requestCode) { AndroidHost.RequestPermissions(this, permissions, requestCode); }
		/// <summary>
		/// Always false here. Android returns true when the user has denied the permission before
		/// and the app should explain why it needs it.
		/// </summary>
		public virtual bool ShouldShowRequestPermissionRationale(string permission) { return false; }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

		public void InvalidateOptionsMenu() { AndroidHost.Post(() => { if (state != State.Destroyed) BuildMenu(); }); }
		internal void BuildMenu()
		{
			var m = new MenuImpl(this);
			if (OnCreateOptionsMenu(m))
			{
				foreach (var f in FragmentManager.Added) if (f.HasOptionsMenu && !f.IsHidden) f.OnCreateOptionsMenu(m, MenuInflater);
				OnPrepareOptionsMenu(m);
				menu = m;
			}
			else menu = null;
		}
		/// <summary>
		/// Does nothing in this stub. On Android it opens the activity's options menu on screen.
		/// </summary>
		public void OpenOptionsMenu() { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
		/// <summary>
		/// Here the base method passes the item on to added, visible fragments that have options
		/// menus. On Android, fragments are asked by OnMenuItemSelected after this method returns
		/// false. So in this stub, an override that does not call the base never reaches the
		/// fragments.
		/// </summary>
		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			foreach (var f in FragmentManager.Added) if (f.HasOptionsMenu && !f.IsHidden && f.OnOptionsItemSelected(item)) return true;
			return false;
		}
		public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) { return OnOptionsItemSelected(item); }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnPostCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPostResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
		protected virtual void OnUserLeaveHint() { }
		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		public virtual void OnLowMemory() { foreach (var f in FragmentManager.Added) f.OnLowMemory(); }
		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
		public virtual void OnWindowFocusChanged(bool hasFocus) { }
		public virtual void OnAttachedToWindow() { }
		public virtual void OnDetachedFromWindow() { }

		public virtual void OnBackPressed() { if (!FragmentManager.PopBackStackImmediate()) Finish(); }
		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) { return keyCode == Keycode.Back; }
		public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			if (keyCode != Keycode.Back) return false;
			OnBackPressed();
			return true;
		}
		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			if (Window.DecorView.DispatchKeyEvent(e)) return true;
			return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
		}
		public virtual bool DispatchTouchEvent(MotionEvent ev) { return Window.DecorView.DispatchTouchEvent(ev) || OnTouchEvent(ev); }
		public virtual bool OnTouchEvent(MotionEvent e) { return false; }

		// Life cycle steps, driven by the host (order as Android's performXxx: fragments follow the activity up, lead it down).
		internal void PerformCreate(Bundle b) { OnCreate(b); state = State.Created; FragmentManager.DispatchState(); }
		internal void PerformPostCreate(Bundle b) { OnPostCreate(b); }
		internal void PerformStart() { OnStart(); state = State.Started; FragmentManager.DispatchState(); }
		internal void PerformRestart() { OnRestart(); }
		internal void PerformResume() { OnResume(); state = State.Resumed; FragmentManager.DispatchState(); OnPostResume(); Window.IsActive = true; }
		internal void PerformPause() { state = State.Paused; FragmentManager.DispatchState(); OnPause(); Window.IsActive = false; }
		internal void PerformStop() { state = State.Stopped; FragmentManager.DispatchState(); OnStop(); }
		internal void PerformDestroy() { state = State.Destroyed; FragmentManager.DispatchState(); OnDestroy(); }
		internal void PerformNewIntent(Intent i) { OnNewIntent(i); }
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }

		View IHostWindow.WindowView { get { return Window.DecorView; } }
		int IHostWindow.WindowX { get { return 0; } }
		int IHostWindow.WindowY { get { return 0; } }
		int IHostWindow.WindowWidth { get { return -1; } }
		int IHostWindow.WindowHeight { get { return -1; } }
		string IHostWindow.WindowTitle { get { return GetType().Name; } }
	}

	public enum ActionBarDisplayOptions { UseLogo = 1, ShowHome = 2, HomeAsUp = 4, ShowTitle = 8, ShowCustom = 16 }
	public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

	/// <summary>The platform action bar; the host's activities have none (Activity.ActionBar is null).</summary>
	public abstract class ActionBar : Java.Lang.Object
	{
		public abstract class Tab : Java.Lang.Object
		{
			public abstract int Position { get; }
			public abstract void Select();
			public abstract string Text { get; set; }
		}
		public abstract ActionBarDisplayOptions DisplayOptions { get; set; }
		public abstract ActionBarNavigationMode NavigationMode { get; set; }
		public abstract string Title { get; set; }
		public abstract int TabCount { get; }
		public abstract Tab SelectedTab { get; }
		public abstract Tab GetTabAt(int index);
		public abstract void SelectTab(Tab tab);
		public abstract void RemoveTabAt(int position);
		public abstract void SetDisplayShowHomeEnabled(bool showHome);
		public abstract void SetDisplayShowTitleEnabled(bool showTitle);
		public abstract void SetDisplayUseLogoEnabled(bool useLogo);
		public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
		public abstract void Hide();
		public abstract void Show();
	}
}

// Stand-in of the Android platform: android.app.Fragment, FragmentManager, FragmentTransaction (life cycle and back stack).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public class Fragment : Java.Lang.Object
	{
		// Fragment states as Android counts them
		internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;
		internal int fstate;
		internal bool added;
		internal FragmentManager manager;

		public Fragment() { }
		protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) { }

		public Activity Activity { get; internal set; }
		public Context Context { get { return Activity; } }
		public View View { get; internal set; }
		public Bundle Arguments { get; set; }
		public int Id { get; internal set; }
		public string Tag { get; internal set; }
		public bool IsAdded { get { return Activity != null && added; } }
		public bool IsHidden { get; internal set; }
		/// <summary>
		/// Always false in this stub, unlike Android, where a fragment detached by a transaction
		/// reports true until it is attached again.
		/// </summary>
		public bool IsDetached { get { return false; } }
		public bool IsRemoving { get; internal set; }
		public bool IsResumed { get { return fstate == Resumed; } }
		/// <summary>
		/// Always false in this stub, unlike Android, which gives true for a fragment inflated from
		/// a fragment tag in a layout.
		/// </summary>
		public bool IsInLayout { get { return false; } }
		public bool IsVisible { get { return IsAdded && !IsHidden && View != null && View.Parent != null && View.Visibility == ViewStates.Visible; } }
		public bool RetainInstance { get; set; }
		public bool HasOptionsMenu { get; private set; }
		public bool UserVisibleHint { get; set; } = true;
		public FragmentManager FragmentManager { get { return manager; } }
		public Android.Content.Res.Resources Resources { get { if (Activity == null) throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity"); return Activity.Resources; } }
		public LayoutInflater LayoutInflater { get { return LayoutInflater.From(Activity); } }

		public void SetHasOptionsMenu(bool hasMenu) { HasOptionsMenu = hasMenu; }
		public string GetString(int resId) { return Resources.GetString(resId); }
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) { return Resources.GetString(resId, formatArgs); }
		public void StartActivity(Intent intent) { Activity.StartActivity(intent); }
		public void StartActivityForResult(Intent intent, int requestCode) { AndroidHost.StartActivity(Activity, intent, requestCode, this); }
		public void RequestPermissions(string[] permissions, int requestCode) { AndroidHost.RequestPermissions(Activity, permissions, requestCode, this); }

		public virtual void OnAttach(Context context) { if (context is Activity a) OnAttach(a); }
		public virtual void OnAttach(Activity activity) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnDetach() { }
		public virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual void OnHiddenChanged(bool hidden) { }
		public virtual void OnLowMemory() { }
		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
		public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual void OnPrepareOptionsMenu(IMenu menu) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
	}

	public enum FragmentTransit { None = 0, EnterMask = 4096, ExitMask = 8192, Unset = -1, FragmentOpen = 4097, FragmentClose = 8194, FragmentFade = 4099 }

	[Flags]
	public enum PopBackStackFlags { None = 0, Inclusive = 1 }

	public abstract class FragmentTransaction : Java.Lang.Object
	{
		public abstract FragmentTransaction Add(Fragment fragment, string tag);
		public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);
		public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
		public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);
		public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);
		public abstract FragmentTransaction Remove(Fragment fragment);
		public abstract FragmentTransaction Hide(Fragment fragment);
		public abstract FragmentTransaction Show(Fragment fragment);
		public abstract FragmentTransaction AddToBackStack(string name);
		public abstract FragmentTransaction SetTransition(FragmentTransit transit);
		public abstract FragmentTransaction SetCustomAnimations(int enter, int exit);
		public abstract FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit);
		public abstract int Commit();
		public abstract int CommitAllowingStateLoss();
		public abstract void CommitNow();
		public abstract bool IsEmpty { get; }
	}

	public class FragmentManager : Java.Lang.Object
	{
		enum Cmd { Add, Remove, Hide, Show }
		class Op { public Cmd Cmd; public Fragment F; public int Container; public string Tag; }

		class Record : FragmentTransaction
		{
			readonly FragmentManager fm;
			internal readonly List<Op> Ops = new List<Op>();
			internal bool BackStack, Committed;
			internal string Name;
			internal int Index = -1;
			public Record(FragmentManager fm) { this.fm = fm; }
			FragmentTransaction Do(Cmd c, Fragment f, int container = 0, string tag = null)
			{
				if (f == null) throw new ArgumentNullException("fragment");
				Ops.Add(new Op { Cmd = c, F = f, Container = container, Tag = tag });
				return this;
			}
			public override FragmentTransaction Add(Fragment fragment, string tag) { return Do(Cmd.Add, fragment, 0, tag); }
			public override FragmentTransaction Add(int containerViewId, Fragment fragment) { return Do(Cmd.Add, fragment, containerViewId); }
			public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { return Do(Cmd.Add, fragment, containerViewId, tag); }
			public override FragmentTransaction Replace(int containerViewId, Fragment fragment) { return Replace(containerViewId, fragment, null); }
			public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
			{
				// a replace is the removal of every fragment in the container (known when it runs), then an add
				Ops.Add(new Op { Cmd = Cmd.Remove, F = null, Container = containerViewId });
				return Do(Cmd.Add, fragment, containerViewId, tag);
			}
			public override FragmentTransaction Remove(Fragment fragment) { return Do(Cmd.Remove, fragment); }
			public override FragmentTransaction Hide(Fragment fragment) { return Do(Cmd.Hide, fragment); }
			public override FragmentTransaction Show(Fragment fragment) { return Do(Cmd.Show, fragment); }
			public override FragmentTransaction AddToBackStack(string name) { BackStack = true; Name = name; return this; }
			/// <summary>
			/// The transition and both custom-animation overloads below ignore their arguments, so
			/// no animation is played, unlike Android.
			/// </summary>
			public override FragmentTransaction SetTransition(FragmentTransit transit) { return this; }
			public override FragmentTransaction SetCustomAnimations(int enter, int exit) { return this; }
			public override FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) { return this; }
			public override int Commit()
			{
				if (Committed) throw new Java.Lang.IllegalStateException("commit already called");
				Committed = true;
				lock (fm.pending) fm.pending.Add(this);
				AndroidHost.Post(fm.RunPending);
				return BackStack ? fm.backStack.Count : -1;
			}
			/// <summary>
			/// Android's Commit throws IllegalStateException after the activity has saved its
			/// state, while this variant does not. Commit here has no such check, so the two behave
			/// alike.
			/// </summary>
			public override int CommitAllowingStateLoss() { return Commit(); }
			/// <summary>
			/// Android throws IllegalStateException when CommitNow is called on a transaction that
			/// was added to the back stack or already committed. This stub makes neither check and
			/// runs the operations at once. It can also push the record onto the back stack.
			/// </summary>
			public override void CommitNow() { Committed = true; fm.Execute(this); }
			public override bool IsEmpty { get { return Ops.Count == 0; } }
		}

		readonly Activity activity;
		readonly List<Fragment> added = new List<Fragment>();
		readonly List<Record> backStack = new List<Record>();
		readonly List<Record> pending = new List<Record>();

		internal FragmentManager(Activity activity) { this.activity = activity; }

		internal IList<Fragment> Added { get { return added.ToList(); } }
		public IList<Fragment> Fragments { get { return added.ToList(); } }
		public int BackStackEntryCount { get { return backStack.Count; } }
		public event EventHandler BackStackChanged;
		public FragmentTransaction BeginTransaction() { return new Record(this); }

		public Fragment FindFragmentById(int id)
		{
			for (int i = added.Count - 1; i >= 0; i--) if (added[i].Id == id) return added[i];
			for (int i = added.Count - 1; i >= 0; i--) if (added[i].View != null && added[i].View.Id == id) return added[i];
			return null;
		}
		public Fragment FindFragmentByTag(string tag) { for (int i = added.Count - 1; i >= 0; i--) if (added[i].Tag == tag) return added[i]; return null; }

		public bool ExecutePendingTransactions()
		{
			bool any = false;
			while (true)
			{
				Record r;
				lock (pending) { if (pending.Count == 0) return any; r = pending[0]; pending.RemoveAt(0); }
				Execute(r);
				any = true;
			}
		}
		void RunPending() { if (activity.state != Activity.State.Destroyed) ExecutePendingTransactions(); }

		public void PopBackStack() { AndroidHost.Post(() => PopBackStackImmediate()); }
		public void PopBackStack(string name, PopBackStackFlags flags) { AndroidHost.Post(() => PopBackStackImmediate(name, flags)); }
		public void PopBackStack(int id, PopBackStackFlags flags) { AndroidHost.Post(() => PopBackStackImmediate(id, flags)); }
		public bool PopBackStackImmediate() { return PopBackStackImmediate(null, PopBackStackFlags.None); }
		public bool PopBackStackImmediate(int id, PopBackStackFlags flags)
		{
			ExecutePendingTransactions();
			int i = backStack.FindLastIndex(r => r.Index == id);
			return i >= 0 && PopTo((flags & PopBackStackFlags.Inclusive) != 0 ? i : i + 1);
		}
		public bool PopBackStackImmediate(string name, PopBackStackFlags flags)
		{
			ExecutePendingTransactions();
			if (name == null) return PopTo((flags & PopBackStackFlags.Inclusive) != 0 ? 0 : backStack.Count - 1);
			int i = backStack.FindLastIndex(r => r.Name == name);
			if (i < 0) return false;
			if ((flags & PopBackStackFlags.Inclusive) != 0) while (i > 0 && backStack[i - 1].Name == name) i--;
			else i++;
			return PopTo(i);
		}
		bool PopTo(int index)
		{
			if (index < 0 || index >= backStack.Count) return false;
			while (backStack.Count > index)
			{
				var r = backStack[backStack.Count - 1];
				backStack.RemoveAt(backStack.Count - 1);
				for (int i = r.Ops.Count - 1; i >= 0; i--)
				{
					var op = r.Ops[i];
					switch (op.Cmd)
					{
						case Cmd.Add: RemoveFragment(op.F, false); break;
						case Cmd.Remove: AddFragment(op.F, op.F.Id, op.F.Tag); break;
						case Cmd.Hide: ShowFragment(op.F, true); break;
						case Cmd.Show: ShowFragment(op.F, false); break;
					}
				}
			}
			BackStackChanged?.Invoke(this, EventArgs.Empty);
			return true;
		}

		void Execute(Record r)
		{
			var done = new List<Op>();
			foreach (var op in r.Ops)
			{
				if (op.Cmd == Cmd.Remove && op.F == null)
				{
					foreach (var f in added.Where(f => f.Id == op.Container).ToList())
					{
						RemoveFragment(f, r.BackStack);
						done.Add(new Op { Cmd = Cmd.Remove, F = f });
					}
					continue;
				}
				switch (op.Cmd)
				{
					case Cmd.Add: AddFragment(op.F, op.Container, op.Tag); break;
					case Cmd.Remove: RemoveFragment(op.F, r.BackStack); break;
					case Cmd.Hide: ShowFragment(op.F, false); break;
					case Cmd.Show: ShowFragment(op.F, true); break;
				}
				done.Add(op);
			}
			r.Ops.Clear();
			r.Ops.AddRange(done);
			if (r.BackStack)
			{
				r.Index = backStack.Count;
				backStack.Add(r);
				BackStackChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		void AddFragment(Fragment f, int container, string tag)
		{
			if (added.Contains(f)) throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
			f.Id = container;
			if (tag != null) f.Tag = tag;
			f.added = true;
			f.IsRemoving = false;
			f.manager = this;
			added.Add(f);
			MoveToState(f, ActivityLevel);
		}

		void RemoveFragment(Fragment f, bool keepForBackStack)
		{
			if (!added.Remove(f)) return;
			f.IsRemoving = true;
			MoveToState(f, keepForBackStack ? Math.Min(f.fstate, Fragment.Created) : Fragment.Initializing);
			f.added = false;
		}

		void ShowFragment(Fragment f, bool show)
		{
			if (f.IsHidden != show) return;
			f.IsHidden = !show;
			if (f.View != null) f.View.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
			f.OnHiddenChanged(!show);
		}

		int ActivityLevel
		{
			get
			{
				switch (activity.state)
				{
					case Activity.State.Created: case Activity.State.Stopped: return Fragment.ActivityCreated;
					case Activity.State.Started: case Activity.State.Paused: return Fragment.Started;
					case Activity.State.Resumed: return Fragment.Resumed;
					case Activity.State.Destroyed: return Fragment.Initializing;
					default: return Fragment.Created;
				}
			}
		}

		internal void DispatchState() { foreach (var f in added.ToList()) MoveToState(f, ActivityLevel); }

		void MoveToState(Fragment f, int target)
		{
			while (f.fstate < target)
			{
				switch (f.fstate)
				{
					case Fragment.Initializing:
						f.Activity = activity;
						f.manager = this;
						f.OnAttach((Context)activity);
						// Every create callback, including OnActivityCreated and OnViewCreated
						// below, receives null for savedInstanceState here. Android passes the
						// saved bundle when a fragment is recreated.
						f.OnCreate(null);
						break;
					case Fragment.Created:
						ViewGroup container = null;
						if (f.Id != 0)
						{
							container = activity.FindViewById(f.Id) as ViewGroup;
							if (container == null) throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.Id.ToString("x") + " for fragment " + f.GetType().Name);
						}
						var v = f.OnCreateView(LayoutInflater.From(activity), container, null);
						f.View = v;
						if (v != null)
						{
							if (container != null) container.AddView(v);
							if (f.IsHidden) v.Visibility = ViewStates.Gone;
							f.OnViewCreated(v, null);
						}
						f.OnActivityCreated(null);
						break;
					case Fragment.ActivityCreated: f.OnStart(); break;
					case Fragment.Started: f.OnResume(); break;
				}
				f.fstate++;
			}
			while (f.fstate > target)
			{
				switch (f.fstate)
				{
					case Fragment.Resumed: f.OnPause(); break;
					case Fragment.Started: f.OnStop(); break;
					case Fragment.ActivityCreated:
						f.OnDestroyView();
						if (f.View != null && f.View.Parent is ViewGroup g) g.RemoveView(f.View);
						f.View = null;
						break;
					case Fragment.Created:
						f.OnDestroy();
						f.OnDetach();
						f.Activity = null;
						break;
				}
				f.fstate--;
			}
		}
	}
}

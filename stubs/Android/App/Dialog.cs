// Stand-in of the Android platform: android.app.Dialog, AlertDialog (+Builder), ProgressDialog - windows in the host's window list.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	/// <summary>A window over the activity: decor > [title, content]. Show adds it to AndroidHost.Windows, Dismiss removes it.</summary>
	public class Dialog : Java.Lang.Object, IDialogInterface, IHostWindow, IHostOutsideTouch
	{
		readonly LinearLayout root;
		readonly TextView titleView;
		internal readonly FrameLayout content;
		bool created, cancelable = true, canceledOnTouchOutside, noTitle;
		IDialogInterfaceOnDismissListener dismissListener;
		IDialogInterfaceOnCancelListener cancelListener;

		public Dialog(Context context) : this(context, 0) { }
		public Dialog(Context context, int themeResId)
		{
			Context = context;
			OwnerActivity = context as Activity;
			Window = new Window(context, AndroidHost.IsFloatingTheme(themeResId));
			if (!Window.IsFloating) Window.DecorView.SetBackgroundColor(Color.White);  // a full-screen theme's window background
			noTitle = AndroidHost.IsNoTitleTheme(themeResId);
			float d = AndroidHost.Density;
			root = new LinearLayout(context) { Orientation = Orientation.Vertical };
			titleView = new TextView(context) { Visibility = ViewStates.Gone, TextSize = 20 };
			titleView.SetPadding((int)(24 * d), (int)(18 * d), (int)(24 * d), (int)(8 * d));
			titleView.SetTextColor(Color.Black);
			content = new FrameLayout(context);
			root.AddView(titleView, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
			root.AddView(content, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, Window.IsFloating ? ViewGroup.LayoutParams.WrapContent : 0, Window.IsFloating ? 0 : 1f));
			Window.SetContentView(root);
		}
		protected Dialog(Context context, bool cancelable, EventHandler cancelHandler) : this(context, 0)
		{
			this.cancelable = cancelable;
			if (cancelHandler != null) CancelEvent += cancelHandler;
		}

		public Context Context { get; private set; }
		public Window Window { get; private set; }
		public Activity OwnerActivity { get; set; }
		public bool IsShowing { get; private set; }
		public LayoutInflater LayoutInflater { get { return LayoutInflater.From(Context); } }
		public View CurrentFocus { get { return Window.CurrentFocus; } }
		internal string Title { get { return titleView.Text; } }

		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;
		public event EventHandler ShowEvent;

		public virtual void SetContentView(int layoutResID) { content.RemoveAllViews(); LayoutInflater.From(Context).Inflate(layoutResID, content, true); }
		public virtual void SetContentView(View view) { SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)); }
		public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) { content.RemoveAllViews(); content.AddView(view, @params); }
		public void AddContentView(View view, ViewGroup.LayoutParams @params) { content.AddView(view, @params); }
		public View FindViewById(int id) { return Window.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return Window.FindViewById<T>(id); }

		public virtual void SetTitle(string title)
		{
			titleView.Text = title;
			titleView.Visibility = string.IsNullOrEmpty(title) || noTitle ? ViewStates.Gone : ViewStates.Visible;
		}
		public void SetTitle(int titleId) { SetTitle(Context.Resources.GetString(titleId)); }
		public void SetTitle(Java.Lang.ICharSequence title) { SetTitle(title?.ToString()); }
		public bool RequestWindowFeature(int featureId)
		{
			if (featureId == (int)WindowFeatures.NoTitle) { noTitle = true; titleView.Visibility = ViewStates.Gone; }
			return true;
		}
		/// <summary>
		/// Ignored in this stub. On Android it sets the drawable shown for that window feature,
		/// such as the left or right title icon.
		/// </summary>
		public void SetFeatureDrawableResource(int featureId, int resId) { }
		public void SetCancelable(bool flag) { cancelable = flag; }
		public void SetCanceledOnTouchOutside(bool cancel) { if (cancel) cancelable = true; canceledOnTouchOutside = cancel; }
		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dismissListener = listener; }
		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { cancelListener = listener; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnStop() { }
		public virtual void OnBackPressed() { if (cancelable) Cancel(); }
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { return keyCode == Keycode.Back; }
		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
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

		public void Create() { if (!created) { created = true; OnCreate(null); } }

		public virtual void Show()
		{
			if (IsShowing) { Window.DecorView.Visibility = ViewStates.Visible; return; }
			Create();
			OnStart();
			IsShowing = true;
			Window.DecorView.Visibility = ViewStates.Visible;
			lock (AndroidHost.Windows) AndroidHost.Windows.Add(this);
			ShowEvent?.Invoke(this, EventArgs.Empty);
		}
		public virtual void Hide() { Window.DecorView.Visibility = ViewStates.Gone; }

		/// <summary>Closes the window; the dismiss listeners run later on the main thread, as on a device.</summary>
		public virtual void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			lock (AndroidHost.Windows) AndroidHost.Windows.Remove(this);
			OnStop();
			AndroidHost.Post(() => { dismissListener?.OnDismiss(this); DismissEvent?.Invoke(this, EventArgs.Empty); });
		}
		public virtual void Cancel()
		{
			if (!IsShowing) return;
			AndroidHost.Post(() => { cancelListener?.OnCancel(this); CancelEvent?.Invoke(this, EventArgs.Empty); });
			Dismiss();
		}

		bool IHostOutsideTouch.OnOutsideTouch(MotionEvent e)
		{
			if (canceledOnTouchOutside && e.Action == MotionEventActions.Down) Cancel();
			return true;  // modal: nothing below gets the touch
		}

		int X, Y, W, H;
		void Frame() { Window.ComputeFrame(AndroidHost.DisplayWidth, AndroidHost.DisplayHeight, out X, out Y, out W, out H); }
		View IHostWindow.WindowView { get { return Window.DecorView; } }
		int IHostWindow.WindowX { get { Frame(); return X; } }
		int IHostWindow.WindowY { get { Frame(); return Y; } }
		int IHostWindow.WindowWidth { get { Frame(); return W; } }
		int IHostWindow.WindowHeight { get { Frame(); return H; } }
		string IHostWindow.WindowTitle { get { return GetType().Name + (string.IsNullOrEmpty(Title) ? "" : " \"" + Title + "\""); } }
	}

	public class AlertDialog : Dialog
	{
		TextView messageView;
		LinearLayout list, buttonBar;
		FrameLayout custom;
		readonly Button[] buttons = new Button[3];
		readonly EventHandler<DialogClickEventArgs>[] handlers = new EventHandler<DialogClickEventArgs>[3];
		string message;
		View view;
		string[] items;
		EventHandler<DialogClickEventArgs> itemsHandler;
		int checkedItem = -2;

		protected AlertDialog(Context context) : this(context, 0) { }
		protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { Build(); }
		protected AlertDialog(Context context, bool cancelable, EventHandler cancelHandler) : base(context, cancelable, cancelHandler) { Build(); }

		void Build()
		{
			float d = AndroidHost.Density;
			var body = new LinearLayout(Context) { Orientation = Orientation.Vertical };
			messageView = new TextView(Context) { Visibility = ViewStates.Gone, TextSize = 16 };
			messageView.SetPadding((int)(24 * d), (int)(8 * d), (int)(24 * d), (int)(8 * d));
			messageView.SetTextColor(Color.DarkGray);
			list = new LinearLayout(Context) { Orientation = Orientation.Vertical, Visibility = ViewStates.Gone };
			custom = new FrameLayout(Context) { Visibility = ViewStates.Gone };
			buttonBar = new LinearLayout(Context) { Orientation = Orientation.Horizontal, Gravity = GravityFlags.Right, Visibility = ViewStates.Gone };
			buttonBar.SetPadding((int)(8 * d), (int)(4 * d), (int)(8 * d), (int)(8 * d));
			var wrap = ViewGroup.LayoutParams.WrapContent;
			body.AddView(messageView, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, wrap));
			body.AddView(list, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, wrap));
			body.AddView(custom, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, wrap));
			body.AddView(buttonBar, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, wrap));
			// order on screen: neutral, negative, positive
			foreach (var which in new[] { DialogButtonType.Neutral, DialogButtonType.Negative, DialogButtonType.Positive })
			{
				int i = -(int)which - 1, w = (int)which;
				var b = new Button(Context) { Visibility = ViewStates.Gone };
				b.Click += (s, e) => { handlers[i]?.Invoke(this, new DialogClickEventArgs(w)); Dismiss(); };
				var lp = new LinearLayout.LayoutParams(wrap, wrap);
				lp.SetMargins((int)(4 * d), 0, 0, 0);
				buttonBar.AddView(b, lp);
				buttons[i] = b;
			}
			base.SetContentView(body);
		}

		public override void SetContentView(View view) { SetView(view); }
		public void SetMessage(string message)
		{
			this.message = message;
			messageView.Text = message;
			messageView.Visibility = string.IsNullOrEmpty(message) ? ViewStates.Gone : ViewStates.Visible;
		}
		public void SetMessage(Java.Lang.ICharSequence message) { SetMessage(message?.ToString()); }
		public void SetView(View view)
		{
			this.view = view;
			custom.RemoveAllViews();
			if (view != null) custom.AddView(view, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
			custom.Visibility = view == null ? ViewStates.Gone : ViewStates.Visible;
		}
		/// <summary>
		/// Both SetIcon overloads are ignored here. On Android the icon is shown next to the dialog
		/// title.
		/// </summary>
		public void SetIcon(int iconId) { }
		public void SetIcon(Drawable icon) { }
		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			int i = -whichButton - 1;
			handlers[i] = handler;
			buttons[i].Text = text;
			buttons[i].Visibility = ViewStates.Visible;
			buttonBar.Visibility = ViewStates.Visible;
		}
		public void SetButton(DialogButtonType whichButton, string text, EventHandler<DialogClickEventArgs> handler) { SetButton((int)whichButton, text, handler); }
		public Button GetButton(int whichButton) { int i = -whichButton - 1; return i >= 0 && i < 3 ? buttons[i] : null; }
		/// <summary>
		/// Always null in this stub, even when items are set. On Android it returns the list view
		/// showing the dialog's items.
		/// </summary>
		public ListView ListView { get { return null; } }

		internal void SetItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
		{
			this.items = items;
			this.checkedItem = checkedItem;
			itemsHandler = handler;
			list.RemoveAllViews();
			float d = AndroidHost.Density;
			for (int n = 0; n < items.Length; n++)
			{
				int pos = n;
				// A single-choice row is marked with a text prefix, "(o) " or "( ) ", instead of
				// the radio button Android shows. Plain item lists (checkedItem -2) get no prefix.
				var row = new TextView(Context) { Text = (checkedItem >= -1 ? (pos == checkedItem ? "(o) " : "( ) ") : "") + items[n], TextSize = 18, Clickable = true };
				row.SetPadding((int)(24 * d), (int)(12 * d), (int)(24 * d), (int)(12 * d));
				row.SetTextColor(Color.Black);
				row.Click += (s, e) =>
				{
					itemsHandler?.Invoke(this, new DialogClickEventArgs(pos));
					if (this.checkedItem >= -1) SetItems(this.items, pos, itemsHandler);
					else Dismiss();
				};
				list.AddView(row, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
			}
			list.Visibility = items.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly int theme;
			string title, message;
			View view;
			bool cancelable = true;
			string[] items;
			int checkedItem = -2;
			EventHandler<DialogClickEventArgs> itemsHandler;
			readonly string[] texts = new string[3];
			readonly EventHandler<DialogClickEventArgs>[] handlers = new EventHandler<DialogClickEventArgs>[3];
			EventHandler cancelHandler, dismissHandler;

			public Builder(Context context) : this(context, 0) { }
			public Builder(Context context, int themeResId) { this.context = context; theme = themeResId; }
			public Context Context { get { return context; } }

			string Str(int id) { return context.Resources.GetString(id); }
			Builder Btn(DialogButtonType w, string text, EventHandler<DialogClickEventArgs> h) { int i = -(int)w - 1; texts[i] = text; handlers[i] = h; return this; }
			static EventHandler<DialogClickEventArgs> L(IDialogInterfaceOnClickListener l) { return l == null ? null : (EventHandler<DialogClickEventArgs>)((s, e) => l.OnClick((IDialogInterface)s, e.Which)); }

			public Builder SetTitle(string title) { this.title = title; return this; }
			public Builder SetTitle(int titleId) { return SetTitle(Str(titleId)); }
			public Builder SetTitle(Java.Lang.ICharSequence title) { return SetTitle(title?.ToString()); }
			public Builder SetMessage(string message) { this.message = message; return this; }
			public Builder SetMessage(int messageId) { return SetMessage(Str(messageId)); }
			public Builder SetMessage(Java.Lang.ICharSequence message) { return SetMessage(message?.ToString()); }
			/// <summary>
			/// Both icon setters keep nothing, so the built dialog has no icon. Android's builder
			/// passes the icon to the dialog title.
			/// </summary>
			public Builder SetIcon(int iconId) { return this; }
			public Builder SetIcon(Drawable icon) { return this; }
			public Builder SetView(View view) { this.view = view; return this; }
			public Builder SetView(int layoutResId) { view = LayoutInflater.From(context).Inflate(layoutResId, null); return this; }
			public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Btn(DialogButtonType.Positive, text, handler); }
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Btn(DialogButtonType.Positive, Str(textId), handler); }
			public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) { return Btn(DialogButtonType.Positive, text, L(listener)); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Btn(DialogButtonType.Negative, text, handler); }
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Btn(DialogButtonType.Negative, Str(textId), handler); }
			public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) { return Btn(DialogButtonType.Negative, text, L(listener)); }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return Btn(DialogButtonType.Neutral, text, handler); }
			public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Btn(DialogButtonType.Neutral, Str(textId), handler); }
			public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) { return Btn(DialogButtonType.Neutral, text, L(listener)); }
			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { this.items = items; itemsHandler = handler; checkedItem = -2; return this; }
			/// <summary>
			/// Always throws in this stub. Android loads the string array resource and shows its
			/// strings as the items.
			/// </summary>
			public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) { throw new NotSupportedException("string arrays"); }
			public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { this.items = items; itemsHandler = handler; this.checkedItem = Math.Max(-1, checkedItem); return this; }
			public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { cancelHandler = (s, e) => listener.OnCancel((IDialogInterface)s); return this; }
			public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dismissHandler = (s, e) => listener.OnDismiss((IDialogInterface)s); return this; }

			public AlertDialog Create()
			{
				var d = new AlertDialog(context, theme);
				if (title != null) d.SetTitle(title);
				if (message != null) d.SetMessage(message);
				if (view != null) d.SetView(view);
				if (items != null) d.SetItems(items, checkedItem, itemsHandler);
				for (int i = 0; i < 3; i++) if (texts[i] != null) d.SetButton(-i - 1, texts[i], handlers[i]);
				d.SetCancelable(cancelable);
				if (cancelHandler != null) d.CancelEvent += cancelHandler;
				if (dismissHandler != null) d.DismissEvent += dismissHandler;
				return d;
			}
			public AlertDialog Show() { var d = Create(); d.Show(); return d; }
		}
	}

	public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

	public class ProgressDialog : AlertDialog
	{
		readonly ProgressBar bar;
		public ProgressDialog(Context context) : this(context, 0) { }
		public ProgressDialog(Context context, int theme) : base(context, theme)
		{
			bar = new ProgressBar(context) { Indeterminate = true };
			SetView(bar);
		}
		public bool Indeterminate { get { return bar.Indeterminate; } set { bar.Indeterminate = value; } }
		public int Max { get { return bar.Max; } set { bar.Max = value; } }
		public int Progress { get { return bar.Progress; } set { bar.Progress = value; } }
		/// <summary>
		/// Ignored here, so the bar keeps its spinner-style setup. On Android, Horizontal switches
		/// to a horizontal bar with progress numbers.
		/// </summary>
		public void SetProgressStyle(ProgressDialogStyle style) { }
		public void SetIndeterminate(bool indeterminate) { Indeterminate = indeterminate; }
		public void IncrementProgressBy(int diff) { bar.IncrementProgressBy(diff); }
		public static ProgressDialog Show(Context context, string title, string message) { return Show(context, title, message, true, false); }
		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) { return Show(context, title, message, indeterminate, false); }
		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			var d = new ProgressDialog(context);
			d.SetTitle(title);
			d.SetMessage(message);
			d.Indeterminate = indeterminate;
			d.SetCancelable(cancelable);
			d.Show();
			return d;
		}
	}
}

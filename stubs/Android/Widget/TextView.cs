// Stand-in of the Android platform: android.widget TextView, Button, EditText, CompoundButton/CheckBox/RadioButton/Switch.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class TextView : View
	{
		public enum BufferType { Normal, Spannable, Editable }

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
			public bool Handled { get; set; }
			public ImeAction ActionId { get; private set; }
			public KeyEvent Event { get; private set; }
		}

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		string text = "";
		Java.Lang.ICharSequence formatted;
		readonly List<ITextWatcher> watchers = new List<ITextWatcher>();

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		/// <summary>Setting the text fires BeforeTextChanged, TextChanged and AfterTextChanged (and the text watchers).</summary>
		public virtual string Text { get { return text; } set { SetTextCore(value, null); } }
		public Java.Lang.ICharSequence TextFormatted
		{
			get { return formatted ?? new SpannableString(text); }
			set { SetTextCore(value?.ToString(), value); }
		}
		public void SetText(string text) { Text = text; }
		/// <summary>
		/// The buffer type is ignored here; Android uses it to choose whether the stored text is
		/// spannable or editable.
		/// </summary>
		public void SetText(string text, BufferType type) { Text = text; }
		public void SetText(Java.Lang.ICharSequence text, BufferType type) { TextFormatted = text; }
		public void SetText(int resid) { Text = Context.Resources.GetString(resid); }
		public void Append(string more) { Text = text + more; }
		public int Length() { return text.Length; }

		void SetTextCore(string value, Java.Lang.ICharSequence f)
		{
			value = value ?? "";
			var old = text;
			// AfterTextChanged gets a fresh copy, so edits made in a handler don't change the
			// text; Android passes the EditText's own Editable.
			var editable = this is EditText ? new SpannableStringBuilder(value) : null;
			var before = new TextChangedEventArgs(old, 0, old.Length, value.Length);
			BeforeTextChanged?.Invoke(this, before);
			foreach (var w in watchers.ToArray()) w.BeforeTextChanged(new SpannableString(old), 0, old.Length, value.Length);
			text = value;
			formatted = f;
			OnTextChanged(new SpannableString(value), 0, old.Length, value.Length);
			TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, value.Length));
			foreach (var w in watchers.ToArray()) w.OnTextChanged(new SpannableString(value), 0, old.Length, value.Length);
			var ed = editable ?? new SpannableStringBuilder(value);
			AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(ed));
			foreach (var w in watchers.ToArray()) w.AfterTextChanged(ed);
			RequestLayout();
			Invalidate();
		}
		protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter) { }
		public void AddTextChangedListener(ITextWatcher watcher) { watchers.Add(watcher); }
		public void RemoveTextChangedListener(ITextWatcher watcher) { watchers.Remove(watcher); }
		public bool OnEditorAction(ImeAction actionCode)
		{
			if (EditorAction == null) return false;
			var a = new EditorActionEventArgs(true, actionCode, null);
			EditorAction(this, a);
			return a.Handled;
		}

		public string Hint { get; set; }
		public Java.Lang.ICharSequence HintFormatted { get { return Hint == null ? null : new SpannableString(Hint); } set { Hint = value?.ToString(); } }
		public void SetHint(int resid) { Hint = Context.Resources.GetString(resid); }
		float textSize = 14f * Android.Host.AndroidHost.Density;
		/// <summary>Gets the size in pixels; sets it in scaled pixels (sp), as Android's getTextSize/setTextSize(float).</summary>
		public float TextSize { get { return textSize; } set { SetTextSize(ComplexUnitType.Sp, value); } }
		public void SetTextSize(ComplexUnitType unit, float size)
		{
			// Sp ignores the user's font scale, and units other than Px and Pt, such as Mm or In,
			// scale like Dip; Android handles each unit.
			textSize = unit == ComplexUnitType.Px ? size : size * Android.Host.AndroidHost.Density * (unit == ComplexUnitType.Pt ? 160f / 72f : 1f);
			RequestLayout(); Invalidate();
		}
		public Color CurrentTextColor { get; private set; } = Color.Black;
		public void SetTextColor(Color color) { CurrentTextColor = color; Invalidate(); }
		public Color CurrentHintTextColor { get; private set; } = Color.Gray;
		public void SetHintTextColor(Color color) { CurrentHintTextColor = color; }
		public virtual GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Left;
		public void SetGravity(GravityFlags gravity) { Gravity = gravity; }
		public Typeface Typeface { get; set; }
		public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = Typeface.Create(tf, style); Invalidate(); }
		public void SetTypeface(Typeface tf) { Typeface = tf; Invalidate(); }
		public InputTypes InputType { get; set; } = InputTypes.ClassText;
		public ImeAction ImeOptions { get; set; }
		public Text.Method.IMovementMethod MovementMethod { get; set; }
		public Text.Method.ITransformationMethod TransformationMethod { get; set; }
		public Text.Method.IKeyListener KeyListener { get; set; }
		public TextUtils.TruncateAt Ellipsize { get; set; }
		public bool LinksClickable { get; set; }
		public int MaxLines { get; private set; } = int.MaxValue;
		public int LineCount { get { return Math.Max(1, lines.Count); } }
		public void SetMaxLines(int maxLines) { MaxLines = maxLines; RequestLayout(); }
		/// <summary>
		/// Only the maximum is set; Android's setLines also sets the minimum, so the view is
		/// exactly that many lines tall.
		/// </summary>
		public void SetLines(int lines) { MaxLines = lines; RequestLayout(); }
		public void SetSingleLine() { SetSingleLine(true); }
		public void SetSingleLine(bool singleLine) { MaxLines = singleLine ? 1 : int.MaxValue; RequestLayout(); }
		/// <summary>
		/// Does nothing, as do the setters below down to SetTextAppearance; Android applies each of
		/// them.
		/// </summary>
		public void SetHorizontallyScrolling(bool whether) { }
		public void SetTextIsSelectable(bool selectable) { }
		public void SetAllCaps(bool allCaps) { }
		public void SetLineSpacing(float add, float mult) { }
		public void SetShadowLayer(float radius, float dx, float dy, Color color) { }
		public void SetTextAppearance(Context context, int resId) { }
		public void SetTextAppearance(int resId) { }
		int fixedWidth = -1, fixedHeight = -1;
		public void SetWidth(int pixels) { fixedWidth = pixels; RequestLayout(); }
		public void SetHeight(int pixels) { fixedHeight = pixels; RequestLayout(); }
		public void SetMinWidth(int minPixels) { SetMinimumWidth(minPixels); }
		public void SetMinHeight(int minPixels) { SetMinimumHeight(minPixels); }
		public void SetMaxWidth(int maxPixels) { }
		public void SetEms(int ems) { fixedWidth = (int)(ems * textSize); RequestLayout(); }
		public Drawable[] GetCompoundDrawables() { return compound; }
		Drawable[] compound = new Drawable[4];
		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { compound = new[] { left, top, right, bottom }; }
		/// <summary>
		/// Resource ids are ignored; Android loads those drawables. Drawables set by the other
		/// overload are only stored and OnDraw here does not draw them.
		/// </summary>
		public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
		public int CompoundDrawablePadding { get; set; }

		internal override string TextForSearch { get { return string.IsNullOrEmpty(text) ? Hint : text; } }

		// Layout of the text
		readonly List<string> lines = new List<string>();

		Paint MakePaint(bool hint)
		{
			var p = new Paint(Paint.PaintFlags.AntiAlias) { TextSize = textSize, Color = hint ? CurrentHintTextColor : CurrentTextColor };
			if (Typeface != null) { p.SetTypeface(Typeface); if (Typeface.IsBold) p.FakeBoldText = true; }
			if (!hint && formatted is SpannableString ss) ss.ApplyTo(p);
			return p;
		}

		string Shown { get { return (TransformationMethod is Text.Method.PasswordTransformationMethod) ? new string('\u2022', text.Length) : text; } }

		void BreakLines(Paint p, string s, int maxWidth)
		{
			lines.Clear();
			foreach (var para in s.Split('\n'))
			{
				// A word wider than maxWidth stays whole and overflows, and surplus lines are cut
				// without ellipsis whatever Ellipsize says; Android breaks long words and can
				// ellipsize.
				if (maxWidth <= 0 || p.MeasureText(para) <= maxWidth) { lines.Add(para); continue; }
				var line = "";
				foreach (var word in para.Split(' '))
				{
					var tryLine = line.Length == 0 ? word : line + " " + word;
					if (line.Length > 0 && p.MeasureText(tryLine) > maxWidth) { lines.Add(line); line = word; }
					else line = tryLine;
				}
				lines.Add(line);
			}
			if (lines.Count > MaxLines) lines.RemoveRange(MaxLines, lines.Count - MaxLines);
		}

		static float LineHeight(Paint p) { return p.Descent() - p.Ascent(); }

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			bool hint = text.Length == 0 && Hint != null;
			using (var p = MakePaint(hint))
			{
				var s = hint ? Hint : Shown;
				int padH = PaddingLeft + PaddingRight, padV = PaddingTop + PaddingBottom;
				float widest = 0;
				foreach (var line in s.Split('\n')) widest = Math.Max(widest, p.MeasureText(line));
				int w = fixedWidth >= 0 ? fixedWidth : (int)Math.Ceiling(widest) + padH;
				w = Math.Max(w, SuggestedMinimumWidth);
				w = ResolveSize(w, widthMeasureSpec);
				BreakLines(p, s, MaxLines == 1 ? 0 : w - padH);
				int h = fixedHeight >= 0 ? fixedHeight : (int)Math.Ceiling(LineHeight(p) * Math.Max(1, lines.Count)) + padV;
				h = Math.Max(h, SuggestedMinimumHeight);
				SetMeasuredDimension(w, ResolveSize(h, heightMeasureSpec));
			}
		}

		protected override void OnDraw(Canvas canvas)
		{
			bool hint = text.Length == 0 && Hint != null;
			using (var p = MakePaint(hint))
			{
				int innerW = Width - PaddingLeft - PaddingRight, innerH = Height - PaddingTop - PaddingBottom;
				BreakLines(p, hint ? Hint : Shown, MaxLines == 1 ? 0 : innerW);
				float lh = LineHeight(p), total = lh * lines.Count;
				float y;
				switch (Gravity & GravityFlags.VerticalGravityMask)
				{
					case GravityFlags.CenterVertical: y = PaddingTop + (innerH - total) / 2; break;
					case GravityFlags.Bottom: y = PaddingTop + innerH - total; break;
					default: y = PaddingTop; break;
				}
				foreach (var line in lines)
				{
					float lw = p.MeasureText(line), x;
					switch (Gravity & GravityFlags.HorizontalGravityMask)
					{
						case GravityFlags.CenterHorizontal: x = PaddingLeft + (innerW - lw) / 2; break;
						case GravityFlags.Right: x = PaddingLeft + innerW - lw; break;
						default: x = PaddingLeft; break;
					}
					canvas.DrawText(line, x, y - p.Ascent(), p);
					y += lh;
				}
			}
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { Init(); }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }
		public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Init(); }
		void Init()
		{
			Clickable = true; Focusable = true;
			Gravity = GravityFlags.Center;
			int d = (int)(8 * Android.Host.AndroidHost.Density);
			SetPadding(2 * d, d, 2 * d, d);
			SetMinimumHeight(6 * d);
			SetBackgroundColor(new Color(unchecked((int)0xFFD6D7D7)));
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { Init(); }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }
		public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Init(); }
		void Init()
		{
			Focusable = true; FocusableInTouchMode = true; Clickable = true;
			Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
			int d = (int)(4 * Android.Host.AndroidHost.Density);
			SetPadding(d, d, d, d);
		}
		/// <summary>
		/// Returns a new copy each time, so edits to it do not reach the view; Android returns the
		/// view's live Editable.
		/// </summary>
		public IEditable EditableText { get { return new SpannableStringBuilder(Text); } }
		public int SelectionStart { get; private set; }
		public int SelectionEnd { get; private set; }
		/// <summary>
		/// An index past the end is clamped here and the two-argument form takes any values;
		/// Android throws for positions outside the text.
		/// </summary>
		public void SetSelection(int index) { SelectionStart = SelectionEnd = Math.Min(index, Text.Length); }
		public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
		public void SelectAll() { SetSelection(0, Text.Length); }
		public void SetRawInputType(InputTypes type) { InputType = type; }
		public override bool OnTouchEvent(MotionEvent e)
		{
			if (e.ActionMasked == MotionEventActions.Up && Enabled) RequestFocus();
			return base.OnTouchEvent(e);
		}
	}

	public class AutoCompleteTextView : EditText
	{
		public AutoCompleteTextView(Context context) : base(context) { }
		public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public IListAdapter Adapter { get; set; }
		public int Threshold { get; set; } = 2;
	}

	public class CompoundButton : Button
	{
		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; private set; }
		}
		public interface IOnCheckedChangeListener { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }

		public CompoundButton(Context context) : base(context) { Init(); }
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }
		void Init() { Background = null; Gravity = GravityFlags.CenterVertical | GravityFlags.Left; SetPadding(BoxSize + 8, 0, 0, 0); }
		static int BoxSize { get { return (int)(24 * Android.Host.AndroidHost.Density); } }

		bool isChecked;
		IOnCheckedChangeListener listener;
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;
		public virtual bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked == value) return;
				isChecked = value;
				Invalidate();
				listener?.OnCheckedChanged(this, value);
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}
		public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) { listener = l; }
		public virtual void Toggle() { Checked = !Checked; }
		public override bool PerformClick() { Toggle(); return base.PerformClick() || true; }
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			SetMeasuredDimension(MeasuredWidth, Math.Max(MeasuredHeight, ResolveSize(BoxSize, heightMeasureSpec)));
		}
		protected override void OnDraw(Canvas canvas)
		{
			int s = BoxSize, y = (Height - s) / 2;
			using (var p = new Paint(Paint.PaintFlags.AntiAlias) { Color = CurrentTextColor, StrokeWidth = 2 })
			{
				p.SetStyle(Checked ? Paint.Style.Fill : Paint.Style.Stroke);
				canvas.DrawRect(4, y + 4, s - 4, y + s - 4, p);
			}
			base.OnDraw(canvas);
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public override void Toggle() { if (!Checked) Checked = true; }
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context) : base(context) { }
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Switch draws the same square box as CheckBox here, and TextOn and TextOff are only
		/// stored; Android draws a track and thumb.
		/// </summary>
		public string TextOn { get; set; }
		public string TextOff { get; set; }
	}

	public class ToggleButton : CompoundButton
	{
		public ToggleButton(Context context) : base(context) { }
		public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Only stored; Android's ToggleButton shows TextOn or TextOff as its text according to the
		/// checked state.
		/// </summary>
		public string TextOn { get; set; }
		public string TextOff { get; set; }
	}
}

// Stand-in of Android.Dialog (MonoDroid.Dialog): the root, sections and elements of a list form.
// Each element builds its row view once (GetView) and keeps it up to date; a tap on its list row calls
// Selected() (DialogAdapter), its own buttons, check boxes and text fields raise its events.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Android.Dialog
{
	public enum UIKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, EmailAddress, DecimalPad }
	public enum UIReturnKeyType { Default, Go, Next, Search, Send, Done }

	public abstract class Element : Java.Lang.Object
	{
		protected View view;

		protected Element(string caption) { Caption = caption; }
		protected Element(string caption, int layoutId) : this(caption) { LayoutId = layoutId; }

		public string Caption { get; set; }
		public int LayoutId { get; protected set; }
		public object Tag { get; set; }
		public Element Parent { get; set; }

		/// <summary>The row view of this element, built on first use and refreshed on every call.</summary>
		public virtual View GetView(Context context, View convertView, ViewGroup parent)
		{
			if (view == null) view = CreateView(context);
			UpdateView();
			return view;
		}

		protected virtual View CreateView(Context context) { return Text(context, 0); }
		protected virtual void UpdateView() { var t = view as TextView; if (t != null) t.Text = Caption; }
		/// <summary>The user tapped the row.</summary>
		public virtual void Selected() { }

		internal static TextView Text(Context context, float size)
		{
			var t = new TextView(context);
			if (size > 0) t.TextSize = size;
			return t;
		}
	}

	public class StringElement : Element
	{
		TextView captionView, valueView;

		public StringElement(string caption) : base(caption) { }
		public StringElement(string caption, int layoutId) : base(caption, layoutId) { }
		public StringElement(string caption, string value) : base(caption) { Value = value; }

		public string Value { get; set; }
		public float FontSize { get; set; }
		public Color FontColor { get; set; } = Color.Black;
		public bool bCenter { get; set; }
		public event EventHandler Click;

		protected override View CreateView(Context context)
		{
			var row = new LinearLayout(context) { Orientation = Orientation.Vertical };
			row.AddView(captionView = Text(context, 0));
			row.AddView(valueView = Text(context, 0));
			return row;
		}

		protected override void UpdateView()
		{
			captionView.Text = Caption;
			if (FontSize > 0) captionView.TextSize = FontSize;
			captionView.SetTextColor(FontColor);
			captionView.Gravity = bCenter ? GravityFlags.Center : GravityFlags.Left;
			valueView.Text = Value;
			valueView.Visibility = string.IsNullOrEmpty(Value) ? ViewStates.Gone : ViewStates.Visible;
		}

		public override void Selected() { if (Click != null) Click(this, EventArgs.Empty); }
	}

	public class ButtonElement : Element
	{
		readonly EventHandler click;

		public ButtonElement(string caption, EventHandler click) : base(caption) { this.click = click; }

		public float FontSize { get; set; }
		public Color FontColor { get; set; } = Color.Black;

		protected override View CreateView(Context context)
		{
			var button = new Button(context);
			button.Click += (s, e) => Selected();
			return button;
		}

		protected override void UpdateView()
		{
			var b = (Button)view;
			b.Text = Caption;
			if (FontSize > 0) b.TextSize = FontSize;
			b.SetTextColor(FontColor);
		}

		public override void Selected() { if (click != null) click(this, EventArgs.Empty); }
	}

	public class CheckboxElement : Element
	{
		bool value;

		public CheckboxElement(string caption) : base(caption) { }
		public CheckboxElement(string caption, bool value) : base(caption) { this.value = value; }
		public CheckboxElement(string caption, bool value, string group, int layoutId) : base(caption, layoutId) { this.value = value; Group = group; }

		public string Group { get; set; }
		/// <summary>Setting it moves the tick without raising Changed; a user's tap raises Changed.</summary>
		public bool Value { get { return value; } set { this.value = value; if (view != null) UpdateView(); } }
		public event EventHandler Changed;

		protected override View CreateView(Context context)
		{
			var box = new CheckBox(context);
			box.CheckedChange += (s, e) =>
			{
				if (e.IsChecked == value) return;
				value = e.IsChecked;
				if (Changed != null) Changed(this, EventArgs.Empty);
			};
			return box;
		}

		protected override void UpdateView()
		{
			var box = (CheckBox)view;
			box.Text = Caption;
			if (box.Checked != value) box.Checked = value;
		}

		public override void Selected()
		{
			value = !value;
			if (view != null) UpdateView();
			if (Changed != null) Changed(this, EventArgs.Empty);
		}
	}

	public class EntryElement : Element
	{
		string value;
		protected EditText entry;

		public EntryElement(string caption, string value) : base(caption) { this.value = value; }
		public EntryElement(string caption, string value, int layoutId) : base(caption, layoutId) { this.value = value; }

		public string Hint { get; set; }
		public UIKeyboardType KeyboardType { get; set; }
		/// <summary>Raised on every change of the text the user types.</summary>
		public event EventHandler Changed;

		public string Value
		{
			get { return value; }
			set { this.value = value; if (entry != null && entry.Text != (value ?? "")) entry.Text = value ?? ""; }
		}

		protected override View CreateView(Context context)
		{
			var row = new LinearLayout(context) { Orientation = Orientation.Horizontal };
			row.AddView(Text(context, 0), (int)(120 * context.Resources.DisplayMetrics.Density), ViewGroup.LayoutParams.WrapContent);
			entry = new EditText(context) { Text = value ?? "" };
			entry.TextChanged += (s, e) =>
			{
				if (entry.Text == (value ?? "")) return;
				value = entry.Text;
				if (Changed != null) Changed(this, EventArgs.Empty);
			};
			row.AddView(entry, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			return row;
		}

		protected override void UpdateView()
		{
			((TextView)((ViewGroup)view).GetChildAt(0)).Text = Caption;
			entry.Hint = Hint;
		}

		public void SetFocus() { if (entry != null) entry.RequestFocus(); }
	}

	public class MultilineEntryElement : EntryElement
	{
		public MultilineEntryElement(string caption, string value) : base(caption, value) { }
		public int Lines { get; set; }
		public UIReturnKeyType ReturnKeyType { get; set; }
	}

	/// <summary>A tool button row: the given ImageView at the given size; SelectButton/UnSelectButton mark it.</summary>
	public class ImageElement : Element
	{
		readonly ImageView image;
		readonly int width, height;

		public ImageElement(ImageView image, int width, int height, EventHandler click) : base(null)
		{
			this.image = image; this.width = width; this.height = height;
			if (click != null) Click += click;
		}

		public bool IsSelected { get; set; }
		public event EventHandler Click;

		protected override View CreateView(Context context)
		{
			image.LayoutParameters = new ViewGroup.LayoutParams(width, height);
			return image;
		}

		public void SelectButton() { image.SetBackgroundColor(Color.Argb(255, 255, 200, 0)); }
		public void UnSelectButton() { image.SetBackgroundColor(Color.Transparent); }
		public override void Selected() { if (Click != null) Click(this, EventArgs.Empty); }
	}

	/// <summary>An image with a top and a bottom line of text and a text on the right, plus the app's item fields.</summary>
	public class ImageStringElement : Element
	{
		readonly Bitmap image;
		ImageView imageView;
		TextView top, bottom, right;

		public ImageStringElement(Bitmap image) : this(image, null) { }
		public ImageStringElement(Bitmap image, EventHandler tapped) : base(null) { this.image = image; if (tapped != null) Tapped += tapped; }
		public ImageStringElement(string caption, string value) : base(caption) { TextTop = caption; TextBottom = value; }

		string textTop, textBottom, textRight;
		public string TextTop { get { return textTop; } set { textTop = value; if (view != null) UpdateView(); } }
		public string TextBottom { get { return textBottom; } set { textBottom = value; if (view != null) UpdateView(); } }
		public string TextRight { get { return textRight; } set { textRight = value; if (view != null) UpdateView(); } }
		public bool TextTopBold { get; set; }
		public bool TextRightBold { get; set; }
		public float FontSizeLarge { get; set; }
		public float FontSizeSmall { get; set; }
		public int nIndex { get; set; }
		public double nCount { get; set; }
		public string sPrice { get; set; }
		public string sSize { get; set; }
		public string sName { get; set; }
		public string sCategory { get; set; }
		public int nCategoryID { get; set; }
		public event EventHandler Click, Tapped, ValueChanged;

		protected override View CreateView(Context context)
		{
			var row = new LinearLayout(context) { Orientation = Orientation.Horizontal };
			int size = (int)(60 * context.Resources.DisplayMetrics.Density);
			row.AddView(imageView = new ImageView(context), size, size);
			if (image != null) imageView.SetImageBitmap(image);
			var texts = new LinearLayout(context) { Orientation = Orientation.Vertical };
			texts.AddView(top = Text(context, 0));
			texts.AddView(bottom = Text(context, 0));
			row.AddView(texts, (int)(300 * context.Resources.DisplayMetrics.Density), ViewGroup.LayoutParams.WrapContent);
			row.AddView(right = Text(context, 0));
			AddAccessory(context, row);
			return row;
		}

		protected virtual void AddAccessory(Context context, LinearLayout row) { }

		protected override void UpdateView()
		{
			Set(top, TextTop, FontSizeLarge, TextTopBold);
			Set(bottom, TextBottom, FontSizeSmall, false);
			Set(right, TextRight, FontSizeLarge, TextRightBold);
		}

		static void Set(TextView t, string text, float size, bool bold)
		{
			t.Text = text;
			if (size > 0) t.TextSize = size;
			t.SetTypeface(null, bold ? TypefaceStyle.Bold : TypefaceStyle.Normal);
			t.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
		}

		public override void Selected()
		{
			if (Click != null) Click(this, EventArgs.Empty);
			if (Tapped != null) Tapped(this, EventArgs.Empty);
			if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>An ImageStringElement with an accessory image (e.g. an arrow) at the end of the row.</summary>
	public class ImageStringAccessoryElement : ImageStringElement
	{
		readonly Bitmap accessory;
		public ImageStringAccessoryElement(Bitmap image, Bitmap accessory) : base(image) { this.accessory = accessory; }

		protected override void AddAccessory(Context context, LinearLayout row)
		{
			var a = new ImageView(context);
			if (accessory != null) a.SetImageBitmap(accessory);
			int size = (int)(32 * context.Resources.DisplayMetrics.Density);
			row.AddView(a, size, size);
		}
	}

	public class Section : Element, IEnumerable<Element>
	{
		public Section() : base(null) { }
		public Section(string caption) : base(caption) { }

		public List<Element> Elements { get; } = new List<Element>();
		public int Count { get { return Elements.Count; } }
		public Element this[int index] { get { return Elements[index]; } }
		public float FontSize { get; set; }
		public Color FontColor { get; set; } = Color.DarkGray;

		public void Add(Element element) { element.Parent = this; Elements.Add(element); }
		public IEnumerator<Element> GetEnumerator() { return Elements.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		/// <summary>The header row (shown only when the caption is not empty).</summary>
		protected override void UpdateView()
		{
			var t = (TextView)view;
			t.Text = Caption;
			if (FontSize > 0) t.TextSize = FontSize;
			t.SetTextColor(FontColor);
		}
	}

	public class RootElement : Element, IEnumerable<Section>
	{
		public RootElement(string caption) : base(caption) { }

		public List<Section> Sections { get; } = new List<Section>();
		public int Count { get { return Sections.Count; } }
		public Section this[int index] { get { return Sections[index]; } }

		public void Add(Section section) { section.Parent = this; Sections.Add(section); }
		public IEnumerator<Section> GetEnumerator() { return Sections.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}

// Stand-in of the Android platform: android.text (input types, spans, watchers, Html) and its Method/Style/Format packages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Graphics;

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
		TextFlagCapCharacters = 4096, TextFlagCapWords = 8192, TextFlagCapSentences = 16384, TextFlagAutoCorrect = 32768,
		TextFlagAutoComplete = 65536, TextFlagMultiLine = 131072, TextFlagImeMultiLine = 262144, TextFlagNoSuggestions = 524288,
		TextVariationUri = 16, TextVariationEmailAddress = 32, TextVariationEmailSubject = 48, TextVariationShortMessage = 64,
		TextVariationLongMessage = 80, TextVariationPersonName = 96, TextVariationPostalAddress = 112, TextVariationPassword = 128,
		TextVariationVisiblePassword = 144, TextVariationWebEditText = 160, TextVariationFilter = 176, TextVariationPhonetic = 192,
		NumberFlagSigned = 4096, NumberFlagDecimal = 8192, NumberVariationPassword = 16,
		DatetimeVariationDate = 16, DatetimeVariationTime = 32,
		MaskClass = 15, MaskFlags = 16773120, MaskVariation = 4080,
	}

	[Flags]
	public enum SpanTypes
	{
		Composing = 256, ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18,
		IntermediateSpan = 512, MarkMark = 17, MarkPoint = 18, PointMark = 33, PointPoint = 34, Paragraph = 51, User = -16777216,
	}

	public interface ISpanned : Java.Lang.ICharSequence
	{
		int GetSpanStart(Java.Lang.Object tag);
		int GetSpanEnd(Java.Lang.Object tag);
		SpanTypes GetSpanFlags(Java.Lang.Object tag);
	}

	public interface ISpannable : ISpanned
	{
		void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
		void RemoveSpan(Java.Lang.Object what);
	}

	public interface IEditable : ISpannable
	{
		IEditable Append(string text);
		void Clear();
		IEditable Replace(int st, int en, string text);
	}

	/// <summary>Text plus spans (style, relative size, colour) on ranges; its ToString is the plain text.</summary>
	public class SpannableString : Java.Lang.Object, ISpannable
	{
		internal class Span { public Java.Lang.Object What; public int Start, End; public SpanTypes Flags; }
		internal readonly List<Span> spans = new List<Span>();
		internal System.Text.StringBuilder text;

		public SpannableString(string source) { text = new System.Text.StringBuilder(source ?? ""); }
		public SpannableString(Java.Lang.ICharSequence source) : this(source?.ToString()) { if (source is SpannableString s) foreach (var sp in s.spans) spans.Add(new Span { What = sp.What, Start = sp.Start, End = sp.End, Flags = sp.Flags }); }
		public static SpannableString ValueOf(string source) { return new SpannableString(source); }

		public int Length() { return text.Length; }
		public char CharAt(int index) { return text[index]; }
		/// <summary>
		/// The piece gets no spans; Android's subSequence keeps the spans that overlap it.
		/// </summary>
		public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) { return new SpannableString(text.ToString(start, end - start)); }
		public string SubSequence(int start, int end) { return text.ToString(start, end - start); }
		public IEnumerator<char> GetEnumerator() { return text.ToString().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		public override string ToString() { return text.ToString(); }

		/// <summary>
		/// No range check here; Android throws IndexOutOfBoundsException when start or end lies
		/// outside the text or end comes before start.
		/// </summary>
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			RemoveSpan(what);
			spans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
		}
		public void RemoveSpan(Java.Lang.Object what) { spans.RemoveAll(s => ReferenceEquals(s.What, what)); }
		public int GetSpanStart(Java.Lang.Object tag) { var s = spans.Find(x => ReferenceEquals(x.What, tag)); return s == null ? -1 : s.Start; }
		public int GetSpanEnd(Java.Lang.Object tag) { var s = spans.Find(x => ReferenceEquals(x.What, tag)); return s == null ? -1 : s.End; }
		public SpanTypes GetSpanFlags(Java.Lang.Object tag) { var s = spans.Find(x => ReferenceEquals(x.What, tag)); return s == null ? 0 : s.Flags; }

		/// <summary>Applies the spans that cover the whole text (bold, size, colour) to a paint.</summary>
		internal void ApplyTo(Paint paint)
		{
			foreach (var s in spans)
				if (s.What is Style.CharacterStyle cs && s.Start <= 0 && s.End >= text.Length) cs.UpdateDrawState(paint);
		}
	}

	public class SpannableStringBuilder : SpannableString, IEditable
	{
		public SpannableStringBuilder() : base("") { }
		public SpannableStringBuilder(string text) : base(text) { }
		public SpannableStringBuilder(Java.Lang.ICharSequence text) : base(text) { }
		public IEditable Append(string t) { text.Append(t); return this; }
		public SpannableStringBuilder Append(Java.Lang.ICharSequence t) { int st = text.Length; text.Append(t?.ToString()); if (t is SpannableString s) foreach (var sp in s.spans) spans.Add(new Span { What = sp.What, Start = sp.Start + st, End = sp.End + st, Flags = sp.Flags }); return this; }
		public void Clear() { text.Clear(); spans.Clear(); }
		/// <summary>
		/// Spans keep their old ranges after Replace, Insert and Delete here; Android moves,
		/// stretches or drops them by their flags.
		/// </summary>
		public IEditable Replace(int st, int en, string t) { text.Remove(st, en - st).Insert(st, t ?? ""); return this; }
		public SpannableStringBuilder Insert(int where, string t) { text.Insert(where, t ?? ""); return this; }
		public SpannableStringBuilder Delete(int start, int end) { text.Remove(start, end - start); return this; }
	}

	public class EditableImpl : SpannableStringBuilder
	{
		public EditableImpl(string text) : base(text) { }
	}

	public interface ITextWatcher : Android.Runtime.IJavaObject
	{
		void AfterTextChanged(IEditable s);
		void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
		void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
		public IEnumerable<char> Text { get; private set; }
		public int Start { get; private set; }
		public int BeforeCount { get; private set; }
		public int AfterCount { get; private set; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
		public IEditable Editable { get; private set; }
	}

	public static class TextUtils
	{
		public enum TruncateAt { Start, Middle, End, Marquee }
		public static bool IsEmpty(string str) { return string.IsNullOrEmpty(str); }
		public static string Join(string delimiter, IEnumerable tokens)
		{
			var parts = new List<string>();
			foreach (var t in tokens) parts.Add(t?.ToString());
			return string.Join(delimiter, parts);
		}
	}

	[Flags]
	public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

	public static class Html
	{
		/// <summary>Plain text of the HTML (tags dropped, &lt;br&gt;/&lt;p&gt; to new lines, entities decoded); bold over the whole text kept.</summary>
		public static ISpanned FromHtml(string source)
		{
			var s = Regex.Replace(source ?? "", @"<\s*br\s*/?>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"</\s*p\s*>", "\n\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, "<[^>]*>", "");
			// No span is set on the result, so bold and links leave no trace; Android's FromHtml
			// turns them into spans.
			return new SpannableString(System.Net.WebUtility.HtmlDecode(s).TrimEnd('\n'));
		}
		/// <summary>
		/// The flags are ignored, so compact mode still puts a blank line after each paragraph, as
		/// legacy mode does.
		/// </summary>
		public static ISpanned FromHtml(string source, FromHtmlOptions flags) { return FromHtml(source); }
		public static string ToHtml(ISpanned text) { return System.Net.WebUtility.HtmlEncode(text?.ToString() ?? "").Replace("\n", "<br>"); }
		public static string EscapeHtml(Java.Lang.ICharSequence text) { return System.Net.WebUtility.HtmlEncode(text?.ToString() ?? ""); }
	}
}

namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object
	{
		public abstract void UpdateDrawState(Paint tp);
	}

	public class StyleSpan : CharacterStyle
	{
		public StyleSpan(TypefaceStyle style) { Style = style; }
		public TypefaceStyle Style { get; private set; }
		public override void UpdateDrawState(Paint tp) { if ((Style & TypefaceStyle.Bold) != 0) tp.FakeBoldText = true; }
	}

	public class RelativeSizeSpan : CharacterStyle
	{
		public RelativeSizeSpan(float proportion) { SizeChange = proportion; }
		public float SizeChange { get; private set; }
		public override void UpdateDrawState(Paint tp) { tp.TextSize *= SizeChange; }
	}

	public class AbsoluteSizeSpan : CharacterStyle
	{
		public AbsoluteSizeSpan(int size) { Size = size; }
		public int Size { get; private set; }
		public override void UpdateDrawState(Paint tp) { tp.TextSize = Size; }
	}

	public class ForegroundColorSpan : CharacterStyle
	{
		public ForegroundColorSpan(Color color) { ForegroundColor = color; }
		public Color ForegroundColor { get; private set; }
		public override void UpdateDrawState(Paint tp) { tp.Color = ForegroundColor; }
	}

	public class UnderlineSpan : CharacterStyle
	{
		/// <summary>
		/// Draws no underline here; Android sets the paint's underline flag.
		/// </summary>
		public override void UpdateDrawState(Paint tp) { }
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod : Android.Runtime.IJavaObject { }
	public interface ITransformationMethod : Android.Runtime.IJavaObject { }
	public interface IKeyListener : Android.Runtime.IJavaObject { }

	public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get { return new ScrollingMovementMethod(); } }
	}
	public class LinkMovementMethod : ScrollingMovementMethod
	{
		public static new IMovementMethod Instance { get { return new LinkMovementMethod(); } }
	}
	public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		public static PasswordTransformationMethod Instance { get { return new PasswordTransformationMethod(); } }
	}
	public class DigitsKeyListener : Java.Lang.Object, IKeyListener
	{
		public DigitsKeyListener(bool sign, bool @decimal) { }
		/// <summary>
		/// accepted is ignored, so nothing is filtered.
		/// </summary>
		public static DigitsKeyListener GetInstance(string accepted) { return new DigitsKeyListener(false, false); }
	}
}

namespace Android.Text.Format
{
	public static class DateFormat
	{
		/// <summary>
		/// Always true here; Android follows the user's 12 or 24 hour setting.
		/// </summary>
		public static bool Is24HourFormat(Android.Content.Context context) { return true; }
		public static string Format(string inFormat, long inTimeInMillis)
		{
			var d = DateTimeOffset.FromUnixTimeMilliseconds(inTimeInMillis).LocalDateTime;
			// Only a, E and k are mapped; the other letters go to .NET as they stand, so "EEE,
			// hh:mm a" becomes "ddd, hh:mm tt" and prints like "Mon, 02:05 PM".
			return d.ToString(inFormat.Replace("a", "tt").Replace("E", "ddd").Replace("k", "H"), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public static class DateUtils
	{
		public const long SecondInMillis = 1000, MinuteInMillis = 60000, HourInMillis = 3600000, DayInMillis = 86400000, WeekInMillis = 604800000;
	}
}

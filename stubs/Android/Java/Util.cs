// Stand-in of the Android platform: java.util and java.net types as Xamarin.Android binds them.
using System;
using System.Globalization;

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		readonly CultureInfo culture;
		public Locale(string language) : this(language, "") { }
		/// <summary>
		/// CultureInfo throws for an unknown tag, while Java accepts any language and country
		/// without checking.
		/// </summary>
		public Locale(string language, string country) { culture = CultureInfo.GetCultureInfo(country == "" ? language : language + "-" + country); }
		Locale(CultureInfo c) { culture = c; }
		public static Locale Default { get { return new Locale(CultureInfo.CurrentCulture); } }
		public static readonly Locale Us = new Locale(CultureInfo.GetCultureInfo("en-US"));
		public static readonly Locale English = new Locale(CultureInfo.GetCultureInfo("en"));
		public string Language { get { return culture.TwoLetterISOLanguageName; } }
		public string Country { get { var n = culture.Name; int i = n.IndexOf('-'); return i < 0 ? "" : n.Substring(i + 1); } }
		public string DisplayName { get { return culture.DisplayName; } }
		public override string ToString() { return culture.Name.Replace('-', '_'); }
	}

	public class Date : Java.Lang.Object
	{
		public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) { }
		public Date(long date) { Time = date; }
		public long Time { get; set; }
		/// <summary>
		/// Java prints the time zone before the year; this stub leaves it out.
		/// </summary>
		public override string ToString() { return DateTimeOffset.FromUnixTimeMilliseconds(Time).LocalDateTime.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture); }
	}

	public class UUID : Java.Lang.Object
	{
		readonly Guid g;
		UUID(Guid g) { this.g = g; }
		public static UUID RandomUUID() { return new UUID(Guid.NewGuid()); }
		public static UUID FromString(string name) { return new UUID(Guid.Parse(name)); }
		public override string ToString() { return g.ToString(); }
	}
}

namespace Java.Net
{
	public class URL : Java.Lang.Object
	{
		readonly Uri uri;
		public URL(string spec) { uri = new Uri(spec); }
		public string Host { get { return uri.Host; } }
		public string Path { get { return uri.AbsolutePath; } }
		public string Protocol { get { return uri.Scheme; } }
		public override string ToString() { return uri.ToString(); }
	}

	public static class URLEncoder
	{
		/// <summary>
		/// enc is ignored and null gives an empty string, where Java throws for an unknown encoding
		/// or for null.
		/// </summary>
		public static string Encode(string s, string enc) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
	}
}

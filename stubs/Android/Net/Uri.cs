// Stand-in of the Android platform: android.net.Uri.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		sealed class StringUri : Uri { public StringUri(string s) : base(s) { } }

		readonly string text;
		protected Uri(string text) { this.text = text; }
		public static readonly Uri Empty = new StringUri("");

		public static Uri Parse(string uriString) { return new StringUri(uriString); }
		public static Uri FromFile(Java.IO.File file) { return new StringUri("file://" + string.Join("/", file.AbsolutePath.Split('/').Select(Encode))); }
		public static Uri WithAppendedPath(Uri baseUri, string pathSegment) { return new StringUri(baseUri.text.TrimEnd('/') + "/" + Encode(pathSegment)); }
		public static string Encode(string s) { return s == null ? null : System.Uri.EscapeDataString(s); }
		public static string Decode(string s) { return s == null ? null : System.Uri.UnescapeDataString(s); }

		public string Scheme { get { int i = text.IndexOf(':'); return i > 0 && text.Substring(0, i).All(c => char.IsLetterOrDigit(c) || c == '+' || c == '-' || c == '.') ? text.Substring(0, i) : null; } }
		string Rest { get { var s = Scheme; return s == null ? text : text.Substring(s.Length + 1); } }
		public string Authority { get { var r = Rest; if (!r.StartsWith("//")) return null; r = r.Substring(2); int i = r.IndexOfAny(new[] { '/', '?', '#' }); return Decode(i < 0 ? r : r.Substring(0, i)); } }
		public string Host { get { var a = Authority; if (a == null) return null; int i = a.IndexOf('@'); if (i >= 0) a = a.Substring(i + 1); i = a.IndexOf(':'); return i < 0 ? a : a.Substring(0, i); } }
		public string EncodedPath
		{
			get
			{
				var r = Rest;
				if (r.StartsWith("//")) { int i = r.IndexOf('/', 2); r = i < 0 ? "" : r.Substring(i); }
				else if (Scheme != null && !r.StartsWith("/")) return null;
				int q = r.IndexOfAny(new[] { '?', '#' });
				return q < 0 ? r : r.Substring(0, q);
			}
		}
		public string Path { get { return Decode(EncodedPath); } }
		public IList<string> PathSegments { get { var p = EncodedPath; return p == null ? new List<string>() : p.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Decode).ToList(); } }
		public string LastPathSegment { get { return PathSegments.LastOrDefault(); } }
		public string Query { get { int i = text.IndexOf('?'); if (i < 0) return null; var q = text.Substring(i + 1); int h = q.IndexOf('#'); return Decode(h < 0 ? q : q.Substring(0, h)); } }
		public string GetQueryParameter(string key)
		{
			var q = Query;
			if (q == null) return null;
			// Splits the already decoded query, so an encoded & or = inside a value splits it
			// here, and + stays +; Android splits the encoded query, then decodes each value and
			// turns + into a space.
			foreach (var part in q.Split('&')) { int i = part.IndexOf('='); if ((i < 0 ? part : part.Substring(0, i)) == key) return i < 0 ? "" : part.Substring(i + 1); }
			return null;
		}
		public override string ToString() { return text; }
		public override bool Equals(object obj) { return obj is Uri u && u.text == text; }
		public override int GetHashCode() { return text.GetHashCode(); }
	}
}

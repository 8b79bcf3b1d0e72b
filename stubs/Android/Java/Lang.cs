// Stand-in of the Android platform: java.lang types as Xamarin.Android binds them.
using System;

namespace Java.Lang
{
	public class Object : IDisposable, Android.Runtime.IJavaObject
	{
		object value;
		public Object() { }
		public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
		/// <summary>
		/// This is always zero in this stub, while a bound Xamarin object holds a real JNI handle.
		/// </summary>
		public IntPtr Handle { get { return IntPtr.Zero; } }
		public virtual void Dispose() { Dispose(true); }
		protected virtual void Dispose(bool disposing) { }
		public override string ToString() { return value != null ? value.ToString() : base.ToString(); }
		public override bool Equals(object obj) { return value != null && obj is Object o ? Equals(value, o.value) : base.Equals(obj); }
		public override int GetHashCode() { return value != null ? value.GetHashCode() : base.GetHashCode(); }
		/// <summary>
		/// This always gives null here, whatever the handle, unlike Xamarin, which returns a
		/// wrapper for it.
		/// </summary>
		public static T GetObject<T>(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) where T : class { return null; }

		// Xamarin wraps .NET values as Java objects (java.lang.String, Integer ...).
		internal object Value { get { return value; } }
		static Object Wrap(object v) { return new Object { value = v }; }
		/// <summary>
		/// Xamarin converts a string to a Java.Lang.String, but here it becomes a plain Object
		/// holding the value, so a test for Java.Lang.String fails on it.
		/// </summary>
		public static implicit operator Object(string v) { return v == null ? null : Wrap(v); }
		public static implicit operator Object(int v) { return Wrap(v); }
		public static implicit operator Object(long v) { return Wrap(v); }
		public static implicit operator Object(bool v) { return Wrap(v); }
		public static implicit operator Object(float v) { return Wrap(v); }
		public static implicit operator Object(double v) { return Wrap(v); }
		public static explicit operator string(Object o) { return o == null ? null : o.ToString(); }
		public static explicit operator int(Object o) { return Convert.ToInt32(o.value); }
		public static explicit operator long(Object o) { return Convert.ToInt64(o.value); }
		public static explicit operator bool(Object o) { return Convert.ToBoolean(o.value); }
		public static explicit operator float(Object o) { return Convert.ToSingle(o.value); }
		public static explicit operator double(Object o) { return Convert.ToDouble(o.value); }
	}

	public interface ICharSequence : Android.Runtime.IJavaObject, IDisposable, System.Collections.Generic.IEnumerable<char>
	{
		char CharAt(int index);
		int Length();
		ICharSequence SubSequenceFormatted(int start, int end);
		string ToString();
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string s;
		public String(string s) { this.s = s ?? ""; }
		public char CharAt(int index) { return s[index]; }
		public int Length() { return s.Length; }
		public ICharSequence SubSequenceFormatted(int start, int end) { return new String(s.Substring(start, end - start)); }
		public override string ToString() { return s; }
		public override bool Equals(object obj) { return obj is String o && o.s == s; }
		public override int GetHashCode() { return s.GetHashCode(); }
		public System.Collections.Generic.IEnumerator<char> GetEnumerator() { return s.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return s.GetEnumerator(); }
		public static implicit operator String(string s) { return s == null ? null : new String(s); }
	}

	public interface IRunnable : Android.Runtime.IJavaObject, IDisposable { void Run(); }

	public sealed class Runnable : Object, IRunnable
	{
		readonly Action action;
		public Runnable(Action handler) { action = handler; }
		public void Run() { action(); }
	}

	public static class JavaSystem
	{
		public static void Gc() { GC.Collect(); }
		public static long CurrentTimeMillis() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
	}

	public sealed class Long : Object
	{
		/// <summary>
		/// An out-of-range number throws OverflowException here rather than Java's
		/// NumberFormatException, and surrounding whitespace is accepted, which Java rejects.
		/// </summary>
		public static long ParseLong(string s) { try { return long.Parse(s, System.Globalization.CultureInfo.InvariantCulture); } catch (FormatException e) { throw new NumberFormatException(e.Message); } }
	}

	public class Throwable : System.Exception
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
	}
	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
	}
	public class Error : Throwable { public Error(string message) : base(message) { } }
	public class OutOfMemoryError : Error { public OutOfMemoryError(string message) : base(message) { } }

	public class RuntimeException : Exception
	{
		public RuntimeException() { }
		public RuntimeException(string message) : base(message) { }
	}
	public class IllegalStateException : RuntimeException { public IllegalStateException(string message) : base(message) { } }
	public class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string message) : base(message) { } }
	public class NumberFormatException : IllegalArgumentException { public NumberFormatException(string message) : base(message) { } }
}

namespace Java.Text
{
	/// <summary>java.text.DecimalFormat for the patterns the app uses ("#.##"): '#' digits, '0' forced digits.</summary>
	public class DecimalFormat : Java.Lang.Object
	{
		readonly string pattern;
		public DecimalFormat(string pattern) { this.pattern = pattern; }
		public string Format(double number) { return number.ToString(pattern, System.Globalization.CultureInfo.CurrentCulture); }
	}
}

namespace Java.Interop
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Field)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}
}

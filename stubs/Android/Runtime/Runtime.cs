// Stand-in of the Android platform: Android.Runtime (Xamarin's Java interop attributes and helpers).
using System;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	[AttributeUsage(AttributeTargets.All)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
		public string Name { get; }
		public string Signature { get; set; }
		public string Connector { get; set; }
		public bool DoNotGenerateAcw { get; set; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute { public bool AllMembers; public bool Conditional; }

	public static class Extensions
	{
		/// <summary>
		/// A plain C# cast here that throws InvalidCastException on a mismatch; Xamarin's JavaCast
		/// checks the Java type and can return a new wrapper.
		/// </summary>
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject { return (TResult)instance; }
	}

	public class JavaList<T> : System.Collections.Generic.List<T> { }
	public class JavaDictionary<K, V> : System.Collections.Generic.Dictionary<K, V> { }
}

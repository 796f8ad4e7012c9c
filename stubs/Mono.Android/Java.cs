// Stand-in for the Java side of Mono.Android (Java.Lang, Java.Util, Java.IO, Java.Interop and
// Android.Runtime): plain .NET objects take the place of Java peers.
using System;
using System.IO;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public Object() { }
		public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
		/// <summary>
		/// Always IntPtr.Zero, where Mono.Android gives the object's JNI reference.
		/// </summary>
		public IntPtr Handle => IntPtr.Zero;
		public static implicit operator Object(Object[] value) => new Array(value);
		public void Dispose() => Dispose(true);
		protected virtual void Dispose(bool disposing) { }
	}

	/// <summary>A Java array holding .NET objects.</summary>
	public class Array : Object
	{
		internal Array(Object[] items) => Items = items;
		public Object[] Items { get; }
	}

	public class Throwable : System.Exception
	{
		public Throwable(string message = null) : base(message) { }
	}

	public class IllegalArgumentException : Throwable
	{
		public IllegalArgumentException(string message = null) : base(message) { }
	}

	public class ClassNotFoundException : Throwable
	{
		public ClassNotFoundException(string message = null) : base(message) { }
	}

	/// <summary>No Java classes can be loaded here: ForName always throws ClassNotFoundException.</summary>
	public class Class : Object
	{
		public static Class ForName(string className) => throw new ClassNotFoundException(className);
		public Reflect.Method GetMethod(string name) => throw new Throwable(name);
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}
}

namespace Java.Lang.Reflect
{
	public class Method : Object
	{
		public Object Invoke(Object obj, params Object[] args) => throw new Throwable("No Java methods can be invoked here.");
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		public Locale(string language) : this(language, "") { }
		public Locale(string language, string country) { Language = language ?? ""; Country = country ?? ""; }
		public string Language { get; }
		public string Country { get; }
		public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		/// <summary>
		/// The path is made absolute at once, so Path returns the full path, unlike Java, which
		/// keeps the path as given.
		/// </summary>
		public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);
		public File(File parent, string name) : this(System.IO.Path.Combine(parent.AbsolutePath, name)) { }
		public string AbsolutePath { get; }
		public string Path => AbsolutePath;
		public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
		public long Length() => System.IO.File.Exists(AbsolutePath) ? new FileInfo(AbsolutePath).Length : 0;
		/// <summary>
		/// Only files are deleted here and a directory gives false, unlike Java, which also deletes
		/// an empty directory.
		/// </summary>
		public bool Delete()
		{
			if (!System.IO.File.Exists(AbsolutePath)) return false;
			System.IO.File.Delete(AbsolutePath);
			return true;
		}
		public static File CreateTempFile(string prefix, string suffix, File directory)
		{
			Directory.CreateDirectory(directory.AbsolutePath);
			var file = new File(System.IO.Path.Combine(directory.AbsolutePath, prefix + Guid.NewGuid().ToString("N") + suffix));
			System.IO.File.WriteAllBytes(file.AbsolutePath, new byte[0]);
			return file;
		}
		public override string ToString() => AbsolutePath;
	}
}

namespace Java.Interop
{
	/// <summary>Marks a method callable from Java (here: from the web view's script bridge).</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string name) => Name = name;
		public string Name { get; }
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public class GeneratedEnumAttribute : Attribute { }

	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}

	public static class Extensions
	{
		/// <summary>
		/// A plain .NET cast that gives null on a mismatch, where Mono.Android checks the Java type
		/// and throws.
		/// </summary>
		public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => instance as T;
	}
}

// Stand-in for Android.OS and Android.Net of Mono.Android: a bundle is a dictionary, the device
// reports API level 34, and URIs are parsed by .NET.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Android.OS
{
	public interface IParcelable { }

	public class Bundle : Java.Lang.Object, IParcelable
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		public void PutString(string key, string value) => Values[key] = value;
		public void PutLong(string key, long value) => Values[key] = value;
		public void PutDouble(string key, double value) => Values[key] = value;
		public void PutBoolean(string key, bool value) => Values[key] = value;
		public void PutBundle(string key, Bundle value) => Values[key] = value;
		public void PutParcelableArray(string key, IParcelable[] value) => Values[key] = value;
		public object Get(string key) => Values.TryGetValue(key, out var value) ? value : null;
		public string GetString(string key) => Get(key) as string;
		public ICollection<string> KeySet() => Values.Keys;
		public bool ContainsKey(string key) => Values.ContainsKey(key);
	}

	public enum BuildVersionCodes { Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33, UpsideDownCake = 34 }

	public static class Build
	{
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
		}
	}

	public static class SystemClock
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		public static long ElapsedRealtime() => clock.ElapsedMilliseconds;
	}

	public enum WakeLockFlags { Partial = 1 }

	/// <summary>Wake locks only count how often they are held.</summary>
	public class PowerManager : Java.Lang.Object
	{
		public WakeLock NewWakeLock(WakeLockFlags flags, string tag) => new WakeLock(tag);

		public class WakeLock : Java.Lang.Object
		{
			internal WakeLock(string tag) => Tag = tag;
			public string Tag { get; }
			public bool IsHeld { get; private set; }
			/// <summary>
			/// Acquire only sets the flag and Release only clears it, with no count: unlike
			/// Android, whose wake locks are reference-counted by default, one Release undoes any
			/// number of Acquire calls, and a Release on a lock not held does not throw.
			/// </summary>
			public void Acquire() => IsHeld = true;
			public void Release() => IsHeld = false;
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object, OS.IParcelable
	{
		readonly string text;
		readonly System.Uri parsed;

		Uri(string text)
		{
			this.text = text;
			System.Uri.TryCreate(text, UriKind.Absolute, out parsed);
		}

		public static Uri Parse(string uriString) => new Uri(uriString);
		public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

		public string Scheme => parsed?.Scheme ?? (text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null);
		public string Authority => parsed?.Authority;
		/// <summary>
		/// A string that System.Uri cannot read as an absolute URI gives a null Authority and Path
		/// and no PathSegments here, whereas Android still parses the path of a relative URI.
		/// </summary>
		public string Path => parsed?.AbsolutePath;
		public IList<string> PathSegments => (Path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.UnescapeDataString).ToList();
		public string LastPathSegment => PathSegments.LastOrDefault();
		public Builder BuildUpon() => new Builder(text);
		public override string ToString() => text;
		public override bool Equals(object obj) => obj is Uri other && other.text == text;
		public override int GetHashCode() => text.GetHashCode();

		public class Builder : Java.Lang.Object
		{
			string text;
			internal Builder(string text) => this.text = text;
			public Builder AppendPath(string newSegment)
			{
				text = text.TrimEnd('/') + "/" + System.Uri.EscapeDataString(newSegment);
				return this;
			}
			public Uri Build() => new Uri(text);
		}
	}
}

namespace Android.Net.Http
{
	public class SslError : Java.Lang.Object { }
}

// Stand-in for Microsoft.Maui.Essentials on a machine with no phone: the main thread runs the
// action at once, the app's package name comes from the Android stand-in's application context,
// the platform is Android, the sensor speed is a plain enum, and SecureStorage keeps its values
// for real in a JSON file under the app's data folder (APP_DATA_DIR, else the user's local
// application data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.Maui.ApplicationModel
{
	public static class MainThread
	{
		public static void BeginInvokeOnMainThread(Action action) => action();
		public static Task InvokeOnMainThreadAsync(Action action) { action(); return Task.CompletedTask; }
		public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Task.FromResult(func());
		public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => funcTask();
		public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => funcTask();
	}

	public class FeatureNotSupportedException : NotSupportedException
	{
		public FeatureNotSupportedException(string message = null) : base(message) { }
	}

	public interface IAppInfo
	{
		string PackageName { get; }
	}

	public static class AppInfo
	{
		class ContextAppInfo : IAppInfo
		{
			public string PackageName => Android.App.Application.Context.PackageName;
		}

		public static IAppInfo Current { get; } = new ContextAppInfo();
	}
}

namespace Microsoft.Maui.Devices
{
	public readonly struct DevicePlatform
	{
		readonly string name;
		DevicePlatform(string name) => this.name = name;
		public static DevicePlatform Android { get; } = new DevicePlatform("Android");
		public override string ToString() => name ?? string.Empty;
	}

	public static class DeviceInfo
	{
		public static DevicePlatform Platform => DevicePlatform.Android;
	}
}

namespace Microsoft.Maui.Devices.Sensors
{
	public enum SensorSpeed { Default, UI, Game, Fastest }
}

namespace Microsoft.Maui.Storage
{
	public static class SecureStorage
	{
		static readonly object gate = new object();

		static string FileName
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("APP_DATA_DIR");
				if (string.IsNullOrWhiteSpace(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "app");
				Directory.CreateDirectory(Path.Combine(dir, ".essentials"));
				return Path.Combine(dir, ".essentials", "securestorage.json");
			}
		}

		static Dictionary<string, string> Load() => File.Exists(FileName) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FileName)) : new Dictionary<string, string>();

		public static Task<string> GetAsync(string key)
		{
			lock (gate) return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
		}

		public static Task SetAsync(string key, string value)
		{
			lock (gate)
			{
				var values = Load();
				values[key] = value;
				File.WriteAllText(FileName, JsonConvert.SerializeObject(values));
			}
			return Task.CompletedTask;
		}

		public static bool Remove(string key)
		{
			lock (gate)
			{
				var values = Load();
				var removed = values.Remove(key);
				File.WriteAllText(FileName, JsonConvert.SerializeObject(values));
				return removed;
			}
		}
	}
}

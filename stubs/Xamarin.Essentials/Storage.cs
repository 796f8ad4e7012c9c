// Stand-in for Xamarin.Essentials' Preferences and FileSystem: values are kept for
// real in JSON files under the app's data folder (APP_DATA_DIR, else the user's local
// application data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
	public static class FileSystem
	{
		public static string AppDataDirectory
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("APP_DATA_DIR");
				if (string.IsNullOrWhiteSpace(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "app");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
	}

	internal static class KeyValueFile
	{
		static readonly object gate = new object();

		static string FileName(string sharedName) => Path.Combine(FileSystem.AppDataDirectory, ".essentials", (sharedName ?? "default") + ".json");

		public static string Read(string sharedName, string key)
		{
			lock (gate) return Load(sharedName).TryGetValue(key, out var value) ? value : null;
		}

		public static void Write(string sharedName, string key, string value)
		{
			lock (gate)
			{
				var values = Load(sharedName);
				if (value == null) values.Remove(key); else values[key] = value;
				var file = FileName(sharedName);
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, JsonConvert.SerializeObject(values));
			}
		}

		static Dictionary<string, string> Load(string sharedName)
		{
			var file = FileName(sharedName);
			return File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
		}
	}

	/// <summary>
	/// The library's Preferences also has ContainsKey, Clear, and long, double, float and DateTime
	/// overloads. This stub keeps only string, int and bool values, all stored as text.
	/// </summary>
	public static class Preferences
	{
		public static string Get(string key, string defaultValue, string sharedName = null) => KeyValueFile.Read(sharedName, key) ?? defaultValue;
		public static int Get(string key, int defaultValue, string sharedName = null) => int.TryParse(KeyValueFile.Read(sharedName, key), out var v) ? v : defaultValue;
		public static bool Get(string key, bool defaultValue, string sharedName = null) => bool.TryParse(KeyValueFile.Read(sharedName, key), out var v) ? v : defaultValue;
		public static void Set(string key, string value, string sharedName = null) => KeyValueFile.Write(sharedName, key, value);
		public static void Set(string key, int value, string sharedName = null) => KeyValueFile.Write(sharedName, key, value.ToString());
		public static void Set(string key, bool value, string sharedName = null) => KeyValueFile.Write(sharedName, key, value.ToString());
		public static void Remove(string key, string sharedName = null) => KeyValueFile.Write(sharedName, key, null);
	}
}

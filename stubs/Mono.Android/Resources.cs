// Stand-in for Android's resource system: the ids are those of the app's generated Resource
// classes (found by reflection), and their values are read from the app's res/ folder, copied
// beside the program (res/values/*.xml for strings, colours and styles, res/layout/*.xml for
// layouts, which are inflated into the stand-in views), and the app's AndroidManifest.xml beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Views;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources System = new Resources();
		internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		static readonly object gate = new object();
		static Dictionary<int, (string Type, string Name)> ids = new Dictionary<int, (string, string)>();
		static Dictionary<(string Type, string Name), string> values;
		static XDocument manifest;

		internal static string ResDirectory => Path.Combine(AppContext.BaseDirectory, "res");

		/// <summary>The app's manifest, copied beside the program.</summary>
		internal static XElement Manifest => (manifest ??= XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"))).Root;

		public Configuration Configuration { get; } = new Configuration();
		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
		public AssetManager Assets { get; } = new AssetManager();

		/// <summary>A string, or any other value as its text, as Android coerces it (a colour gives "#aarrggbb").</summary>
		public string GetString(int id) => Name(id).Type == "color" ? $"#{GetColor(id):x8}" : Value(id, "string");

		public int GetColor(int id, Resources.Theme theme = null) => Graphics.Color.ParseColor(Value(id, "color")).ToArgb();

		public class Theme : Java.Lang.Object { }

		internal static string Value(int id, string expectedType)
		{
			var (type, name) = Name(id);
			if (type != expectedType) throw new NotFoundException($"Resource ID #0x{id:x} is not a {expectedType}.");
			return Value(type, name) ?? throw new NotFoundException($"No {type} resource '{name}' in {ResDirectory}.");
		}

		internal static string Value(string type, string name)
		{
			lock (gate)
			{
				values ??= LoadValues();
				return values.TryGetValue((type, name), out var value) ? value : null;
			}
		}

		/// <summary>Resolves "@string/name" references; other text is returned as it is.</summary>
		internal static string Resolve(string text)
		{
			if (text == null || !text.StartsWith("@")) return text;
			var parts = text.TrimStart('@', '+').Split('/');
			return Value(parts[0], parts[1].Replace('.', '_')) ?? text;
		}

		internal static (string Type, string Name) Name(int id)
		{
			lock (gate)
			{
				if (!ids.ContainsKey(id)) ids = ScanIds();
				return ids.TryGetValue(id, out var name) ? name : throw new NotFoundException($"Resource ID #0x{id:x}");
			}
		}

		internal static int Id(string type, string name)
		{
			lock (gate)
			{
				var found = ids.FirstOrDefault(x => x.Value == (type, name));
				if (found.Value.Name == null) found = (ids = ScanIds()).FirstOrDefault(x => x.Value == (type, name));
				return found.Value.Name == null ? 0 : found.Key;
			}
		}

		static Dictionary<int, (string, string)> ScanIds()
		{
			var result = new Dictionary<int, (string, string)>();
			var resourceClasses = LoadedTypes().Where(x => x.Name == "Resource" && x.IsClass);
			foreach (var nested in resourceClasses.SelectMany(x => x.GetNestedTypes()))
				foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(x => x.FieldType == typeof(int)))
					result[(int)field.GetValue(null)] = (nested.Name.ToLowerInvariant(), field.Name);
			return result;
		}

		/// <summary>The types of every assembly loaded: the app's classes that the system looks up.</summary>
		internal static IEnumerable<Type> LoadedTypes() => AppDomain.CurrentDomain.GetAssemblies()
			.SelectMany(x => { try { return x.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } });

		static Dictionary<(string, string), string> LoadValues()
		{
			var result = new Dictionary<(string, string), string>();
			// Only the unqualified values folder is read, so folders such as values-night or
			// values-fr are never used, unlike Android, which picks among them by configuration.
			// Escapes and quotes in strings are kept as written rather than processed as Android's
			// build does, and a name defined in several files keeps the last one read.
			var folder = Path.Combine(ResDirectory, "values");
			if (!Directory.Exists(folder)) return result;
			foreach (var file in Directory.GetFiles(folder, "*.xml"))
				foreach (var element in XDocument.Load(file).Root.Elements())
					result[(element.Name.LocalName, ((string)element.Attribute("name")).Replace('.', '_'))] = element.Value.Trim();
			return result;
		}

		/// <summary>Builds the views of res/layout/&lt;name&gt;.xml.</summary>
		internal static View Inflate(int layoutId, Context context)
		{
			var (type, name) = Name(layoutId);
			var file = Path.Combine(ResDirectory, "layout", name + ".xml");
			if (type != "layout" || !File.Exists(file)) throw new NotFoundException($"No layout '{name}' in {ResDirectory}.");
			return Inflate(XDocument.Load(file).Root, context);
		}

		static View Inflate(XElement element, Context context)
		{
			// An element name not listed here becomes a plain View, or a ViewGroup if it has
			// children, where Android's inflater throws for a class it cannot find. Only the id
			// and visibility attributes are applied.
			View view = element.Name.LocalName switch
			{
				"WebView" or "android.webkit.WebView" => new Webkit.WebView(context),
				"ProgressBar" => new Widget.ProgressBar(context),
				"androidx.appcompat.widget.Toolbar" or "Toolbar" => new AndroidX.AppCompat.Widget.Toolbar(context),
				_ when element.HasElements => new ViewGroup(context),
				_ => new View(context)
			};
			var id = (string)element.Attribute(AndroidNs + "id");
			if (id != null) view.Id = Id("id", id.Split('/').Last());
			if ((string)element.Attribute(AndroidNs + "visibility") is string visibility)
				view.Visibility = Enum.Parse<ViewStates>(visibility, true);
			if (view is ViewGroup group)
				foreach (var child in element.Elements()) group.AddView(Inflate(child, context));
			return view;
		}

		public class NotFoundException : Java.Lang.Throwable
		{
			public NotFoundException(string message) : base(message) { }
		}
	}

	public enum UiMode { NightMask = 0x30, NightNo = 0x10, NightYes = 0x20 }

	public enum Orientation { Undefined, Portrait, Landscape }

	public class Configuration : Java.Lang.Object
	{
		public UiMode UiMode { get; set; } = UiMode.NightNo;
		public Orientation Orientation { get; set; } = Orientation.Portrait;
		public float FontScale { get; set; } = 1;
		/// <summary>The device's language and country: those of the current culture.</summary>
		public Java.Util.Locale Locale
		{
			get
			{
				var culture = global::System.Globalization.CultureInfo.CurrentCulture;
				return new Java.Util.Locale(culture.TwoLetterISOLanguageName, culture.Name.Contains('-') ? new global::System.Globalization.RegionInfo(culture.Name).TwoLetterISORegionName : "");
			}
		}
		public LocaleList Locales => new LocaleList(Locale);
	}

	public class LocaleList : Java.Lang.Object
	{
		readonly Java.Util.Locale[] locales;
		public LocaleList(params Java.Util.Locale[] locales) => this.locales = locales;
		public Java.Util.Locale Get(int index) => locales[index];
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; } = 1;
	}

	/// <summary>The app's assets, copied beside the program into assets/.</summary>
	public class AssetManager : Java.Lang.Object
	{
		internal static string AssetsDirectory => Path.Combine(AppContext.BaseDirectory, "assets");
		public Stream Open(string fileName) => File.OpenRead(Path.Combine(AssetsDirectory, fileName));
	}
}

namespace Android
{
	/// <summary>The platform's own resource ids.</summary>
	public static class Resource
	{
		public static class Id
		{
			public const int Content = 16908290;
			public const int Home = 16908332;
		}
	}

	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string Camera = "android.permission.CAMERA";
			public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
			public const string RecordAudio = "android.permission.RECORD_AUDIO";
		}
	}
}

namespace _Microsoft.Android.Resource.Designer
{
	/// <summary>The base of a library's generated Resource class (the Android build's resource designer).</summary>
	public class Resource
	{
	}
}

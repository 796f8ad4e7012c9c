// Stand-in for Android.Content and Android.Content.PM of Mono.Android. Contexts hand out the
// stand-in system services; permissions are granted unless listed in the setting
// ANDROID_DENIED_PERMISSIONS (comma separated); shared preferences are kept in JSON files under
// the app's data folder (APP_DATA_DIR, else the user's local application data folder); content
// URIs are routed by authority to the app's [ContentProvider] classes; the package name, version
// and label are the manifest's.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string AlarmService = "alarm";
		public const string NotificationService = "notification";
		public const string PowerService = "power";
		public const string LocationService = "location";
		public const string SensorService = "sensor";

		static readonly ConcurrentDictionary<string, Java.Lang.Object> services = new ConcurrentDictionary<string, Java.Lang.Object>();

		internal static string DataDirectory
		{
			get
			{
				var dir = System.Environment.GetEnvironmentVariable("APP_DATA_DIR");
				if (string.IsNullOrWhiteSpace(dir))
					dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), Assembly.GetEntryAssembly()?.GetName().Name ?? "app");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>
		/// Any permission not listed is granted, even one the manifest does not request. Android
		/// denies permissions an app has not declared.
		/// </summary>
		internal static bool IsGranted(string permission)
			=> !(System.Environment.GetEnvironmentVariable("ANDROID_DENIED_PERMISSIONS") ?? "").Split(',').Select(x => x.Trim()).Contains(permission);

		public virtual Context ApplicationContext => App.Application.Context;
		public virtual Resources Resources => Resources.System;
		public virtual ContentResolver ContentResolver => ContentResolver.Instance;
		public virtual PackageManager PackageManager => PackageManager.Instance;
		public virtual ApplicationInfo ApplicationInfo => new ApplicationInfo();
		public virtual string PackageName => (string)Resources.Manifest.Attribute("package");
		/// <summary>The app's data folder itself, which is where Essentials' FileSystem keeps the app's files as well.</summary>
		public virtual Java.IO.File FilesDir => new Java.IO.File(DataDirectory);
		public virtual Java.IO.File CacheDir => new Java.IO.File(Path.Combine(DataDirectory, "cache"));

		/// <summary>
		/// Only these five names give a service. Any other, such as connectivity or clipboard,
		/// gives null here, though Android has a manager for it. Each name's service is one object
		/// shared by every context.
		/// </summary>
		public virtual Java.Lang.Object GetSystemService(string name) => services.GetOrAdd(name, key => key switch
		{
			AlarmService => new App.AlarmManager(),
			NotificationService => new App.NotificationManager(),
			PowerService => new PowerManager(),
			SensorService => new Hardware.SensorManager(),
			LocationService => new Locations.LocationManager(),
			_ => null
		});

		public string GetString(int resId) => Resources.GetString(resId);

		public virtual Java.IO.File GetExternalFilesDir(string type) => new Java.IO.File(Path.Combine(DataDirectory, "external", type ?? ""));

		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

		public virtual Permission CheckSelfPermission(string permission) => IsGranted(permission) ? Permission.Granted : Permission.Denied;

		/// <summary>
		/// This always returns null, so a sticky broadcast such as the battery state does not reach
		/// the caller as it would on Android.
		/// </summary>
		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => BroadcastReceiver.Register(receiver, filter);

		/// <summary>
		/// The receiver flags are ignored.
		/// </summary>
		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) => BroadcastReceiver.Register(receiver, filter);

		/// <summary>
		/// Receivers run here on the calling thread before SendBroadcast returns. Android delivers
		/// broadcasts asynchronously on the receiving app's main thread.
		/// </summary>
		public virtual void SendBroadcast(Intent intent) => BroadcastReceiver.Deliver(this, intent);

		public virtual void StartActivity(Intent intent) => App.Instrumentation.Launch(this, intent, null);

		public virtual void StartActivity(Intent intent, Bundle options) => StartActivity(intent);
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper() { }
		public ContextWrapper(IntPtr javaReference, Runtime.JniHandleOwnership transfer) { }
	}

	[Flags]
	public enum ActivityFlags { NewTask = 0x10000000, GrantReadUriPermission = 0x1, GrantWriteUriPermission = 0x2, LaunchAdjacent = 0x1000 }

	[Flags]
	public enum ReceiverFlags { Exported = 2, NotExported = 4 }

	public enum FileCreationMode { Private = 0 }

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
		public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
		public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraStream = "android.intent.extra.STREAM";

		readonly Dictionary<string, object> extras = new Dictionary<string, object>();
		readonly List<string> categories = new List<string>();

		public Intent() { }
		public Intent(string action) => Action = action;
		public Intent(string action, Net.Uri uri) : this(action) => Data = uri;
		public Intent(Context packageContext, Type type) => Component = type;

		public string Action { get; private set; }
		public Net.Uri Data { get; private set; }
		public string Type { get; private set; }
		public ActivityFlags Flags { get; private set; }
		public ClipData ClipData => null;
		/// <summary>The class of the app that the intent names (the stand-in's component).</summary>
		public Type Component { get; }
		public ICollection<string> Categories => categories;
		public IDictionary<string, object> Extras => extras;

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public void RemoveFlags(ActivityFlags flags) => Flags &= ~flags;
		public Intent AddCategory(string category) { categories.Add(category); return this; }

		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, string[] value) => Put(name, value);
		public Intent PutExtra(string name, int value) => Put(name, value);
		public Intent PutExtra(string name, bool value) => Put(name, value);
		public Intent PutExtra(string name, IParcelable value) => Put(name, value);
		public Intent PutExtra(string name, IParcelable[] value) => Put(name, value);
		Intent Put(string name, object value) { extras[name] = value; return this; }

		public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value as string : null;
		public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;
		public bool GetBooleanExtra(string name, bool defaultValue) => extras.TryGetValue(name, out var value) && value is bool b ? b : defaultValue;
		public Java.Lang.Object GetParcelableExtra(string name) => extras.TryGetValue(name, out var value) ? value as Java.Lang.Object : null;

		public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);

		public ComponentName ResolveActivity(PackageManager packageManager) => packageManager.ResolveActivity(this, PackageInfoFlags.Activities) is ResolveInfo info ? new ComponentName(info.Name) : null;

		/// <summary>Android's filterEquals: action, data, type, component and categories, not extras.</summary>
		internal bool FilterEquals(Intent other)
			=> other != null && other.Action == Action && Equals(other.Data, Data) && other.Type == Type && other.Component == Component && other.categories.SequenceEqual(categories);

		public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={Component?.FullName} extras={string.Join(", ", extras.Select(x => x.Key + "=" + (x.Value is Array a ? "[" + string.Join(",", a.Cast<object>()) + "]" : x.Value)))} }}";
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(string className) => ClassName = className;
		public string ClassName { get; }
	}

	public class ClipData : Java.Lang.Object
	{
		public int ItemCount => 0;
		public Item GetItemAt(int index) => throw new IndexOutOfRangeException();
		public class Item : Java.Lang.Object { public Net.Uri Uri { get; } }
	}

	public class IntentFilter : Java.Lang.Object
	{
		public IntentFilter(string action) => Actions.Add(action);
		internal List<string> Actions { get; } = new List<string>();
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) => Actions = actions;
		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string[] DataSchemes { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> registered = new List<(BroadcastReceiver, IntentFilter)>();

		public abstract void OnReceive(Context context, Intent intent);

		internal static Intent Register(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (registered) registered.Add((receiver, filter));
			return null;
		}

		/// <summary>An intent naming a receiver class goes to a new instance of it; others to the receivers registered for its action.</summary>
		internal static void Deliver(Context context, Intent intent)
		{
			if (intent.Component != null)
			{
				((BroadcastReceiver)Activator.CreateInstance(intent.Component)).OnReceive(context, intent);
				return;
			}
			List<BroadcastReceiver> receivers;
			// Receivers match on the action alone. Android also checks the intent's categories and
			// data against the filter.
			lock (registered) receivers = registered.Where(x => x.Filter.Actions.Contains(intent.Action)).Select(x => x.Receiver).ToList();
			foreach (var receiver in receivers) receiver.OnReceive(context, intent);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ContentProviderAttribute : Attribute
	{
		public ContentProviderAttribute(string[] authorities) => Authorities = authorities;
		public string[] Authorities { get; }
		public bool Exported { get; set; }
	}

	public abstract class ContentProvider : Java.Lang.Object
	{
		public Context Context { get; internal set; }
		public abstract bool OnCreate();
		public abstract string GetType(Net.Uri uri);
		public abstract ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);
		public abstract Net.Uri Insert(Net.Uri uri, ContentValues values);
		public abstract int Update(Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);
		public abstract int Delete(Net.Uri uri, string selection, string[] selectionArgs);
	}

	/// <summary>
	/// Routes each call by the URI's authority to the app's provider declared for it (created and
	/// started on first use); an authority no app declares answers null or 0, as on a device
	/// without that app.
	/// </summary>
	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver();
		readonly Dictionary<string, ContentProvider> providers = new Dictionary<string, ContentProvider>();
		bool scanned;

		/// <summary>Creates and starts the app's providers, as Android does before the application's OnCreate.</summary>
		internal void InstallProviders() => Provider(null);

		ContentProvider Provider(Net.Uri uri)
		{
			lock (providers)
			{
				if (!scanned)
				{
					scanned = true;
					var types = Resources.LoadedTypes()
						.Where(x => !x.IsAbstract && typeof(ContentProvider).IsAssignableFrom(x) && x.GetCustomAttribute<ContentProviderAttribute>() != null);
					foreach (var type in types)
					{
						var provider = (ContentProvider)Activator.CreateInstance(type);
						provider.Context = App.Application.Context;
						provider.OnCreate();
						foreach (var authority in type.GetCustomAttribute<ContentProviderAttribute>().Authorities)
							providers[Resources.Resolve(authority)] = provider;
					}
				}
				return uri?.Authority != null && providers.TryGetValue(uri.Authority, out var found) ? found : null;
			}
		}

		public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
			=> Provider(uri)?.Query(uri, projection, selection, selectionArgs, sortOrder);

		/// <summary>
		/// An authority with no provider gives null here. Android's ContentResolver throws
		/// IllegalArgumentException for insert, update and delete on an unknown authority, though
		/// its query returns null.
		/// </summary>
		public Net.Uri Insert(Net.Uri uri, ContentValues values) => Provider(uri)?.Insert(uri, values);

		public int Update(Net.Uri uri, ContentValues values, string where, string[] selectionArgs)
			=> Provider(uri)?.Update(uri, values, where, selectionArgs) ?? 0;

		public int Delete(Net.Uri uri, string where, string[] selectionArgs) => Provider(uri)?.Delete(uri, where, selectionArgs) ?? 0;

		/// <summary>
		/// This does nothing, so observers are never notified here, unlike on Android.
		/// </summary>
		public void NotifyChange(Net.Uri uri, Database.ContentObserver observer) { }
	}

	public class ContentValues : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		public void Put(string key, string value) => Values[key] = value;
		public string GetAsString(string key) => Values.TryGetValue(key, out var value) ? value?.ToString() : null;
		public ICollection<string> KeySet() => Values.Keys;
	}

	public class UriMatcher : Java.Lang.Object
	{
		public const int NoMatch = -1;
		readonly int noMatch;
		readonly List<(string Authority, string[] Path, int Code)> entries = new List<(string, string[], int)>();

		public UriMatcher(int code) => noMatch = code;

		public bool AddURI(string authority, string path, int code)
		{
			entries.Add((authority, path.Split('/', StringSplitOptions.RemoveEmptyEntries), code));
			return true;
		}

		public int Match(Net.Uri uri)
		{
			var segments = uri.PathSegments;
			// Here a # segment matches anything long.TryParse accepts, so a sign or surrounding
			// spaces still match. Android's UriMatcher accepts digits only.
			foreach (var (authority, path, code) in entries)
				if (authority == uri.Authority && path.Length == segments.Count && path.Zip(segments).All(x => x.First == "*" || x.First == "#" && long.TryParse(x.Second, out _) || x.First == x.Second))
					return code;
			return noMatch;
		}
	}

	public interface ISharedPreferences
	{
		ICollection<string> GetStringSet(string key, ICollection<string> defValues);
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Clear();
		bool Commit();
	}

	class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
	{
		static readonly ConcurrentDictionary<string, SharedPreferences> all = new ConcurrentDictionary<string, SharedPreferences>();
		readonly string file;
		Dictionary<string, object> pending;

		SharedPreferences(string name) => file = Path.Combine(Context.DataDirectory, "shared_prefs", name + ".json");

		internal static SharedPreferences Get(string name) => all.GetOrAdd(name + "|" + Context.DataDirectory, _ => new SharedPreferences(name));

		Dictionary<string, object> Load()
			=> File.Exists(file) ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();

		public ICollection<string> GetStringSet(string key, ICollection<string> defValues)
		{
			lock (this) return Load().TryGetValue(key, out var value) && value is Newtonsoft.Json.Linq.JArray array ? array.ToObject<List<string>>() : defValues;
		}

		public string GetString(string key, string defValue)
		{
			// A value stored as a string set reads as null here, while Android throws
			// ClassCastException.
			lock (this) return Load().TryGetValue(key, out var value) ? value as string : defValue;
		}

		public ISharedPreferencesEditor Edit()
		{
			// Every Edit returns this same object and reloads the pending map, so two open editors
			// share one set of changes and reset it. Android gives each editor its own changes and
			// merges only the changed keys at commit.
			lock (this) pending = Load();
			return this;
		}

		public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) { pending[key] = values.ToList(); return this; }
		public ISharedPreferencesEditor PutString(string key, string value) { pending[key] = value; return this; }
		public ISharedPreferencesEditor Clear() { pending.Clear(); return this; }

		public bool Commit()
		{
			lock (this)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, Newtonsoft.Json.JsonConvert.SerializeObject(pending));
			}
			return true;
		}
	}

	public interface IDialogInterface
	{
		void Dismiss();
	}

	public interface IDialogInterfaceOnDismissListener
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) => Which = which;
		public int Which { get; }
	}
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }

	[Flags]
	public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

	[Flags]
	public enum PackageInfoFlags { Activities = 1 }

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public long LongVersionCode { get; set; }
	}

	/// <summary>The application element of the manifest: its label, resolved from the string resources.</summary>
	public class ApplicationInfo : Java.Lang.Object
	{
		public string LoadLabel(PackageManager pm) => Resources.Resolve((string)Resources.Manifest.Element("application")?.Attribute(Resources.AndroidNs + "label"));
	}

	public class ResolveInfo : Java.Lang.Object
	{
		internal ResolveInfo(string name) => Name = name;
		internal string Name { get; }
	}

	/// <summary>
	/// The device has a web view and a browser: an intent resolves when it names a class of the
	/// app or views an http(s) or mailto address.
	/// </summary>
	public class PackageManager : Java.Lang.Object
	{
		public const string FeatureWebview = "android.software.webview";
		internal static readonly PackageManager Instance = new PackageManager();

		/// <summary>
		/// Every feature but the web view reports as absent here. A real device reports its own
		/// hardware and software features.
		/// </summary>
		public bool HasSystemFeature(string name) => name == FeatureWebview;

		/// <summary>Only the app itself is installed: its version is the manifest's.</summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			var manifest = Resources.Manifest;
			if (packageName != (string)manifest.Attribute("package")) throw new NameNotFoundException(packageName);
			return new PackageInfo { PackageName = packageName, VersionName = (string)manifest.Attribute(Resources.AndroidNs + "versionName"), LongVersionCode = (long?)manifest.Attribute(Resources.AndroidNs + "versionCode") ?? 0 };
		}

		public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags)
		{
			if (intent.Component != null) return new ResolveInfo(intent.Component.FullName);
			var scheme = intent.Data?.Scheme;
			return intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https" || scheme == "mailto") ? new ResolveInfo("browser") : null;
		}

		public ResolveInfo ResolveActivity(Intent intent, ResolveInfoFlags flags) => ResolveActivity(intent, PackageInfoFlags.Activities);

		public class NameNotFoundException : Java.Lang.Throwable
		{
			public NameNotFoundException(string name) : base(name) { }
		}

		public class ResolveInfoFlags : Java.Lang.Object
		{
			public static ResolveInfoFlags Of(long value) => new ResolveInfoFlags();
		}
	}
}

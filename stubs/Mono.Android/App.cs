// Stand-in for Android.App of Mono.Android. Instrumentation plays the system's part: it creates
// the application, starts activities of the app named by an intent and runs their lifecycle,
// records every intent it is given, and answers "cancelled" to a request for a result that no app
// here can give. Alarms fire on a timer and deliver their pending broadcast; notifications and
// dialogs are recorded.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ApplicationAttribute : Attribute
	{
		public bool Debuggable { get; set; }
		public bool UsesCleartextTraffic { get; set; }
		public bool ResizeableActivity { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool Exported { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

	public enum TrimMemory { UiHidden = 20, Background = 40, Complete = 80 }

	public class Application : ContextWrapper
	{
		public static Context Context { get; internal set; }

		public Application() { }
		public Application(IntPtr javaReference, Runtime.JniHandleOwnership transfer) { }

		public virtual void OnCreate() { }
		public virtual void OnTrimMemory(TrimMemory level) { }
	}

	public class Activity : ContextWrapper
	{
		internal (Activity Caller, int RequestCode)? ResultTarget;
		Result resultCode = Result.Canceled;
		Intent resultData;
		readonly ViewGroup content;

		public Activity()
		{
			content = new ViewGroup(this) { Id = Resource.Id.Content };
			var decor = new ViewGroup(this);
			decor.AddView(content);
			Window = new Window(decor);
		}

		public Intent Intent { get; set; }
		public Window Window { get; }
		public bool IsFinishing { get; private set; }
		public bool IsDestroyed { get; private set; }
		public int ThemeResId { get; private set; }
		/// <summary>Resumed and not paused since.</summary>
		public bool IsResumed { get; private set; }

		public virtual AssetManager Assets => Resources.Assets;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		public virtual void OnAttachedToWindow() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual void OnBackPressed() => Finish();

		internal void PerformCreate(Bundle state) => OnCreate(state);
		internal void PerformStart() => OnStart();
		internal void PerformResume()
		{
			OnResume();
			IsResumed = true;
			if (!Window.DecorView.IsAttachedToWindow)
			{
				Window.DecorView.Attach();
				OnAttachedToWindow();
			}
		}
		internal void PerformPause()
		{
			IsResumed = false;
			OnPause();
		}
		internal void PerformStop() => OnStop();
		internal void PerformDestroy()
		{
			IsDestroyed = true;
			OnDestroy();
		}
		internal void PerformActivityResult(int requestCode, Result result, Intent data) => OnActivityResult(requestCode, result, data);

		public void SetTheme(int resId) => ThemeResId = resId;

		public void SetContentView(int layoutResID)
		{
			content.RemoveAllViews();
			content.AddView(Resources.Inflate(layoutResID, this));
		}

		public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById(id) as T;

		public View FindViewById(int id) => Window.DecorView.FindViewById(id);

		/// <summary>
		/// The action runs at once on the calling thread. Android instead posts it to the UI
		/// thread's queue when it is called from another thread.
		/// </summary>
		public void RunOnUiThread(Action action) => action();

		public virtual void StartActivityForResult(Intent intent, int requestCode) => Instrumentation.Launch(this, intent, requestCode);

		public void SetResult(Result resultCode, Intent data)
		{
			this.resultCode = resultCode;
			resultData = data;
		}

		/// <summary>Closes the activity; one started for a result hands it to its caller.</summary>
		public virtual void Finish()
		{
			if (IsFinishing) return;
			IsFinishing = true;
			// On Android, finishing is asynchronous. Here the pause, stop and destroy callbacks
			// and the caller's result all run before Finish returns.
			if (IsResumed) PerformPause();
			PerformStop();
			PerformDestroy();
			Instrumentation.Remove(this);
			if (ResultTarget is (Activity caller, int requestCode)) caller.PerformActivityResult(requestCode, resultCode, resultData);
		}

		/// <summary>
		/// No system dialog is shown. The result handler runs at once, inside this call, with each
		/// permission's state from CheckSelfPermission, so a denied permission stays denied.
		/// </summary>
		public void RequestPermissions(string[] permissions, int requestCode)
			=> OnRequestPermissionsResult(requestCode, permissions, permissions.Select(x => CheckSelfPermission(x)).ToArray());

		/// <summary>
		/// This gives true for every denied permission. Android gives false before the first
		/// request and after the user chose not to be asked again.
		/// </summary>
		public bool ShouldShowRequestPermissionRationale(string permission) => !IsGranted(permission);

	}

	/// <summary>
	/// The system's side of starting the app (the stand-in launcher): NewApplication and
	/// CallApplicationOnCreate start the app, StartActivitySync starts an activity, and the
	/// CallActivityOn methods move it through its lifecycle.
	/// </summary>
	public class Instrumentation : Java.Lang.Object
	{
		static readonly List<Intent> intents = new List<Intent>();
		static readonly List<Activity> activities = new List<Activity>();

		/// <summary>Every intent the app asked to start, in order (a stand-in record).</summary>
		public static IReadOnlyList<Intent> StartedIntents { get { lock (intents) return intents.ToList(); } }

		/// <summary>The app's activities that are not finished, the newest last.</summary>
		public static IReadOnlyList<Activity> Activities { get { lock (activities) return activities.ToList(); } }

		public static Application NewApplication(Type type, Context context)
		{
			var ctor = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, new[] { typeof(IntPtr), typeof(Runtime.JniHandleOwnership) });
			var application = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(type, true));
			Application.Context = application;
			ContentResolver.Instance.InstallProviders();
			return application;
		}

		public void CallApplicationOnCreate(Application app) => app.OnCreate();

		public Activity StartActivitySync(Intent intent) => Launch(Application.Context, intent, null);

		public void CallActivityOnPause(Activity activity) => activity.PerformPause();

		public void CallActivityOnResume(Activity activity) => activity.PerformResume();

		public void CallActivityOnStop(Activity activity) => activity.PerformStop();

		internal static Activity Launch(Context from, Intent intent, int? requestCode)
		{
			lock (intents) intents.Add(intent);
			if (intent.Component == null || !typeof(Activity).IsAssignableFrom(intent.Component))
			{
				// No app here answers an outside request: a caller waiting for a result gets "cancelled".
				if (requestCode is int code && from is Activity caller) caller.PerformActivityResult(code, Result.Canceled, null);
				return null;
			}
			var activity = (Activity)Activator.CreateInstance(intent.Component);
			activity.Intent = intent;
			if (requestCode is int request && from is Activity waiting) activity.ResultTarget = (waiting, request);
			lock (activities) activities.Add(activity);
			// Create, start and resume run at once on the calling thread, and the calling activity
			// is not paused, unlike on Android.
			activity.PerformCreate(null);
			activity.PerformStart();
			activity.PerformResume();
			return activity;
		}

		internal static void Remove(Activity activity)
		{
			lock (activities) activities.Remove(activity);
		}
	}

	[Flags]
	public enum PendingIntentFlags { UpdateCurrent = 0x8000000, Mutable = 0x2000000, Immutable = 0x4000000 }

	public class PendingIntent : Java.Lang.Object
	{
		static readonly List<PendingIntent> all = new List<PendingIntent>();
		readonly bool broadcast;

		PendingIntent(Context context, int requestCode, Intent intent, bool broadcast)
		{
			Context = context;
			RequestCode = requestCode;
			Intent = intent;
			this.broadcast = broadcast;
		}

		internal Context Context { get; }
		internal int RequestCode { get; }
		public Intent Intent { get; private set; }
		public bool IsCanceled { get; private set; }

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(context, requestCode, intent, flags, true);

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(context, requestCode, intent, flags, false);

		/// <summary>As on Android, the same request code and an equal intent give the same pending intent; UpdateCurrent replaces its extras.</summary>
		static PendingIntent Get(Context context, int requestCode, Intent intent, PendingIntentFlags flags, bool broadcast)
		{
			lock (all)
			{
				var existing = all.FirstOrDefault(x => x.Matches(requestCode, intent, broadcast));
				if (existing == null) all.Add(existing = new PendingIntent(context, requestCode, intent, broadcast));
				else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent)) existing.Intent = intent;
				return existing;
			}
		}

		internal bool Matches(int requestCode, Intent intent, bool broadcast) => RequestCode == requestCode && this.broadcast == broadcast && Intent.FilterEquals(intent);

		internal bool SameAs(PendingIntent other) => other != null && Matches(other.RequestCode, other.Intent, other.broadcast);

		public void Cancel()
		{
			IsCanceled = true;
			lock (all) all.Remove(this);
		}

		public void Send()
		{
			if (IsCanceled) return;
			// Delivery is synchronous on the calling thread, while Android sends pending intents
			// asynchronously.
			if (broadcast) BroadcastReceiver.Deliver(Context, Intent);
			else Instrumentation.Launch(Context, Intent, null);
		}
	}

	public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

	/// <summary>Alarms fire on a timer at their trigger time and send their pending intent.</summary>
	public class AlarmManager : Java.Lang.Object
	{
		readonly List<(PendingIntent Operation, Timer Timer)> alarms = new List<(PendingIntent, Timer)>();

		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Cancel(operation);
			// Wakeup and non-wakeup types behave alike here, and the alarm fires at its exact
			// trigger time. Android treats set as inexact and may defer delivery.
			var now = type >= AlarmType.ElapsedRealtimeWakeup ? SystemClock.ElapsedRealtime() : Java.Lang.JavaSystem.CurrentTimeMillis();
			var delay = Math.Max(0, triggerAtMillis - now);
			Timer timer = null;
			timer = new Timer(_ =>
			{
				lock (alarms) alarms.RemoveAll(x => x.Timer == timer);
				operation.Send();
			});
			lock (alarms) alarms.Add((operation, timer));
			timer.Change(delay, Timeout.Infinite);
		}

		public void Cancel(PendingIntent operation)
		{
			lock (alarms)
			{
				foreach (var alarm in alarms.Where(x => x.Operation.SameAs(operation)).ToList())
				{
					alarm.Timer.Dispose();
					alarms.Remove(alarm);
				}
			}
		}

		/// <summary>The alarms set and not yet fired (a stand-in record).</summary>
		public IReadOnlyList<PendingIntent> PendingAlarms { get { lock (alarms) return alarms.Select(x => x.Operation).ToList(); } }
	}

	public enum NotificationImportance { Default = 3, High = 4 }

	public enum NotificationVisibility { Private = 0, Public = 1 }

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
		public string Id { get; }
		public string Name { get; }
		public NotificationImportance Importance { get; }
		public NotificationVisibility LockscreenVisibility { get; set; }
		public void SetShowBadge(bool showBadge) { }
	}

	public class Notification : Java.Lang.Object, IParcelable
	{
		public const string ExtraTitle = "android.title";
		public const string ExtraText = "android.text";

		public Bundle Extras { get; } = new Bundle();
		public PendingIntent ContentIntent { get; set; }
		public int Color { get; set; }
		public int SmallIcon { get; set; }
		public string ChannelId { get; set; }
		public long When { get; set; }
	}

	/// <summary>Posted notifications are kept until cancelled.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		readonly ConcurrentDictionary<int, Notification> posted = new ConcurrentDictionary<int, Notification>();
		readonly ConcurrentDictionary<string, NotificationChannel> channels = new ConcurrentDictionary<string, NotificationChannel>();

		/// <summary>
		/// The notification is kept whatever its channel id is. Current Android does not post a
		/// notification whose channel was never created.
		/// </summary>
		public void Notify(int id, Notification notification) => posted[id] = notification;
		public void Cancel(int id) => posted.TryRemove(id, out _);
		public void CreateNotificationChannel(NotificationChannel channel) => channels[channel.Id] = channel;
		public bool AreNotificationsEnabled() => Context.IsGranted(Manifest.Permission.PostNotifications);

		public Service.Notification.StatusBarNotification[] GetActiveNotifications()
			=> posted.Select(x => new Service.Notification.StatusBarNotification(x.Key, x.Value)).ToArray();
	}
}

namespace Android.Service.Notification
{
	public class StatusBarNotification : Java.Lang.Object
	{
		internal StatusBarNotification(int id, App.Notification notification) { Id = id; Notification = notification; }
		public int Id { get; }
		public App.Notification Notification { get; }
	}
}

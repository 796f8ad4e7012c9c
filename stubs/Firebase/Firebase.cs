// Stand-in for the Firebase Android bindings (Firebase app, analytics, installations, Play
// services tasks) on a machine with no Google services: analytics keeps the events and user
// properties it is given, and the installation token is made here once per run.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Firebase
{
	public class FirebaseApp : Java.Lang.Object
	{
		public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
	}
}

namespace Firebase.Analytics
{
	public class FirebaseAnalytics : Java.Lang.Object
	{
		static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
		readonly List<(string Name, Bundle Parameters)> events = new List<(string, Bundle)>();
		readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();

		public static FirebaseAnalytics GetInstance(Context context) => instance;

		/// <summary>Every event logged, in order (a stand-in record).</summary>
		public IReadOnlyList<(string Name, Bundle Parameters)> LoggedEvents { get { lock (events) return events.ToList(); } }

		public IReadOnlyDictionary<string, string> UserProperties { get { lock (userProperties) return new Dictionary<string, string>(userProperties); } }

		public void LogEvent(string name, Bundle parameters)
		{
			lock (events) events.Add((name, parameters));
		}

		public void SetUserProperty(string name, string value)
		{
			lock (userProperties) userProperties[name] = value;
		}
	}
}

namespace Firebase.Installations
{
	public class InstallationTokenResult : Java.Lang.Object
	{
		internal InstallationTokenResult(string token) => Token = token;
		public string Token { get; }
	}

	public class FirebaseInstallations : Java.Lang.Object
	{
		static readonly string token = Guid.NewGuid().ToString("N");
		public static FirebaseInstallations Instance { get; } = new FirebaseInstallations();
		public Android.Gms.Tasks.Task GetToken(bool forceRefresh) => new Android.Gms.Tasks.Task(new InstallationTokenResult(token));
	}
}

namespace Android.Gms.Tasks
{
	public interface IOnCompleteListener
	{
		void OnComplete(Task task);
	}

	/// <summary>An already completed task: listeners are called at once.</summary>
	public class Task : Java.Lang.Object
	{
		internal Task(Java.Lang.Object result) => Result = result;
		public bool IsSuccessful => Exception == null;
		public Java.Lang.Object Result { get; }
		public Exception Exception => null;
		public Task AddOnCompleteListener(IOnCompleteListener listener)
		{
			listener.OnComplete(this);
			return this;
		}
	}
}

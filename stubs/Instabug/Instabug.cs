// Stand-in for the Instabug Android binding (bug reporting) on a machine with no Instabug service:
// it keeps its settings, counts how often it was shown, and keeps the log lines it is given.
using System.Collections.Generic;
using Android.App;
using Com.Instabug.Library.Invocation;
using Com.Instabug.Library.Invocation.Util;

namespace Com.Instabug.Library
{
	public enum InstabugColorTheme { InstabugColorThemeLight, InstabugColorThemeDark }

	public static class Feature
	{
		public enum State { Enabled, Disabled }
	}

	public enum OnSdkDismissCallbackDismissType { Submit, Cancel }
	public enum OnSdkDismissCallbackReportType { Bug, Feedback, Question, Other }

	public interface IOnSdkDismissCallback
	{
		void Call(OnSdkDismissCallbackDismissType dismissType, OnSdkDismissCallbackReportType reportType);
	}

	public class Instabug : Java.Lang.Object
	{
		public static string Token { get; private set; }
		public static Java.Util.Locale Locale { get; private set; }
		public static int ShownCount { get; private set; }

		public static void SetTrackingUserStepsState(Feature.State state) { }
		public static void SetReproStepsState(Visualusersteps.State state) { }
		public static void SetColorTheme(InstabugColorTheme theme) { }
		public static void SetWelcomeMessageState(UI.Onboarding.WelcomeMessage.State state) { }
		public static void SetLocale(Java.Util.Locale locale) => Locale = locale;

		/// <summary>
		/// This stub opens no reporting screen, unlike the real SDK. It only counts the call and
		/// runs the invoke callback set through BugReporting.
		/// </summary>
		public static void Show()
		{
			ShownCount++;
			Bug.BugReporting.InvokeCallback?.OnInvoke();
		}

		public class Builder : Java.Lang.Object
		{
			readonly string token;
			public Builder(Application application, string token) => this.token = token;
			public Builder SetViewHierarchyState(Feature.State state) => this;
			/// <summary>
			/// This builder ignores the invocation events. In this stub only
			/// BugReporting.SetInvocationEvents records them.
			/// </summary>
			public Builder SetInvocationEvents(params InstabugInvocationEvent[] events) => this;
			public void Build() => Token = token;
		}
	}
}

namespace Com.Instabug.Library.Invocation
{
	public enum InstabugInvocationEvent { None, Shake, FloatingButton, Screenshot, TwoFingersSwipeLeft }

	public interface IOnInvokeCallback
	{
		void OnInvoke();
	}
}

namespace Com.Instabug.Library.Invocation.Util
{
	public enum InstabugFloatingButtonEdge { Left, Right }
}



namespace Com.Instabug.Library.Visualusersteps
{
	public enum State { Enabled, EnabledWithNoScreenshots, Disabled }
}

namespace Com.Instabug.Library.UI.Onboarding
{
	public static class WelcomeMessage
	{
		public enum State { Live, Beta, Disabled }
	}
}

namespace Com.Instabug.Library.Logging
{
	public static class InstabugLog
	{
		static readonly List<string> lines = new List<string>();
		public static IReadOnlyList<string> Lines { get { lock (lines) return lines.ToArray(); } }
		public static void I(string message) { lock (lines) lines.Add("I " + message); }
		public static void E(string message) { lock (lines) lines.Add("E " + message); }
	}
}

namespace Com.Instabug.Bug
{
	public static class BugReporting
	{
		internal static IOnInvokeCallback InvokeCallback;
		public static InstabugInvocationEvent[] InvocationEvents { get; private set; } = new InstabugInvocationEvent[0];
		public static int ShownCount { get; private set; }

		public static void SetFloatingButtonEdge(InstabugFloatingButtonEdge edge) { }
		public static void SetFloatingButtonOffset(int offset) { }
		public static void SetInvocationEvents(params InstabugInvocationEvent[] events) => InvocationEvents = events;
		public static void SetShakingThreshold(int threshold) { }
		public static void SetAttachmentTypesEnabled(bool initialScreenshot, bool extraScreenshot, bool galleryImage, bool screenRecording) { }
		public static void SetAutoScreenRecordingEnabled(bool enabled) { }
		public static void SetOnDismissCallback(Library.IOnSdkDismissCallback callback) { }
		public static void SetOnInvokeCallback(IOnInvokeCallback callback) => InvokeCallback = callback;

		/// <summary>
		/// The report type is ignored here. The call is counted and the invoke callback runs, where
		/// the real SDK opens a report form of that type.
		/// </summary>
		public static void Show(int type)
		{
			ShownCount++;
			InvokeCallback?.OnInvoke();
		}
	}
}

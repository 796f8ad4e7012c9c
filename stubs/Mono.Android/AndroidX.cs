// Stand-in for the AndroidX libraries the app calls (AppCompat, Core): alert dialogs are recorded
// with buttons that can be clicked, notifications are built into the platform's Notification, and
// the compat helpers hand on to the platform stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
	public class AppCompatActivity : Activity
	{
		public ActionBar SupportActionBar { get; private set; }

		public void SetSupportActionBar(Widget.Toolbar toolbar) => SupportActionBar = new ActionBar(toolbar);
	}

	public class ActionBar : Java.Lang.Object
	{
		internal ActionBar(Widget.Toolbar toolbar) => Toolbar = toolbar;
		internal Widget.Toolbar Toolbar { get; }
		public string Title { get; set; }
		public bool DisplayHomeAsUp { get; private set; }
		public bool DisplayShowTitle { get; private set; }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;
		public void SetDisplayShowTitleEnabled(bool showTitle) => DisplayShowTitle = showTitle;
	}

	/// <summary>A shown dialog: its title, message and buttons; clicking a button runs its handler and dismisses the dialog.</summary>
	public class AlertDialog : Java.Lang.Object, IDialogInterface
	{
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;
		public const int ButtonNeutral = -3;

		static readonly List<AlertDialog> shown = new List<AlertDialog>();
		readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();
		IDialogInterfaceOnDismissListener dismissListener;

		/// <summary>Every dialog shown, in order (a stand-in record).</summary>
		public static IReadOnlyList<AlertDialog> Shown { get { lock (shown) return shown.ToList(); } }

		public string Title { get; private set; }
		public string Message { get; private set; }
		public bool IsShowing { get; private set; }

		public Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var button) ? button : null;

		public void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			dismissListener?.OnDismiss(this);
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly AlertDialog dialog = new AlertDialog();

			public Builder(Context context) => this.context = context;

			public Builder SetTitle(string title) { dialog.Title = title; return this; }
			public Builder SetMessage(string message) { dialog.Message = message; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonPositive, text, handler);
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNegative, text, handler);
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNeutral, text, handler);
			public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dialog.dismissListener = listener; return this; }

			Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.buttons[which] = new Button(context, text, () =>
				{
					handler?.Invoke(dialog, new DialogClickEventArgs(which));
					dialog.Dismiss();
				});
				return this;
			}

			/// <summary>
			/// AppCompat's builder creates a new dialog each time it shows one. This stub returns
			/// and records the same dialog object on every call, and draws nothing.
			/// </summary>
			public AlertDialog Show()
			{
				dialog.IsShowing = true;
				lock (shown) shown.Add(dialog);
				return dialog;
			}
		}
	}
}

namespace AndroidX.AppCompat.Widget
{
	public class Toolbar : Android.Views.ViewGroup
	{
		public Toolbar(Context context) : base(context) { }
	}
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static int GetColor(Context context, int id) => context.Resources.GetColor(id, null);

		public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
	}

	/// <summary>
	/// Gives a file of the app a content URI under the provider's authority, as the manifest declares
	/// it with its paths resource (res/xml); throws IllegalArgumentException, as Android does, for an
	/// authority the manifest does not declare and for a file outside the roots of its paths.
	/// </summary>
	public class FileProvider : ContentProvider
	{
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			var android = Android.Content.Res.Resources.AndroidNs;
			var provider = Android.Content.Res.Resources.Manifest.Element("application")?.Elements("provider")
				.FirstOrDefault(x => (string)x.Attribute(android + "name") == "androidx.core.content.FileProvider" && ((string)x.Attribute(android + "authorities")).Split(';').Contains(authority));
			var paths = (string)provider?.Elements("meta-data").FirstOrDefault(x => (string)x.Attribute(android + "name") == "android.support.FILE_PROVIDER_PATHS")?.Attribute(android + "resource");
			if (paths == null) throw new Java.Lang.IllegalArgumentException($"Couldn't find meta-data for provider with authority {authority}");
			var pathsFile = System.IO.Path.Combine(Android.Content.Res.Resources.ResDirectory, "xml", paths.Split('/').Last() + ".xml");
			// Only files-path, cache-path and external-files-path roots are matched here. Other
			// root kinds that AndroidX's FileProvider supports, such as external-path or
			// external-cache-path, are skipped.
			foreach (var root in System.Xml.Linq.XDocument.Load(pathsFile).Root.Elements())
			{
				var folder = root.Name.LocalName switch
				{
					"files-path" => context.FilesDir,
					"cache-path" => context.CacheDir,
					"external-files-path" => context.GetExternalFilesDir(null),
					_ => null
				};
				if (folder == null) continue;
				var relative = System.IO.Path.GetRelativePath(System.IO.Path.Combine(folder.AbsolutePath, (string)root.Attribute("path") ?? ""), file.AbsolutePath);
				if (relative != "." && !relative.StartsWith("..") && !System.IO.Path.IsPathRooted(relative))
					return Android.Net.Uri.Parse($"content://{authority}/{(string)root.Attribute("name")}/{string.Join("/", relative.Split(System.IO.Path.DirectorySeparatorChar).Select(Uri.EscapeDataString))}");
			}
			throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
		}

		public override bool OnCreate() => true;
		/// <summary>
		/// AndroidX's FileProvider gives a MIME type from the file extension, answers queries with
		/// name and size, throws on insert and update, and deletes the file. These overrides return
		/// only null or 0.
		/// </summary>
		public override string GetType(Android.Net.Uri uri) => null;
		public override Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
		public override Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values) => null;
		public override int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs) => 0;
		public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs) => 0;
	}
}

namespace AndroidX.Core.App
{
	public static class ActivityCompat
	{
		public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
	}

	public class NotificationManagerCompat : Java.Lang.Object
	{
		readonly NotificationManager manager;
		NotificationManagerCompat(NotificationManager manager) => this.manager = manager;
		public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));
		public bool AreNotificationsEnabled() => manager.AreNotificationsEnabled();
	}

	public static class NotificationCompat
	{
		public class Builder : Java.Lang.Object
		{
			readonly Notification notification = new Notification();

			public Builder(Context context, string channelId) => notification.ChannelId = channelId;

			/// <summary>
			/// This stub ignores the ongoing, content info, show-when and large icon settings, so
			/// the built notification does not have them.
			/// </summary>
			public Builder SetOngoing(bool ongoing) => this;
			public Builder SetColor(int argb) { notification.Color = argb; return this; }
			public Builder SetContentText(string text) { notification.Extras.PutString(Notification.ExtraText, text); return this; }
			public Builder SetContentTitle(string title) { notification.Extras.PutString(Notification.ExtraTitle, title); return this; }
			public Builder SetContentInfo(string info) => this;
			public Builder SetShowWhen(bool show) => this;
			public Builder SetWhen(long when) { notification.When = when; return this; }
			public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
			public Builder SetLargeIcon(Bitmap icon) => this;
			public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
			public Notification Build() => notification;
		}
	}
}

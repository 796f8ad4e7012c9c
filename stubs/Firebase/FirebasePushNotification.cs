// Stand-in for the Plugin.FirebasePushNotification package (Android push set-up) on a machine with
// no Google services: it keeps the settings it is given and records that it was started.
using Android.Content;

namespace Plugin.FirebasePushNotification
{
	public static class FirebasePushNotificationManager
	{
		public static string DefaultNotificationChannelId { get; set; }
		public static string DefaultNotificationChannelName { get; set; }
		public static int IconResource { get; set; }
		public static int LargeIconResource { get; set; }
		public static Android.Graphics.Color Color { get; set; }
		public static bool IsInitialized { get; private set; }

		public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
			=> IsInitialized = true;
	}
}

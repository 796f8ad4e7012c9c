/*
 * Holds the store key for saved FCM topics and the notification URL data key.
 */
namespace BrateVik.Mobile.PushNotification
{
	public class AppConstants
	{
		public class StoreKeys
		{
			public const string FcmTopics = "$fcmTopics";
		}

		public class PushNotificationDataKeys
		{
			public const string Url = "url";
		}
	}
}

/*
 * Lets the app host supply the Firebase topic subscription manager.
 */
namespace BrateVik.Mobile.PushNotification
{
	public interface IPushNotificationHost
	{
		IFirebaseSubscriptionManager FirebaseSubscriptionManager { get; }
	}
}

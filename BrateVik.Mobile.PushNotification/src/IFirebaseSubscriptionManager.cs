/*
 * Exposes the current topic subscriptions and subscribes or unsubscribes arrays of topics
 * asynchronously.
 */
namespace BrateVik.Mobile.PushNotification
{
	public interface IFirebaseSubscriptionManager
	{
		string[] SubscribedTopics { get; }
		Task SubscribeToTopicsAsync(string[] topics);
		Task UnsubscribeFromTopicsAsync(string[] topics);
	}
}

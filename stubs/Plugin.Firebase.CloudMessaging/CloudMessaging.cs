// Stand-in for Plugin.Firebase.CloudMessaging on a machine with no push service: topic
// subscriptions are taken (an empty topic is refused), the token is made on this machine, and a notification reaches
// the app only when it is handed to OnNotificationReceived or OnNotificationTapped, as the device
// would hand it on.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Firebase.CloudMessaging.EventArgs;

namespace Plugin.Firebase.CloudMessaging
{
	public class FCMNotification
	{
		public FCMNotification(string title = null, string body = null, IDictionary<string, string> data = null)
		{
			Title = title;
			Body = body;
			Data = data ?? new Dictionary<string, string>();
		}

		public string Title { get; }
		public string Body { get; }
		public IDictionary<string, string> Data { get; }
	}

	public interface IFirebaseCloudMessaging
	{
		event EventHandler<FCMErrorEventArgs> Error;
		event EventHandler<FCMTokenChangedEventArgs> TokenChanged;
		event EventHandler<FCMNotificationReceivedEventArgs> NotificationReceived;
		event EventHandler<FCMNotificationTappedEventArgs> NotificationTapped;
		Task CheckIfValidAsync();
		Task<string> GetTokenAsync();
		Task SubscribeToTopicAsync(string topic);
		Task UnsubscribeFromTopicAsync(string topic);
		void OnNotificationReceived(FCMNotification notification);
		void OnNotificationTapped(FCMNotification notification);
	}

	public static class CrossFirebaseCloudMessaging
	{
		public static IFirebaseCloudMessaging Current { get; } = new LocalCloudMessaging();

		class LocalCloudMessaging : IFirebaseCloudMessaging
		{
			string token;

			public event EventHandler<FCMErrorEventArgs> Error;
			public event EventHandler<FCMTokenChangedEventArgs> TokenChanged;
			public event EventHandler<FCMNotificationReceivedEventArgs> NotificationReceived;
			public event EventHandler<FCMNotificationTappedEventArgs> NotificationTapped;

			public async Task CheckIfValidAsync() => await GetTokenAsync();

			public Task<string> GetTokenAsync()
			{
				if (token == null)
				{
					// The token is a new random GUID in each run and is kept only in memory, so it
					// changes at every launch, unlike a real push token, which lasts across
					// launches until it is deleted or rotated.
					token = Guid.NewGuid().ToString("N");
					TokenChanged?.Invoke(this, new FCMTokenChangedEventArgs(token));
				}
				return Task.FromResult(token);
			}

			public Task SubscribeToTopicAsync(string topic)
			{
				if (string.IsNullOrWhiteSpace(topic)) return Fail("A topic must not be empty.");
				return Task.CompletedTask;
			}

			public Task UnsubscribeFromTopicAsync(string topic) => Task.CompletedTask;

			Task Fail(string message)
			{
				Error?.Invoke(this, new FCMErrorEventArgs(message));
				return Task.FromException(new ArgumentException(message));
			}

			public void OnNotificationReceived(FCMNotification notification) => NotificationReceived?.Invoke(this, new FCMNotificationReceivedEventArgs(notification));

			public void OnNotificationTapped(FCMNotification notification) => NotificationTapped?.Invoke(this, new FCMNotificationTappedEventArgs(notification));
		}
	}
}

namespace Plugin.Firebase.CloudMessaging.EventArgs
{
	public class FCMErrorEventArgs : System.EventArgs
	{
		public FCMErrorEventArgs(string message) => Message = message;
		public string Message { get; }
	}

	public class FCMTokenChangedEventArgs : System.EventArgs
	{
		public FCMTokenChangedEventArgs(string token) => Token = token;
		public string Token { get; }
	}

	public class FCMNotificationReceivedEventArgs : System.EventArgs
	{
		public FCMNotificationReceivedEventArgs(FCMNotification notification) => Notification = notification;
		public FCMNotification Notification { get; }
	}

	public class FCMNotificationTappedEventArgs : System.EventArgs
	{
		public FCMNotificationTappedEventArgs(FCMNotification notification) => Notification = notification;
		public FCMNotification Notification { get; }
	}
}

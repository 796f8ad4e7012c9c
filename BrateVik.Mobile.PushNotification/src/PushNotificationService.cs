/*
 * Connects Firebase Cloud Messaging to the app: Initialize hooks store and culture events and logs
 * messaging events. When the stored topics or the culture change, HandleTopicsChange merges the
 * stored topics with broadcast topics for the platform and culture, then diffs them against the
 * host's subscription manager. A tapped notification that carries a url opens that route.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models.Store;
using Plugin.Firebase.CloudMessaging;
using Plugin.Firebase.CloudMessaging.EventArgs;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.PushNotification
{
	public abstract class PushNotificationService
	{
		/// <summary>
		/// Call once at startup; each call attaches another set of handlers.
		/// </summary>
		public static void Initialize(bool checkIfValid = true)
		{
			if (checkIfValid)
				CheckIfCloudMessagingIsValidAsync();

			// Only updates to the FCM topics key trigger a resync; other store writes are ignored.
			StoreHandler.OnStoreValuesUpdated += (sender, e) => { if (e.Key == AppConstants.StoreKeys.FcmTopics) HandleTopicsChange(e); };
			// On a culture change, the stored topics are read again from the "store"/"app"
			// handler, and the new culture replaces the culture topic.
			App.OnCultureSet += (sender, cultureIso) => HandleTopicsChange(App.GetRegisteredHandler<IStoreHandler>("store", "app").Get(AppConstants.StoreKeys.FcmTopics), cultureIso);

			var CrossCloudMessaging = CrossFirebaseCloudMessaging.Current;
			CrossCloudMessaging.Error += (s, p) => App.DebugOutput($"FCM Error: {p.Message}");
			CrossCloudMessaging.TokenChanged += (s, p) => App.DebugOutput($"FCM NEW TOKEN: {p.Token}");
			CrossCloudMessaging.NotificationReceived += (s, p) => App.DebugOutput($"FCM: Received {p.Notification.Title} {p.Notification.Body}");
			CrossCloudMessaging.NotificationTapped += (s, p) =>
			{
				App.DebugOutput("FCM: Opened");
				// Navigation happens only when the data holds a non-null, non-empty url entry.
				if (p.Notification.Data?.TryGetValue(AppConstants.PushNotificationDataKeys.Url, out var urlString) == true && urlString is not null && urlString.ToString().IsNotEmpty())
				{
					App.GlobalNavigationHandler.NavigateToRoute(urlString.ToString(), false);
					App.DebugOutput($"FCM: Open view: {urlString}");
				}
			};
		}

		public static void CheckIfCloudMessagingIsValidAsync()
		{
			CrossFirebaseCloudMessaging.Current.CheckIfValidAsync().ContinueWith(async task =>
			{
				try
				{
					// Awaiting the finished task rethrows its failure so the catch can log it.
					await task;
				}
				catch (Exception ex)
				{
					App.DebugOutput($"FCM CheckIfValidAsync Error: {ex.Message}");
				}
			});
		}

		static Task HandleTopicsChange(StoreKeyValue topicsStoreKeyValue, string currentCultureIso = null) => Task.Factory.StartNew(async () =>
		{
			List<string> Topics = topicsStoreKeyValue.Value?.ToObject<List<string>>() ?? [];
			// Drops every stored topic starting with "broadcast", in any case, so old platform or
			// culture topics are replaced by the ones added below.
			Topics.RemoveAll(x => x.StartsWith("broadcast", StringComparison.InvariantCultureIgnoreCase));

			var culture = currentCultureIso ?? App.CurrentOrDefaultCulture;

			// Example: stored ["news","broadcast~fr"], platform Android, culture "de" gives
			// ["news","broadcast","broadcast~android","broadcast~de"].
			Topics.Add("broadcast");
			Topics.Add($"broadcast~{DeviceInfo.Platform}".ToLower());
			Topics.Add($"broadcast~{culture}".ToLower());

			Topics = Topics.Distinct().ToList();

			var firebaseSubscriptionManagerInstance = (App.Host as IPushNotificationHost).FirebaseSubscriptionManager;

			var currentTopics = firebaseSubscriptionManagerInstance.SubscribedTopics;
			// If the current subscriptions are ["broadcast","broadcast~fr"], then "news",
			// "broadcast~android" and "broadcast~de" are added, and "broadcast~fr" is removed.
			var newTopics = Topics.Except(currentTopics).ToArray();
			var removedTopics = currentTopics.Except(Topics).ToArray();

			// Empty diffs skip the calls to the manager.
			if (newTopics.Length > 0)
				await MainThread.InvokeOnMainThreadAsync(() => firebaseSubscriptionManagerInstance.SubscribeToTopicsAsync(newTopics));

			if (removedTopics.Length > 0)
				await MainThread.InvokeOnMainThreadAsync(() => firebaseSubscriptionManagerInstance.UnsubscribeFromTopicsAsync(removedTopics));

		});
	}
}

/*
 * Keeps a local record of the Firebase Cloud Messaging topics the app is subscribed to, and
 * changes that record only after the plugin call succeeds. The record is a static HashSet, loaded
 * once from Android shared preferences and saved back to them after each successful subscribe or
 * unsubscribe. After loading, every read and write of the set happens under a lock on it. The
 * batch methods run the single-topic calls in parallel through Task.WhenAll.
 */
using System.Threading.Tasks;
using Plugin.Firebase.CloudMessaging;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.App;

namespace BrateVik.Mobile.PushNotification.Droid
{
    public class FirebaseSubscriptionManager : IFirebaseSubscriptionManager
    {
        const string _FIREBASE_TOPICS_KEY = "FirebaseTopicsKey";
        const string _KEY_GROUP_NAME = "Plugin.FirebasePushNotification";

        /// <summary>
        /// Loaded when the type is first used. A missing key gives an empty set, and the HashSet
        /// drops duplicate entries.
        /// </summary>
        private static ICollection<string> _currentTopics = new HashSet<string>(
                        global::Android.App.Application.Context.GetSharedPreferences(_KEY_GROUP_NAME, FileCreationMode.Private).GetStringSet(_FIREBASE_TOPICS_KEY, new List<string>())
                    );

        /// <summary>
        /// Returns a copy, so callers can iterate it while other threads change the set.
        /// </summary>
        public string[] SubscribedTopics { get { lock (_currentTopics) return _currentTopics.ToArray(); } }

        private static bool IsSubscribed(string topic) { lock (_currentTopics) return _currentTopics.Contains(topic); }

        /// <summary>
        /// The returned task completes when every topic has finished, and it faults if any one of
        /// them faults.
        /// </summary>
        public Task SubscribeToTopicsAsync(string[] topics) => Task.WhenAll(topics.Select(t => SubscribeToTopicAsync(t)));

        Task SubscribeToTopicAsync(string topic)
        {
            // A topic already in the set skips the plugin call and gets a completed task.
            if (!IsSubscribed(topic))
                return CrossFirebaseCloudMessaging.Current.SubscribeToTopicAsync(topic)
                    .ContinueWith(t =>
                    {
                        if (t.IsCompletedSuccessfully)
                        {
                            lock (_currentTopics)
                            {
                                _currentTopics.Add(topic);
                                var editor = global::Android.App.Application.Context.GetSharedPreferences(_KEY_GROUP_NAME, FileCreationMode.Private).Edit();
                                // The in-memory set is updated first so the stored copy matches
                                // it. Commit writes synchronously while the lock is still held.
                                editor.PutStringSet(_FIREBASE_TOPICS_KEY, _currentTopics);
                                editor.Commit();
                            }
                        }
                        // Rethrowing makes the returned task fault. A cancelled plugin task
                        // matches neither branch, so the continuation completes normally and the
                        // set stays unchanged.
                        if (t.IsFaulted)
                            throw t.Exception;
                    });

            return Task.CompletedTask;
        }

        public Task UnsubscribeFromTopicsAsync(string[] topics) => Task.WhenAll(topics.Select(t => UnsubscribeFromTopicAsync(t)));

        public Task UnsubscribeFromTopicAsync(string topic)
        {
            // Only topics in the set are sent to the plugin. Any other topic gets a completed
            // task.
            if (IsSubscribed(topic))
                return CrossFirebaseCloudMessaging.Current.UnsubscribeFromTopicAsync(topic)
                    .ContinueWith(t =>
                    {
                        if (t.IsCompletedSuccessfully)
                        {
                            lock (_currentTopics)
                            {
                                _currentTopics.Remove(topic);
                                var editor = global::Android.App.Application.Context.GetSharedPreferences(_KEY_GROUP_NAME, FileCreationMode.Private).Edit();
                                editor.PutStringSet(_FIREBASE_TOPICS_KEY, _currentTopics);
                                editor.Commit();
                            }
                        }
                        if (t.IsFaulted)
                            throw t.Exception;
                    });

            return Task.CompletedTask;
        }
    }
}

/*
 * Sends analytics events and user properties to Firebase Analytics and fetches the Firebase
 * Installations token. Every LogEvent overload ends in the JObject overload, which turns
 * properties into an Android Bundle through ReadParameters. GetTokenAsync bridges the Play
 * Services completion callback to a .NET Task through a nested listener.
 */
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;
using BrateVik.Mobile.Core.Services;
using Firebase.Analytics;
using Firebase.Installations;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrateVik.Mobile.Core.Droid.Services
{
    public partial class FirebaseService : IFirebaseService
    {
        /// <summary>
        /// Looked up from the application context on each access rather than cached.
        /// </summary>
        private FirebaseAnalytics FirebaseAnalyticsInstance => FirebaseAnalytics.GetInstance(Android.App.Application.Context);

        /// <summary>
        /// The null cast picks the JObject overload, which then logs the event with no parameters.
        /// </summary>
        public void LogEvent(string eventId)
            => this.LogEvent(eventId, null as JObject);

        public void LogEvent(string eventId, string paramName, string value)
        {
            this.LogEvent(eventId, JObject.FromObject(new Dictionary<string, string> { { paramName, value } }));
        }

        /// <summary>
        /// A dictionary becomes a JObject with one property per key, so {"screen": "home"} gives a
        /// single property named screen.
        /// </summary>
        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            this.LogEvent(eventId, JObject.FromObject(parameters));
        }

        public void LogEvent(string eventId, JObject parameters)
        {
            var fireBaseAnalyticsInstance = FirebaseAnalyticsInstance;

            // Null or empty parameters send a null Bundle instead of an empty one.
            if (parameters == null || parameters.Count == 0)
            {
                fireBaseAnalyticsInstance.LogEvent(eventId, null);
                return;
            }

            var eventParameters = ReadParameters(parameters);
            fireBaseAnalyticsInstance.LogEvent(eventId, eventParameters);
        }

        private Bundle ReadParameters(JObject parameters)
        {
            if (parameters == null)
            {
                return null;
            }

            var result = new Bundle();
            // Each top-level property is written by name into the same Bundle, which is passed by
            // reference.
            foreach (var actual in parameters.Properties())
            {
                ReadParameters(ref result, actual.Name, actual.Value);
            }

            return result;
        }

        public async Task<string> GetTokenAsync()
        {
            GmsTaskCompletionHanlder tokenTaskHandler = null;
            try
            {
                tokenTaskHandler = new GmsTaskCompletionHanlder();
                // Passing false asks for the token without forcing a refresh. Completion arrives
                // on the listener, whose Task this method awaits.
                FirebaseInstallations.Instance.GetToken(false)
                    .AddOnCompleteListener(tokenTaskHandler);
                return await tokenTaskHandler.Task;
            }
            finally
            {
                // Runs after both success and failure, releasing the listener's Java peer.
                tokenTaskHandler?.Dispose();
            }
        }

        public void SetUserProperty(string name, string value)
        {
            this.FirebaseAnalyticsInstance.SetUserProperty(name, value);
        }

        /// <summary>
        /// Only nested objects are supported: a JObject becomes a nested Bundle, and any other
        /// token type throws.
        /// </summary>
        private Bundle ReadParameters(JToken value)
        {
            if (value is JObject jobject)
            {
                return ReadParameters(jobject);
            }

            throw new Exception("Type not supported");
        }

        /// <summary>
        /// Task Completion from Xamarin Google Play
        /// </summary>
        private class GmsTaskCompletionHanlder : Java.Lang.Object, IOnCompleteListener
        {
            private readonly TaskCompletionSource<string> taskCompletionSource = new TaskCompletionSource<string>();

            public Task<string> Task => this.taskCompletionSource.Task;

            public void OnComplete(Android.Gms.Tasks.Task task)
            {
                try
                {
                    // A failed task rethrows its exception into the catch below, so failure faults
                    // the awaited Task instead of leaving it pending.
                    if (task.IsSuccessful)
                    {
                        // The result arrives as a Java object and must be cast to
                        // InstallationTokenResult before its Token can be read.
                        var res = task.Result.JavaCast<InstallationTokenResult>();
                        var result = res.Token;
                        this.taskCompletionSource?.TrySetResult(result);

                    }
                    else
                        throw task.Exception;

                }
                catch (Exception ex)
                {
                    this.taskCompletionSource?.TrySetException(ex);
                }
            }
        }
    }

}

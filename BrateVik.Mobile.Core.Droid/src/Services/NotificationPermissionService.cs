/*
 * Requests and checks the Android notification permission, whose runtime prompt exists only from
 * Android 13 (Tiramisu). The outcome of the last request decides whether a failed check suggests
 * asking again or opening settings.
 */
using Android.App;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using BrateVik.Mobile.Core.Droid.Events;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Models.Hardware;
using BrateVik.Mobile.Core.Services.Hardware;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrateVik.Mobile.Core.Droid.Services
{
    public class NotificationPermissionService : INotificationPermissionService
    {
        /// <summary>
        /// Starts true only where the runtime permission exists, so a first check on Android 13+
        /// before any request reports Request. The static field is set before any instance, so
        /// this reads its final value.
        /// </summary>
        private bool ShouldShowRequestPermissionRationale = PostNotificationsRequired;

        private string NotificationPermission => Android.Manifest.Permission.PostNotifications;

        /// <summary>
        /// True on API 33 and later, where POST_NOTIFICATIONS must be granted at runtime.
        /// </summary>
        private static bool PostNotificationsRequired = Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Tiramisu;

        public async Task<bool> AskNotificationPermission(IJsRequestHandler jsRequestHandler)
        {
            // Earlier versions have no runtime prompt, so the method reports true without asking.
            if (PostNotificationsRequired)
            {
                var result = await jsRequestHandler.GetActivity().RequestPermissionAsync(NotificationPermission);
                // Recorded so that a later check can tell a prompt Android may still show from one
                // it will no longer show.
                ShouldShowRequestPermissionRationale = result?.FirstOrDefault()?.ShouldShowRationale == true;
                // Counts as granted only when the first result says so. A null or empty result
                // counts as denied.
                return result?.FirstOrDefault()?.GrantResult == Android.Content.PM.Permission.Granted;
            }

            return true;
        }

        public event EventHandler PermissionGranted;

        public Task<NotificationPermissionResult> CheckNotificationPermission()
        {
            var notifcationManager = NotificationManagerCompat.From(Android.App.Application.Context);
            // Reads the app's current notification setting rather than the last request result, so
            // it also reflects notifications switched off in system settings.
            var hasPermission = notifcationManager.AreNotificationsEnabled();
            var result = new NotificationPermissionResult();

            if (hasPermission)
            {
                result.ActionRequired = null;
                result.IsEnabled = true;
            }
            else
            {
                // On Android 12 with notifications off, the flag starts false, so the action is
                // OpenSettings.
                result.ActionRequired = ShouldShowRequestPermissionRationale ? Models.Hardware.NotificationPermissionAction.Request : Models.Hardware.NotificationPermissionAction.OpenSettings;
                result.IsEnabled = false;
            }

            return Task.FromResult(result);
        }
    }
}

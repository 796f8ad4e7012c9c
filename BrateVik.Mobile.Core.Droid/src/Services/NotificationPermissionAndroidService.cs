/*
 * Reports whether the app may show notifications on Android, using NotificationManagerCompat for
 * the application context. AskNotificationPermission shows no prompt and completes at once with
 * true.
 */
using System.Threading.Tasks;
using AndroidX.Core.App;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Services;

namespace BrateVik.Mobile.Core.Droid.Services
{
    public class NotificationPermissionAndroidService : INotificationPermissionService
    {
        public Task<bool> AskNotificationPermission()
        {
            return Task.FromResult(true);
        }

        public Task<NotificationPermissionResult> CheckNotificationPermission()
        {
            var enabled = NotificationManagerCompat
                .From(Android.App.Application.Context)
                .AreNotificationsEnabled();

            NotificationPermissionResult result = new NotificationPermissionResult();
            if (enabled)
            {
                result.ActionRequired = null;
                result.IsEnabled = true;
            }
            else
            {
                // When notifications are disabled, the caller is told to ask for permission. When
                // they are enabled, ActionRequired stays null, so no action is requested.
                result.ActionRequired = NotificationPermissionAction.AskPermission;
                result.IsEnabled = false;
            }
            return Task.FromResult(result);
        }
    }
}

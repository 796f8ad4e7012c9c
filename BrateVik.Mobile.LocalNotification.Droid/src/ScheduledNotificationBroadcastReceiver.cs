/*
 * Posts a scheduled notification when its alarm broadcast arrives, using the Notification and id
 * that Create placed in the intent extras.
 */
using Android.App;
using Android.Content;

namespace BrateVik.Mobile.LocalNotification.Droid
{
    [IntentFilter(new[] { DroidLocalNotificationService.SCHEDULED_NOTIFICATION })]
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class ScheduledNotificationBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;
            // Intents with any other action are ignored.
            if (action == null || !action.Equals(DroidLocalNotificationService.SCHEDULED_NOTIFICATION))
            {
                Core.App.DebugOutput("Android local notification received with no action. Skip.");
                return;
            }

            Core.App.DebugOutput("Android local notification received.");

            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            var notification = (Notification)intent.GetParcelableExtra(DroidLocalNotificationService.NOTIFICATION);
            // An intent without the id extra is posted with -1.
            var id = intent.GetIntExtra(DroidLocalNotificationService.NOTIFICATION_ID, -1);

            notificationManager.Notify(id, notification);
        }
    }
}

/*
 * Builds Android local notifications and either posts them right away through the
 * NotificationManager or, when a timer is given, hands the built Notification to an AlarmManager
 * broadcast that ScheduledNotificationBroadcastReceiver posts later. Scheduled entries are saved
 * through LocalNotificationHelper with their id, reference id and scope, and the cancel methods
 * look them up there. Cancelling by id removes both the shown notification and the pending alarm.
 * It finds the alarm by rebuilding the same broadcast intent with the same request code. On
 * Android O and later the constructor creates the channel before any notification is built.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;
using BrateVik.Mobile.Core;
using Java.Lang;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrateVik.Mobile.LocalNotification.Droid
{
	public class DroidLocalNotificationService : ILocalNotificationService
	{
        #region Constants

        /// <summary>
        /// Action string that the receiver's intent filter matches and that OnReceive checks again
        /// before posting.
        /// </summary>
        public const string SCHEDULED_NOTIFICATION = "BrateVik.Mobile.LocalNotification.Droid.SCHEDULED_NOTIFICATION";
        /// <summary>
        /// Extra keys for the notification id and the parceled Notification; the receiver reads
        /// them back from the fired intent.
        /// </summary>
        public const string NOTIFICATION_ID = "NOTIFICATION_ID";
        public const string NOTIFICATION = "NOTIFICATION";
        /// <summary>
        /// Extra set to true on the activity intent only when a URL to open is passed.
        /// </summary>
        public const string LOCAL_NOTIFICATION = "LOCAL_NOTIFICATION";

        #endregion

        #region Variables
        private readonly Application context;
        private readonly Type mainActivityType;
        private readonly Color notificationColor;
        /// <summary>
        /// One channel id for every instance, so each start finds the channel that the last one
        /// created, with the user's settings for it.
        /// </summary>
        private readonly string NOTIFICATION_CHANNEL_ID = "BrateVik.Mobile.LocalNotification.Droid.NOTIFICATION_CHANNEL";
        /// <summary>
        /// -1 means no small icon: Create sets one only for values above zero.
        /// </summary>
        private readonly int iconResourceId = -1;

        /// <summary>
        /// Resolved on first use from the global application context, not from the context passed
        /// to the constructor.
        /// </summary>
        private Lazy<NotificationManager> notificationManager = new Lazy<NotificationManager>(() =>
        {
            var context = global::Android.App.Application.Context;
            return (NotificationManager)context.GetSystemService(Context.NotificationService);
        });

        private Lazy<AlarmManager> alarmManager = new Lazy<AlarmManager>(() =>
        {
            var context = global::Android.App.Application.Context;
            return (AlarmManager)context.GetSystemService(Context.AlarmService);
        });
        #endregion

    
        /// <summary>
        /// After one second, ClearPostedNotifications runs as a continuation that is not awaited,
        /// so construction does not wait for it.
        /// </summary>
        public DroidLocalNotificationService(Application context, Type mainActivityType)
        {
            this.context = context;
            this.mainActivityType = mainActivityType;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                CreateChannel();

            notificationColor = Color.DarkRed;

            Task.Delay(1000).ContinueWith(_ => LocalNotificationHelper.ClearPostedNotifications());
        }

        /// <summary>
        /// The chained constructor runs first, creating the channel and setting the default color,
        /// and this one then replaces the color and icon.
        /// </summary>
        public DroidLocalNotificationService(Application context, Type mainActivityType, Color notificationColor, int iconResourceId)
            : this(context, mainActivityType)
        {
            this.notificationColor = notificationColor;
            this.iconResourceId = iconResourceId;
        }

        #region Implementation
        public void Cancel(int id)
        {
            notificationManager.Value.Cancel(id);

            // PendingIntent matching ignores extras, so the same component, action and request
            // code id return the broadcast scheduled in Create, and cancelling it stops the alarm.
            var exactPendingIntent = PendingIntent.GetBroadcast(context, id, GetScheduledNotificationIntent(),
                PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable);
            exactPendingIntent?.Cancel();
            alarmManager.Value.Cancel(exactPendingIntent);
        }

        public void Cancel(string referenceId)
        {
            // Runs on the thread pool, so the method returns before the lookup and cancel finish.
            Task.Run(async () =>
            {
                var items = await LocalNotificationHelper.GetSavedNotificationIdsAsync();
                var id = items.FirstOrDefault(x => x.ReferenceId == referenceId).Id;
                Cancel(id);
            });
        }

        public void CancelAll(string scope)
        {
            Task.Run(async () =>
            {
                var items = await LocalNotificationHelper.GetSavedNotificationIdsAsync();

                // Only entries in the given scope are cancelled; the saved list is cleared and the
                // entries of other scopes are saved again.
                foreach (var id in items.Where(x => x.Scope == scope).Select(x => x.Id))
                    Cancel(id);

                await LocalNotificationHelper.ClearAllSavedNotifications();
                await LocalNotificationHelper.PersistNotificationIds(items.Where(x => x.Scope != scope).ToArray());
            });
        }

        /// <summary>
        /// A timerSec of zero posts at once; any other value schedules. For example, 30 sets the
        /// trigger 30000 ms past elapsed realtime, and Create returns the id either way.
        /// </summary>
        public int Create(string headline, string body, string referenceId, string scope, byte[] icon = null, string openUrl = null, int timerSec = 0)
		{
            try
            {
                Core.App.LogInfo("Android local notification creation started.");

                var id = LocalNotificationHelper.GenerateNotificationId();
                Notification notification;

                // SetWhen uses build time, so a scheduled notification shows when it was created,
                // not when it appears.
                var builder = new NotificationCompat.Builder(context, NOTIFICATION_CHANNEL_ID)
                                  .SetOngoing(false)
                                  .SetColor((int)notificationColor)
                                  .SetContentText(body)
                                  .SetContentTitle(headline)
                                  .SetContentInfo(headline)
                                  .SetShowWhen(true)
                                  .SetWhen(JavaSystem.CurrentTimeMillis());
                if (iconResourceId > 0)
                {
                    builder.SetSmallIcon(iconResourceId);
                }

                if (icon != null && icon.Length > 0)
                {
                    // The bytes are decoded as an encoded image such as PNG or JPEG into the large
                    // icon.
                    var bitmap = BitmapFactory.DecodeByteArray(icon, 0, icon.Length);
                    builder.SetLargeIcon(bitmap);
                }
                builder.SetContentIntent(GetCurrentAppPendingIntent(openUrl));
                notification = builder.Build();

                if (timerSec != 0)
                {
                    var delayedIntent = GetScheduledNotificationIntent();
                    delayedIntent.PutExtra(NOTIFICATION_ID, id);
                    delayedIntent.PutExtra(NOTIFICATION, notification);

                    // The request code is the notification id, so each scheduled alarm is a
                    // distinct PendingIntent that Cancel(id) can find again.
                    var exactPendingIntent = PendingIntent.GetBroadcast(context, id, delayedIntent,
                        PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable);

                    var trigger = SystemClock.ElapsedRealtime() + (timerSec * 1000);
                    // Elapsed realtime keeps counting while the device sleeps, and the wakeup type
                    // wakes the device to deliver the broadcast.
                    alarmManager.Value.Set(AlarmType.ElapsedRealtimeWakeup, trigger, exactPendingIntent);

                    var localNotificationModel = new StoredLocalNotificaitonModel()
                    {
                        Id = id,
                        Timestamp = DateTime.UtcNow.AddSeconds(timerSec),
                        ReferenceId = referenceId,
                        Scope = scope
                    };

                    // The returned task is not awaited, so saving can still be in progress when
                    // Create returns the id.
                    LocalNotificationHelper.PersistNotificationIds(new StoredLocalNotificaitonModel[] { localNotificationModel });
                }
                else
                {
                    notificationManager.Value.Notify(id, notification);
                }

                Core.App.LogInfo($"Android local notification created.");

                return id;
            }
            catch (System.Exception ex)
            {
                Core.App.LogError($"Failed to create local notification. {ex}");
                // The exception is logged and rethrown with its stack, so callers still see the
                // failure.
                throw;
            }
        }
		#endregion

		#region Utils
		/// <summary>
		/// Create and Cancel both use this intent, and the same component and action are what let
		/// their pending intents match.
		/// </summary>
		Intent GetScheduledNotificationIntent()
		{
			var intent = new Intent(context, typeof(ScheduledNotificationBroadcastReceiver));
			intent.SetAction(SCHEDULED_NOTIFICATION);

			return intent;
		}

        private void CreateChannel()
        {
            var id = NOTIFICATION_CHANNEL_ID;
            var name = Xamarin.Essentials.AppInfo.Name;
            var importance = NotificationImportance.High;

            // NotificationChannel exists only from API 26, so older versions skip channel
            // creation.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            var channel = new NotificationChannel(id, name, importance);
            channel.SetShowBadge(false);
            channel.LockscreenVisibility = NotificationVisibility.Public;
            var notificationManager = (NotificationManager)global::Android.App.Application.Context.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        private PendingIntent GetCurrentAppPendingIntent(string url = null)
        {
            // Intent data takes part in PendingIntent matching, so different URLs give separate
            // pending intents. Calls with the same URL, or with none, share request code 0 and
            // update one another's extras.
            var intent = new Intent(context, mainActivityType);
            if (!string.IsNullOrEmpty(url))
            {
                intent.PutExtra(LOCAL_NOTIFICATION, true);
                intent.SetData(Android.Net.Uri.Parse(url));
            }
            // NewTask is needed because the activity is started from a notification, outside any
            // activity context.
            intent.SetFlags(ActivityFlags.NewTask);
            return PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable); ;
        }
        #endregion
    }
}

/*
 * Contracts through which a host supplies the local notification service, which schedules, cancels
 * and bulk-cancels notifications.
 */
namespace BrateVik.Mobile.LocalNotification {
    public interface ILocalNotificationHost {
        ILocalNotificationService LocalNotificationService { get; }
    }

    public interface ILocalNotificationService {
        /// <summary>
        /// Returns the id of the new notification; openUrl and timerSec are optional.
        /// </summary>
        int Create(string headline, string body, string referenceId, string scope, byte[] icon = null, string openUrl = null, int timerSec = 0);

        void Cancel(int id);

        void Cancel(string referenceId);

        void CancelAll(string scope);
    }
}

/*
 * Holds the name under which the notification handler is identified.
 */
namespace BrateVik.Mobile.LocalNotification {
    public class Constants
    {
        public const string HandlerName = "notification";
    }
}

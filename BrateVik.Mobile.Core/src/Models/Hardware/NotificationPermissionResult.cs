/*
 * Notification permission result with no fields beyond the base type.
 */
namespace BrateVik.Mobile.Core.Models.Hardware
{
    public class NotificationPermissionResult : PermissionResult<NotificationPermissionAction>
    {
    }
}

/*
 * Actions offered after a permission check; only geolocation adds turning on the location service.
 */
namespace BrateVik.Mobile.Core.Models.Hardware
{
    public enum NotificationPermissionAction
    {
        Request,
        OpenSettings
    }

    public enum GeolocationPermissionAction
    {
        Request,
        OpenSettings,
        EnableService
    }

    public enum CameraPermissionResultAction
    {
        RequestPermission,
        EnableCameraAccess
    }
}

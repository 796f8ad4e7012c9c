/*
 * Checks and requests camera permission through Xamarin.Essentials, running each call on the main
 * thread and returning its outcome through a TaskCompletionSource. CheckCameraPermission maps the
 * platform status to IsEnabled or to an ActionRequired value: RequestPermission when a prompt can
 * still be made, EnableCameraAccess otherwise. AskCameraPermission prompts only when that check
 * returns RequestPermission and then records in Preferences that a prompt was made, a flag the
 * non-iOS branch of the check depends on.
 */
using BrateVik.Mobile.Core.Models.Hardware;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Services.Hardware
{
    public class CameraPermissionService : ICameraPermissionService
    {
        #region Commons

        /// <summary>
        /// Memo of the stored flag, so Preferences is read at most once per instance unless the
        /// setter runs.
        /// </summary>
        private bool? HasRequestedPermissionCache;

        public bool HasRequestedPermission
        {
            set
            {
                // Stored under key camera in the permissions-requested group, so the flag persists
                // across app restarts.
                Preferences.Set("camera", value, "permissions-requested");
                HasRequestedPermissionCache = value;
            }
            get
            {
                if (HasRequestedPermissionCache.HasValue)
                    return HasRequestedPermissionCache.Value;

                HasRequestedPermissionCache = Preferences.Get("camera", false, "permissions-requested");

                return HasRequestedPermissionCache.Value;
            }
        }

        #endregion

        #region Service Implementation

        public async Task<bool> AskCameraPermission()
        {
            // Already granted (ActionRequired null) or EnableCameraAccess also return false, with
            // no prompt.
            if ((await CheckCameraPermission()).ActionRequired != CameraPermissionResultAction.RequestPermission)
                return false;

            var tcs = new TaskCompletionSource<bool>();

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Permissions.RequestAsync<Permissions.Camera>();

                    // True only means the request finished; the returned status is not inspected,
                    // so it does not mean access was granted.
                    tcs.SetResult(true);

                    HasRequestedPermission = true;
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return await tcs.Task;
        }

        public Task<CameraPermissionResult> CheckCameraPermission()
        {
            var tcs = new TaskCompletionSource<CameraPermissionResult>();

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var result = new CameraPermissionResult();

                try
                {
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                    if (status == PermissionStatus.Granted)
                        result.IsEnabled = true;
                    else if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        // On iOS, Unknown means the user was never asked; any other non-granted
                        // status gets EnableCameraAccess.
                        if (status == PermissionStatus.Unknown)
                            result.ActionRequired = CameraPermissionResultAction.RequestPermission;
                        else
                            result.ActionRequired = CameraPermissionResultAction.EnableCameraAccess;
                    }
                    else
                    {
                        // Other platforms use the stored flag: never asked, or ShouldShowRationale
                        // true, gives RequestPermission, while asked before without a rationale
                        // gives EnableCameraAccess.
                        if (!HasRequestedPermission ||
                            Permissions.ShouldShowRationale<Permissions.Camera>())
                            result.ActionRequired = CameraPermissionResultAction.RequestPermission;
                        else
                            result.ActionRequired = CameraPermissionResultAction.EnableCameraAccess;
                    }

                    tcs.SetResult(result);
                }
                catch (Exception ex)
                {
                    if (ex is FeatureNotSupportedException || ex is FeatureNotEnabledException)
                        result.IsCameraUnavailable = true;

                    // Every failure reaches the caller as the returned task's exception rather
                    // than as a result.
                    tcs.SetException(ex);
                }
            });

            return tcs.Task;
        }

        #endregion
    }
}

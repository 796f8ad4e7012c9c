/*
 * Requests and reports fine-location permission and location-service status on Android for
 * requests that come through a JS request handler. AskPermission runs on the main thread: it
 * subscribes to the handler's activity permission-result event, records the rationale flag and
 * issues the system request. The event handler refreshes that flag once the user answers.
 * CheckPermission combines the granted state, the location service status and the shared rationale
 * flag into a result with a suggested action.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using BrateVik.Mobile.Core.Droid.Events;
using BrateVik.Mobile.Core.Droid.WebActivity;
using BrateVik.Mobile.Core.Handlers;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers.Javascript;
using BrateVik.Mobile.Core.Models.Hardware;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Droid.Services.SharedHardware
{
    public class GeolocationService : Core.Services.SharedHardware.GeolocationService
    {
        private static readonly int REQUEST_LOCATION_PERMISSION = 1;
        private string LocationPermission => Manifest.Permission.AccessFineLocation;
        public Application Context { get; set; }

        /// <summary>
        /// Starts as true, so a not-granted check made before any request suggests Retry.
        /// </summary>
        private bool ShouldShowRequestPermissionRationale = true;

        public GeolocationService(Application context)
        {
            Context = context;
        }

        public override Task AskPermission(IJsRequestHandler jsRequestHandler)
        {
            var tcs = new TaskCompletionSource<bool>();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var activity = jsRequestHandler.GetActivity();
                    // Removing the handler before adding it keeps a single subscription when
                    // AskPermission is called more than once on the same activity.
                    activity.OnReceivedPermissionRequestResult -= OnReceivedPermissionRequestResult;
                    activity.OnReceivedPermissionRequestResult += OnReceivedPermissionRequestResult;

                    ShouldShowRequestPermissionRationale = activity.ShouldShowRequestPermissionRationale(LocationPermission);

                    activity?.RequestPermissions(new[] { LocationPermission }, REQUEST_LOCATION_PERMISSION);
                    // The task completes as soon as the request is issued, not when the user
                    // answers. The answer arrives later through OnReceivedPermissionRequestResult.
                    tcs.SetResult(true);
                }
                catch (System.Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return tcs.Task;
        }

        private void OnReceivedPermissionRequestResult(object sender, PermissionRequestResultEventArgs e)
        {
            Activity activity = sender as Activity;
            // Re-reads the flag after the user answers, so the next CheckPermission uses the
            // current state. If the sender is not an Activity, the cast yields null.
            ShouldShowRequestPermissionRationale = ActivityCompat.ShouldShowRequestPermissionRationale(activity, LocationPermission);
        }

        public override GeolocationPermissionResult CheckPermission()
        {
            var gpsStatus = IsGeolocationServiceEnabled();
            var appPerms = ContextCompat.CheckSelfPermission(Context, LocationPermission);
            var permissionGranted = appPerms == Permission.Granted;
            GeolocationPermissionResult result = new GeolocationPermissionResult()
            {
                IsServiceEnabled = gpsStatus,
                IsEnabled = permissionGranted && gpsStatus
            };

            if (!permissionGranted)
            {
                // For example, a denied permission with the flag true gives Retry, and with the
                // flag false gives AskPermission.
                result.ActionRequired = ShouldShowRequestPermissionRationale ?  GeolocationPermissionAction.Retry : GeolocationPermissionAction.AskPermission;
            }
            else
            {
                // A granted permission with location turned off gives EnableService. When both are
                // on, ActionRequired is left unset and IsEnabled is true.
                if (!gpsStatus)
                {
                    result.ActionRequired = GeolocationPermissionAction.EnableService;
                }
            }
            
            return result;
        }

        public override bool IsGeolocationServiceEnabled()
        {
            // Android P and later read LocationManager.IsLocationEnabled. Failures are logged and
            // rethrown to the caller.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                try
                {
                    var locationManager = (Android.Locations.LocationManager)Context.GetSystemService(Android.Content.Context.LocationService);
                    return locationManager.IsLocationEnabled;
                }
                catch (System.Exception ex)
                {
                    App.LogError($"Unable to get location service status. Error: '{ex}'");
                    throw;
                }
            }
            else
            {
                // Older versions read the secure LocationMode setting, where 0 means location is
                // off.
                var locationMode = Settings.Secure.GetInt(Context.ContentResolver, Settings.Secure.LocationMode);
                return locationMode != 0;
            }
        }
    }
}

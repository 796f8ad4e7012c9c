/*
 * Requests and reports the fine-location permission on Android. AskPermission records whether
 * Android will show a rationale next time. CheckPermission combines the grant, the device location
 * switch and that recorded flag to pick the action the user must take.
 */
using Android.Content;
using BrateVik.Mobile.Core.Droid.Events;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models.Hardware;
using BrateVik.Mobile.Core.Services.Hardware;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrateVik.Mobile.Core.Droid.Services
{
    public class GeolocationService : BrateVik.Mobile.Core.Services.Hardware.GeolocationService
    {
        private string LocationPermission => Android.Manifest.Permission.AccessFineLocation;

        public Android.App.Application Context { get; set; }

        /// <summary>
        /// Starts true, so a check made before any request reports Request.
        /// </summary>
        private bool ShouldShowRequestPermissionRationale = true;

        public GeolocationService(Android.App.Application context)
        {
            this.Context = context;
        }

        public override async Task AskPermission(IJsRequestHandler jsRequestHandler)
        {
            // The request goes through the handler's activity. Only the first result is read,
            // since a single permission is asked for.
            var result = await jsRequestHandler.GetActivity().RequestPermissionAsync(LocationPermission);
            // A missing result counts as false, so a later failed check suggests settings rather
            // than another request.
            ShouldShowRequestPermissionRationale = result?.FirstOrDefault()?.ShouldShowRationale == true;
        }

        public override GeolocationPermissionResult CheckPermission()
        {
            var isServiceEnabled = this.IsGeolocationServiceEnabled();
            var permissionGranted = AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this.Context, LocationPermission) == Android.Content.PM.Permission.Granted;
            var result = new GeolocationPermissionResult()
            {
                IsServiceEnabled = isServiceEnabled,
                IsEnabled = permissionGranted && isServiceEnabled
            };

            // A missing permission takes precedence over a disabled service. Not granted with the
            // flag false gives OpenSettings, and granted with location off gives EnableService.
            // Granted and on leaves ActionRequired unset.
            if (!permissionGranted)
            {
                result.ActionRequired = ShouldShowRequestPermissionRationale ? GeolocationPermissionAction.Request : GeolocationPermissionAction.OpenSettings;
            }
            else if (!isServiceEnabled)
            {
                result.ActionRequired = GeolocationPermissionAction.EnableService;
            }

            return result;
        }

        public override bool IsGeolocationServiceEnabled()
        {
            // Android 9 (API 28) and later expose LocationManager.IsLocationEnabled. Older
            // versions read the secure LocationMode setting and treat any mode but Off as enabled.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.P)
            {
                try
                {
                    var locationManager = (Android.Locations.LocationManager)this.Context.GetSystemService(Android.Content.Context.LocationService);
                    return locationManager.IsLocationEnabled;
                }
                catch (Exception ex)
                {
                    // The failure is logged and then rethrown to the caller.
                    App.LogError($"Unable to get location service status. Error: '{ex}'");
                    throw;
                }
            }

            var locationMode = Android.Provider.Settings.Secure.GetInt(Context.ContentResolver, Android.Provider.Settings.Secure.LocationMode);
            return locationMode != (int)Android.Provider.SecurityLocationMode.Off;
        }
    }
}

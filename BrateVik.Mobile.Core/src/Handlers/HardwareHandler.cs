/*
 * Exposes device features to the web view as handler methods: connectivity, vibration, permission
 * checks and prompts, location, reverse geocoding and pressure. Each service is fetched from
 * App.Host.Hardware on every access rather than stored. Location and placemark calls are
 * dispatched to the main thread and bridged back through a TaskCompletionSource, so callers await
 * a task that completes, or faults with the original exception, once the main-thread work ends.
 * Results are serialized to camel-case JSON through App.CamelCaseJsonSerializer.
 */
using BrateVik.Mobile.Core.Models.Hardware;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.Core.Services;
using BrateVik.Mobile.Core.Services.Hardware;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Handlers
{
    public abstract class HardwareHandler : Handler, IHardwareHandler
    {
        IVibrator VibratorService => App.Host.Hardware.Vibrator;

        IGeolocationService GeolocationService => App.Host.Hardware.GeolocationService;

        INotificationPermissionService NotificationPermissionService => App.Host.Hardware.NotificationPermissionService;

        ICameraPermissionService CameraPermissionService => App.Host.Hardware.CameraPermissionService;

        IGeocodingService GeocodingService => App.Host.Hardware.GeocodingService;

        IBarometerService BarometerService => App.Host.Hardware.BarometerService;

        protected virtual Microsoft.Maui.Devices.Sensors.SensorSpeed MagneticSensorSpeed => Microsoft.Maui.Devices.Sensors.SensorSpeed.UI;

        [HandlerMethod("is-offline")]
        public Task<JToken> IsOffline()
        {
            // Reports App.Host.IsOffline as a JSON value in an already completed task.
            return Task.FromResult(JToken.FromObject(App.Host.IsOffline));
        }

        /// <summary>
        /// Virtual so a subclass can replace it; "vibrate" still reaches the override because the
        /// attribute lookup includes inherited attributes.
        /// </summary>
        [HandlerMethod("vibrate")]
        public virtual async Task<JToken> Vibrate(double durationMs)
        {
            VibratorService.Vibrate(durationMs);
            return await Task.FromResult(true);
        }

        [HandlerMethod("permission/notification/check")]
        public async Task<JToken> CheckNotificationPermission()
        {
            var checkResult = await NotificationPermissionService.CheckNotificationPermission();
            return JToken.FromObject(checkResult, App.CamelCaseJsonSerializer);
        }

        [HandlerMethod("permission/notification/ask")]
        public async Task<JToken> AskNotificationPermission(IJsRequestHandler jsRequestHandler)
        {
            // jsRequestHandler is injected by Handler.Respond, not read from the request JSON.
            var checkResult = await NotificationPermissionService.AskNotificationPermission(jsRequestHandler);
            return JToken.FromObject(checkResult, App.CamelCaseJsonSerializer);
        }

        [HandlerMethod("permission/camera/check")]
        public async Task<JToken> CheckCameraPermission()
        {
            var checkResult = await CameraPermissionService.CheckCameraPermission();
            return JToken.FromObject(checkResult, App.CamelCaseJsonSerializer);
        }

        [HandlerMethod("permission/camera/ask")]
        public async Task<JToken> AskCameraPermission()
        {
            var checkResult = await CameraPermissionService.AskCameraPermission();
            return JToken.FromObject(checkResult, App.CamelCaseJsonSerializer);
        }

        [HandlerMethod("permission/location/check")]
        public Task<JToken> CheckGeolocationPermission()
        {
            var tcs = new TaskCompletionSource<JToken>();
            // The check is queued to the main thread, and its result or exception is handed back
            // through tcs, so this method returns before the check has run.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var result = GeolocationService.CheckPermission();
                    tcs.TrySetResult(JToken.FromObject(result, App.CamelCaseJsonSerializer));
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return tcs.Task;
        }

        [HandlerMethod("permission/location/ask")]
        public async Task<JToken> AskGeolocaitonPermission(IJsRequestHandler jsRequestHandler)
        {
            // Any result of AskPermission is discarded; true is returned once it completes, and
            // failures propagate as exceptions.
            await GeolocationService.AskPermission(jsRequestHandler);
            return true;
        }

        [HandlerMethod("geolocation")]
        public Task<JToken> GetGeolocation(GeoLocationRequestModel request)
        {
            // With a null request, the default accuracy and a timeout of 30000 are used.
            return RunGeoLocationRequest(() => GeolocationService.GetLocationAsync(request?.Accuracy ?? Xamarin.Essentials.GeolocationAccuracy.Default, request?.Timeout ?? 30000));
        }

        /// <summary>
        /// Runs the location lookup on the main thread and returns its Location as JSON. The async
        /// lambda is not awaited by anyone, so every failure is caught inside it and stored on tcs.
        /// Each catch forwards the exception unchanged, so callers see its original type.
        /// </summary>
        private async Task<JToken> RunGeoLocationRequest(Func<Task<Location>> action)
        {
            var tcs = new TaskCompletionSource<JToken>();
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var location = await action();
                    tcs.TrySetResult(JToken.FromObject(location, App.CamelCaseJsonSerializer));
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    // Feature not supported on device
                    tcs.SetException(fnsEx);
                }
                catch (FeatureNotEnabledException fneEx)
                {
                    // Feature not enabled on device
                    tcs.SetException(fneEx);
                }
                catch (PermissionException pEx)
                {
                    // Permissions not granted
                    tcs.SetException(pEx);
                }
                catch (Exception ex)
                {
                    // Unable to get location
                    tcs.SetException(ex);
                }
            });

            return await tcs.Task;
        }

        [HandlerMethod("geolocation-last-known")]
        public Task<JToken> GetLastKnownLocationAsync()
        {
            return RunGeoLocationRequest(() => GeolocationService.GetLastKnownLocationAsync());
        }

        [HandlerMethod("placemark")]
        public async Task<JToken> GetPlacemarks(LatLongitunedeModel location)
        {
            // get first placemark as result
            var result = await GeocodingService.GetPlacemarksAsync(location.Latitude, location.Longitude);
            return FirstPlacemark(result);
        }

        /// <summary>
        /// The first placemark as JSON, or null JSON when none is found.
        /// </summary>
        private static JToken FirstPlacemark(IEnumerable<Placemark> placemarks)
        {
            var placemark = placemarks.FirstOrDefault();
            return placemark == null ? JValue.CreateNull() : JToken.FromObject(placemark, App.CamelCaseJsonSerializer);
        }

        [HandlerMethod("current-placemark")]
        public async Task<JToken> GetPlacemarks()
        {
            var tcs = new TaskCompletionSource<JToken>();
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // get location
                    var location = await GeolocationService.GetLocationAsync(Xamarin.Essentials.GeolocationAccuracy.High, 30000);
                    // get geocode
                    var placemarks = await GeocodingService.GetPlacemarksAsync(location);
                    tcs.TrySetResult(FirstPlacemark(placemarks));
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    // Feature not supported on device
                    tcs.SetException(fnsEx);
                }
                catch (FeatureNotEnabledException fneEx)
                {
                    // Feature not enabled on device
                    tcs.SetException(fneEx);
                }
                catch (PermissionException pEx)
                {
                    // Permissions not granted
                    tcs.SetException(pEx);
                }
                catch (Exception ex)
                {
                    // Unable to get placemarks
                    tcs.SetException(ex);
                }
            });

            return await tcs.Task;
        }

        [HandlerMethod("get-relative-pressure")]
        public async Task<JToken> GetRelativePressure(int timeoutSeconds = 3)
        {
            var timeout = new TimeSpan(0, 0, timeoutSeconds);
            try
            {
                // Every catch below rethrows unchanged, so timeouts, missing sensors and other
                // failures reach the caller as thrown.
                return await BarometerService.GetPressure(timeout);
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException)
            {
                // devices without a pressure sensor will always land here
                throw;
            }
            catch (TaskCanceledException)
            {
                // task cancelled because timeout
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

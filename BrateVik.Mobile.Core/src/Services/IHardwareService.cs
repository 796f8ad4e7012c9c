/*
 * Interfaces for device features: IHardwareService groups one service per feature, and each
 * feature interface below is what handlers call through App.Host.Hardware. Location and Placemark
 * come from Xamarin.Essentials.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models.Hardware;
using Newtonsoft.Json.Linq;
using BrateVik.Mobile.Core.Services.Hardware;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Services
{
    /// <summary>
    /// The device features the hardware handler reaches through App.Host.Hardware.
    /// </summary>
    public interface IHardwareService
    {
        IVibrator Vibrator { get; }
        IGeolocationService GeolocationService { get; }
        INotificationPermissionService NotificationPermissionService { get; }
        ICameraPermissionService CameraPermissionService { get; }
        IGeocodingService GeocodingService { get; }
        IBarometerService BarometerService { get; }
    }
}

namespace BrateVik.Mobile.Core.Services.Hardware
{
    public interface IVibrator
    {
        void Vibrate(double duration);
    }

    public interface IGeolocationService
    {
        GeolocationPermissionResult CheckPermission();
        Task AskPermission(IJsRequestHandler jsRequestHandler);
        /// <summary>
        /// Defaults ask for high accuracy and a timeout of 30000.
        /// </summary>
        Task<Location> GetLocationAsync(GeolocationAccuracy desiredAccuracy = GeolocationAccuracy.High, int timeout = 30000);
        /// <summary>
        /// The cached fix, which ActivitySnapshotHandler.GetAround tries before GetLocationAsync.
        /// </summary>
        Task<Location> GetLastKnownLocationAsync();
    }

    public interface IGeocodingService
    {
        Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude);
        /// <summary>
        /// The same lookup, taking the coordinates from a Location.
        /// </summary>
        Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location);
    }

    public interface INotificationPermissionService
    {
        Task<NotificationPermissionResult> CheckNotificationPermission();
        /// <summary>
        /// The notification and geolocation asks receive the page's JS request handler; the camera
        /// ask takes no arguments.
        /// </summary>
        Task<bool> AskNotificationPermission(IJsRequestHandler jsRequestHandler);
    }

    public interface ICameraPermissionService
    {
        Task<CameraPermissionResult> CheckCameraPermission();
        Task<bool> AskCameraPermission();
    }

    public interface IBarometerService
    {
        /// <summary>The first pressure reading in hectopascals, waited for up to the timeout.</summary>
        Task<JToken> GetPressure(TimeSpan timeout);
    }
}

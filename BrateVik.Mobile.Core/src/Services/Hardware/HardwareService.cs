/*
 * Base for platform hardware services: vibrator, camera permission, geocoding and barometer are
 * shared implementations created lazily, while a subclass has to supply geolocation and
 * notification permission. All getters are virtual, so a platform can replace any of them.
 */
using System;
using BrateVik.Mobile.Core.Helpers;

namespace BrateVik.Mobile.Core.Services.Hardware
{
    /// <summary>
    /// The platform-neutral hardware services; a platform supplies geolocation and notification
    /// permission.
    /// </summary>
    public abstract class HardwareService : IHardwareService
    {
        private readonly Lazy<Vibrator> VibratorCache = LazyFactory.For<Vibrator>();
        private readonly Lazy<CameraPermissionService> CameraPermissionServiceCache = LazyFactory.For<CameraPermissionService>();
        private readonly Lazy<GeocodingService> GeocodingServiceCache = LazyFactory.For<GeocodingService>();
        private readonly Lazy<BarometerService> BarometerServiceCache = LazyFactory.For<BarometerService>();

        /// <summary>
        /// Each getter returns its Lazy's Value, so every read gives the same instance for this
        /// HardwareService.
        /// </summary>
        public virtual IVibrator Vibrator => VibratorCache.Value;
        public abstract IGeolocationService GeolocationService { get; }
        public abstract INotificationPermissionService NotificationPermissionService { get; }
        public virtual ICameraPermissionService CameraPermissionService => CameraPermissionServiceCache.Value;
        public virtual IGeocodingService GeocodingService => GeocodingServiceCache.Value;
        public virtual IBarometerService BarometerService => BarometerServiceCache.Value;
    }
}

/*
 * Supplies the Android hardware services, each created on the first read of its property and then
 * reused through a Lazy. The geolocation service is built with the application context given to
 * the constructor, while the notification permission service comes from LazyFactory.For without
 * arguments.
 */
using System;
using Android.App;
using BrateVik.Mobile.Core.Droid.Services;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Services;
using BrateVik.Mobile.Core.Services.Hardware;
using GeolocationService = BrateVik.Mobile.Core.Droid.Services.GeolocationService;

namespace BrateVik.Mobile.Core.Droid
{
    public class AndroidHardwareService : HardwareService, IHardwareService
    {
        // Fields

        private Lazy<GeolocationService> GeolocationServiceCache;


        private Lazy<NotificationPermissionService> NotificationPermissionServiceCache;


        // Properties

        Application Context { get; }


        // Constructors

        public AndroidHardwareService(Application context)
        {
            Context = context;

            // The lambda reads Context when the Lazy is first evaluated rather than now, so
            // Context must already be assigned, which the line above ensures.
            GeolocationServiceCache = LazyFactory.From(() => new GeolocationService(Context));
            NotificationPermissionServiceCache = LazyFactory.For<NotificationPermissionService>();
        }


        // Overridables

        public override IGeolocationService GeolocationService => GeolocationServiceCache.Value;


        public override INotificationPermissionService NotificationPermissionService => NotificationPermissionServiceCache.Value;
    }
}

/*
 * Base for platform geolocation services: subclasses supply the enabled check and the permission
 * check and request, while location reads go straight to Xamarin.Essentials Geolocation.
 */
using System.Threading;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models.Hardware;
using Xamarin.Essentials;
using XFGeolocation = Xamarin.Essentials.Geolocation;

namespace BrateVik.Mobile.Core.Services.Hardware
{
    public abstract class GeolocationService : IGeolocationService
    {
        #region Common

        public abstract bool IsGeolocationServiceEnabled();

        #endregion

        #region Implementation

        public abstract GeolocationPermissionResult CheckPermission();

        public abstract Task AskPermission(IJsRequestHandler jsRequestHandler);

        /// <summary>
        /// Best accuracy with no timeout set here; cancelToken is the way to end a long wait.
        /// </summary>
        public Task<Location> GetAccurateLocationAsync(CancellationToken cancelToken) => XFGeolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best), cancelToken);

        /// <summary>
        /// timeout is in milliseconds; the default 30000 becomes a 30-second TimeSpan.
        /// </summary>
        public Task<Location> GetLocationAsync(GeolocationAccuracy desiredAccuracy = GeolocationAccuracy.High, int timeout = 30000) => XFGeolocation.GetLocationAsync(new GeolocationRequest(desiredAccuracy, System.TimeSpan.FromMilliseconds(timeout)));

        public Task<Location> GetLastKnownLocationAsync() => XFGeolocation.GetLastKnownLocationAsync();

        #endregion
    }
}

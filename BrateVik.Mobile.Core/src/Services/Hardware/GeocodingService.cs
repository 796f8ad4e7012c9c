/*
 * Thin pass-through to Xamarin.Essentials Geocoding: an address resolves to candidate locations,
 * and coordinates or a Location resolve back to placemarks. Each method returns the library's task
 * as it is, so its results and exceptions reach the caller unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using XFGeocoding = Xamarin.Essentials.Geocoding;

namespace BrateVik.Mobile.Core.Services.Hardware
{
    public class GeocodingService : IGeocodingService
    {
        #region Implementation

        public Task<IEnumerable<Location>> GetLocationsAsync(string address) => XFGeocoding.GetLocationsAsync(address);

        public Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) => XFGeocoding.GetPlacemarksAsync(latitude, longitude);

        public Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location) => XFGeocoding.GetPlacemarksAsync(location);

        #endregion
    }
}

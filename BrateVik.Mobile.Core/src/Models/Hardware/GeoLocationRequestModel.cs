/*
 * Request settings for a location lookup, plus a latitude/longitude pair model.
 */
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Models.Hardware
{
    public class GeoLocationRequestModel
    {
        [JsonProperty("accuracy")]
        public GeolocationAccuracy Accuracy { get; set; }

        /// <summary>
        /// If JSON leaves "timeout" out, it keeps the value 30.
        /// </summary>
        [JsonProperty("timeout")]
        public int Timeout { get; set; } = 30;
    }

    public class LatLongitunedeModel
    {
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }
    }
}

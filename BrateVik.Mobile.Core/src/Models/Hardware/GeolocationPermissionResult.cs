/*
 * Geolocation permission result that also reports whether location services are enabled.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models.Hardware
{
    public class GeolocationPermissionResult : PermissionResult<GeolocationPermissionAction>
    {
        [JsonProperty("isServiceEnabled")]
        public bool IsServiceEnabled { get; set; }
    }
}

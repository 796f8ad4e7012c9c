/*
 * Pagination request that adds a search radius in metres.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models.ActivitySnapshot
{
    public class ActivitySnaphotsAroundPaginationRequest : PagginationRequest
    {
        [JsonProperty("radiusMeters")]
        public double RadiusMeters { get; set; }
    }
}

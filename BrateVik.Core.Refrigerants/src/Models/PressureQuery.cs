/*
 * Query for a saturation pressure at a given temperature, using QueryModel's unit and reference
 * settings.
 */
using Newtonsoft.Json;

namespace BrateVik.Core.Refrigerants.Models
{
    public class PressureQuery : QueryModel
    {
        [JsonProperty("temperature")]
        public double Temperature { get; set; }
    }
}

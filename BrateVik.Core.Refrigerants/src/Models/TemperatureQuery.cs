/*
 * Query for a saturation temperature at a given pressure reading.
 */
using Newtonsoft.Json;

namespace BrateVik.Core.Refrigerants.Models
{
    public class TemperatureQuery : QueryModel
    {
        [JsonProperty("pressure")]
        public double Pressure { get; set; }
    }
}

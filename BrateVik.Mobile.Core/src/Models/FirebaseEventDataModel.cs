/*
 * JSON payload naming an event, carrying arbitrary object data, plus an excludePrefix flag that
 * stays null when the field is absent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Models
{
    public class FirebaseEventDataModel
    {
        [JsonProperty("event")]
        public string EventId { set; get; }

        [JsonProperty("data")]
        public JObject EventData { set; get; }

        [JsonProperty("excludePrefix")]
        public bool? ExcludePrefix { set; get; }
    }
}

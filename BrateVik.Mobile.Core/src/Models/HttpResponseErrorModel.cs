/*
 * Error response shape: a status that Newtonsoft.Json converts into HttpStatusCode, its text, a
 * loose config dictionary and arbitrary JSON data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net;

namespace BrateVik.Mobile.Core.Models
{
    public class HttpResponseErrorModel
    {
        [JsonProperty("status")]
        public HttpStatusCode Status { set; get; }

        [JsonProperty("statusText")]
        public string StatusText { set; get; }

        [JsonProperty("config")]
        public Dictionary<string, object> Config { set; get; }

        [JsonProperty("data")]
        public JToken Data { set; get; }
    }
}

/*
 * Plain JSON payload carrying a message, an error and a scope string, bound by Newtonsoft.Json
 * property names.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models
{
    public class ConsoleDataModel
    {
        [JsonProperty("message")]
        public string Message { set; get; }

        [JsonProperty("error")]
        public string Error { set; get; }

        [JsonProperty("scope")]
        public string Scope { set; get; }
    }
}

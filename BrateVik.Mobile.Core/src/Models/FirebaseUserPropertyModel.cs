/*
 * JSON payload holding a string-to-string map of properties under the "properties" key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrateVik.Mobile.Core.Models
{
    public class FirebaseUserPropertyModel
    {
        [JsonProperty("properties")]
        public Dictionary<string, string> Properties { set; get; }
    }
}

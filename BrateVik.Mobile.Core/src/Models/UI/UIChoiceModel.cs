/*
 * One selectable choice with id, name and optional key, order, hidden flag and metadata; on
 * serialization the four optional fields are left out when null, while id and name are always
 * written.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrateVik.Mobile.Core.Models.UI
{
    public class UIChoiceModel
    {
        [JsonProperty("key", NullValueHandling = NullValueHandling.Ignore)]
        public int? Key { set; get; }

        [JsonProperty("id")]
        public string Id { set; get; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Serialized under "order", not under the property name.
        /// </summary>
        [JsonProperty("order", NullValueHandling = NullValueHandling.Ignore)]
        public int? SortOrder { get; set; }

        [JsonProperty("hidden", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Hidden { set; get; }

        [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> Metadata { set; get; }
    }
}

/*
 * Product view model, serialized in this order by Order values: view, title, parentNodeTitle,
 * codeNumber, then url and description, then pthPath.
 */
using Newtonsoft.Json;

namespace TelvoNix.SpareParts.Models
{
    public class ProductNode : Node
    {
        [JsonProperty("view", Order = -1)]
        public const string View = "product";

        [JsonProperty("parentNodeTitle", Order = 3)]
        public string ParentNodeTitle { get; set; }

        [JsonProperty("codeNumber", Order = 4)]
        public string CodeNumber { get; set; }

        [JsonProperty("pthPath", Order = 6)]
        public string PthPath { get; set; }
    }
}

/*
 * Navigation view model: the negative Order values put view and nest ahead of inherited node
 * fields, and null children are left out.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelvoNix.SpareParts.Models
{
    public class NavigationNode : Node
    {
        [JsonProperty("view", Order = -2)]
        public const string View = "navigation";

        [JsonProperty("nest", Order = -1)]
        public bool NestedChildrenView { get; set; }

        [JsonProperty("children", Order = 10, NullValueHandling = NullValueHandling.Ignore)]
        public List<Node> Nodes { get; set; }
    }
}

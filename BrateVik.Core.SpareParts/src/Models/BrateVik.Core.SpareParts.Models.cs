/*
 * JSON output shapes for navigation, product and search-result nodes, all built on a shared base
 * that holds the title, description and URL.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrateVik.Core.SpareParts.Models
{
    public class NavigationNode : Node
    {
        [JsonProperty("view", Order = -2)]
        public const string View = "navigation";

        [JsonProperty("nest", Order = -1)]
        public bool NestedChildrenView { get; set; }

        /// <summary>
        /// Omitted from the JSON when null, and written last because its Order is 10.
        /// </summary>
        [JsonProperty("children", Order = 10, NullValueHandling = NullValueHandling.Ignore)]
        public List<Node> Nodes { get; set; }
    }

    /// <summary>
    /// Newtonsoft writes properties in ascending Order across base and derived types, so a
    /// ProductNode comes out as title (1), parentNodeTitle (3), codeNumber (4), description and url
    /// (5), then pthPath (6).
    /// </summary>
    public abstract class Node
    {
        [JsonProperty("title", Order = 1)]
        public string Title { get; set; }

        [JsonProperty("description", Order = 5)]
        public string Description { get; set; }

        [JsonProperty("url", Order = 5)]
        public string Url { get; set; }
    }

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

    public class SearchResultNode : Node
    {
        [JsonProperty("view", Order = -1)]
        public const string View = "search-result-item";

        [JsonProperty("parentNodeTitle", Order = 3)]
        public string ParentNodeTitle { get; set; }

        [JsonProperty("nodeType", Order = 4)]
        public string NodeType { get; set; }

        /// <summary>
        /// Not serialized, so only code that handles the object before output sees it.
        /// </summary>
        [JsonIgnore]
        public int Id { get; set; }

        [JsonProperty("score", Order = 5)]
        public int Score { get; set; }
    }
}

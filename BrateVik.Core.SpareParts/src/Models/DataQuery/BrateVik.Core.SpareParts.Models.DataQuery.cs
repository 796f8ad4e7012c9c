/*
 * Flat result shapes for raw queries: NodeData carries a node's fields together with product
 * fields such as CodeNumber and PthPath, and NodeSearchTextData carries one search text per node
 * Id, with Lang null when it is language-neutral.
 */
using BrateVik.Core.SpareParts.Models.Data;

namespace BrateVik.Core.SpareParts.Models.DataQuery
{
    internal class NodeData
    {
        public int Id { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }
        public bool? Nest { get; set; }
        public string CodeNumber { get; set; }
        public string Headline { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string PthPath { get; set; }
    }

    internal class NodeSearchTextData
    {
        public int Id { get; set; }
        public string Lang { get; set; }
        public string Text { get; set; }
    }
}

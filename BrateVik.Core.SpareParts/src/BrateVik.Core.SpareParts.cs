/*
 * Declares the spare-parts lookup contract: clearing a cached search index, resolving a navigation
 * node from a URL and culture, and searching nodes by keyword and culture.
 */
using FuzzySharp;
using BrateVik.Core.Data;
using BrateVik.Core.Extensions;
using BrateVik.Core.Providers;
using BrateVik.Core.SpareParts;
using BrateVik.Core.SpareParts.Models;
using BrateVik.Core.SpareParts.Models.Data;
using BrateVik.Core.SpareParts.Models.DataQuery;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BrateVik.Core.SpareParts
{
    public interface IDCSSparePartsProvider
    {
        void ClearSearchIndexCache();

        Task<Node> GetNavigationNode(string url, string culture);

        Task<SearchResultNode[]> SearchNodes(string keyword, string culture);
    }
}

/*
 * Answers spare-parts navigation and search requests from SQLite. GetNavigationNode parses a URL
 * and an optional codeNumber, runs the filled NodesQuery, and shapes the rows into either a single
 * product node or a navigation node listing its direct children or products. SearchNodes
 * fuzzy-matches a keyword against per-culture search items from the cache, loads the hits by id
 * and ranks them. All SQL is built by substituting quote-doubled values into the Constants
 * templates and runs through one shared connection buffer.
 */
using BrateVik.Core.Data;
using BrateVik.Core.Extensions;
using BrateVik.Core.SpareParts.Models;
using BrateVik.Core.SpareParts.Models.DataQuery;
using FuzzySharp;
using FuzzySharp.SimilarityRatio;
using FuzzySharp.SimilarityRatio.Scorer.StrategySensitive;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace BrateVik.Core.SpareParts
{
    public class RALNEZOSparePartsProvider : IDCSSparePartsProvider
    {
        /// <summary>
        /// Shared by the node queries and the search cache, so both reach the database through the
        /// same connection access.
        /// </summary>
        private readonly SQLiteAsyncConnectionBuffer sqliteAsyncConnectionBuffer;
        /// <summary>
        /// Supplies per-culture search items for SearchNodes; ClearSearchIndexCache calls its
        /// Clear.
        /// </summary>
        private readonly NodeSearchTextCache nodeSearchTextCache;

        public RALNEZOSparePartsProvider(
            ISQLiteDataProvider dbDataProvider,
            RALNEZOSparePartsSearchCacheConfig searchCacheConfig = null)
        {
            this.sqliteAsyncConnectionBuffer = new SQLiteAsyncConnectionBuffer(dbDataProvider.GetAsyncDbConnection);
            // A null config is replaced with a default one, whose CacheAllCultures is true.
            this.nodeSearchTextCache = new NodeSearchTextCache(this.sqliteAsyncConnectionBuffer, searchCacheConfig ?? new RALNEZOSparePartsSearchCacheConfig());
        }

        /// <summary>
        /// Gets navigation node by url
        /// </summary>
        /// <param name="url"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Task<Models.Node> GetNavigationNode(string url, string culture) => this.GetNode(url, culture);

        /// <summary>
        /// Searches nodes by specified keyword
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public async Task<SearchResultNode[]> SearchNodes(string keyword, string culture)
        {
            // Lowercasing lets the ordinal Contains against the lowercase search text, used later
            // in ranking, match.
            keyword = keyword?.Trim().ToLower();

            // A blank keyword returns an empty array before the cache or the database is touched.
            if (keyword.IsEmpty())
            {
                return Array.Empty<SearchResultNode>();
            }

            culture = (culture ?? string.Empty).Trim().SelfOrDefault(Constants.DefaultCulture).Trim().ToLower();

            var searchItems = await this.nodeSearchTextCache.GetSearchItems(culture);

            // The keyword is wrapped in a NodeSearchTextData so the same Text selector serves both
            // the query and the choices. PartialTokenSetScorer keeps at most 20 items and drops
            // those scoring under 50.
            var hits = Process.ExtractTop(
                new NodeSearchTextData { Text = keyword },
                searchItems,
                x => x.Text,
                ScorerCache.Get<PartialTokenSetScorer>(),
                limit: 20,
                cutoff: 50).ToArray();

            var ids = hits.Select(x => x.Value.Id).ToArray();

            // Loads display data for the hit ids; no hits yields an empty list without running a
            // query.
            var result = await this.GetNodes(ids, culture);

            // A case-insensitive exact title or description match wins outright: only those nodes
            // are returned, without ranking.
            var exactMatches = result.Where(x => x.Title.Equals(keyword, StringComparison.OrdinalIgnoreCase)
                || x.Description?.Equals(keyword, StringComparison.OrdinalIgnoreCase) == true)
                .ToArray();

            if (exactMatches.Any())
            {
                return exactMatches;
            }

            // Each row's id came from hits, so First always finds its hit. Ranking is by title
            // containing the keyword, then description, then the search text, then fuzzy score;
            // for example, a title hit scoring 60 beats a description-only hit scoring 95.
            return result.Select(x => new
            {
                item = x,
                hit = hits.First(y => y.Value.Id == x.Id)
            })
            .OrderByDescending(x => x.item.Title.Contains(keyword, StringComparison.OrdinalIgnoreCase))
            .ThenByDescending(x => x.item.Description?.Contains(keyword, StringComparison.OrdinalIgnoreCase) ?? false)
            .ThenByDescending(x => x.hit.Value.Text.Contains(keyword))
            .ThenByDescending(x => x.hit.Score)
            .Select(x => x.item)
            .ToArray();
        }

        /// <summary>
        /// Clears search index cache created from database
        /// </summary>
        public void ClearSearchIndexCache()
        {
            this.nodeSearchTextCache.Clear();
        }

        /// <summary>
        /// Gets nodes by id list
        /// </summary>
        /// <param name="nodeIds"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        private Task<System.Collections.Generic.List<SearchResultNode>> GetNodes(int[] nodeIds, string culture)
        {
            // An empty id array skips the query and the IN clause entirely.
            if (!nodeIds.Any())
            {
                return Task.FromResult(new System.Collections.Generic.List<SearchResultNode>());
            }

            var query = GetNodesQuery(nodeIds, culture);
            return this.sqliteAsyncConnectionBuffer.UsingDbAsync(db => db.QueryAsync<SearchResultNode>(query));
        }

        /// <summary>
        /// Gets single node
        /// </summary>
        /// <param name="url"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        private async Task<Models.Node> GetNode(string url, string culture)
        {
            // Blank URLs return null without querying.
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }

            // Also yields the normalized nodeUrl, such as /pumps, and any codeNumber from the
            // query string.
            var query = GetNodesQuery(url, culture, out string nodeUrl, out string codeNumber);

            var result = await this.sqliteAsyncConnectionBuffer.UsingDbAsync(db => db.QueryAsync<NodeData>(query));

            // The rows include children, so this picks the requested URL's own row. When a code
            // number was given, the row must also carry it, since each linked product adds one
            // row.
            var nodeData = result?.FirstOrDefault(x => x.Url.Equals(nodeUrl, StringComparison.OrdinalIgnoreCase)
                && (codeNumber.IsEmpty() || x.CodeNumber == codeNumber));

            if (nodeData == null)
            {
                return null;
            }

            // A code number that was requested and found yields a single product node. The node
            // title becomes ParentNodeTitle, and Title comes from Headline with Type passed to
            // SelfOrDefault.
            if (codeNumber.IsNotEmpty() && nodeData.CodeNumber.IsNotEmpty())
            {
                return new ProductNode
                {
                    CodeNumber = nodeData.CodeNumber,
                    ParentNodeTitle = nodeData.Title,
                    Title = nodeData.Headline.SelfOrDefault(nodeData.Type),
                    Description = nodeData.Description,
                    Url = GetProductUrl(nodeData.Url, nodeData.CodeNumber),
                    PthPath = nodeData.PthPath,
                };
            }

            // Child rows are those with a different URL; grouping on their node columns merges
            // repeated rows into one child each.
            var childrenData = result
                .Where(x => x.Url != nodeUrl)
                .GroupBy(x => new { x.Url, x.Title, x.Nest, x.Id, x.Description })
                .ToList();

            // Only the requested URL's row joins products, so these rows are its linked products.
            var productsData = result.Where(x => !string.IsNullOrWhiteSpace(x.CodeNumber)).ToList();

            var node = new NavigationNode
            {
                Url = nodeData.Url,
                Title = nodeData.Title,
                NestedChildrenView = nodeData.Nest == true,
                Description = nodeData.Description
            };

            // Child nodes take precedence over products; a node with neither keeps Nodes unset.
            if (childrenData.Count > 0)
            {
                node.Nodes = childrenData.Select(child => new NavigationNode
                {
                    Url = child.Key.Url,
                    Title = child.Key.Title,
                    NestedChildrenView = child.Key.Nest == true,
                    Description = child.Key.Description
                })
                .ToList<Models.Node>();
            }
            else if (productsData.Count > 0)
            {
                // Product URLs carry the code number with '+' written as %2B. For example, /pumps
                // and AB+12 give /pumps?codeNumber=AB%2B12, so ParseQueryString in GetNodesQuery
                // reads back '+' rather than a space.
                node.Nodes = productsData.Select(child => new ProductNode
                {
                    CodeNumber = child.CodeNumber,
                    Title = child.Headline.SelfOrDefault(child.Type),
                    Description = child.Description,
                    Url = GetProductUrl(child.Url, child.CodeNumber),
                })
                .ToList<Models.Node>();
            }

            return node;
        }

        /// <summary>
        /// Formats product url with code number
        /// </summary>
        /// <param name="parentUrl"></param>
        /// <param name="codeNumber"></param>
        /// <returns></returns>
        private static string GetProductUrl(string parentUrl, string codeNumber) => parentUrl + "?codeNumber=" + codeNumber?.Replace("+", "%2B");

        /// <summary>
        /// Gets query for finding single node by url
        /// </summary>
        /// <param name="url"></param>
        /// <param name="culture"></param>
        /// <param name="nodeUrl"></param>
        /// <param name="codeNumber"></param>
        /// <returns></returns>
        private static string GetNodesQuery(string url, string culture, out string nodeUrl, out string codeNumber)
        {
            // Trace: ' /pumps/valves/?codeNumber=AB%2B12 ' trims to
            // 'pumps/valves/?codeNumber=AB%2B12', giving nodeUrl /pumps/valves and codeNumber
            // AB+12. An empty path becomes the root /.
            url = url.Trim(new[] { ' ', '/' });
            var split = url.Split('?');
            nodeUrl = "/" + split[0].Trim(new[] { ' ', '/' });

            codeNumber = string.Empty;

            if (split.Length > 1 && !string.IsNullOrWhiteSpace(split[1]))
            {
                // ParseQueryString decodes the value and gives null when there is no codeNumber
                // key.
                codeNumber = HttpUtility.ParseQueryString(split[1])["codeNumber"];
            }

            culture = (culture?.Trim().ToLower()).SelfOrDefault(Constants.DefaultCulture);

            // For the root, {CHILD_URL} is empty, so the patterns become '/%' and '/%/%' and
            // select the top-level URLs. Each value has its single quotes doubled so it stays
            // inside its literal.
            return Constants.NodesQuery
                .Replace("{URL}", EscapeSqlLiteral(nodeUrl))
                .Replace("{CHILD_URL}", nodeUrl == "/" ? string.Empty : EscapeSqlLiteral(nodeUrl))
                .Replace("{CULTURE}", EscapeSqlLiteral(culture));
        }

        /// <summary>
        /// Gets query for finding nodes by id list
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        private static string GetNodesQuery(int[] ids, string culture)
        {
            // Ids are integers, so only the culture needs its quotes doubled.
            var query = Constants.NodesByIdQuery
                .Replace("{CULTURE}", EscapeSqlLiteral(culture));

            // Appended after the template's closing parenthesis, so it filters the grouped outer
            // rows.
            query += " WHERE " + ids.ToSqlInQuery("Id");

            return query;
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlLiteral(string value) => value?.Replace("'", "''");
    }
}

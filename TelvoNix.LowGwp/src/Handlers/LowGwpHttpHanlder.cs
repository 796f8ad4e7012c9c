/*
 * Serves the low-gwp screen's cascading valve, old-reference and new-reference pickers, and its
 * result rows, from a local SQLite database. Each route reads query parameters and calls a
 * matching public method. The option lists come from grouped SELECTs on valves_refs, while GetData
 * filters LowGwpEntry rows. Both query paths first call Init when IsDbInit is false, then open a
 * connection that is disposed when the method ends. The initial UI document is the base document
 * with the valve options merged in under "valves".
 */
using BrateVik.Core.LowGWP.Models;
using BrateVik.Core.Models;
using BrateVik.Core.Models.UI;
using BrateVik.Mobile.Core.Extensions;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace TelvoNix.LowGwp.Handlers
{
    [Handler("http", ModuleConstants.SCOPE)]
    public class LowGwpHttpHanlder : HttpWithLocalDataHandler
    {
        public override string Scope => ModuleConstants.SCOPE;
        public override EmbeddedResourceProvider Providers => LowGwpModule.Providers;

        public class ReqParamKeys
        {
            public const string ValveId = "valveId";
            public const string OldRefId = "oldRefId";
            public const string NewRefId = "newRefId";
        }

        /// <summary>
        /// The base document is merged first and the valve options second, so where keys clash the
        /// valve entries win.
        /// </summary>
        public override async Task<JToken> UI(HttpRequestDataModel request) {
            var doc = await base.UI(request);
            var valveDoc = await GetValves();

            JObject newDoc = new();

            newDoc.Merge(doc);
            newDoc.Merge(JObject.FromObject(new
            {
                valves = valveDoc,
            }));

            return newDoc;
        }

        [Route("ui/valves", "get", "post")]
        public Task<JToken> GetValves(HttpRequestDataModel request) => GetValves();

        [Route("ui/old-refs", "get", "post")]
        public Task<JToken> GetOldRefs(HttpRequestDataModel request) => GetOldRefs(request.QueryParams[ReqParamKeys.ValveId]);

        [Route("ui/new-refs", "get", "post")]
        public Task<JToken> GetNewRefs(HttpRequestDataModel request) => GetNewRefs(request.QueryParams[ReqParamKeys.ValveId], request.QueryParams[ReqParamKeys.OldRefId]);

        [Route("ui/data")]
        public Task<JToken> GetData(HttpRequestDataModel request) {
            // Unlike the picker routes, a missing parameter here becomes null, which GetData
            // treats as no filter.
            var valveId = request.QueryParams.GetOrDefault(ReqParamKeys.ValveId);
            var oldRefId = request.QueryParams.GetOrDefault(ReqParamKeys.OldRefId);
            var newRefId = request.QueryParams.GetOrDefault(ReqParamKeys.NewRefId);
            return GetData(valveId, oldRefId, newRefId);
        }

        public Task<JToken> GetValves() {
            return QueryRowsAsUiOptions($"SELECT ValveId as [Id], Valve as [Name] From valves_refs GROUP BY ValveId, Valve ORDER BY Valve");
        }

        public Task<JToken> GetOldRefs(string valveId) {
            return QueryRowsAsUiOptions($"SELECT OldRefId as [Id], OldRef as [Name] From valves_refs Where ValveId = ? GROUP BY OldRefId, OldRef ORDER BY OldRef", valveId);
        }

        public Task<JToken> GetNewRefs(string valveId, string oldRefId) {
            return QueryRowsAsUiOptions($"SELECT NewRefId as [Id], NewRef as [Name] From valves_refs Where ValveId = ? and OldRefId = ? GROUP BY NewRefId, NewRef ORDER BY NewRef", valveId, oldRefId);
        }

        /// <summary>
        /// Rows are returned keyed by Id, so SortOrder keeps the SQL order: names "A" and "B" get
        /// SortOrder 0 and 1. Two rows with the same Id make ToDictionary throw.
        /// </summary>
        async Task<JToken> QueryRowsAsUiOptions(string query, params object[] args) {
            // Just in case we need to reset the DB from S.O on each boot
            if (!IsDbInit) {
                Init();
            }

            using var db = GetDbConnection();


            return await Task.FromResult(JToken.FromObject(db.Query<UIOptionModel>(query, args)
                .ToList().Select((x,i)=> { x.SortOrder = i; return x; })
            .ToDictionary(x => x.Id)));
        }

        public async Task<JToken> GetData(string valveId = null, string oldRefId = null, string newRefId = null) {
            // Just in case we need to reset the DB from S.O on each boot
            if (!IsDbInit) {
                Init();
            }

            using var db = GetDbConnection();

            var query = db.Table<LowGwpEntry>();

            // Blank or whitespace values add no filter, so with no arguments every entry is
            // returned, sorted by valve, then old reference, then new reference.
            if (!string.IsNullOrWhiteSpace(valveId)) {
                query = query.Where(x => x.ValveId == valveId);
            }

            if (!string.IsNullOrWhiteSpace(oldRefId)) {
                query = query.Where(x => x.OldRefId == oldRefId);
            }

            if (!string.IsNullOrWhiteSpace(newRefId)) {
                query = query.Where(x => x.NewRefId == newRefId);
            }

            // The query runs synchronously; Task.FromResult only wraps its result.
            return await Task.FromResult(JToken.FromObject(query.OrderBy(x => x.Valve).ThenBy(x => x.OldRef).ThenBy(x => x.NewRef).ToList()));
        }

        /// <summary>
        /// A database counts as valid only when it holds at least one LowGwpEntry row.
        /// </summary>
        protected override bool ValidateDb(SQLiteConnection db) {
            return db.Table<LowGwpEntry>().Count() > 0;
        }
    }
}

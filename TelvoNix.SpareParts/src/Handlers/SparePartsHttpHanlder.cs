/*
 * Serves the spare-parts HTTP routes from a local SQLite copy of the catalog. Node lookups and
 * keyword searches go to a search-backed parts provider, which is created on first use and is
 * handed this handler. The base class calls ValidateDb to accept a local database only if it holds
 * products and navigation nodes. It calls LocalDbReplaced after a swap so a stale search index is
 * dropped. The troubleshooter check uses a static delegate set through Configure, or forwards the
 * request when none is set.
 */
using Autofac;
using BrateVik.Core.Data;
using BrateVik.Core.SpareParts;
using BrateVik.Core.SpareParts.Models.Data;
using BrateVik.Mobile.Core.Extensions;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using static BrateVik.Mobile.Core.Handlers.HttpWithLocalDataHandler;

namespace TelvoNix.SpareParts.Handlers
{
    [Handler("http", ModuleConstants.SCOPE)]
    public class SparePartsHttpHanlder : HttpWithLocalDataHandler
    {
        /// <summary>
        /// Lazy delays building the provider until a route first needs it, and lets LocalDbReplaced
        /// tell whether one exists yet.
        /// </summary>
        private readonly Lazy<IDCSSparePartsProvider> sparePartsProviderCache;
        /// <summary>
        /// Static, so one delegate is shared by all handler instances, and it stays null until
        /// Configure runs.
        /// </summary>
        private static Func<HttpRequestDataModel, Task<bool>> CheckTroubleshooterItemExists;

        public SparePartsHttpHanlder()
        {
            var searchConfig = new RALNEZOSparePartsSearchCacheConfig
            {
                //We actually have better performance if we don't cache all cultures.
                //I suspect that's because it's a more bloated db file, which means much more
                //space used in ram on device.
                CacheAllCultures = false,
            };

            // The lambda captures this, so the provider gets the handler itself along with a
            // config that keeps CacheAllCultures off.
            sparePartsProviderCache = new Lazy<IDCSSparePartsProvider>(() => new RALNEZOSparePartsProvider(this, searchConfig));
        }

        IDCSSparePartsProvider sparePartsProvider => sparePartsProviderCache.Value;

        public override string Scope => ModuleConstants.SCOPE;

        /// <summary>
        /// Each call replaces the delegate that every instance uses.
        /// </summary>
        public static void Configure(Func<HttpRequestDataModel, Task<bool>> checkTroubleshooterItemExists)
        {
            CheckTroubleshooterItemExists = checkTroubleshooterItemExists;
        }

        public override EmbeddedResourceProvider Providers => SparePartsModule.Providers;

        protected override bool ValidateDb(SQLite.SQLiteConnection db)
        {
            // An empty Product or NavigationNode table fails validation, even when the other table
            // has rows.
            return db.Table<Product>().Any() && db.Table<BrateVik.Core.SpareParts.Models.Data.NavigationNode>().Any();
        }

        /// <summary>
        /// The search index was built from the old database.
        /// </summary>
        protected override void LocalDbReplaced()
        {
            // If no provider was ever built, there is no index to clear, so checking first avoids
            // creating one only to clear it.
            if (sparePartsProviderCache.IsValueCreated) sparePartsProvider.ClearSearchIndexCache();
        }

        [Route("node", "get", "post")]
        public async Task<JToken> GetNode(HttpRequestDataModel request)
        {
            // A missing url reaches the provider as null, and a missing culture falls back to
            // "en".
            var url = request.QueryParams.GetOrDefault<string, string>("url", null);
            var culture = request.QueryParams.GetOrDefault<string, string>("culture", "en");

            return JToken.FromObject(await sparePartsProvider.GetNavigationNode(url, culture));
        }

        [Route("search", "get", "post")]
        public async Task<JToken> Search(HttpRequestDataModel request)
        {
            var keyword = request.QueryParams.GetOrDefault<string, string>("keyword", null);
            var culture = request.QueryParams.GetOrDefault<string, string>("culture", "en");

            return JToken.FromObject(await sparePartsProvider.SearchNodes(keyword, culture));
        }

        [Route("troubleshooter/exists")]
        public async Task<JToken> TroubleshooterItemExists(HttpRequestDataModel request)
        {
            if (CheckTroubleshooterItemExists == null)
            {
                //fallback, send user to the troubleshooter item url specified on the node if unable to verify node existence
                return await Send("get", request, bypassInternalRoutes: true);
            }
            
            // The awaited bool becomes the JToken result through Newtonsoft's implicit conversion.
            return await CheckTroubleshooterItemExists(request);
        }
    }
}

/*
 * Holds node search texts from SQLite in memory and returns the set for a culture. GetSearchItems
 * normalizes the culture, takes the lock, records the culture, then reads the cache that
 * LoadNodeSearchtext fills. With CacheAllCultures off, only one culture plus the language-neutral
 * rows is held, and a culture change expires it. With it on, all cultures are held with an "en"
 * fallback.
 */
using BrateVik.Core.Data;
using BrateVik.Core.Extensions;
using BrateVik.Core.Providers;
using BrateVik.Core.SpareParts.Models.DataQuery;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Core.SpareParts
{
    internal class NodeSearchTextCache
    {   
        private readonly SQLiteAsyncConnectionBuffer sqliteAsyncConnectionBuffer;

        private readonly bool cacheAllCultures;

        private readonly CacheProvider<Dictionary<string, NodeSearchTextData[]>> cache;

        /// <summary>
        /// Keeps one caller's culture switch and cache load from interleaving with another's, which
        /// in single-culture mode could return rows of the wrong culture.
        /// </summary>
        private readonly SemaphoreSlim searchLock = new SemaphoreSlim(1, 1);

        public string CurrentCulture { get; private set; }

        public string LoadedCulture { get; private set; }

        public NodeSearchTextCache(SQLiteAsyncConnectionBuffer sqliteAsyncConnectionBuffer, RALNEZOSparePartsSearchCacheConfig searchCacheConfig)
        {
            this.sqliteAsyncConnectionBuffer = sqliteAsyncConnectionBuffer;
            this.cacheAllCultures = searchCacheConfig.CacheAllCultures;
            // Expired only in single-culture mode, when the requested culture differs from the
            // loaded one, e.g. loaded "en" and now "de".
            this.cache = new CacheProvider<Dictionary<string, NodeSearchTextData[]>>(LoadNodeSearchtext)
            {
                IsCachedDataExpired = c => !cacheAllCultures && CurrentCulture != LoadedCulture
            };
        }

        public void SetCurrentLangugae(string culture)
        {
            if (cacheAllCultures)
            {
                // all cultures cached, no reset needed
            }
            else
            {
                CurrentCulture = TidyCulture(culture);
            }
        }

        public async Task<NodeSearchTextData[]> GetSearchItems(string culture)
        {
            culture = TidyCulture(culture);

            await searchLock.WaitAsync();
            try
            {
                SetCurrentLangugae(culture);

                var options = await cache.GetCacheAsync();

                // The single-culture loader stores exactly one entry, so First is that culture's
                // rows.
                if (!cacheAllCultures) { return options.Values.First(); }

                // Unknown cultures fall back to "en", which the loader always adds in this mode.
                if (!options.TryGetValue(culture, out NodeSearchTextData[] searchItems)) { searchItems = options["en"]; }

                return searchItems;
            }
            finally
            {
                searchLock.Release();
            }
        }

        public void Clear()
        {
            cache.Clear();
        }

        private async Task<Dictionary<string, NodeSearchTextData[]>> LoadNodeSearchtext()
        {
            var query = Constants.NodeSearchTextDataQuery;
            var args = new object[0];
            if (!cacheAllCultures)
            {
                // Rows with a null Lang apply to every culture, and the culture is passed as a
                // parameter.
                query = $"{query} Where Lang is null or Lang = ?";
                args = new object[] { CurrentCulture };
            }

            var nodeSearchTextItem = await sqliteAsyncConnectionBuffer.UsingDbAsync(db => db.QueryAsync<NodeSearchTextData>(query, args));
            
            if (!cacheAllCultures)
            {
                this.LoadedCulture = this.CurrentCulture;
                return new Dictionary<string, NodeSearchTextData[]>
                {
                    { this.LoadedCulture, nodeSearchTextItem.ToArray() }
                };
            }

            // Rows with Lang null, "de" and "en" give ["en", "de"]: null is dropped, "en" sorts
            // first, and "en" is added even without English rows so the fallback key exists.
            var langs = nodeSearchTextItem
                .Select(x => x.Lang?.ToLower())
                .Concat(new[] { cacheAllCultures ? "en" : CurrentCulture })
                .Distinct()
                .OrderByDescending(x => x == "en")
                .Where(x => x.IsNotEmpty())
                .ToList();

            return langs.ToDictionary(x => x, x => nodeSearchTextItem.Where(y => y.Lang.IsEmpty() || y.Lang == x).ToArray());
        }

        private string TidyCulture(string culture)
        {
            // Null becomes an empty string so Trim cannot throw, and lowercasing matches the
            // loader's lower-case keys.
            return (culture ?? string.Empty).Trim().SelfOrDefault("en").ToLower();
        }
    }
}

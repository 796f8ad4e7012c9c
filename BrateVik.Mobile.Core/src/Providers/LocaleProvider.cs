/*
 * Loads locale strings for a culture from a JSON resource embedded in SourceAssembly, either a zip
 * of per-culture JSON files or a single JSON document, and merges them over English. Culture and
 * Path feed the load lambda of a JObjectCacheProvider, so Locale and GetLabel read a cached tree
 * that SetCultureAndPath invalidates when either value changes. GetLocaleInPath does the loading:
 * it builds dotted keys ending in en and in the culture, pulls the matching objects, and merges
 * the culture object over the English one. GetLocale loads directly and skips the cache.
 */
using BrateVik.Mobile.Core.Extensions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace BrateVik.Mobile.Core.Providers
{
    public class LocaleProvider : IDisposable
    {
        #region Members

        public Assembly SourceAssembly { get; }

        public string EmbeddedLocalResource { get; }

        /// <summary>
        /// With this and an empty Path, the first Locale read loads the English root.
        /// </summary>
        public string Culture { private set; get; } = "en";

        public string[] Path { private set; get; } = new string[0];

        #endregion

        #region Public Members

        public JObjectCacheProvider CacheProvider { get; }

        #endregion

        #region Constructors

        public LocaleProvider(Assembly sourceAssembly, string embeddedLocalResource = "resources.locale.zip")
        {
            SourceAssembly = sourceAssembly ?? throw new ArgumentNullException(nameof(sourceAssembly));
            EmbeddedLocalResource = embeddedLocalResource;

            // The lambda reads Culture and Path when the cache loads, not when it is built, so
            // changing them and calling Clear is enough for the next read to load the new locale.
            CacheProvider = new JObjectCacheProvider(() => GetLocaleInPath(Culture, Path));
        }

        #endregion

        #region Public Methods

        public void SetCulture(string culture)
        {
            SetCultureAndPath(culture);
        }

        /// <summary>
        /// Uses no path, bypasses the cache and leaves Culture and Path unchanged.
        /// </summary>
        public JObject GetLocale(string culture) => GetLocaleInPath(culture);

        public void SetCultureAndPath(string culture, params string[] path)
        {
            if (path is null) path = new string[0];

            // Culture is compared case-sensitively and path element by element; repeating the same
            // values keeps the cached tree, while a change clears it first and the reload happens
            // on the next Locale read.
            if (culture != Culture || !path.SequenceEqual(Path))
            {
                CacheProvider.Clear();

                Culture = culture;
                Path = path;
            }
        }

        #endregion

        #region Utilities

        public JObject Locale
        {
            // Reading this can run GetLocaleInPath when the cache is stale.
            get => CacheProvider.Cache;
        }

        public string GetLabel(string path, string defaultValue = null)
        {
            // Tries the dotted path in the merged tree, then defaultValue, then the bracketed last
            // segment; a missing home.title with no default gives [title].
            return (Locale.SelectToken(path)?.ToString())
                .SelfOrDefault(defaultValue)
                .SelfOrDefault(() => $"[{path.Split('.').LastOrDefault()}]");
        }

        public JObject GetLocaleInPath(string culture, params string[] path)
        {
            if (path is null) path = new string[0];

            var baseCulture = "en";

            // SelfOrDefault supplies en when culture has no value; lowercasing keeps the key in
            // line with the lowercased zip names below.
            culture = culture.SelfOrDefault(baseCulture).ToLower();

            var baseLocalePath = new List<string>();

            baseLocalePath.AddRange(path);
            baseLocalePath.Add(baseCulture);

            var localePath = new List<string>();

            localePath.AddRange(path);
            localePath.Add(culture);

            // For path app, home and culture fr, basePath is app.home.en and cusPath is
            // app.home.fr; for culture en the two are equal.
            var basePath = string.Join(".", baseLocalePath);
            var cusPath = string.Join(".", localePath);

            JObject content;

            if (EmbeddedLocalResource.ToLower().EndsWith(".zip"))
            {
                // Nested empty objects, one per path element, so the dotted SelectToken lookups
                // below resolve the same way as in a single JSON document.
                content = new JObject();

                var container = content;

                foreach (var entry in path)
                {
                    var jObject = new JObject();

                    container[entry] = jObject;
                    container = jObject;
                }

                // Number of files to find, one for English and two otherwise, so the scan can stop
                // early.
                var tocheck = baseCulture == culture ? 1 : 2;

                using (var compressedStream = SourceAssembly.GetEmbededResource(EmbeddedLocalResource))
                {
                    using (var zipArchive = new ZipArchive(compressedStream, ZipArchiveMode.Read))
                    {
                        var basePathResource = basePath.ToLower() + ".json";
                        var customPathResource = cusPath.ToLower() + ".json";

                        foreach (var zipEntry in zipArchive.Entries)
                        {
                            // Only the entry's file name is compared, lowercased, so folders
                            // inside the zip and letter case do not matter.
                            var normalizedName = zipEntry.Name.ToLower();
                            var isBaseCultureResource = normalizedName == basePathResource;

                            if (!isBaseCultureResource && normalizedName != customPathResource) continue;

                            using (var entryStream = zipEntry.Open()) using (var reader = new System.IO.StreamReader(entryStream, Encoding.UTF8))
                            {
                                var json = reader.ReadToEnd();

                                // Each file's JSON goes under its culture key in the innermost
                                // object, for example content.app.home.fr.
                                container[isBaseCultureResource ? baseCulture : culture] = JToken.Parse(json);
                            }

                            if (--tocheck == 0) break;
                        }
                    }
                }
            }
            else
            {
                // The single document must already hold the same dotted structure.
                content = SourceAssembly.GetEmbededJson(EmbeddedLocalResource);
            }

            var baseResource = content.SelectToken(basePath) as JObject;

            // A missing or non-object base becomes an empty object, so the result is never null.
            if (baseResource is null) baseResource = new JObject();
            if (basePath == cusPath) return baseResource;

            var localeResource = content.SelectToken(cusPath) as JObject;

            // Merges in place over the English object, so keys absent from the culture keep their
            // English text.
            if (!(localeResource is null)) baseResource.Merge(localeResource);

            return baseResource;
        }

        #endregion

        #region Dispose Implementation

        public void Dispose()
        {
            // Runs the cache's Cleanup, which raises OnCacheCleanup and drops the tree.
            CacheProvider.Dispose();
        }

        #endregion
    }
}

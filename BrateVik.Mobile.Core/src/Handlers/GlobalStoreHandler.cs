/*
 * Declares the global-scope handlers for analytics, hardware, navigation and the key-value store.
 * Navigation holds one pending route and sends it to the page only after the page has reported it
 * is ready, using the JS request handler that came with that readiness call. The store supplies
 * the app default culture when none is saved, caches the culture for the session and applies every
 * saved culture to the app.
 */
using System;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Providers;
using Xamarin.Essentials;
using BrateVik.Mobile.Core.Models.Store;
using Newtonsoft.Json.Linq;
using static System.DateTime;

namespace BrateVik.Mobile.Core.Handlers
{
    [Handler("analytics", "global")]
    public class GlobalFirebaseEventHandler : FirebaseEventHandler
    {
        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => "global";
    }

    [Handler("hardware", "global")]
    public class GlobalHardwareHandler : HardwareHandler
    {
        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => "global";
    }

    [Handler("navigation", "global")]
    public class GlobalNavigationHandler : Handler, INavigationHandler
    {
        /// <summary>
        /// Replaced on each navigation-ready call. If it is null, DoNavigate skips the dispatch but
        /// still clears the pending route.
        /// </summary>
        private IJsRequestHandler currentJsRequestHandler;

        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => "global";

        private bool IsNavigationReady
        {
            get => isNavigationReady;
            // Setting true flushes a queued route, so a route requested before the page was ready
            // is sent as soon as readiness arrives.
            set
            {
                isNavigationReady = value;
                //when navigation ready, process pending navigation if any
                if (isNavigationReady && PendingNavigationUrl.IsNotEmpty()) DoNavigate();
            }
        }

        private string PendingNavigationUrl { get; set; }
        private bool PendingNavigationUrlIsInternal { get; set; }

        public virtual async Task<JToken> NavigateToRoute(string route, bool isInternalTraffic = false)
        {
            // Only the latest route is kept, so a second call made before readiness overwrites the
            // first. FixUrl returns null for an unparsable route, which leaves nothing to send.
            PendingNavigationUrl = FixUrl(route);
            PendingNavigationUrlIsInternal = isInternalTraffic;
            if (IsNavigationReady) DoNavigate();
            return await Task.FromResult(true);
        }


        [HandlerMethod("navigation-ready")]
        public virtual async Task<JToken> NavigationReady(bool isNavigationReady, IJsRequestHandler jsRequestHandler)
        {
            this.currentJsRequestHandler = jsRequestHandler;
            IsNavigationReady = isNavigationReady;
            return await Task.FromResult(true);
        }

        private bool isNavigationReady = false;

        private void DoNavigate()
        {
            if (PendingNavigationUrl.IsEmpty()) return;
            this.currentJsRequestHandler?
                .DispatchJsMessage("native.host.ui." + Scope + ".navigate", new
                {
                    route = PendingNavigationUrl,
                    isInternalTraffic = PendingNavigationUrlIsInternal
                });
            // Clearing the route stops a later readiness signal from sending it a second time.
            PendingNavigationUrl = null;
        }

        /// <summary>
        /// Removes host, query and fragment and removes leading forward slash
        /// </summary>
        private string FixUrl(string url)
        {
            var cleanedPath = url.Trim().TrimStart('/');
            //fix url without schema failing exception for Uri parse
            if (!cleanedPath.Contains("://")) cleanedPath = $"someschema://somedomain/{cleanedPath}";

            try
            {
                var uri = new Uri(cleanedPath, UriKind.Absolute);
                return uri.PathAndQuery;
            }
            catch
            {
                App.LogInfo("Url \"" + url + "\" is invalid. Can't navigate there.");
            }
            return null;
        }
    }

    [Handler("store", "global")]
    public class GlobalStoreHandler : StoreHandler
    {
        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => "global";

        public override StoreKeyValue StoreValueOrDefault(string key, StoreKeyValue item)
        {
            // A missing item becomes an empty item for the key. A value with non-empty text is
            // returned unchanged. Only "$culture" gets a fallback, which is the app default
            // culture.
            if (item == null) item = new StoreKeyValue { Key = key };
            if (item.Value != null && item.Value.ToString().IsNotEmpty()) return item;
            if (item.Key == "$culture") item.Value = App.DefaultCultureIso;
            return item;
        }

        public override void StoreValuesUpdated(StoreKeyValue[] items)
        {
            if (items is null) return;
            foreach (var item in items)
            {
                // Each saved culture is applied to the app at once. A null value sets the current
                // culture to null.
                if (item.Key == "$culture")
                {
                    App.CurrentCulture = item.Value?.ToString();
                }
            }
        }

        /// <summary>
        /// Only the culture is kept in the session cache, so repeated reads of it skip Preferences.
        /// </summary>
        public override string[] CacheableKeys { get; } = new string[]
        {
            "$culture"
        };
    }
}

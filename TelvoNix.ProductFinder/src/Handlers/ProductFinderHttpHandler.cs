/*
 * Handles product-finder HTTP calls. UI and locale requests are forwarded as GET with internal
 * routes bypassed. The troubleshooter/exists route uses a delegate passed to Configure, so
 * Configure must run before those requests for the delegate to apply.
 */
using System;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;

namespace TelvoNix.ProductFinder.Handlers
{
    [Handler(name: "http", scope: "product-finder")]
    public class ProductFinderHttpHandler : HttptHandler
    {
        public override string Scope => "product-finder";

        public override EmbeddedResourceProvider Providers => ProductFinderModule.Providers;

        public override Task<JToken?> UI(HttpRequestDataModel request)
        {
            return Send("get", request, bypassInternalRoutes: true);
        }

        public override Task<JToken?> Locale(HttpRequestDataModel request)
        {
            return Send("get", request, bypassInternalRoutes: true);
        }

        /// <summary>
        /// Static, so one delegate serves every handler instance; it stays null until Configure
        /// runs.
        /// </summary>
        private static Func<HttpRequestDataModel, Task<bool>>? CheckTroubleshooterItemExists = null;
        public static void Configure(Func<HttpRequestDataModel, Task<bool>> checkTroubleshooterItemExists)
        {
            CheckTroubleshooterItemExists = checkTroubleshooterItemExists;
        }

        [Route(endpoint: "troubleshooter/exists")]
        public async Task<JToken?> TroubleshooterItemExists(HttpRequestDataModel request)
        {
            // Without a configured check, the request goes out as a plain GET, just like UI and
            // Locale.
            if (CheckTroubleshooterItemExists == null)
            {
                return await Send("get", request, bypassInternalRoutes: true);
            }
            // The bool result converts implicitly to a JSON boolean token.
            return await CheckTroubleshooterItemExists(request);
        }
    }
}

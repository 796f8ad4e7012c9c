/*
 * Points the base HTTP handler at the txv-selection scope and the module's embedded resources, and
 * overrides only UI and Locale.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace TelvoNix.TXVSelection.Handlers
{
    [HandlerAttribute("http", "txv-selection")]
    public class TXVSelectionHttpHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers => TXVSelectionModule.Providers;

        public override string Scope => TXVSelectionModule.Scope;

        /// <summary>
        /// UI and Locale make the same call. Each sends the unchanged request as a "get" with
        /// bypassInternalRoutes set, so they differ only in which base entry point calls them.
        /// </summary>
        public override Task<JToken> UI(HttpRequestDataModel request)
        {
            return Send("get", request, bypassInternalRoutes: true);
        }

        public override Task<JToken> Locale(HttpRequestDataModel request)
        {
            return Send("get", request, bypassInternalRoutes: true);
        }
    }
}

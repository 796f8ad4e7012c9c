/*
 * Adapts HttptHandler to this module. It shares the module scope and resource provider, uses a
 * lazily built authorized HttpClient, and sends UI and Locale requests through Send as GET calls
 * with internal routes bypassed.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP.Factories;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelvoNix.PartnerPortal.Handlers
{
    [Handler("http", PartnerPortalModule.Scope)]
    public class PartnerPortalHttpHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers => PartnerPortalModule.Providers;

        public override string Scope => PartnerPortalModule.Scope;

        protected override HttpClient HttpClient => AuthorizedHttpClient.Value;

        /// <summary>
        /// AuthorizedHttpClientFactory.GetHttpClient runs on first access of HttpClient. After
        /// that, this handler instance reuses the same client.
        /// </summary>
        private Lazy<HttpClient> AuthorizedHttpClient = new Lazy<HttpClient>(AuthorizedHttpClientFactory.GetHttpClient);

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

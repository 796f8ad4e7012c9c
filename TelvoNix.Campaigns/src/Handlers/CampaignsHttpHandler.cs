/*
 * Registers the HTTP handler for the "campaigns" scope, supplying the module's resource provider
 * and a client from AuthorizedHttpClientFactory.
 */
using System;
using System.Net.Http;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP.Factories;

namespace TelvoNix.Campaigns.Handlers
{
    [Handler("http", "campaigns")]
    public class CampaignsHttpHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers { get { return CampaignsModule.Providers; } }

        public override string Scope { get { return "campaigns"; } }

        protected override HttpClient HttpClient { get { return AuthorizedHttpClient.Value; } }

        /// <summary>
        /// The factory runs at most once per handler instance, on first read of HttpClient.
        /// </summary>
        private Lazy<HttpClient> AuthorizedHttpClient = new Lazy<HttpClient>(AuthorizedHttpClientFactory.GetHttpClient);
    }
}

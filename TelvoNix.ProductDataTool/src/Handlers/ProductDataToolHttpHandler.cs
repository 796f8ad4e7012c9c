/*
 * Gives the base HTTP handler this module's scope, resources and a factory-made authorized
 * HttpClient.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP.Factories;
using System;
using System.Net.Http;

namespace TelvoNix.ProductDataTool.Handlers
{
    [Handler("http", ProductDataToolModule.Scope)]
    public class ProductDataToolHttpHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers => ProductDataToolModule.Providers;

        public override string Scope => ProductDataToolModule.Scope;

        protected override HttpClient HttpClient => AuthorizedHttpClient.Value;

        /// <summary>
        /// The factory builds the client on the first read of HttpClient, and that client is then
        /// reused; the field is per instance, so each handler object gets its own client.
        /// </summary>
        private Lazy<HttpClient> AuthorizedHttpClient = new Lazy<HttpClient>(AuthorizedHttpClientFactory.GetHttpClient);
    }
}

/*
 * Registers the ambassador "http" handler. It routes the base handler's requests through a client
 * from AuthorizedHttpClientFactory.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP.Factories;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelvoNix.Ambassador.Handlers
{
    [Handler("http", ModuleConstants.SCOPE)]
    public class AmbassadorHttpHandler : HttptHandler
    {
        HttpClient _authorizedHttpClient;
        /// <summary>
        /// The client is fetched from the factory on first access and reused for later requests on
        /// this instance.
        /// </summary>
        HttpClient AuthorizedHttpClient => _authorizedHttpClient ?? (_authorizedHttpClient = AuthorizedHttpClientFactory.GetHttpClient());
        protected override HttpClient HttpClient => (AuthorizedHttpClient);

        public override EmbeddedResourceProvider Providers => AmbassadorModule.Providers;
        public override string Scope => ModuleConstants.SCOPE;

        public override Task<JToken> UI(HttpRequestDataModel request)
        {
            var model =
                new
                {

                };
            // An anonymous object with no members serializes to {}, so UI completes immediately
            // with an empty JSON object for every request.
            return Task.FromResult(JToken.FromObject(model));
        }
    }
}

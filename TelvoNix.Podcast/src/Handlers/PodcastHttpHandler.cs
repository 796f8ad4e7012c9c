/*
 * Binds the shared HTTP handler to the podcast scope and PodcastModule's resources, and sends UI
 * and locale requests through the inherited Send.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TelvoNix.Podcast.Handlers
{
    [HandlerAttribute("http", ModuleConstants.SCOPE)]
    public class PodcastHttpHandler : HttptHandler
    {

        public override EmbeddedResourceProvider Providers { get { return PodcastModule.Providers; } }

        public override string Scope { get { return ModuleConstants.SCOPE; } }

        /// <summary>
        /// UI and Locale both issue a GET with the same Send arguments, differing only in the
        /// request model the caller passes.
        /// </summary>
        public override Task<JToken> UI(HttpRequestDataModel request) { return Send("get", request, true, default); }

        public override Task<JToken> Locale(HttpRequestDataModel request) { return Send("get", request, true, default); }

    }
}

/*
 * Registers the shared Firebase analytics handler as "analytics" in the podcast scope, supplying
 * only the scope and PodcastModule's embedded resources; all event behaviour is inherited.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;
using BrateVik.Mobile.Core;
using Autofac;
using BrateVik.Mobile.Core.Models;

namespace TelvoNix.Podcast.Handlers
{
    [HandlerAttribute("analytics", ModuleConstants.SCOPE)]
    public class PodcastFirebaseEventHandler : FirebaseEventHandler
    {

        public override string Scope { get { return ModuleConstants.SCOPE; } }

        public override EmbeddedResourceProvider Providers { get { return PodcastModule.Providers; } }

    }
}

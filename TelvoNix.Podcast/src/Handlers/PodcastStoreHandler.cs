/*
 * Registers the podcast store as "store" in the podcast scope; its "playback" key is the one
 * PodcastAudioPlayerHandler names as its playback store key.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.Podcast.Handlers
{
    [HandlerAttribute("store", ModuleConstants.SCOPE)]
    public class PodcastStoreHandler : StoreHandler
    {

        public override string[] JsonFileStorageKeys { get { return new[] { "playback" }; } }

        public override string Scope { get { return ModuleConstants.SCOPE; } }

        public override EmbeddedResourceProvider Providers { get { return PodcastModule.Providers; } }

    }
}

/*
 * Adapts the shared audio player to the podcast module, taking scope and embedded resources from
 * PodcastModule and keeping playback state in the module's own store.
 */
using Autofac;
using BrateVik.Mobile.AudioPlayer.Handlers;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;
using System.Net.Http;

namespace TelvoNix.Podcast.Handlers
{
    [HandlerAttribute("podcast-player", ModuleConstants.SCOPE)]
    public class PodcastAudioPlayerHandler : AudioPlayerHandler
    {

        public override string Scope { get { return ModuleConstants.SCOPE; } }

        public override EmbeddedResourceProvider Providers { get { return PodcastModule.Providers; } }

        /// <summary>
        /// Must match the "playback" key that PodcastStoreHandler lists in JsonFileStorageKeys,
        /// since both handlers refer to the same stored entry.
        /// </summary>
        protected override string PlaybackStoreKey { get { return "playback"; } }

        protected override IStoreHandler PlaybackStoreHandler { get { return App.GetRegisteredHandler<IStoreHandler>("store", Scope); } }

    }
}

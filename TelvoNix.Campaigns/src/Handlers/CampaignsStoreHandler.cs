/*
 * Registers a "campaigns" store handler built on StoreHandler, giving only the scope and the
 * module's shared resource provider.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using TelvoNix.Campaigns;

namespace TelvoNix.Campaigns.Handlers
{
    [Handler("store", "campaigns")]
    public class CampaignsStoreHandler : StoreHandler
    {
        public override string Scope => "campaigns";
        public override EmbeddedResourceProvider Providers { get { return CampaignsModule.Providers; } }
    }
}

/*
 * Registers a "campaigns" analytics handler that reuses FirebaseEventHandler, supplying only the
 * scope and the module's shared resource provider.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using TelvoNix.Campaigns;

namespace TelvoNix.Campaigns.Handlers
{
    [Handler("analytics", "campaigns")]
    public class CampaignsFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => "campaigns";

        public override EmbeddedResourceProvider Providers { get { return CampaignsModule.Providers; } }
    }
}

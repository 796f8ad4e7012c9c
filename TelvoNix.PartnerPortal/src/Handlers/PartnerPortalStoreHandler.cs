/*
 * Binds the base store handler to this module's scope and resource provider, and names dataOptions
 * as its only JSON file storage key.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.PartnerPortal.Handlers
{
    [Handler("store", PartnerPortalModule.Scope)]
    public class PartnerPortalStoreHandler : StoreHandler
    {
        public override string Scope => PartnerPortalModule.Scope;

        public override EmbeddedResourceProvider Providers => PartnerPortalModule.Providers;

        public override string[] JsonFileStorageKeys { get; } =
        [
            "dataOptions",
        ];
    }
}

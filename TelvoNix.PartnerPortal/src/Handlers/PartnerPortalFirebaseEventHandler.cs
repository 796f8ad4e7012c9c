/*
 * Binds the base Firebase event handler to this module by supplying the shared scope string and
 * embedded resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.PartnerPortal.Handlers
{
    [Handler("analytics", PartnerPortalModule.Scope)]
    public class PartnerPortalFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => PartnerPortalModule.Scope;

        public override EmbeddedResourceProvider Providers => PartnerPortalModule.Providers;
    }
}

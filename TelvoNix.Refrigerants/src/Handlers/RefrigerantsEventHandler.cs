/*
 * Analytics handler for the refrigerants scope; the Firebase base class does the work with this
 * module's scope and resources.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.Refrigerants.Handlers
{
    [Handler("analytics", "refrigerants")]
    public class RefrigerantsEventHandler : FirebaseEventHandler
    {
        public override string Scope => RefrigerantsModule.Scope;
        public override EmbeddedResourceProvider Providers => RefrigerantsModule.Providers;
    }
}

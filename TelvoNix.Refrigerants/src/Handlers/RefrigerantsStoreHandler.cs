/*
 * Store handler for the refrigerants scope; the base StoreHandler does the work using this
 * module's scope and resources.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.Refrigerants.Handlers
{
    [Handler("store", "refrigerants")]
    public class RefrigerantsStoreHandler : StoreHandler
    {
        public override string Scope => RefrigerantsModule.Scope;
        public override EmbeddedResourceProvider Providers => RefrigerantsModule.Providers;
    }
}

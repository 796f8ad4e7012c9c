/*
 * Registers a "store" handler for the ambassador scope. It inherits all storage behavior from
 * StoreHandler and supplies only this module's scope and shared resource provider.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.Ambassador.Handlers
{
    [Handler("store", ModuleConstants.SCOPE)]
    public class AmbassadorStoreHandler : StoreHandler
    {
        public override string Scope => ModuleConstants.SCOPE;

        public override EmbeddedResourceProvider Providers => AmbassadorModule.Providers;
    }
}

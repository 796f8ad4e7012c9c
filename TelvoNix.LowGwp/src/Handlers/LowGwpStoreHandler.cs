/*
 * Registers a store handler for the low-gwp scope, reusing the base StoreHandler with this
 * module's shared embedded resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.LowGwp.Handlers
{
    [Handler("store", ModuleConstants.SCOPE)]
    public class LowGwpStoreHandler : StoreHandler
    {
        public override string Scope => ModuleConstants.SCOPE;
        public override EmbeddedResourceProvider Providers => LowGwpModule.Providers;
    }
}

/*
 * Binds the base store handler to the txv-selection scope and the module's embedded resource
 * provider, which it shares with the other handlers.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.TXVSelection.Handlers
{
    [HandlerAttribute("store", "txv-selection")]
    public class TXVSelectionStoreHandler : StoreHandler
    {
        public override string Scope => TXVSelectionModule.Scope;

        public override EmbeddedResourceProvider Providers => TXVSelectionModule.Providers;
    }
}

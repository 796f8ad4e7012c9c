/*
 * Registers the fd-selection store handler, leaving storage behaviour to StoreHandler and only
 * supplying this module's scope and shared provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.FDSelection.Handlers;

[Handler("store", "fd-selection")]
public class FDSelectionStoreHandler : StoreHandler
{
    public override string Scope => FDSelectionModule.Scope;
    public override EmbeddedResourceProvider Providers => FDSelectionModule.Providers;
}

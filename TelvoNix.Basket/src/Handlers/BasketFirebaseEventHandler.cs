/*
 * Analytics handler for the basket scope, reusing the module's scope string and shared resource
 * provider.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.Basket.Handlers;

[HandlerAttribute("analytics", BasketModule.Scope)]
public class BasketFirebaseEventHandler : FirebaseEventHandler
{
    public override string Scope => BasketModule.Scope;

    public override EmbeddedResourceProvider Providers => BasketModule.Providers;
}

/*
 * Declares the analytics Firebase event handler for the product-finder scope, taking its resources
 * from the module's shared embedded provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.ProductFinder.Handlers
{
    [Handler(name: "analytics", scope: "product-finder")]
    public class ProductFinderFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => "product-finder";
        public override EmbeddedResourceProvider Providers => ProductFinderModule.Providers;
    }
}

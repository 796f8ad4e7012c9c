/*
 * Declares the store handler for the product-finder scope, backed by the module's shared embedded
 * resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.ProductFinder.Handlers
{
    [Handler(name: "store", scope: "product-finder")]
    public class ProductFinderStoreHandler : StoreHandler
    {
        public override string Scope => "product-finder";
        public override EmbeddedResourceProvider Providers => ProductFinderModule.Providers;
    }
}

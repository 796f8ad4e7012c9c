/*
 * Ties the base Firebase event handler to this module by returning the module's scope and shared
 * resource provider, under the "analytics" attribute name.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.ProductDataTool.Handlers
{
    [Handler("analytics", ProductDataToolModule.Scope)]
    public class ProductDataToolFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => ProductDataToolModule.Scope;

        public override EmbeddedResourceProvider Providers => ProductDataToolModule.Providers;
    }
}

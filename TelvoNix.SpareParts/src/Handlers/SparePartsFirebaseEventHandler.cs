/*
 * Registers the analytics handler under the spare-parts scope and reuses FirebaseEventHandler,
 * supplying only this module's scope and embedded resources.
 */
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.Core.Handlers;

namespace TelvoNix.SpareParts.Handlers
{
    [Handler("analytics", SparePartsModule.Scope)]
    public class SparePartsFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => ModuleConstants.SCOPE;

        public override EmbeddedResourceProvider Providers => SparePartsModule.Providers;
    }
}

/*
 * Gives the base FirebaseEventHandler the sv-selection scope and this module's shared embedded
 * resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.SVSelection.Handlers
{
    [Handler("analytics", "sv-selection")]
    public class SVSelectionFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => "sv-selection";
        public override EmbeddedResourceProvider Providers => SVSelectionModule.Providers;
    }
}

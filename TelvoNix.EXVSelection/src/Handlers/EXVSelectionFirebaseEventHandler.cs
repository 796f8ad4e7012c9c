/*
 * Registers the Firebase analytics handler for exv-selection, taking its scope and embedded
 * resources from the shared module members.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.EXVSelection.Handlers
{
    [Handler("analytics", "exv-selection")]
    public class EXVSelectionFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => EXVSelectionModule.Scope;
        public override EmbeddedResourceProvider Providers => EXVSelectionModule.Providers;
    }
}

/*
 * Registers the analytics handler for fd-selection, reusing the base Firebase handler with this
 * module's scope and shared resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.FDSelection.Handlers;

[Handler("analytics", "fd-selection")]
public class FDSelectionFirebaseEventHandler : FirebaseEventHandler
{
    public override string Scope => FDSelectionModule.Scope;
    public override EmbeddedResourceProvider Providers => FDSelectionModule.Providers;
}

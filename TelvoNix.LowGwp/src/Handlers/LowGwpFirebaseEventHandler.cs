/*
 * Registers a Firebase event handler under the "analytics" name for the low-gwp scope, using this
 * module's shared embedded resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.LowGwp.Handlers
{
    [Handler("analytics", ModuleConstants.SCOPE)]
    public class LowGwpFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => ModuleConstants.SCOPE;
        public override EmbeddedResourceProvider Providers => LowGwpModule.Providers;
    }
}

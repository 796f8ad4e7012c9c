/*
 * Registers an "analytics" handler for the ambassador scope. It inherits all Firebase event
 * handling and supplies only this module's scope and shared provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.Ambassador.Handlers
{
    [Handler("analytics", ModuleConstants.SCOPE)]
    public class AmbassadorFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => ModuleConstants.SCOPE;

        public override EmbeddedResourceProvider Providers => AmbassadorModule.Providers;
    }
}

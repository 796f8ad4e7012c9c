/*
 * Registers the analytics handler for the magnetic-tool scope and binds the shared Firebase event
 * handling to this module's embedded resources.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.MagneticTool.Handlers;

[Handler("analytics", ModuleConstants.SCOPE)]
public class MagneticToolFirebaseEventHandler : FirebaseEventHandler
{
    public override string Scope => ModuleConstants.SCOPE;
    public override EmbeddedResourceProvider Providers => MagneticToolModule.Providers;
}

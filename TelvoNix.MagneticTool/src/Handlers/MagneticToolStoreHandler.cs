/*
 * Registers the store handler for this module's scope; the hardware handler resolves it to keep
 * preferences.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace TelvoNix.MagneticTool.Handlers;

[Handler("store", ModuleConstants.SCOPE)]
public class MagneticToolStoreHandler : StoreHandler
{
    public override string Scope => ModuleConstants.SCOPE;
    public override EmbeddedResourceProvider Providers => MagneticToolModule.Providers;
}

/*
 * Serves two HTTP routes, each on GET or POST, for exporting older test photos. Both resolve the
 * export service from the module container and reply false when it is not registered.
 */
using Autofac;
using BrateVik.Core.Extensions;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Providers;
using TelvoNix.MagneticTool.Legacy;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json.Linq;

namespace TelvoNix.MagneticTool.Handlers;

[Handler("http", ModuleConstants.SCOPE)]
public class MagneticToolHttpHandler : HttptHandler
{
    public override EmbeddedResourceProvider Providers => MagneticToolModule.Providers;
    public override string Scope => ModuleConstants.SCOPE;

    /// <summary>
    /// Returns the service's availability flag.
    /// </summary>
    [Route("legacy-tests/is-available", new[] { "get", "post" })]
    public Task<JToken> IsLegacyTestsAvailable()
    {
        if (TryGetLegacyTestPhotosExportService(out var legacyTestPhotosExportService) == false)
        {
            return Task.FromResult<JToken>(JToken.FromObject(false));
        }


        return Task.FromResult(JToken.FromObject(legacyTestPhotosExportService.IsLegacyPhotosAvailable()));
    }

    [Route("legacy-tests/export", new[] { "get", "post" })]
    public async Task<JToken> DownloadLegacyTests()
    {
        if (TryGetLegacyTestPhotosExportService(out var legacyTestPhotosExportService) == false)
        {
            return false;
        }

        var zipFilePath = legacyTestPhotosExportService.GetLegacyPhotosFilePath();

        App.Host.UIService.ShareFile("Test Photos", zipFilePath, new Rect());

        return true;
    }

    private static bool TryGetLegacyTestPhotosExportService(out ILegacyTestPhotosExportService legacyTestPhotosExportService)
    {
        return MagneticToolModule.Container.TryResolve(out legacyTestPhotosExportService);
    }
}

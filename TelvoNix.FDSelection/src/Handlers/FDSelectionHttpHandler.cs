/*
 * Registers the fd-selection HTTP handler. It supplies the module scope and the shared resource
 * provider. UI and locale requests both go to the base Send as GET calls, with the request passed
 * unchanged and the same true flag.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace TelvoNix.FDSelection.Handlers;

[Handler("http", "fd-selection")]
public class FDSelectionHttpHandler : HttptHandler
{
    public override EmbeddedResourceProvider Providers => FDSelectionModule.Providers;
    public override string Scope => FDSelectionModule.Scope;

    public override Task<JToken> UI(HttpRequestDataModel request)
    {
        return Send("get", request, true);
    }

    public override Task<JToken> Locale(HttpRequestDataModel request)
    {
        return Send("get", request, true);
    }


}

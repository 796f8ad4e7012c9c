/*
 * Serves HTTP requests in the sv-selection scope, using the module-wide resource provider. The UI
 * and Locale requests both go to the base Send with the "get" verb and the flag set to true.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.Core.Models;

namespace TelvoNix.SVSelection.Handlers
{
    [Handler("http", "sv-selection")]
    public class SVSelectionHttpHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers => SVSelectionModule.Providers;
        public override string Scope => "sv-selection";

        public override Task<JToken> UI(HttpRequestDataModel request) 
            => Send("get", request, true);

        public override Task<JToken> Locale(HttpRequestDataModel request) 
            => Send("get", request, true);
    }
}

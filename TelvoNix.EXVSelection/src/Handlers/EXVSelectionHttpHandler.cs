using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace TelvoNix.EXVSelection.Handlers
{
    [Handler("http", "exv-selection")]
    public class EXVSelectionHttpHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers => EXVSelectionModule.Providers;
        public override string Scope => EXVSelectionModule.Scope;
        /// <summary>
        /// Layouts and translations are both fetched with GET and bypassInternalRoutes set to true,
        /// and each returns the same Send task unchanged.
        /// </summary>
        public override Task<JToken> UI(HttpRequestDataModel request)
        {
            return Send("get", request, bypassInternalRoutes: true);
        }
        public override Task<JToken> Locale(HttpRequestDataModel request)
        {
            return Send("get", request, bypassInternalRoutes: true);
        }
    }


}

/*
 * Serves HTTP routes for the global scope. The UI result from the base handler is returned as a
 * JSON object. Region info first tries the remote request with a ten-second limit. If that fails
 * it builds the answer from the device country code, and if that also fails, from the current
 * system region.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Handlers
{
    [Handler("http", "global")]
    public class GlobalHttptHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => "global";

        public override async Task<JToken> UI(HttpRequestDataModel request)
        {
            return JObject.FromObject(await base.UI(request) as JObject);
        }

        [BrateVik.Mobile.Core.Handlers.Http.Route("region-info", "get", "post")]
        public async Task<JToken> GetRegionInfo(HttpRequestDataModel request)
        {
            try
            {
                // Any exception from the send, including one raised when this ten-second timeout
                // fires, falls through to the local fallbacks below.
                using var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                return await Send("get", request, true, null, cancellationTokenSource.Token);
            }
            catch
            {
                try
                {
                    // RegionInfo throws for an empty or unknown country code, which moves on to
                    // the system region. The isImperial flag is the negation of IsMetric.
                    var regionInfo = new RegionInfo(App.Host.DeviceCountryIso);
                    return JToken.FromObject(new
                    {
                        code = regionInfo.TwoLetterISORegionName,
                        name = regionInfo.Name,
                        isImperial = !regionInfo.IsMetric
                    });
                }
                catch
                {
                    // The null-conditional accesses keep this last fallback from throwing.
                    // isImperial is true only when a region exists and reports non-metric.
                    var regionInfo = RegionInfo.CurrentRegion;
                    return JToken.FromObject(new
                    {
                        code = regionInfo?.TwoLetterISORegionName,
                        name = regionInfo?.Name,
                        isImperial = regionInfo?.IsMetric == false
                    });
                }
            }
        }
    }
}

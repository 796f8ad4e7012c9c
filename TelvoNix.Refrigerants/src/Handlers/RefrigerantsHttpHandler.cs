/*
 * Serves refrigerant pressure and temperature lookups. Each route takes a refrigerant id from the
 * query string and a query object from the request data, passes both to a shared provider, and
 * returns the result as JSON wrapped in an already completed task, since the work is synchronous.
 */
using Autofac;
using BrateVik.Core.Refrigerants;
using BrateVik.Core.Refrigerants.Models;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Extensions;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace TelvoNix.Refrigerants.Handlers
{
    [Handler("http", "refrigerants")]
    public class RefrigerantsHttpHandler : HttptHandler
    {
        /// <summary>
        /// Lazy puts off resolving until the first request, so the app container must be built by
        /// then; the provider is registered as a single instance, so every request uses the same
        /// one.
        /// </summary>
        private readonly Lazy<IDCSRefrigerantsProvider> refrigerantsProvider = new(() => App.Container.Resolve<IDCSRefrigerantsProvider>());

        public override string Scope => RefrigerantsModule.Scope;
        public override EmbeddedResourceProvider Providers => RefrigerantsModule.Providers;

        /// <summary>
        /// GET and POST both map here, and either way the query is read from the request Data.
        /// </summary>
        [Route("pressure", "get", "post")]
        public Task<JToken> GetPressure(HttpRequestDataModel request)
        {
            var refId = request.QueryParams.GetOrDefault("refId");
            var query = request.Data.ToObject<PressureQuery>();
            var res = refrigerantsProvider.Value.GetPressure(refId, query);
            var jsonRes = JToken.FromObject(res);
            return Task.FromResult(jsonRes);
        }

        [Route("temperature", "get", "post")]
        public Task<JToken> GetTemperature(HttpRequestDataModel request)
        {
            var refId = request.QueryParams.GetOrDefault("refId");
            var query = request.Data.ToObject<TemperatureQuery>();
            var res = refrigerantsProvider.Value.GetTemperature(refId, query);
            var jsonRes = JToken.FromObject(res);
            return Task.FromResult(jsonRes);
        }
    }
}

using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Models;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Handlers.Http
{
    /// <summary>
    /// A [Route] method of an HTTP handler, answered locally for its path and methods.
    /// </summary>
    public class Route
    {
        public Route(RouteAttribute attribute, HttptHandler httpHandler)
        {
            Attribute = attribute;
            Path = httpHandler.ToRelativePath(attribute.Endpoint);
        }

        public RouteAttribute Attribute { get; }

        /// <summary>The path the route answers, e.g. "/api/refrigerants/pressure".</summary>
        public string Path { get; }

        public MethodInfo Handler { get; set; }

        public bool Matches(string path, HttpMethod method)
            => string.Equals(Path.TrimEnd('/'), path?.TrimEnd('/'), StringComparison.OrdinalIgnoreCase) && Attribute.Methods.Contains(method);

        /// <summary>
        /// Fills the parameters by type, as Handler.Respond does: the request, the cancellation
        /// token and the JS request handler.
        /// </summary>
        public async Task<JToken> Invoke(HttptHandler handler, HttpRequestDataModel request, CancellationToken cancellationToken = default, IJsRequestHandler jsRequestHandler = null)
        {
            var args = Handler.GetParameters().Select(param =>
            {
                var argType = param.ParameterType;
                if (argType == typeof(IJsRequestHandler)) return jsRequestHandler;
                if (argType == typeof(CancellationToken)) return cancellationToken;
                if (argType == typeof(HttpRequestDataModel)) return request;
                return request?.Data?.ToObject(argType);
            }).ToArray();

            return await (Task<JToken>)Handler.Invoke(handler, args);
        }
    }
}

using Autofac;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;

namespace BrateVik.Mobile.Core.Handlers
{
    /// <summary>
    /// Base for handlers that answer a request from their own [Route] methods when the URL is on
    /// ApiHost and matches, and otherwise forward it over HTTP to the web API.
    /// </summary>
    public abstract class HttptHandler : Handler, IHttpHandler, IHandler
    {
        private HttpClient _client;
        /// <summary>
        /// Created lazily on first use and then reused for every forwarded request of this handler;
        /// subclasses may override to supply their own client.
        /// </summary>
        protected virtual HttpClient HttpClient => _client ?? (_client = new HttpClient());

        /// <summary>
        /// Provides routes for local/internal requests
        /// </summary>
        public RouteCollection Routes { get; set; }


        /// <summary>
        /// Application's Web Api Host.
        /// Local offline http handlers can return an empty string.
        /// </summary>
        public virtual string ApiHost => App.Config.BrateVikApiHost;

        /// <summary>
        /// An endpoint common to all handlers requests.
        /// For example: "api". It is used to build your endpoint base url.
        /// </summary>
        public virtual string ApiRoot => "api";

        /// <summary>
        /// An endpoint scope specific to the handlre.
        /// It is typically the same as the handler scope.
        /// For example: "ui". It is used to build your endpoint base url.
        /// </summary>
        public virtual string ApiScope => Scope;

        /// <summary>
        /// Combines the distinct <see cref="HttptHandler.ApiRoot"/>, <see cref="HttptHandler.ApiScope"/> and a given's endpoint fragments.
        /// </summary>
        public virtual string[] RelativePathFragments(string endpoint)
            => new[] { ApiRoot, ApiScope, endpoint }.Select(x => x?.Trim().Trim('/')).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();

        /// <summary>
        /// Combines the distinct <see cref="HttptHandler.ApiHost"/>, <see cref="HttptHandler.ApiRoot"/>, <see cref="HttptHandler.ApiScope"/> and a given's endpoint fragments.
        /// </summary>
        public virtual string[] FullyQualifiedUrlFragments(string endpoint)
            => new[] { ApiHost, ApiRoot, ApiScope, endpoint }.Select(x => x?.Trim().Trim('/')).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();

        /// <summary>
        /// Creates a relative path for a given endpoint based on the current handler definition.
        /// </summary>
        /// <example>
        /// Stated that
        /// - a given endpoint is "machines"
        /// - the current http handler has the following properties
        ///   - ApiHost => "https://api.host.example/"
        ///   - ApiRoot => "api"
        ///   - Scope => "user"
        ///   
        /// The following value will be returned:
        /// /api/user/machines
        /// </example>
        public virtual string ToRelativePath(string endpoint)
            => "/" + string.Join("/", RelativePathFragments(endpoint));

        /// <summary>
        /// Creates a fully qualified url string for a given endpoint based on the current handler definition.
        /// </summary>
        /// <example>
        /// Stated that
        /// - a given endpoint is "machines"
        /// - the current http handler has the following properties
        ///   - ApiHost => "https://api.host.example/"
        ///   - ApiRoot => "api"
        ///   - Scope => "user"
        ///   
        /// The following value will be returned:
        /// https://api.host.example/api/user/machines
        /// </example>
        public virtual string ToFullyQualifiedUrl(string endpoint)
            => string.Join("/", FullyQualifiedUrlFragments(endpoint));



        /// <summary>
        /// Routes are collected by reflection over the runtime type, so [Route] methods declared in
        /// subclasses are included.
        /// </summary>
        public HttptHandler()
        {
            Routes = GetRouteCollection(this);
        }


        [HandlerMethod("get")]
        public virtual async Task<JToken> Get(HttpRequestDataModel request, System.Threading.CancellationToken cancellationToken = default, IJsRequestHandler jsRequestHandler = null)
            => await Send("get", request, cancellationToken: cancellationToken, jsRequestHandler: jsRequestHandler);

        [HandlerMethod("post")]
        public virtual async Task<JToken> Post(HttpRequestDataModel request, System.Threading.CancellationToken cancellationToken = default, IJsRequestHandler jsRequestHandler = null)
            => await Send("post", request, cancellationToken: cancellationToken, jsRequestHandler: jsRequestHandler);

        /// <summary>
        /// Returns true only for an absolute http/https endpoint; a relative endpoint returns false
        /// and the caller prefixes it with the handler's host, root and scope.
        /// </summary>
        public virtual bool ValidateEndpoint(string endpoint)
        {
            var comparer = StringComparison.OrdinalIgnoreCase;
            // Rejected because a "//host/path" endpoint would otherwise be treated as relative and
            // joined onto ApiHost as a path fragment.
            if (endpoint.StartsWith("//", comparer))
            {
                throw new HandlerException("Protocol-relative URLs are not allowed. Please define endpoint's protocol to 'http' or 'https'");
            }
            var isFullyQualified = endpoint.StartsWith("http://", comparer) || endpoint.StartsWith("https://", comparer);
            // The endpoint must start with ApiHost and have the same scheme, host and port.
            if (isFullyQualified && !IsOnApiHost(endpoint))
            {
                throw new HandlerException("Requests to specified hostname are not allowed.");
            }
            return isFullyQualified;
        }

        private bool IsOnApiHost(string endpoint)
        {
            return endpoint.StartsWith(ApiHost, StringComparison.OrdinalIgnoreCase)
                && Uri.TryCreate(endpoint, UriKind.Absolute, out var target)
                && Uri.TryCreate(ApiHost, UriKind.Absolute, out var api)
                && Uri.Compare(target, api, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }


        #region Locale Api

        /// <summary>
        /// Gets the locale's data based on type.
        /// </summary>
        /// <param name="request"><see cref="HttpRequestDataModel"/> data containing request info.</param>
        [Route("locale", "get", "post")]
        public virtual async Task<JToken> Locale(HttpRequestDataModel request)
        {
            // The culture must be set before reading Locale, since Locale returns data for the
            // current culture.
            Providers.Locale.SetCulture(request.GetCulture());
            return await Task.FromResult(Providers.Locale.Locale);
        }

        /// <summary>
        /// Gets the ui's data of the current apps version.
        /// If scope is not equal to the applcation's scope, the ui of the specified scope is returned.
        /// </summary>
        /// <param name="request"><see cref="HttpRequestDataModel"/> data containing request info.</param>
        [Route("ui", "get", "post")]
        public virtual async Task<JToken> UI(HttpRequestDataModel request)
        {
            var uiData = Providers.UI.Cache;
            await Task.CompletedTask;

            // Only the handler owning the application scope adds device, build and config details;
            // other scopes return the cached UI data as it is.
            if (Scope != App.Config.AppScope)
            {
                return uiData;
            }

            var supportedModules = ExcludedUnsupoortedModules(uiData["modules"]);

            var buildstring = Xamarin.Essentials.AppInfo.BuildString;
            var versionString = Xamarin.Essentials.AppInfo.VersionString;
            var packageId = Xamarin.Essentials.AppInfo.PackageName;
            var platformString = Xamarin.Essentials.DeviceInfo.Platform.ToString();
            var devicetype = Xamarin.Essentials.DeviceInfo.DeviceType.ToString();
            var osVersion = Xamarin.Essentials.DeviceInfo.VersionString;
            var appConfig = JToken.FromObject(App.Config, App.CamelCaseJsonSerializer);

            var activityToken = await App.Container.Resolve<Providers.IActivityTokenProvider>().GetActivityToken();
            var additiveData = new
            {
                modules = supportedModules,
                build = buildstring,
                version = versionString,
                packageId = packageId,
                os = platformString,
                deviceType = devicetype,
                osVersion = osVersion,
                appConfig = appConfig,
                activityToken = activityToken
            };

            // Merging into a new object leaves the cached uiData unchanged; with Replace, the
            // filtered "modules" array replaces the cached one instead of being merged into it
            // element by element.
            var merged = new JObject();
            merged.Merge(uiData);
            merged.Merge(JToken.FromObject(additiveData), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });

            return merged;
        }

        [Route("modules", "get", "post")]
        public async Task<JToken> Modules(HttpRequestDataModel request)
        {
            // Internal routes are bypassed here because this route handles "modules" itself, and a
            // local match would call this method again in a loop.
            var modules = await Send("GET", request, true);
            return ExcludedUnsupoortedModules(modules);
        }


        /// <summary>
        /// Gets the app's on boarding resources info.
        /// In order to correctly use the request method, 
        /// it must have a url param to specify the onboarding page id.. eg. user-agreement-v2, startup-page-v3...
        /// By default all pages are saved with the corresponding culture info. If no vallue is correspondly found, the default culture resource will be provided. It can be customize at <see cref="Handler.SetCulture(System.Globalization.CultureInfo)"/>.
        /// </summary>
        [Route("on-boarding", "get", "post")]
        public virtual async Task<JToken> OnBoarding(HttpRequestDataModel request)
        {
            var appConfig = App.Config;
            using (var provider = new BrateVik.Mobile.Core.Providers.LocaleProvider(appConfig.OnBoardingResourcesSource ?? appConfig.AppProviders.Assembly, "resources.onboarding.zip"))
            {
                string onBoardingPageId;
                // When "id" is missing, onBoardingPageId stays null and is passed on as null.
                request.QueryParams.TryGetValue("id", out onBoardingPageId);
                provider.SetCultureAndPath(request.GetCulture(), onBoardingPageId);
                return provider.Locale;
            }
        }


        [Route("get-endpoint-url", "get")]
        public virtual async Task<JToken> GetEndpointUrl(HttpRequestDataModel request)
        {
            var urlEndpoint = string.Empty;
            var queryParams = request?.QueryParams;

            // "endpoint" is taken out so that it does not reappear as a query parameter of the
            // built URL.
            if (queryParams != null && queryParams.TryGetValue("endpoint", out urlEndpoint))
            {
                queryParams.Remove("endpoint");
            }
            var urlBiulder = GetUrlBuilder(new HttpRequestDataModel
            {
                Endpoint = urlEndpoint,
                QueryParams = queryParams
            });

            return JObject.FromObject(new
            {
                url = urlBiulder.Uri.ToString()
            });
        }
        #endregion




        public UriBuilder GetUrlBuilder(HttpRequestDataModel request)
        {
            return GetUrlBuilder(request, out var query);
        }

        /// <summary>
        /// Existing query parameters in the endpoint are kept; a key in request.QueryParams
        /// overwrites one of the same name. For example, "items?a=1" with {a:2, b:3} becomes
        /// "?a=2&amp;b=3".
        /// </summary>
        public UriBuilder GetUrlBuilder(HttpRequestDataModel request, out NameValueCollection query)
        {
            var endpoint = request.Endpoint;
            if (!ValidateEndpoint(endpoint))
            {
                endpoint = ToFullyQualifiedUrl(endpoint);
            }

            var uriBuilder = new UriBuilder(endpoint);

            // Append query params
            query = HttpUtility.ParseQueryString(uriBuilder.Query);
            if (request.QueryParams?.Count > 0)
            {
                foreach (var param in request.QueryParams)
                {
                    query[param.Key] = param.Value;
                }
            }
            uriBuilder.Query = query.ToString();

            return uriBuilder;
        }

        /// <summary>
        /// Any failure other than cancellation is wrapped in a RouteHandlerException carrying the
        /// status, response data and request config; cancellation is rethrown unchanged.
        /// </summary>
        public virtual async Task<JToken> Send(
            string method,
            HttpRequestDataModel request,
            bool bypassInternalRoutes = false,
            HttpClient customHttpClient = null,
            System.Threading.CancellationToken cancellationToken = default,
            IJsRequestHandler jsRequestHandler = null)
        {

            var builder = GetUrlBuilder(request, out var query);
            HttpMethod httpMethod = null;

            // Only "post" maps to POST; every other method string, null included, is sent as GET.
            if (method?.Trim().ToLower() == "post")
            {
                httpMethod = HttpMethod.Post;
            }
            else
            {
                httpMethod = HttpMethod.Get;
            }

            HttpStatusCode status = HttpStatusCode.OK;
            JToken data = JValue.CreateNull();

            try
            {
                // Resolve internally
                Route route;
                // A local route is tried only when the final URL lies under ApiHost, so fully
                // qualified URLs to the same host are also resolved locally.
                if (!bypassInternalRoutes
                    && builder.Uri.AbsoluteUri.StartsWith(ApiHost, StringComparison.OrdinalIgnoreCase)
                    && Routes.TryGetRoute(builder.Path, httpMethod, out route))
                {

                    try
                    {
                        App.DebugOutput(() => $"HTTP: Internal Route: {Scope} - {method}: {builder}");
                        var queryParmas = new Dictionary<string, string>(StringComparer.InvariantCulture);
                        if (request.QueryParams != null)
                        {
                            foreach (var keyval in request.QueryParams)
                            {
                                queryParmas.Add(keyval.Key, keyval.Value);
                            }
                        }
                        // Keys parsed from the URL override request.QueryParams, so the route
                        // receives exactly the parameters present in the built URL.
                        foreach (var key in query.AllKeys)
                        {
                            queryParmas[key] = query[key];
                        }
                        request.QueryParams = queryParmas;

                        var invokeResult = await route.Invoke(this, request, cancellationToken, jsRequestHandler);
                        return invokeResult;
                    }
                    catch (RouteHandlerException routeException)
                    {
                        status = routeException.StatueCode;
                        if (routeException.Data != null)
                        {
                            data = JToken.FromObject(routeException.Data);
                        }
                        // The status and data are recorded before rethrowing so the outer catch
                        // can copy them into its error model.
                        throw routeException;
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        status = HttpStatusCode.InternalServerError;
                        throw new Exception($"An error occurred in route handler '{route.Handler.Name}'  '{ex.Message}'", ex);
                    }
                }
                else
                {
                    // The offline check happens only here, so local routes keep working while the
                    // device is offline.
                    if (App.Host.IsOffline)
                    {
                        status = HttpStatusCode.RequestTimeout;
                        throw new Foundation.DeviceIsOfflineException();
                    }

                    App.DebugOutput(() => $"Http: External Route: {Scope} - {method}: {builder}");
                    // Call externally
                    var content = request.Data != null && request.Data.Type != JTokenType.Null && httpMethod != HttpMethod.Get ? new StringContent(request.Data.ToString(), System.Text.Encoding.UTF8, "application/json") : null;
                    var httpRequest = new HttpRequestMessage(httpMethod, builder.Uri)
                    {
                        Content = content
                    };

                    var httpResponse = await (customHttpClient ?? HttpClient).SendAsync(httpRequest, cancellationToken);
                    var responseContent = await httpResponse.Content.ReadAsStringAsync();
                    status = httpResponse.StatusCode;

                    // An empty body leaves data as JSON null; a non-empty body that is not JSON
                    // makes JToken.Parse throw, and that error is wrapped by the outer catch.
                    if (StringExtension.IsNotEmpty(responseContent))
                    {
                        data = JToken.Parse(responseContent);
                    }

                    if (httpResponse.IsSuccessStatusCode)
                    {
                        return data;
                    }

                    if (status == HttpStatusCode.MethodNotAllowed)
                    {
                        App.DebugOutput(() => $"Http: External Route faile: {httpRequest.Method} - {httpMethod}: {httpRequest.RequestUri}");
                    }

                    // The status code's name becomes the exception message, which the outer catch
                    // uses as StatusText.
                    throw new Exception(httpResponse.StatusCode.ToString());
                }

            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {

                throw new RouteHandlerException(
                    new HttpResponseErrorModel
                    {
                        Status = status,
                        StatusText = ex.Message,
                        Data = data,
                        Config = new Dictionary<string, object>
                        {
                            { "url", builder.ToString() },
                            { "data", request.Data },
                            { "params", query.AllKeys.ToDictionary(x => x, x => query[x]) }
                        }
                    },
                    ex
                    );
            }
        }


        public static RouteCollection GetRouteCollection(HttptHandler handler)
        {
            var handlertype = handler.GetType();
            var attributeType = typeof(RouteAttribute);

            // Only public instance methods with a RouteAttribute and at most two parameters become
            // routes.
            var routeDescriptors = handlertype.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Select(m => new
                {
                    Parameters = m.GetParameters(),
                    Handler = m,
                    Describer = m.GetCustomAttributes(attributeType, true).FirstOrDefault() as RouteAttribute
                })
                .Where(x => x.Describer != null && x.Parameters.Length <= 2)
                .Select(x => new Route(x.Describer, handler)
                {
                    Handler = x.Handler
                }).ToList();

            var collection = new RouteCollection();
            collection.AddRange(routeDescriptors);

            return collection;
        }

        private JArray ExcludedUnsupoortedModules(JToken modulesToken)
        {
            if (modulesToken == null)
            {
                return new JArray();
            }
            // Keeps only modules whose "id" is a registered handler scope; a null token gives an
            // empty array.
            var modules = modulesToken.ToObject<JObject[]>();
            var scopes = App.RegisteredHandlerScopes;
            var supportedModules = modules.Where(x =>
            {
                var id = x.Value<string>("id");
                return scopes.Contains(id);
            }).ToList();

            return JArray.FromObject(supportedModules);
        }
    }
}

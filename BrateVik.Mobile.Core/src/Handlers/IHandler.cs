using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Models.Store;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Handlers
{
    /// <summary>
    /// Anything the page's messages can reach: its [HandlerMethod]s, answered through Respond.
    /// </summary>
    public interface IHandler
    {
        Dictionary<string, MethodInfo> HandlerMethods { get; }

        Task<JToken> Respond(string methodName, JToken request, IJsRequestHandler jsRequestHandler, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Reads the page's messages and answers them in its web view.
    /// </summary>
    public interface IJsRequestHandler
    {
        IWebViewWrapper WebViewWrapper { get; set; }

        Task Respond(string request);

        void DispatchJsMessage(string eventName);

        void DispatchJsMessage<T>(string eventName, T data = default(T));

        void ExecuteRawJs(string js);
    }

    /// <summary>
    /// The web view that shows the page; it answers the "ui" and "activity" messages itself.
    /// </summary>
    public interface IWebViewWrapper : IHandler
    {
        string WebViewUrl { get; }

        IJsRequestHandler JsRequestHandler { get; }

        void ExecuteJs(string script);
    }

    public interface IStoreHandler : IHandler
    {
        StoreKeyValue Get(string key);

        Task<StoreKeyValue> GetAsync(string key);

        Task<bool> Set(string key, object value);

        Task<bool> Set(params StoreKeyValue[] items);
    }

    public interface INavigationHandler : IHandler
    {
        Task<JToken> NavigateToRoute(string route, bool isInternalTraffic = false);
    }

    public interface IHttpHandler : IHandler
    {
    }

    public interface IHardwareHandler : IHandler
    {
    }

    public enum UpdateTaskState
    {
        None = 0,
        Started,
        Succeeded,
        Failed
    }
}

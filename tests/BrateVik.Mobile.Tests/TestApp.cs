using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.Core.Services;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrateVik.Mobile.Tests
{
    /// <summary>
    /// Sets App up as the app's start does (config, host, container of every [Handler] of the
    /// framework), with a recording host and web view until the Android ones are built, and a
    /// local HTTP listener as the web API.
    /// </summary>
    public static class TestApp
    {
        public static readonly List<(string Method, string PathAndQuery, string Body)> ApiRequests = new List<(string, string, string)>();
        public static string ApiHost { get; }

        static TestApp()
        {
            Environment.SetEnvironmentVariable("APP_DATA_DIR", Path.Combine(Path.GetTempPath(), "mobile-tests-" + Guid.NewGuid().ToString("N")));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ApiHost = $"http://localhost:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            StartApi();

            App.Config = new AppConfig { AppScope = "global", BrateVikApiHost = ApiHost, AppProviders = typeof(TestApp).Assembly.CreateProvider() };
            App.Host = new TestHost();
            var builder = new ContainerBuilder();
            foreach (var type in typeof(App).Assembly.GetTypes().Append(typeof(ProbeHandler)).Append(typeof(TestStoreHandler)).Where(x => !x.IsAbstract && x.GetCustomAttribute<HandlerAttribute>() != null))
            {
                var attribute = type.GetCustomAttribute<HandlerAttribute>();
                builder.RegisterType(type).Keyed<IHandler>(Handler.GetInjectionKey(attribute.Name, attribute.Scope)).SingleInstance();
            }
            builder.RegisterType<ActivityTokenProvider>().As<IActivityTokenProvider>().SingleInstance();
            App.Container = builder.Build();
        }

        /// <summary>
        /// The web API: /api/global/fail answers 404 with a JSON body; any other path echoes the
        /// request as JSON.
        /// </summary>
        static void StartApi()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(ApiHost);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    lock (ApiRequests) ApiRequests.Add((context.Request.HttpMethod, context.Request.Url.PathAndQuery, body));
                    var fail = context.Request.Url.AbsolutePath.EndsWith("/fail");
                    context.Response.StatusCode = fail ? 404 : 200;
                    var answer = fail ? "{\"error\":\"missing\"}" : new JObject { ["method"] = context.Request.HttpMethod, ["path"] = context.Request.Url.PathAndQuery, ["body"] = body }.ToString();
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    await context.Response.OutputStream.WriteAsync(bytes);
                    context.Response.Close();
                }
            });
        }

        /// <summary>Posts a page message to the bridge and waits for the script that answers it.</summary>
        public static async Task<string> Post(string message)
        {
            var webView = new RecordingWebView();
            await webView.JsRequestHandler.Respond(message);
            return webView.Scripts.Single();
        }
    }

    /// <summary>Stands for 007's AndroidHost: analytics events are recorded.</summary>
    public class TestHost : Host, IHost
    {
        public List<string> Events { get; } = new List<string>();
        public IHardwareService Hardware => null;
        public IFirebaseService FirebaseService => new RecordingFirebase(Events);
        public IInstabugService InstabugService => null;
        public IBackgroundService BackgroundService => null;
        public ISecureStorageService SecureStorageService => null;
        public override IUIService UIService => null;
        public string DeviceCountryIso => "DE";
    }

    class RecordingFirebase : IFirebaseService
    {
        readonly List<string> events;
        public RecordingFirebase(List<string> events) => this.events = events;
        public void LogEvent(string eventId) => events.Add(eventId);
        public void LogEvent(string eventId, string paramName, string value) => events.Add(eventId);
        public void LogEvent(string eventId, IDictionary<string, string> parameters) => events.Add(eventId);
        public void LogEvent(string eventId, JObject parameters) => events.Add(eventId);
        public Task<string> GetTokenAsync() => Task.FromResult("token");
        public void SetUserProperty(string name, string value) => events.Add(name + "=" + value);
    }

    /// <summary>Stands for 007's BaseWebActivity: the scripts it is asked to run are recorded.</summary>
    public class RecordingWebView : IWebViewWrapper
    {
        public RecordingWebView() => JsRequestHandler = new JsRequestHandler(this);
        public List<string> Scripts { get; } = new List<string>();
        public string WebViewUrl => "file:///android_asset/web-app/index.html";
        public IJsRequestHandler JsRequestHandler { get; }
        public Dictionary<string, MethodInfo> HandlerMethods => Handler.GetHandlerMethods(GetType());
        public void ExecuteJs(string script) { lock (Scripts) Scripts.Add(script); }
        public Task<JToken> Respond(string methodName, JToken request, IJsRequestHandler jsRequestHandler, CancellationToken cancellationToken = default)
            => Handler.Respond(this, methodName, request, jsRequestHandler, cancellationToken);
    }

    public class ProbeModel
    {
        public string Text { get; set; }
    }

    /// <summary>A handler of the test's own, to see how the framework binds and answers.</summary>
    [Handler("probe", "global")]
    public class ProbeHandler : Handler
    {
        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => "global";

        [HandlerMethod("echo")]
        public Task<JToken> Echo(ProbeModel model, IJsRequestHandler jsRequestHandler, CancellationToken cancellationToken)
            => Task.FromResult(JToken.FromObject(new { model.Text, hasBridge = jsRequestHandler != null, cancellable = cancellationToken.CanBeCanceled }));

        [HandlerMethod("fail")]
        public Task<JToken> Fail() => Task.FromException<JToken>(new HandlerException(new { code = 42 }));

        [HandlerMethod("wait")]
        public async Task<JToken> Wait(CancellationToken cancellationToken)
        {
            await Task.Delay(Timeout.Infinite, cancellationToken);
            return true;
        }
    }

    [Handler("store", "test")]
    public class TestStoreHandler : StoreHandler
    {
        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => "test";
        public override string[] JsonFileStorageKeys { get; } = { "big" };
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Webkit;
using Newtonsoft.Json.Linq;
using TelvoNix.Droid;
using TelvoNix.Droid.Activities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelvoNix.Droid.Tests
{
    /// <summary>
    /// The app started as the example starts it (MainApp.OnCreate, then MainActivity), with the web
    /// API stand-in on this machine at the app's API host, over a copy of its content; once for
    /// all tests.
    /// </summary>
    public static class StartedApp
    {
        public static readonly string DataDirectory = Path.Combine(Path.GetTempPath(), "telvonix-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string ApiContent = Path.Combine(DataDirectory, "api-content");
        public static Instrumentation Launcher { get; } = new Instrumentation();
        public static MainApp MainApplication { get; }
        public static MainActivity MainScreen { get; }
        public static WebView WebView => MainScreen.UIWebView;
        static int nextId = 1000;

        static StartedApp()
        {
            Environment.SetEnvironmentVariable("APP_DATA_DIR", Path.Combine(DataDirectory, "app"));
            ThreadPool.SetMinThreads(64, 64);
            CopyDirectory(Path.Combine(AppContext.BaseDirectory, "content"), ApiContent);
            // The server's thread must not read this class's statics while this constructor runs.
            var apiArgs = new[] { "--urls", "http://localhost:5080", "--content", ApiContent };
            var api = Assembly.Load("WebApi").EntryPoint;
            new Thread(() => api.Invoke(null, new object[] { apiArgs })) { IsBackground = true }.Start();
            using (var client = new System.Net.Http.HttpClient())
                for (var i = 0; i < 100 && !Try(() => client.GetAsync("http://localhost:5080/api/global/region-info").Result.IsSuccessStatusCode); i++) Thread.Sleep(100);

            MainApplication = (MainApp)Instrumentation.NewApplication(typeof(MainApp), null);
            Launcher.CallApplicationOnCreate(MainApplication);
            MainScreen = (MainActivity)Launcher.StartActivitySync(new Intent(MainApplication, typeof(MainActivity)));
            // The page posts messages once it has loaded.
            WaitFor(() => WebView.Progress, x => x == 100);
        }

        static bool Try(Func<bool> check)
        {
            try { return check(); } catch { return false; }
        }

        static void CopyDirectory(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        /// <summary>Waits until the condition holds (at most 10 s).</summary>
        public static T WaitFor<T>(Func<T> get, Func<T, bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            T value;
            while (!condition(value = get()) && DateTime.UtcNow < end) Thread.Sleep(20);
            return value;
        }

        /// <summary>Runs the action with the setting at the value, then puts the setting back.</summary>
        public static void With(string setting, string value, Action action)
        {
            var before = Environment.GetEnvironmentVariable(setting);
            Environment.SetEnvironmentVariable(setting, value);
            try { action(); }
            finally { Environment.SetEnvironmentVariable(setting, before); }
        }

        /// <summary>Scripts evaluated in the web view from the given index on.</summary>
        public static IEnumerable<string> ScriptsSince(int index) => WebView.EvaluatedScripts.Skip(index).Select(x => x.Replace("window.NativeToJsMessageHandler && window.NativeToJsMessageHandler.", ""));

        /// <summary>Posts a message as the page does; answers the script that settles it, as "kind(scope,id,payload)".</summary>
        public static Answer Post(string handler, string scope, string method, object data = null, string ct = null)
        {
            var id = Interlocked.Increment(ref nextId);
            var message = new JObject { ["id"] = id, ["handler"] = handler, ["scope"] = scope, ["method"] = method, ["data"] = data == null ? null : JToken.FromObject(data) };
            if (ct != null) message["ct"] = ct;
            var from = WebView.EvaluatedScripts.Count;
            WebView.InvokeJavascriptInterface("JsToNativeMessageHandler", "postMessage", message.ToString(), "*");
            var suffix = $"\"{scope.ToLower()}\",{id}";
            var script = WaitFor(() => ScriptsSince(from).FirstOrDefault(x => x.Contains("(" + suffix + ",") || x.Contains("(" + suffix + ")")), x => x != null, 20000);
            Assert.True(script != null, $"No answer to {message}");
            return new Answer(script, suffix);
        }
    }

    public class Answer
    {
        public Answer(string script, string prefix)
        {
            Kind = script.Substring(0, script.IndexOf('('));
            var rest = script.Substring(script.IndexOf(prefix) + prefix.Length).TrimEnd(')');
            Value = rest.StartsWith(",") ? JToken.Parse(rest.Substring(1)) : null;
        }

        public string Kind { get; }
        public JToken Value { get; }

        /// <summary>The resolved value; fails with the rejection otherwise.</summary>
        public JToken Resolved => Kind == "resolve" ? Value : throw new Xunit.Sdk.XunitException($"{Kind}: {Value}");

        public override string ToString() => $"{Kind} {Value}";
    }
}

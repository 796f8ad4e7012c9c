/*
 * Drives the started app's bridge handlers (console, http, store, analytics, navigation and
 * cancel) by posting messages as the page does, then checks each answer's kind, its resolved or
 * rejected value, and the scripts the web view evaluates. HTTP jobs reach the local web API: tests
 * write JSON into its content folder ApiContent and read its request log. The app, its web view
 * and its stored values are shared across tests. Tests therefore count scripts or events before
 * acting and look only at what came after, and the store test sets the culture back to en.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Mobile.Core;
using Newtonsoft.Json.Linq;
using TelvoNix.MagneticTool.Droid;
using TelvoNix.RefSlider.Droid;
using Xunit;
using static TelvoNix.Droid.Tests.StartedApp;

namespace TelvoNix.Droid.Tests
{
    /// <summary>The framework's jobs and rules, from the started app: each message posted as the page posts it.</summary>
    public class AppJobTests
    {
        [Fact]
        public void Console_messages_reach_the_app_log()
        {
            // Console.Error is swapped for a StringWriter so the app's log lines can be read. The
            // finally block restores it even when an assertion fails, so later output does not go
            // to this writer.
            var log = new StringWriter();
            var error = Console.Error;
            Console.SetError(log);
            try
            {
                Assert.Equal(true, Post("console", "global", "logInfo", new { message = "hello", scope = "low-gwp" }).Resolved);
                Assert.Equal(true, Post("console", "global", "logError", new { message = "broken", error = "TypeError" }).Resolved);
            }
            finally { Console.SetError(error); }

            // The scope in the log comes from the message data when it is given (low-gwp). Without
            // one, the log shows (global), the scope the message was posted under. An error field
            // is appended after a period, giving "broken. TypeError".
            Assert.Contains("[info] console.log: (low-gwp): hello", log.ToString());
            Assert.Contains("[error] console.error: (global): broken. TypeError", log.ToString());
        }

        [Fact]
        public void Page_resources_come_from_the_app()
        {
            var ui = Post("http", "global", "get", new { endpoint = "ui" }).Resolved;
            // The ui answer carries the module list, the app config with its API host and auth
            // client id, the OS name and a 36-character activity token of hex digits and dashes.
            Assert.Equal(15, ui["modules"].Count());
            Assert.Equal("http://localhost:5080/", (string)ui["appConfig"]["brateVikApiHost"]);
            Assert.Equal("telvonix-android", (string)ui["appConfig"]["authConfig"]["clientId"]);
            Assert.Equal("Android", (string)ui["os"]);
            Assert.Matches("^[0-9a-f-]{36}$", (string)ui["activityToken"]);

            // Asking for the de locale answers with the same label text that the assembly's en
            // resources hold.
            Assert.Equal("Select file", (string)Post("http", "global", "get", new { endpoint = "locale", @params = new { culture = "de" } }).Resolved["labels"]["file-upload"]["file-input-upload-file"]);
            Assert.Equal("Select file", (string)typeof(MainApp).Assembly.GetLocaleResources()["en"]["labels"]["file-upload"]["file-input-upload-file"]);

            // On-boarding mixes languages: the title is German while the first page's headline is
            // still English.
            var onboarding = Post("http", "global", "get", new { endpoint = "on-boarding", @params = new { id = "startup-page", culture = "de" } }).Resolved;
            Assert.Equal("Willkommen", (string)onboarding["title"]);
            Assert.Equal("Refrigerant tools", (string)onboarding["pages"][0]["headline"]);

            // get-endpoint-url builds the URL on the API host without requesting it. Parameters
            // other than endpoint become the query string, so "a b" is encoded as q=a+b.
            Assert.Equal("http://localhost:5080/api/global/parts?q=a+b", (string)Post("http", "global", "get", new { endpoint = "get-endpoint-url", @params = new { endpoint = "parts", q = "a b" } }).Resolved["url"]);
        }

        [Fact]
        public void Requests_are_forwarded_to_the_web_API()
        {
            // The web API serves content/<path>.json, so this file is what it answers for GET
            // api/global/news.
            Directory.CreateDirectory(Path.Combine(ApiContent, "api", "global"));
            File.WriteAllText(Path.Combine(ApiContent, "api", "global", "news.json"), "[{\"title\":\"R290 guide\"}]");

            Assert.Equal("R290 guide", (string)Post("http", "global", "get", new { endpoint = "news" }).Resolved[0]["title"]);
            // The web API echoes a post back and stores it as one file under
            // posted/api/global/feedback, so stars comes back as 3 and exactly one file exists.
            Assert.Equal(3, (int)Post("http", "global", "post", new { endpoint = "feedback", data = new { stars = 3 } }).Resolved["stars"]);
            Assert.Single(Directory.GetFiles(Path.Combine(ApiContent, "posted", "api", "global", "feedback")));

            var missing = Post("http", "global", "get", new { endpoint = "nothing-here" });
            // A path with no JSON file makes the web API answer 404, which reaches the page as a
            // rejection carrying that status.
            Assert.Equal(("reject", 404), (missing.Kind, (int)missing.Value["status"]));

            // modules is answered from the web API's modules.json, which holds five entries,
            // unlike the 15 modules in the ui answer.
            var modules = Post("http", "global", "get", new { endpoint = "modules" }).Resolved;
            Assert.Equal(new[] { "refrigerants", "low-gwp", "spare-parts", "magnetic-tool", "podcast" }, modules.Select(x => (string)x["id"]));
        }

        [Fact]
        public void Offline_requests_fail_and_the_region_falls_back_to_the_device_country()
        {
            // The default thread culture is set to de-DE so the region fallback has a known
            // country. It is restored in finally so other tests keep theirs.
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                // With network access set to None, the news request is rejected with status 408
                // and never reaches the web API. region-info still answers, with DE taken from the
                // de-DE culture.
                With("ESSENTIALS_NETWORK_ACCESS", "None", () =>
                {
                    var news = Post("http", "global", "get", new { endpoint = "news" });
                    Assert.Equal(("reject", 408), (news.Kind, (int)news.Value["status"]));
                    Assert.Equal("DE", (string)Post("http", "global", "get", new { endpoint = "region-info" }).Resolved["code"]);
                });
            }
            finally { CultureInfo.DefaultThreadCurrentCulture = culture; }
        }

        [Fact]
        public void Store_keeps_values_and_the_culture()
        {
            // Values are kept per scope: the refrigerants value is not visible under low-gwp,
            // whose get resolves to null.
            Assert.Equal(true, Post("store", "refrigerants", "set", new { data = new { key = "last", value = new { refId = "r32" } } }).Resolved);
            Assert.Equal("r32", (string)Post("store", "refrigerants", "get", new { data = new { key = "last" } }).Resolved["refId"]);
            Assert.Null((string)Post("store", "low-gwp", "get", new { data = new { key = "last" } }).Resolved);

            Post("store", "basket", "set", new { data = new { key = "basketState", value = new { items = 7 } } });
            // The basket scope's value is written to basketState.json in the basket folder and is
            // read back here straight from disk.
            Assert.Equal(7, (int)JToken.Parse(File.ReadAllText(App.GetFilePath("basket", "basketState.json")))["items"]);

            // Setting the $culture key changes App.CurrentCulture at once.
            Assert.Equal(true, Post("store", "global", "set", new { data = new { key = "$culture", value = "de" } }).Resolved);
            Assert.Equal("de", App.CurrentCulture);

            // A restart: the start finds the statics of a new process, with the default culture.
            App.CurrentCulture = App.DefaultCultureIso;
            // Clearing IsInitialized lets Initialize run again as it would at a new process start.
            // The culture must then be read back from the store, so it is de again and the
            // bug-report library's locale follows it.
            typeof(TelvoNix.Refrigerants.RefrigerantsModule).GetProperty("IsInitialized").SetValue(null, false);
            TelvoNix.Modules.Initialize<BrateVikAndroidHost>(App.Config, new RefSliderModuleInitializer(), new MagneticToolModuleInitializer());
            Assert.Equal("de", App.CurrentCulture);
            Assert.Equal("de", Com.Instabug.Library.Instabug.Locale.Language);
            // The culture is set back to en so later tests start from it; for example, the push
            // topic test expects broadcast~en.
            Post("store", "global", "set", new { data = new { key = "$culture", value = "en" } });
        }

        [Fact]
        public void Analytics_events_are_logged_under_their_scope()
        {
            var analytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(MainApplication);
            // Counting first skips events logged by other tests. Single then shows that the two
            // rejected sends and the user properties call logged no event.
            var before = analytics.LoggedEvents.Count;

            // Nested data is kept: detail becomes a nested Bundle, and the integer count is stored
            // as a long.
            Assert.Equal(true, Post("analytics", "low-gwp", "send", new { @event = "Valve-Selected", data = new { valve = "TE 5", count = 2, detail = new { step = 1 } } }).Resolved);
            Assert.Equal("reject", Post("analytics", "low-gwp", "send", new { @event = "bad event!" }).Kind);
            // With excludePrefix the id is checked as given, and '9lives' fails the pattern on its
            // leading digit. Without it the scope is prefixed, so Valve-Selected under low-gwp is
            // logged as low_gwp__valve_selected.
            Assert.Equal("Event Id '9lives' does not match the pattern '^[a-z]([a-z0-9_]{2,39})$'", (string)Post("analytics", "global", "send", new { @event = "9lives", excludePrefix = true }).Value);
            Assert.Equal("event name is required", (string)Post("analytics", "global", "send", new { @event = " " }).Value);
            Assert.Equal(true, Post("analytics", "global", "set-user-properties", new { properties = new { role = "installer" } }).Resolved);

            var (name, parameters) = analytics.LoggedEvents.Skip(before).Single();
            Assert.Equal("low_gwp__valve_selected", name);
            Assert.Equal(("TE 5", 2L), (parameters.GetString("valve"), (long)parameters.Get("count")));
            Assert.Equal(1L, ((Android.OS.Bundle)parameters.Get("detail")).Get("step"));
            Assert.Equal("installer", analytics.UserProperties["role"]);
        }

        [Fact]
        public void Navigation_waits_until_the_page_is_ready()
        {
            // With navigation-ready false a route is held back, and no navigate script is
            // evaluated until the page reports ready.
            Post("navigation", "global", "navigation-ready", false);
            var from = WebView.EvaluatedScripts.Count;
            App.GlobalNavigationHandler.NavigateToRoute("https://any.host/refrigerants/slider?refId=r32#top");
            Assert.DoesNotContain(ScriptsSince(from), x => x.Contains(".navigate"));

            // Handler, scope and method are matched ignoring case; the handler's bridge is bound by type.
            Assert.Equal(true, Post("Navigation", "GLOBAL", "NAVIGATION-READY", true).Resolved);

            // Once the page is ready, the held route is dispatched with its host and #top fragment
            // dropped and its query kept.
            Assert.Contains("dispatch(\"native.host.ui.global.navigate\",{\"route\":\"/refrigerants/slider?refId=r32\",\"isInternalTraffic\":false})", ScriptsSince(from));
        }

        [Fact]
        public void A_running_request_is_cancelled()
        {
            // Post waits for the answer, so the slow request runs on another task under
            // cancellation token slow-1. The request log is awaited so that cancel runs only once
            // the request has reached the web API, which delays it 5000 ms.
            var slow = Task.Run(() => Post("http", "global", "get", new { endpoint = "news", @params = new { delayMs = "5000" } }, ct: "slow-1"));
            WaitFor(() => File.ReadAllText(Path.Combine(ApiContent, "requests.log")), x => x.Contains("delayMs=5000"));

            Assert.Equal(true, Post("cancel", "global", "cancel", new { ct = "slow-1" }).Resolved);
            Assert.Equal("cancelled", slow.Result.Kind);
            // slow-1 is no longer known after it is cancelled, so a second cancel is rejected.
            Assert.Equal("reject", Post("cancel", "global", "cancel", new { ct = "slow-1" }).Kind);
        }
    
        /// <summary>
        /// The first two cases are answered with reject for the message's scope and id. An id of 0
        /// counts as missing and invalid JSON cannot be answered at all, so both are reported as a
        /// native.handler.error event.
        /// </summary>
        [Theory]
        [InlineData("{id: 3, handler: 'nothing', scope: 'global', method: 'get'}", "reject(\"global\",3,\"No handler is registered as 'nothing.global'.\")")]
        [InlineData("{id: 4, handler: 'console', scope: 'global', method: 'nothing'}", "reject(\"global\",4,\"Handler does not define method 'nothing'\")")]
        [InlineData("{id: 0, handler: 'console', scope: 'global', method: 'logInfo'}", "dispatch(\"native.handler.error\",\"missing required arguments 'id'\")")]
        [InlineData("{not json", "dispatch(\"native.handler.error\",")]
        public void Messages_the_bridge_cannot_answer_are_rejected_or_reported(string message, string script)
        {
            var from = WebView.EvaluatedScripts.Count;
            WebView.InvokeJavascriptInterface("JsToNativeMessageHandler", "postMessage", message, "*");
            // The first script evaluated after posting is the bridge's answer. StartsWith is used
            // because the test does not fix the text of the JSON error.
            Assert.StartsWith(script, WaitFor(() => ScriptsSince(from).FirstOrDefault(), x => x != null));
        }

        [Theory]
        [InlineData("//evil.example/api", "Protocol-relative URLs are not allowed.")]
        [InlineData("https://evil.example/api", "Requests to specified hostname are not allowed.")]
        public void Endpoints_must_lie_under_the_api_host(string endpoint, string error)
        {
            // Protocol-relative and other-host endpoints are rejected with these messages. A full
            // URL under the configured API host is accepted and gives the web API's five modules.
            Assert.Contains(error, Post("http", "global", "get", new { endpoint }).Value.ToString());
            Assert.Equal(5, Post("http", "global", "get", new { endpoint = App.Config.BrateVikApiHost + "api/global/modules" }).Resolved.Count());
        }
    }
}

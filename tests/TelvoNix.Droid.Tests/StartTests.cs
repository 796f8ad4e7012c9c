/*
 * Checks the once-started app end to end: registered handler scopes, the loaded page, a resolved
 * message round trip, and the UI events that a pause and resume dispatch to the page.
 */
using System.Linq;
using BrateVik.Mobile.Core;
using Xunit;

namespace TelvoNix.Droid.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_registers_every_module_and_loads_the_page()
        {
            // Reading MainScreen first runs StartedApp's static constructor, which starts the app.
            var activity = StartedApp.MainScreen;

            var scopes = App.RegisteredHandlerScopes;
            foreach (var scope in new[] { "global", "app", "universal", "ambassador", "basket", "campaigns", "exv-selection", "fd-selection", "magnetic-tool", "partner-portal", "podcast", "product-data-tool", "product-finder", "refrigerants", "sv-selection", "txv-selection", "low-gwp", "spare-parts" })
                Assert.Contains(scope, scopes);
            Assert.Equal("file:///android_asset/web-app/index.html", StartedApp.WaitFor(() => StartedApp.WebView.Url, x => x != null));
            Assert.Equal(100, StartedApp.WebView.Progress);
            Assert.Equal(Android.Views.ViewStates.Visible, StartedApp.WaitFor(() => StartedApp.WebView.Visibility, x => x == Android.Views.ViewStates.Visible, 8000));

            // Resolved throws unless the answering script is a resolve.
            Assert.Equal(true, StartedApp.Post("console", "global", "logInfo", new { message = "started" }).Resolved);

            // Counting first keeps earlier dispatches out of the check below.
            var from = StartedApp.WebView.EvaluatedScripts.Count;
            StartedApp.Launcher.CallActivityOnPause(activity);
            StartedApp.Launcher.CallActivityOnResume(activity);
            // Split takes the first quoted text, so dispatch("native.host.ui.paused" yields
            // "paused".
            Assert.Equal(new[] { "paused", "background", "resumed", "foreground" },
                StartedApp.ScriptsSince(from).Where(x => x.StartsWith("dispatch(\"native.host.ui.")).Select(x => x.Split('"')[1].Substring("native.host.ui.".Length)));
        }
    }
}

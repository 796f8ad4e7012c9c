/*
 * Exercises the app's modules through the message bridge of the started app: HTTP-style gets and
 * posts per module scope, hardware messages for the magnetic tool and player messages for
 * podcasts. Web API answers come from files the tests write under ApiContent. Update tests build a
 * newer data package from a module's embedded one and then poll the update task status. The
 * magnetic tool tests feed readings straight into the handler and read the threshold events back
 * from the scripts the web view evaluated.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Autofac;
using BrateVik.Mobile.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using TelvoNix.MagneticTool;
using TelvoNix.MagneticTool.Handlers;
using TelvoNix.MagneticTool.MagnitudeCalculations;
using TelvoNix.MagneticTool.Models;
using Xunit;
using static TelvoNix.Droid.Tests.StartedApp;

namespace TelvoNix.Droid.Tests
{
    /// <summary>The modules' jobs and rules, from the started app.</summary>
    public class ModuleJobTests
    {
        /// <summary>
        /// Sends an "http" get for the scope's endpoint, with the query as params and an optional
        /// body, and returns the resolved value.
        /// </summary>
        static JToken Get(string scope, string endpoint, object query = null, object data = null)
            => Post("http", scope, "get", new { endpoint, @params = query, data }).Resolved;

        [Fact]
        public void Refrigerant_pressure_and_temperature_are_converted()
        {
            var query = new { temperatureUnit = "Celsius", pressureUnit = "Bar", pressureReferencePoint = "Absolute" };
            // R32 at -10 °C is expected near 5.83 bar absolute, compared at 1 decimal place.
            Assert.Equal(5.83, (double)Get("refrigerants", "pressure", new { refId = "R32" }, new { query.temperatureUnit, query.pressureUnit, query.pressureReferencePoint, temperature = -10 }), 1);
            // The reverse lookup with a lowercase id must give back -10 °C, rounded to whole
            // degrees.
            Assert.Equal(-10, (double)Get("refrigerants", "temperature", new { refId = "r32" }, new { query.temperatureUnit, query.pressureUnit, query.pressureReferencePoint, pressure = 5.83 }), 0);
            // An unknown refrigerant id ends the request as a rejection, not a resolved value.
            Assert.Equal("reject", Post("http", "refrigerants", "get", new { endpoint = "pressure", @params = new { refId = "R9000" }, data = query }).Kind);
        }

        [Fact]
        public void Low_gwp_selection_reads_the_embedded_data()
        {
            Assert.Equal(true, Post("http", "low-gwp", "init").Resolved);
            // ui/valves returns an object keyed by valve, and each value carries a name.
            Assert.Contains("TXV 5", Get("low-gwp", "ui/valves").Values<JProperty>().Select(x => (string)x.Value["name"]));
            // The request uses lowercase ids, and the expected answer spells the refrigerant in
            // its display casing.
            Assert.Equal("R1234ze(E)", (string)Get("low-gwp", "ui/data", new { valveId = "txv-5", oldRefId = "r134a", newRefId = "r1234ze(e)" })[0]["newRef"]);
        }

        [Fact]
        public void Spare_parts_are_navigated_and_searched()
        {
            Assert.Equal(true, Post("http", "spare-parts", "init").Resolved);
            // The culture parameter selects the German title of the valves node.
            Assert.Equal("Ventile", (string)Get("spare-parts", "node", new { url = "/valves", culture = "de" })["title"]);
            Assert.Equal("Coils", (string)Get("spare-parts", "search", new { keyword = "coil" })[0]["title"]);

            Directory.CreateDirectory(Path.Combine(ApiContent, "api", "spare-parts", "troubleshooter"));
            // Writes the web API's answer for troubleshooter/exists as a file, which the endpoint
            // is expected to return as is.
            File.WriteAllText(Path.Combine(ApiContent, "api", "spare-parts", "troubleshooter", "exists.json"), "true");
            Assert.Equal(true, Get("spare-parts", "troubleshooter/exists", new { url = "/valves" }));
        }

        [Fact]
        public void A_newer_data_package_is_downloaded_swapped_in_and_searched()
        {
            Assert.Equal(true, Post("http", "spare-parts", "init").Resolved);
            // Before the update the embedded data has no filter driers, so the search is empty.
            Assert.Empty(Get("spare-parts", "search", new { keyword = "filter driers" }));
            var folder = Path.Combine(ApiContent, "api", "spare-parts", "db");
            MakeNewerPackage(typeof(TelvoNix.SpareParts.SparePartsModule), folder,
                "INSERT INTO NavigationNodes (Id, Title, Description, Nest, NodeType, UnambiguityParentId) VALUES (9, 'Filter driers', 'Filter driers for liquid lines', 0, 'Category', 2)",
                "INSERT INTO Urls (Url, NavigationNodeId) VALUES ('/valves/filters', 9)");

            var check = Get("spare-parts", "check-for-updates");
            Assert.True((bool)check["canUpdate"]);
            // The reported package size must equal the size of the zip file that the web API
            // folder holds.
            Assert.Equal(new FileInfo(Path.Combine(folder, "data.zip")).Length, (long)check["packageSize"]);

            Assert.Equal(true, Post("http", "spare-parts", "post", new { endpoint = "download-update" }).Resolved);
            // State 1 is polled until it changes, and the test expects the task to end in state 2.
            Assert.Equal(2, (int)WaitFor(() => Get("spare-parts", "get-update-task-status"), x => (int)x["state"] != 1)["state"]);
            Assert.Equal("Filter driers", (string)Get("spare-parts", "node", new { url = "/valves/filters" })["title"]);
            Assert.Equal("/valves/filters", (string)Get("spare-parts", "search", new { keyword = "filter driers" })[0]["url"]);
            // Once the newer package is installed, the same check finds nothing newer.
            Assert.False((bool)Get("spare-parts", "check-for-updates")["canUpdate"]);
        }

        [Fact]
        public void Low_gwp_refuses_an_update_whose_package_has_no_entries()
        {
            Assert.Equal(true, Post("http", "low-gwp", "init").Resolved);
            // Removing every row from valves_refs leaves a package that the module must refuse.
            MakeNewerPackage(typeof(TelvoNix.LowGwp.LowGwpModule), Path.Combine(ApiContent, "api", "low-gwp", "db"), "DELETE FROM valves_refs");

            Post("http", "low-gwp", "post", new { endpoint = "download-update" });

            // The test waits for any state past 1 and expects 3. The valves query after it shows
            // that the old data stays in use.
            Assert.Equal(3, (int)WaitFor(() => Get("low-gwp", "get-update-task-status"), x => (int)x["state"] > 1)["state"]);
            Assert.Contains("TXV 5", Get("low-gwp", "ui/valves").Values<JProperty>().Select(x => (string)x.Value["name"]));
        }

        /// <summary>The module's embedded package changed by the statements and with a later tick, as the web API would hold it.</summary>
        static void MakeNewerPackage(Type module, string folder, params string[] statements)
        {
            // A unique work folder under DataDirectory keeps packages from different calls apart.
            var work = Path.Combine(DataDirectory, "package-" + Guid.NewGuid().ToString("N"));
            using (var embedded = module.Assembly.GetEmbededResource("data.zip"))
                new ZipArchive(embedded).ExtractToDirectory(work);
            using (var db = new SQLiteConnection(Path.Combine(work, "data_store.db3")))
                foreach (var statement in statements) db.Execute(statement);
            // The same tick, taken now, is written next to the database inside the package and
            // beside the zip as data.info.json. That makes the package newer than the embedded
            // one.
            var info = JsonConvert.SerializeObject(new { UpdateDateTick = DateTime.UtcNow.Ticks });
            File.WriteAllText(Path.Combine(work, "data_store.db3.json"), info);
            // File.Delete does not fail on a missing file but does on a missing folder, so the
            // folder is created first. The delete is needed because CreateFromDirectory fails if
            // the zip already exists.
            Directory.CreateDirectory(folder);
            File.Delete(Path.Combine(folder, "data.zip"));
            ZipFile.CreateFromDirectory(work, Path.Combine(folder, "data.zip"));
            File.WriteAllText(Path.Combine(folder, "data.info.json"), info);
        }

        [Fact]
        public void Magnetic_tool_reports_field_strength_and_thresholds()
        {
            // The reading (30, 40, 0) has a magnitude of √(900 + 1600) = 50, the dcMagnitude the
            // scripts must report.
            Environment.SetEnvironmentVariable("ANDROID_MAGNETIC_FIELD", "30,40,0");
            Post("hardware", "magnetic-tool", "set-advanced-options", new { enabled = true });
            Post("hardware", "magnetic-tool", "set-sensitivity", new { sensitivityType = "Dc", sensitivity = 40 });
            // With advanced options on, the DC threshold echoes the sensitivity just set, 40, and
            // the AC threshold shows 3.0.
            Assert.Equal(JToken.Parse("{isVolumeOn: true, isVibrationOn: true, acThreshold: 3.0, isAdvancedOptionsOn: true, dcThreshold: 40.0}"), Post("hardware", "magnetic-tool", "preferences").Resolved);

            var from = WebView.EvaluatedScripts.Count;
            Assert.Equal(true, Post("hardware", "magnetic-tool", "start-magnetometer").Resolved);
            // Polls until both a magnetometer reading and a threshold event have been dispatched
            // to the web view.
            var scripts = WaitFor(() => ScriptsSince(from).ToList(), x => x.Any(s => s.Contains(".magnetometer\"")) && x.Any(s => s.Contains("threshold")));
            Assert.Equal(true, Post("hardware", "magnetic-tool", "stop-magnetometer").Resolved);
            Post("hardware", "magnetic-tool", "set-advanced-options", new { enabled = false });

            // 50 is at least the DC threshold of 40, so DC is reached while AC is not.
            Assert.Contains("dispatch(\"native.host.hardware.magnetic-tool.magnetometer-threshold\",{\"isDcThresholdReached\":true,\"isAcThresholdReached\":false})", scripts);
            Assert.Contains(scripts, x => x.Contains("\"dcMagnitude\":50"));
        }

        /// <summary>
        /// The thresholds the magnetic tool reports for the readings, handed to it as the device
        /// hands them on, after a window of the first one.
        /// </summary>
        static string[] Thresholds(bool advanced, double ac, double dc, double[] readings)
        {
            // Sound and vibration are switched off before the sensitivities and the advanced
            // option are set for this run.
            Post("hardware", "magnetic-tool", "set-hapticfeedback", new { isVibrationEnabled = false, isSoundEnabled = false });
            Post("hardware", "magnetic-tool", "set-sensitivity", new { sensitivityType = "Ac", sensitivity = ac });
            Post("hardware", "magnetic-tool", "set-sensitivity", new { sensitivityType = "Dc", sensitivity = dc });
            Post("hardware", "magnetic-tool", "set-advanced-options", new { enabled = advanced });
            var handler = App.GetRegisteredHandler<MagneticToolHardwareHandler>("hardware", "magnetic-tool");
            // Sets the environment value only while the magnetometer starts, then stops the sensor
            // service. The handler stays subscribed, while the test itself supplies every reading.
            With("ANDROID_MAGNETIC_FIELD", $"{readings[0]},0,0", () =>
            {
                Post("hardware", "magnetic-tool", "start-magnetometer");
                App.Container.Resolve<IMagneticSensorService>().Stop();
            });
            // 64 copies of the first reading fill the window, so the run starts from a steady
            // state at that value.
            foreach (var emf in Enumerable.Repeat(readings[0], 64))
                handler.Magnetometer_ReadingChanged(null, new MagneticField(emf, 0, 0, MagneticFieldCalibrationAccuracy.High));

            // Only scripts evaluated after the window is filled count, so threshold events from
            // the warm-up are ignored.
            var from = WebView.EvaluatedScripts.Count;
            foreach (var emf in readings)
                handler.Magnetometer_ReadingChanged(null, new MagneticField(emf, 0, 0, MagneticFieldCalibrationAccuracy.High));
            Post("hardware", "magnetic-tool", "stop-magnetometer");
            // Keeps each threshold event's argument from the first '{' to the end of the script,
            // closing ")" included.
            return ScriptsSince(from).Where(x => x.Contains("magnetometer-threshold")).Select(x => x.Substring(x.IndexOf('{'))).ToArray();
        }

        // The tool's settings: 64 readings a second, a 64-reading window.
        static double[] Sine(double amplitude) => Enumerable.Range(0, 64).Select(n => 50 + amplitude * Math.Sin(2 * Math.PI * 4 * n / 64)).ToArray();

        /// <summary>
        /// Without advanced options the DC threshold is 120 whatever sensitivity is set; with them
        /// it is the set 50. The window starts below the threshold, so crossing it is reported
        /// once. at+10 brings no event because nothing changed, and the final drop reports false.
        /// </summary>
        [Theory]
        [InlineData(false, 119, 120)]
        [InlineData(true, 49, 50)]
        public void Magnetic_dc_threshold_is_the_set_one_only_with_advanced_options_and_reported_on_change(bool advanced, double below, double at)
        {
            Assert.Equal(new[] { "{\"isDcThresholdReached\":true,\"isAcThresholdReached\":false})", "{\"isDcThresholdReached\":false,\"isAcThresholdReached\":false})" },
                Thresholds(advanced, 3, 50, new[] { below, at, at + 10, below }));
        }

        /// <summary>
        /// DC sensitivity 120 stays above the mean of 50, so only the AC part can trip. The weak
        /// wave stays silent, and the strong one reports AC reached once without advanced options
        /// (the set 1 is ignored) and with them (the threshold is 1).
        /// </summary>
        [Theory]
        [InlineData(false, 20, 40)]
        [InlineData(true, 3, 20)]
        public void Magnetic_ac_threshold_applies_to_the_filtered_magnitude(bool advanced, double weak, double strong)
        {
            Assert.Empty(Thresholds(advanced, 1, 120, Sine(weak)));
            Assert.Equal(new[] { "{\"isDcThresholdReached\":false,\"isAcThresholdReached\":true})" }, Thresholds(advanced, 1, 120, Sine(strong)));
        }

        [Fact]
        public void Magnetic_tool_shares_the_earlier_tools_test_photos()
        {
            // No legacy photos exist yet, so the tool reports none available.
            Assert.Equal(false, Get("magnetic-tool", "legacy-tests/is-available"));
            var photos = Directory.CreateDirectory(Path.Combine(MainApplication.FilesDir.AbsolutePath, "legacy-tests")).FullName;
            File.WriteAllText(Path.Combine(photos, "test-1.jpg"), "photo");
            Assert.Equal(true, Get("magnetic-tool", "legacy-tests/is-available"));

            var from = Instrumentation.StartedIntents.Count;
            Assert.Equal(true, Get("magnetic-tool", "legacy-tests/export"));
            // Waits for the last intent started after the export. Its ExtraIntent holds the share
            // intent that carries the zip.
            var shared = (Intent)WaitFor(() => Instrumentation.StartedIntents.Skip(from).LastOrDefault(), x => x != null).Extras[Intent.ExtraIntent];
            Assert.Equal("content://com.telvonix.droid.fileProvider/cache/legacy-tests.zip", shared.Extras[Intent.ExtraStream].ToString());
            using var zip = ZipFile.OpenRead(Path.Combine(MainApplication.CacheDir.AbsolutePath, "legacy-tests.zip"));
            // The zip must contain only the single photo, stored under its bare file name.
            Assert.Equal("test-1.jpg", zip.Entries.Single().FullName);
        }

        [Fact]
        public void Podcast_plays_the_playlist_and_keeps_the_position()
        {
            Environment.SetEnvironmentVariable("ANDROID_MEDIA_DURATION_MS", "5600");
            Directory.CreateDirectory(Path.Combine(ApiContent, "api", "podcast"));
            File.WriteAllText(Path.Combine(ApiContent, "api", "podcast", "episode-1.json"), "{}");

            var played = Post("podcast-player", "podcast", "play-audio", new { playlist = new[] { new { id = "ep1", url = "http://localhost:5080/api/podcast/episode-1" } }, playlistIndex = 0 });

            Assert.Equal(true, played.Resolved);
            // The position is saved every 5 s; a timer may fire a millisecond early.
            Assert.InRange(WaitFor(() => (int?)JToken.Parse(File.ReadAllText(App.GetFilePath("podcast", "playback.json")))["ep1"], x => x >= 4) ?? 0, 4, 5);
        }

        [Fact]
        public void Module_pages_come_embedded_or_from_the_web_API_with_the_signed_in_user()
        {
            // These scopes load their UI definition from the web API folder, so each must return
            // the file written for it.
            foreach (var scope in new[] { "exv-selection", "fd-selection", "partner-portal", "product-finder", "sv-selection", "txv-selection" })
            {
                Directory.CreateDirectory(Path.Combine(ApiContent, "api", scope));
                File.WriteAllText(Path.Combine(ApiContent, "api", scope, "ui.json"), $"{{\"module\":\"{scope}\"}}");
                Assert.Equal(scope, (string)Get(scope, "ui")["module"]);
            }
            // ambassador's UI comes back as an empty object, and the three scopes below take an
            // embedded UI whose first active culture is "en".
            Assert.Equal(new JObject(), Get("ambassador", "ui"));
            foreach (var scope in new[] { "basket", "campaigns", "product-data-tool" })
                Assert.Equal("en", (string)Get(scope, "ui")["activeCultures"][0]);

            // Between login and logout, each of these scopes' calls to the web API is expected to
            // carry the signed-in user.
            Post("auth", "global", "login");
            foreach (var scope in new[] { "basket", "campaigns", "partner-portal", "product-data-tool" })
                Post("http", scope, "get", new { endpoint = "offers" });
            Post("auth", "global", "logout");
            // The request log must show each scope's GET together with the user id from the token.
            var log = File.ReadAllText(Path.Combine(ApiContent, "requests.log"));
            foreach (var scope in new[] { "basket", "campaigns", "partner-portal", "product-data-tool" })
                Assert.Contains($"GET /api/{scope}/offers user=auth0|engineer@example.com", log);
        }
    }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using Newtonsoft.Json.Linq;
using TelvoNix.LowGwp.Handlers;
using Xunit;
using static TelvoNix.Modules.Tests.ModulesApp;

namespace TelvoNix.Modules.Tests
{
    public class ModuleRouteTests
    {
        static string Names(JToken options) => string.Join("|", ((JObject)options).Properties().Select(x => (string)x.Value["name"]));

        [Theory]
        [InlineData("temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Absolute'", 0, 2.928)]
        [InlineData("temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Atmospheric'", 0, 1.915)]
        [InlineData("temperatureUnit: 'Fahrenheit', pressureUnit: 'Psi', pressureReferencePoint: 'Absolute'", 32, 42.47)]
        [InlineData("temperatureUnit: 'Fahrenheit', pressureUnit: 'Psi', pressureReferencePoint: 'Atmospheric'", 32, 27.77)]
        public async Task Refrigerant_pressure_and_temperature_routes_convert_both_ways(string units, double temperature, double pressure)
        {
            var p = (double)await Http("refrigerants", "pressure", new { refId = "R134a" }, $"{{temperature: {temperature}, {units}}}");
            Assert.InRange(p, pressure * 0.998, pressure * 1.002);

            var t = (double)await Http("refrigerants", "temperature", new { refId = "R134a" }, $"{{pressure: {p.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {units}}}", "post");
            Assert.Equal(temperature, t, 2);
        }

        [Fact]
        public async Task Low_gwp_options_and_data_come_from_the_embedded_package()
        {
            await Init("low-gwp");

            Assert.Equal("EXV 10|TXV 2|TXV 5", Names(await Http("low-gwp", "ui/valves")));
            Assert.Equal("R134a|R404A", Names(await Http("low-gwp", "ui/old-refs", new { valveId = "txv-2" })));
            Assert.Equal("R448A|R449A|R452A", Names(await Http("low-gwp", "ui/new-refs", new { valveId = "txv-2", oldRefId = "r404a" })));
            Assert.Equal(2, (await Http("low-gwp", "ui/data", new { valveId = "txv-5" })).Count());
            var entry = Assert.Single(await Http("low-gwp", "ui/data", new { valveId = "txv-5", oldRefId = "r134a", newRefId = "r1234ze(e)" }));
            Assert.Equal(("R", "New valve recommended", JTokenType.Null), ((string)entry["recColor"], (string)entry["recText"], entry["tuning"].Type));
        }

        [Fact]
        public async Task Low_gwp_refuses_an_update_whose_package_has_no_entries()
        {
            await Init("low-gwp");

            var error = await Assert.ThrowsAnyAsync<Exception>(() => Http("low-gwp", "download-update", method: "post"));

            Assert.Equal("Db is invalid", error.GetBaseException().Message);
            Assert.Equal(UpdateTaskState.Failed, App.GetRegisteredHandler<LowGwpHttpHanlder>("http", "low-gwp").UpdateTaskState);
            Assert.Equal(3, (await Http("low-gwp", "ui/valves")).Count());
        }

        [Fact]
        public async Task Spare_parts_nodes_come_from_the_embedded_package()
        {
            await Init("spare-parts");

            var valves = await Http("spare-parts", "node", new { url = "/valves/", culture = "de" });
            Assert.Equal(("Ventile", true), ((string)valves["title"], (bool)valves["nest"]));
            Assert.Equal(new[] { "/valves/expansion", "/valves/solenoid" }, valves["children"].Select(x => (string)x["url"]).OrderBy(x => x));

            var orifices = await Http("spare-parts", "node", new { url = "/valves/expansion/orifices" });
            Assert.Equal(new[] { "SP-1001", "SP-1002" }, orifices["children"].Select(x => (string)x["codeNumber"]).OrderBy(x => x));

            var product = await Http("spare-parts", "node", new { url = "/valves/expansion/orifices?codeNumber=SP-1002" });
            Assert.Equal(("Orifice No. 1", "Orifice assemblies", "valves/expansion/orifice-1"), ((string)product["title"], (string)product["parentNodeTitle"], (string)product["pthPath"]));
        }

        [Theory]
        [InlineData("coil", "Coils", "Solenoid valves")]
        [InlineData("sp-3001", "Gasket sets", "Compressors")]
        public async Task Spare_parts_search_finds_nodes_by_text_and_code_number(string keyword, string title, string parent)
        {
            await Init("spare-parts");

            var first = (await Http("spare-parts", "search", new { keyword })).First();

            Assert.Equal((title, parent), ((string)first["title"], (string)first["parentNodeTitle"]));
        }

        [Fact]
        public async Task Ui_and_locale_answer_from_embedded_resources_where_a_module_has_them()
        {
            var ui = await Http("low-gwp", "ui");
            Assert.Equal(("en", 3), ((string)ui["activeCultures"][0], ui["valves"].Count()));
            Assert.Equal("Low GWP", (string)(await Http("low-gwp", "locale", new { culture = "de" }))["title"]);
        }

        [Theory]
        [InlineData("ui", "/api/txv-selection/ui")]
        [InlineData("locale", "/api/txv-selection/locale")]
        public async Task Ui_and_locale_are_forwarded_to_the_api_where_a_module_overrides_them(string endpoint, string path)
        {
            Assert.Equal(path, (string)(await Http("txv-selection", endpoint))["path"]);
        }
    }
}

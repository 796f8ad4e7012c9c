using System;
using System.Threading.Tasks;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BrateVik.Mobile.Tests
{
    public class HttpHandlerTests
    {
        static async Task<JToken> Answer(string method, string data)
        {
            var script = await TestApp.Post($"{{id: 9, handler: 'http', scope: 'global', method: '{method}', data: {data}}}");
            var start = script.IndexOf(",9,") + 3;
            return new JObject { ["kind"] = script.Substring(0, script.IndexOf('(')), ["value"] = JToken.Parse(script.Substring(start, script.Length - start - 1)) };
        }

        [Fact]
        public async Task A_failing_status_is_rejected_with_the_error_model()
        {
            var answer = await Answer("get", "{endpoint: 'fail'}");

            Assert.Equal("reject", (string)answer["kind"]);
            Assert.Equal(404, (int)answer["value"]["status"]);
            Assert.Equal("NotFound", (string)answer["value"]["statusText"]);
            Assert.Equal("missing", (string)answer["value"]["data"]["error"]);
            Assert.Equal(TestApp.ApiHost + "api/global/fail", (string)answer["value"]["config"]["url"]);
        }

        [Fact]
        public async Task Offline_only_local_routes_answer()
        {
            Environment.SetEnvironmentVariable("ESSENTIALS_NETWORK_ACCESS", "None");
            try
            {
                var forwarded = await Answer("get", "{endpoint: 'parts'}");
                Assert.Equal("reject", (string)forwarded["kind"]);
                Assert.Equal(408, (int)forwarded["value"]["status"]);

                Assert.Equal("resolve", (string)(await Answer("get", "{endpoint: 'get-endpoint-url', params: {endpoint: 'x'}}"))["kind"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ESSENTIALS_NETWORK_ACCESS", null);
            }
        }

        [Theory]
        [InlineData("//evil.example/api", "Protocol-relative URLs are not allowed.")]
        [InlineData("https://evil.example/api", "Requests to specified hostname are not allowed.")]
        public void Endpoints_must_lie_under_the_api_host(string endpoint, string error)
        {
            var apiHost = TestApp.ApiHost;
            var handler = App.GetRegisteredHandler<HttptHandler>("http", "global");

            Assert.StartsWith(error, Assert.Throws<HandlerException>(() => handler.ValidateEndpoint(endpoint)).HandlerError.ToString());
            Assert.True(handler.ValidateEndpoint(apiHost + "api/global/parts"));
            Assert.False(handler.ValidateEndpoint("parts"));
        }

        [Fact]
        public async Task Ui_and_locale_come_from_the_embedded_resources()
        {
            var ui = (await Answer("get", "{endpoint: 'ui'}"))["value"];
            Assert.Equal(new JArray(new JObject { ["id"] = "global" }), ui["modules"]);
            Assert.False(string.IsNullOrEmpty((string)ui["activityToken"]));
            Assert.Equal(TestApp.ApiHost, (string)ui["appConfig"]["brateVikApiHost"]);

            var de = (await Answer("post", "{endpoint: 'locale', params: {culture: 'de'}}"))["value"];
            Assert.Equal(JToken.Parse("{title: 'Refrigerants', labels: {ok: 'OK', cancel: 'Abbrechen'}}"), de);
        }
    }
}

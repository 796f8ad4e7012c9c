using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Mobile.Core;
using Xunit;

namespace BrateVik.Mobile.Tests
{
    public class StoreAndAnalyticsTests
    {
        [Fact]
        public async Task Keys_listed_for_files_are_kept_as_json_files()
        {
            await TestApp.Post("{id: 1, handler: 'store', scope: 'test', method: 'set', data: {data: {key: 'big', value: [1, 2]}}}");

            Assert.Equal("[1,2]", File.ReadAllText(App.GetFilePath("test", "big.json")));
            Assert.Equal("resolve(\"test\",2,[1,2])", await TestApp.Post("{id: 2, handler: 'store', scope: 'test', method: 'get', data: {data: {key: 'big'}}}"));
            await TestApp.Post("{id: 3, handler: 'store', scope: 'test', method: 'remove', data: {data: {key: 'big'}}}");
            Assert.False(File.Exists(App.GetFilePath("test", "big.json")));
        }

        [Fact]
        public async Task Culture_defaults_to_english_and_setting_it_sets_the_app_culture()
        {
            Assert.Equal("resolve(\"global\",1,\"en\")", await TestApp.Post("{id: 1, handler: 'store', scope: 'global', method: 'get', data: {data: {key: '$culture'}}}"));
            string announced = null;
            App.OnCultureSet += (sender, culture) => announced = culture;

            await TestApp.Post("{id: 2, handler: 'store', scope: 'global', method: 'set', data: {data: {key: '$culture', value: 'de'}}}");

            Assert.Equal(("de", "de"), (App.CurrentCulture, announced));
            Assert.Equal("resolve(\"global\",3,\"de\")", await TestApp.Post("{id: 3, handler: 'store', scope: 'global', method: 'get', data: {data: {key: '$culture'}}}"));
        }

        [Theory]
        [InlineData("{event: 'Page-View'}", "resolve(\"global\",1,true)", "global__page_view")]
        [InlineData("{event: 'Page View'}", "reject(\"global\",1,\"Event Id 'global__page view' does not match the pattern '^[a-z]([a-z0-9_]{2,39})$'\")", null)]
        [InlineData("{event: '9lives', excludePrefix: true}", "reject(\"global\",1,\"Event Id '9lives' does not match the pattern '^[a-z]([a-z0-9_]{2,39})$'\")", null)]
        [InlineData("{event: ' '}", "reject(\"global\",1,\"event name is required\")", null)]
        public async Task Analytics_events_are_prefixed_with_the_scope_and_checked(string data, string script, string logged)
        {
            var events = ((TestHost)App.Host).Events;
            events.Clear();

            Assert.Equal(script, await TestApp.Post("{id: 1, handler: 'analytics', scope: 'global', method: 'send', data: " + data + "}"));
            Assert.Equal(logged, events.SingleOrDefault());
        }
    }
}

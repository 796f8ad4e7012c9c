using System.Threading.Tasks;
using BrateVik.Mobile.Core;
using Xunit;

namespace BrateVik.Mobile.Tests
{
    public class JsBridgeTests
    {
        [Fact]
        public async Task A_message_reaches_its_handler_by_name_and_scope_ignoring_case_and_binds_by_type()
        {
            var script = await TestApp.Post("{id: 1, handler: 'Probe', scope: 'GLOBAL', method: 'ECHO', data: {text: 'hi'}, ct: 'c0'}");

            Assert.Equal("resolve(\"global\",1,{\"Text\":\"hi\",\"hasBridge\":true,\"cancellable\":true})", script);
        }

        [Theory]
        [InlineData("{id: 2, handler: 'probe', scope: 'global', method: 'fail'}", "reject(\"global\",2,{\"code\":42})")]
        [InlineData("{id: 3, handler: 'nothing', scope: 'global', method: 'fail'}", "reject(\"global\",3,\"No handler is registered as 'nothing.global'.\")")]
        [InlineData("{id: 4, handler: 'probe', scope: 'global', method: 'nothing'}", "reject(\"global\",4,\"Handler does not define method 'nothing'\")")]
        [InlineData("{id: 0, handler: 'probe', scope: 'global', method: 'echo'}", "dispatch(\"native.handler.error\",\"missing required arguments 'id'\")")]
        public async Task Failures_are_rejected_or_dispatched(string message, string script)
        {
            Assert.Equal(script, await TestApp.Post(message));
        }

        [Fact]
        public async Task Unreadable_message_is_dispatched_as_an_error()
        {
            Assert.StartsWith("dispatch(\"native.handler.error\",", await TestApp.Post("{not json"));
        }

        [Fact]
        public async Task A_cancel_message_cancels_the_running_request()
        {
            var webView = new RecordingWebView();
            var waiting = webView.JsRequestHandler.Respond("{id: 5, handler: 'probe', scope: 'global', method: 'wait', ct: 'w5'}");

            await webView.JsRequestHandler.Respond("{id: 6, handler: 'cancel', scope: 'global', method: 'cancel', data: {ct: 'w5'}}");
            await waiting;

            Assert.Equal(new[] { "resolve(\"global\",6,true)", "cancelled(\"global\",5)" }, webView.Scripts);
            Assert.StartsWith("reject(\"global\",7,\"No cancellation token found", await TestApp.Post("{id: 7, handler: 'cancel', scope: 'global', data: {ct: 'w5'}}"));
        }
    }
}

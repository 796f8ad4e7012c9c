using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Mobile.DIP.Droid.Model
{
    /// <summary>
    /// The sign-in client's back-channel: each request is handed to the given function, which may
    /// change or replace it, before it is sent on.
    /// </summary>
    public class BackchannelHttpMessageHandler : DelegatingHandler
    {
        private readonly Func<HttpRequestMessage, Task<HttpRequestMessage>> prepareRequest;

        public BackchannelHttpMessageHandler(Func<HttpRequestMessage, Task<HttpRequestMessage>> prepareRequest)
        {
            this.prepareRequest = prepareRequest;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return await base.SendAsync(await prepareRequest(request), cancellationToken);
        }
    }
}

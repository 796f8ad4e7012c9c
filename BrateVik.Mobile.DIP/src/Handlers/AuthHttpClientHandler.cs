/*
 * Adds an Authorization Bearer header with the current access token to each outgoing request, then
 * sends it normally.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using BrateVik.Mobile.DIP;
using System;

namespace BrateVik.Mobile.DIP.Handlers {
    public class AuthHttpClientHandler : HttpClientHandler {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken) {

            // May trigger a token refresh through AuthService's cache; when no valid token
            // results, the request goes out without the header rather than failing.
            var runtimeAuthTokens = await AuthService.Current?.GetRuntimeAuthTokens();
            string accessToken = null;
            if (runtimeAuthTokens?.TryGetAccessToken(out accessToken) == true) {
                request.Headers.Add("Authorization", $"Bearer {accessToken}");
            }

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}

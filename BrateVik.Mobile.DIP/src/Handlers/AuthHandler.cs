/*
 * Exposes login, logout and token retrieval under the names in their HandlerMethod attributes,
 * each delegating to the host's IAuthService. Login and logout pass the caller's web view wrapper
 * through to the service. The token methods return the current cached token as a one-property JSON
 * object, or throw with the underlying error.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Foundation;
using BrateVik.Mobile.DIP;
using BrateVik.Mobile.DIP.Handlers;
using BrateVik.Mobile.DIP.Models;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.DIP.Handlers {
    public abstract class AuthHandler : Handler, IHandler {
        /// <summary>
        /// Resolved from App.Host on every access.
        /// </summary>
        private IAuthService AuthService => (App.Host as IAuthHost).AuthService;

        [HandlerMethod("login")]
        public virtual async Task<JToken> Login(JToken request, IJsRequestHandler jsRequestHandler) {
            System.Diagnostics.Debug.WriteLine("[LOGIN]");
            // Offline is reported by throwing here; any other login failure comes back inside the
            // serialized RuntimeAuthTokens, because AuthService.Login returns errors rather than
            // throwing.
            if (App.Host.IsOffline) {
                System.Diagnostics.Debug.WriteLine("[/LOGIN-OFFLINE]");
                throw new DeviceIsOfflineException();
            }

            var result = JToken.FromObject(await AuthService.Login(jsRequestHandler?.WebViewWrapper));

            System.Diagnostics.Debug.WriteLine("[LOGIN/]");

            return result;
        }

        [HandlerMethod("logout")]
        public virtual async Task<JToken> Logout(JToken request, IJsRequestHandler jsRequestHandler) {
            // Errors from the provider logout propagate, so true is returned only when logout
            // completed.
            await AuthService.Logout(jsRequestHandler?.WebViewWrapper);
            return JToken.FromObject(true);
        }

        [HandlerMethod("getAccessToken")]
        public async Task<JToken> GetAccessTokenAlias(JToken request) => await GetAccessToken(request);

        [HandlerMethod("get-access-token")]
        public async Task<JToken> GetAccessToken(JToken request) {
            
                System.Diagnostics.Debug.WriteLine("[AUTH] BEFORE CALLING AWAIT AuthService.GetRuntimeAuthTokens();");

            var runtimeAuthTokens = await AuthService.GetRuntimeAuthTokens();

            System.Diagnostics.Debug.WriteLine("[AUTH] AFTER CALLING AWAIT AuthService.GetRuntimeAuthTokens();");

            System.Diagnostics.Debug.WriteLine($"[AuthHandler] Get -runtimeAuthTokens: {!(runtimeAuthTokens is null)}");

            string accessToken = null;
            // A null result, an error result or a missing token all take this branch; the thrown
            // message appends the stored exception's message and wraps that exception as the inner
            // one.
            if (runtimeAuthTokens?.TryGetAccessToken(out accessToken) != true) {

                System.Diagnostics.Debug.WriteLine($"[AuthHandler] Could not retrieve the Access Token: {!(runtimeAuthTokens is null)}");
                System.Diagnostics.Debug.WriteLine($"[AuthHandler] Exception Message: {runtimeAuthTokens?.Exception?.Message }");
                System.Diagnostics.Debug.WriteLine($"[AuthHandler] " + runtimeAuthTokens?.TryGetAccessToken(out accessToken));

                throw new Exception("Unable to get access token. " + runtimeAuthTokens?.Exception?.Message, runtimeAuthTokens?.Exception);
            }

            // Serializes to an object with a single accessToken property.
            return JToken.FromObject(new {
                accessToken
            });
            

        }

        [HandlerMethod("get-identity-token")]
        public async Task<JToken> GetIdentityToken(JToken request) {
            var runtimeAuthTokens = await AuthService.GetRuntimeAuthTokens();

            string identityToken = null;
            // Same checks as GetAccessToken, applied to the identity token.
            if (runtimeAuthTokens?.TryGetIdentityToken(out identityToken) != true) {
                throw new Exception("Unable to get identity token. " + runtimeAuthTokens?.Exception?.Message, runtimeAuthTokens?.Exception);
            }

            return JToken.FromObject(new {
                identityToken
            });
        }
    }
}

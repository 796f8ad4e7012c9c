/*
 * Keeps a user signed in with an identity provider and hands out current access and identity
 * tokens. Login, RefreshRuntimeAuthTokens, Logout and IsLoggedIn all take one AsyncLock. The
 * refresh token and user id live in secure storage behind an in-memory copy, and the current
 * tokens live in a CacheProvider whose refresh callback is RefreshRuntimeAuthTokens. Subclasses
 * supply the provider calls and the token parsing, and the IdentityId from GetUserInfoFromToken is
 * what gets stored as the user id. A failed refresh erases the stored refresh token, so the next
 * Login starts an interactive sign-in.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.Helpers;
using BrateVik.Mobile.DIP.Models;
using BrateVik.Mobile.Core;
using System.Security.Claims;
using Microsoft.Maui.ApplicationModel;
using BrateVik.Core.Providers;
using Newtonsoft.Json;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Foundation;
using BrateVik.Mobile.DIP.Handlers;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;

namespace BrateVik.Mobile.DIP {
    public abstract class AuthService : IAuthService {
        /// <summary>
        /// App.Host must implement IAuthHost; otherwise the as-cast yields null and reading
        /// AuthService throws NullReferenceException.
        /// </summary>
        public static IAuthService Current => (App.Host as IAuthHost).AuthService;
        public IAuthConfig Config { get; }

        /// <summary>
        /// Held by IsLoggedIn, RefreshRuntimeAuthTokens, Login and Logout so two of them never read
        /// and rewrite the stored refresh token at the same time.
        /// </summary>
        private readonly AsyncLock _AsycAuthLock = new AsyncLock();

        private CacheProvider<RuntimeAuthTokens> _RuntimeAuthTokensProvider;
        /// <summary>
        /// Created on first access and then reused; LogoutLocally clears it rather than replacing
        /// it.
        /// </summary>
        private CacheProvider<RuntimeAuthTokens> RuntimeAuthTokensProvider
            => _RuntimeAuthTokensProvider ?? (_RuntimeAuthTokensProvider = CreateRuntimeAuthTokensProvider());

        private CacheProvider<RuntimeAuthTokens> CreateRuntimeAuthTokensProvider()
            => new CacheProvider<RuntimeAuthTokens>(RefreshRuntimeAuthTokens) {
                IsCachedDataExpired = (cache) => {
                    // No cached data yet counts as expired, which forces a refresh.
                    if (cache is null) {
                        return true;
                    }

                    // Tokens count as expired two minutes early: for a token expiring 90 seconds
                    // from now, Expiration is earlier than now plus two minutes, so the cache
                    // calls RefreshRuntimeAuthTokens.
                    return cache?.Expiration < DateTime.UtcNow.AddMinutes(2);
                }
            };

        public AuthService(IAuthConfig config) {
            Config = config;
        }

        /// <summary>
        /// Goes through the CacheProvider, whose refresh callback is RefreshRuntimeAuthTokens and
        /// whose expiry test is the lambda above.
        /// </summary>
        public async Task<RuntimeAuthTokens> GetRuntimeAuthTokens() {
            return await RuntimeAuthTokensProvider.GetCacheAsync();
        }

        /// <summary>
        /// Logged in means a non-empty refresh token is held in memory or secure storage; the
        /// access token is not checked.
        /// </summary>
        public async Task<bool> IsLoggedIn() {
            using (await _AsycAuthLock.LockAsync()) {
                return (await GetStoredRefreshToken()).IsNotEmpty();
            }
        }

        public async Task<RuntimeAuthTokens> RefreshRuntimeAuthTokens() {

            System.Diagnostics.Debug.WriteLine("[AuthService] START RefreshRuntimeAuthTokens");

            // IsLoggedIn is awaited before _AsycAuthLock is taken here because it takes that same
            // lock itself.
            if (App.Host.IsOffline || !(await IsLoggedIn())) {
                System.Diagnostics.Debug.WriteLine("[AuthService] END RefreshRuntimeAuthTokens: not logged in or offline");
                // The access expiry is a day back and the identity expiry stays at its default
                // minimum, so this result's Expiration is in the past and the cache retries on the
                // next read.
                return new RuntimeAuthTokens(new DeviceIsOfflineException()) { AccessTokenExpiration = DateTime.UtcNow.AddDays(-1) };
            }

            RuntimeAuthTokens runtimeAuthTokens;
            System.Diagnostics.Debug.WriteLine("[AuthService] Getting _AsycAuthLock");
            using (await _AsycAuthLock.LockAsync()) {
                System.Diagnostics.Debug.WriteLine("[AuthService] Aquired _AsycAuthLock");
                try {
                    // Read again under the lock, since Login or Logout may have changed the token
                    // between the IsLoggedIn check and here.
                    string refreshToken = await GetStoredRefreshToken();

                    if (refreshToken.IsEmpty()) {
                        System.Diagnostics.Debug.WriteLine("[AuthService] END RefreshRuntimeAuthTokens: refresh token not found");
                        throw new Exception("Refresh token was not found");
                    }

                    var authTokens = await RefreshAuthTokensFromAuth0(refreshToken);
                    var userInfo = GetUserInfoFromToken(authTokens);
                    // When the provider returns no new refresh token the old one is kept; the user
                    // id becomes the IdentityId parsed from the new tokens.
                    await StoreRefreshToken(authTokens.RefreshToken ?? refreshToken, userInfo.IdentityId);

                    runtimeAuthTokens = new RuntimeAuthTokens(authTokens);
                }
                catch (Exception ex) {
                    // Any failure, including a network error, erases the stored refresh token and
                    // user id, so IsLoggedIn turns false and the user must sign in again.
                    await StoreRefreshToken(null, null);
                    runtimeAuthTokens = new RuntimeAuthTokens(ex);
                    App.LogError($"Unable to refresh runtime tokens. {ex}");
                }
            }
            System.Diagnostics.Debug.WriteLine("[AuthService] END RefreshRuntimeAuthTokens");

            return runtimeAuthTokens;
        }

        /// <summary>
        /// Tries a silent refresh with the stored refresh token first and falls back to interactive
        /// sign-in only if that fails or none is stored. Success or error is written to the token
        /// cache and returned, not thrown.
        /// </summary>
        public async Task<RuntimeAuthTokens> Login(IWebViewWrapper webViewWrapper = null) {
            RuntimeAuthTokens runtimeAuthTokens;
            TaskCompletionSource<AuthTokens> tcs;
            using (await _AsycAuthLock.LockAsync()) {

                System.Diagnostics.Debug.WriteLine("[AuthService] BEGIN Login");

                if (App.Host.IsOffline) {
                    System.Diagnostics.Debug.WriteLine("[AuthService] END Login: offline");
                    // Offline returns an error result without touching the cache or the stored
                    // refresh token.
                    return new RuntimeAuthTokens(new DeviceIsOfflineException()) { AccessTokenExpiration = DateTime.MinValue };
                }

                try {

                    tcs = new TaskCompletionSource<AuthTokens>();
                    AuthTokens authTokens = null;

                    // Read directly instead of through IsLoggedIn, which would take _AsycAuthLock
                    // again while it is held here.
                    string refreshToken = await GetStoredRefreshToken();

                    if (refreshToken.IsNotEmpty()) {
                        try {
                            System.Diagnostics.Debug.WriteLine("[AuthService] Login: Refresh Access Token");
                            authTokens = await RefreshAuthTokensFromAuth0(refreshToken);
                            tcs.SetResult(authTokens);
                        }
                        catch {
                            // A rejected refresh token is discarded before falling through to the
                            // interactive sign-in below.
                            await StoreRefreshToken(null, null);
                        }
                    }

                    if (authTokens is null) {
                        System.Diagnostics.Debug.WriteLine("[AuthService] Login: Log In");
                        // LoginToAuth0 runs on the main thread, and the TaskCompletionSource
                        // carries its result or exception back out of the delegate.
                        await MainThread.InvokeOnMainThreadAsync(async () => {
                            try {
                                authTokens = await LoginToAuth0(webViewWrapper);
                                tcs.SetResult(authTokens);
                            }
                            catch (Exception ex) {
                                tcs.SetException(ex);
                            }
                        });
                    }

                    // A sign-in exception set on the TaskCompletionSource is rethrown here and
                    // lands in the catch below.
                    authTokens = await tcs.Task;
                    var userInfo = GetUserInfoFromToken(authTokens);
                    // Keeps the existing refresh token if the response has no new one.
                    await StoreRefreshToken(authTokens.RefreshToken ?? await GetStoredRefreshToken(), userInfo.IdentityId);

                    runtimeAuthTokens = new RuntimeAuthTokens(authTokens);
                }
                catch (Exception ex) {
                    runtimeAuthTokens = new RuntimeAuthTokens(ex);
                    App.LogError($"Unable to login. {ex}");
                }
                // Cached even when it is an error result; such a result has default expirations,
                // so the cache treats it as expired on the next read.
                RuntimeAuthTokensProvider.SetCache(runtimeAuthTokens);

                System.Diagnostics.Debug.WriteLine("[AuthService] END Login");

                return runtimeAuthTokens;
            }
        }

        /// <summary>
        /// Clears local state first, so the device counts as signed out even if the provider logout
        /// below fails; that failure is logged and rethrown to the caller.
        /// </summary>
        public async Task Logout(IWebViewWrapper webViewWrapper = null) {
            using (await _AsycAuthLock.LockAsync()) {
                await LogoutLocally();
                try {
                    TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                    await MainThread.InvokeOnMainThreadAsync(async () => {
                        try {
                            bool success = await LogoutFromAuth0(webViewWrapper);
                            tcs.SetResult(success);
                        }
                        catch (Exception ex) {
                            tcs.SetException(ex);
                        }
                    });

                    // A false result from LogoutFromAuth0 becomes an exception so it is logged and
                    // rethrown like a thrown error.
                    if (!(await tcs.Task)) {
                        throw new Exception("Unable to logout from Auth0");
                    }
                }
                catch (Exception ex) {
                    App.LogError($"Unable to logout. {ex}");
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Takes no lock itself; Logout calls it while holding _AsycAuthLock.
        /// </summary>
        public async Task LogoutLocally() {
            RuntimeAuthTokensProvider.Clear();

            await StoreRefreshToken(null, null);
        }

        /// <summary>
        /// Returns null whenever no refresh token is stored, without reading the user id.
        /// </summary>
        public async Task<string> GetUserId() {
            if (await IsLoggedIn()) {
                return await GetStoredUserId();
            }
            return null;
        }

        /// <summary>
        /// Updates the in-memory copies first, then mirrors them to secure storage, removing a key
        /// when its value is null or empty; LogoutLocally's (null, null) call therefore deletes
        /// both entries.
        /// </summary>
        protected async Task StoreRefreshToken(string refreshToken, string userId) {
            _RefreshToken = refreshToken;
            _UserId = userId;

            if (refreshToken.IsEmpty()) {
                App.Host.SecureStorageService.Remove(AuthConstants.TokenKeys.RefreshTokenKey);
            }
            else {
                await App.Host.SecureStorageService.SetAsync(AuthConstants.TokenKeys.RefreshTokenKey, refreshToken);
            }

            if (userId.IsEmpty()) {
                App.Host.SecureStorageService.Remove(AuthConstants.TokenKeys.UserIdKey);
            }
            else {
                await App.Host.SecureStorageService.SetAsync(AuthConstants.TokenKeys.UserIdKey, userId);
            }
        }

        string _RefreshToken { get; set; }
        string _UserId { get; set; }

        /// <summary>
        /// An empty in-memory value falls through to secure storage and the result is remembered; a
        /// null read leaves the field empty, so storage is queried again next time.
        /// </summary>
        protected async Task<string> GetStoredRefreshToken() {
            if (_RefreshToken.IsNotEmpty()) {
                return _RefreshToken;
            }

            _RefreshToken = await App.Host.SecureStorageService.GetAsync(AuthConstants.TokenKeys.RefreshTokenKey);

            return _RefreshToken;
        } 
        
        /// <summary>
        /// Same memory-then-storage lookup as GetStoredRefreshToken, applied to the user id.
        /// </summary>
        protected async Task<string> GetStoredUserId() {
            if (_UserId.IsNotEmpty()) {
                return _UserId;
            }

            _UserId = await App.Host.SecureStorageService.GetAsync(AuthConstants.TokenKeys.UserIdKey);

            return _UserId;
        }

        /// <summary>
        /// Adds Config.Scope to an IdentityModel refresh-token request that has no scope and leaves
        /// every other request untouched. Example: a POST to .../token with body
        /// grant_type=refresh_token&amp;refresh_token=abc gains a scope field. A request with
        /// another grant_type or a scope already set is returned as is.
        /// </summary>
        protected async Task<HttpRequestMessage> EnsureScopeForRefreshRequest(HttpRequestMessage request) {

            if (request is not IdentityModel.Client.ProtocolRequest protocolRequest) {
                return request;
            }

            bool isTokenRefresh = 
                protocolRequest.Method == System.Net.Http.HttpMethod.Post && 
                protocolRequest.RequestUri.AbsolutePath.EndsWith("/token");

            if (!isTokenRefresh) {
                return request;
            }

            // The form body is parsed as a query string; ParseQueryString decodes the values and
            // FormUrlEncodedContent re-encodes them when the body is rebuilt.
            var collection = HttpUtility.ParseQueryString(await request.Content.ReadAsStringAsync());

            var isRefresToken = collection["grant_type"] == "refresh_token";
            var isEmptyScope = collection["scope"].IsEmpty();
            if (!isRefresToken || !isEmptyScope) {
                return request;
            }

            collection["scope"] = Config.Scope;

            var postData = new Dictionary<string, string>();
            foreach (string key in collection.AllKeys) {
                postData.Add(key, collection[key]);
            }

            // The rebuilt body replaces request.Content, so the original content object is no
            // longer sent.
            request.Content = new FormUrlEncodedContent(postData);

            return request;
        }

        /// <summary>
        /// The IdentityId of the returned UserInfo is what Login and RefreshRuntimeAuthTokens store
        /// as the user id.
        /// </summary>
        public abstract UserInfo GetUserInfoFromToken(AuthTokens authTokens);

        public abstract DateTimeOffset GetTokenExpiration(string token);

        protected abstract Task<AuthTokens> LoginToAuth0(IWebViewWrapper webViewWrapper = null);

        /// <summary>
        /// May return tokens without a RefreshToken, in which case callers keep the stored one; a
        /// thrown exception makes callers discard the stored refresh token.
        /// </summary>
        protected abstract Task<AuthTokens> RefreshAuthTokensFromAuth0(string refreshToken);

        /// <summary>
        /// Returning false makes Logout throw.
        /// </summary>
        protected abstract Task<bool> LogoutFromAuth0(IWebViewWrapper webViewWrapper = null);
    }
}

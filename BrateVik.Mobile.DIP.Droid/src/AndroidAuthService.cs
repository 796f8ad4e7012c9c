/*
 * Android implementation of the Auth0 login, logout and token-refresh flows, plus decoding of JWTs
 * for expiry and user claims. Login and logout run through PerformAndCancelOnActivityResume. It
 * builds an Auth0 client bound to the current activity and races the browser flow against the user
 * returning to that activity. A refresh uses whatever client was stored last in _auth0Client. That
 * is the activity-bound client from the latest login or logout, or the one built in the
 * constructor if neither has run.
 */
using Android.App;
using Auth0.OidcClient;
using BrateVik.Mobile.Core.Droid;
using BrateVik.Mobile.Core.Droid.WebActivity;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.DIP.Droid.Model;
using BrateVik.Mobile.DIP.Exntenstions;
using BrateVik.Mobile.DIP.Models;
using IdentityModel;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Mobile.DIP.Droid
{
    public class AndroidAuthService : AuthService
    {
        /// <summary>
        /// Overwritten every time GetAuth0Client runs, including from
        /// PerformAndCancelOnActivityResume, so RefreshAuthTokensFromAuth0 always uses the most
        /// recently built client.
        /// </summary>
        private Auth0Client _auth0Client;
        public LazyFactory<JwtSecurityTokenHandler> SecurityTokenHandlerCache = LazyFactory.For<JwtSecurityTokenHandler>();

        /// <summary>
        /// SecurityTokenHandler
        /// </summary>
        public JwtSecurityTokenHandler SecurityTokenHandler => SecurityTokenHandlerCache.Value;


        public AndroidAuthService(IAuthConfig config) : base(config)
        {
            _auth0Client = GetAuth0Client();
        }

        /// <summary>
        /// Builds a fresh client from Config on every call and stores it in _auth0Client as a side
        /// effect. When an activity is given, the client is constructed with that activity. Token
        /// requests go through a BackchannelHttpMessageHandler that is given
        /// EnsureScopeForRefreshRequest.
        /// </summary>
        private Auth0Client GetAuth0Client(Activity activity = null)
        {
            var clientOptions = new Auth0ClientOptions
            {
                Domain = Config.Domain,
                ClientId = Config.ClientId,
                Scope = Config.Scope,
                BackchannelHandler = new BackchannelHttpMessageHandler(EnsureScopeForRefreshRequest)
            };

            if (activity is null)
            {
                _auth0Client = new Auth0Client(clientOptions);
            }
            else
            {
                _auth0Client = new Auth0Client(clientOptions, activity);
            }

            return _auth0Client;
        }
        protected override Task<AuthTokens> LoginToAuth0(IWebViewWrapper webViewWrapper = null)
        {
            return PerformAndCancelOnActivityResume(webViewWrapper,
                async (client, cancellationToken) =>
                {
                    // Sent with the authorize request as extra parameters so the issued access
                    // token targets Config.Audience.
                    var loginParameters = new
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        audience = Config.Audience
#pragma warning restore CS0618 // Type or member is obsolete
                    };

                    var loginResult = await client.LoginAsync(loginParameters, cancellationToken);

                    // A failed login faults the returned task with the Auth0 error text instead of
                    // producing tokens.
                    if (loginResult.IsError)
                    {
                        throw new AuthenticationException(loginResult.Error);
                    }

                    return new AuthTokens
                    {
                        AccessToken = loginResult.AccessToken,
                        AccessTokenExpiration = loginResult.AccessTokenExpiration,
                        IdentityToken = loginResult.IdentityToken,
                        IdentityTokenExpiration = GetTokenExpiration(loginResult.IdentityToken),
                        ErrorDescription = loginResult.Error,
                        RefreshToken = loginResult.RefreshToken,
                    };
                });
        }

        protected override async Task<AuthTokens> RefreshAuthTokensFromAuth0(string refreshToken)
        {
            var refreshParameters = new
            {
#pragma warning disable CS0618 // Type or member is obsolete
                audience = Config.Audience
#pragma warning restore CS0618 // Type or member is obsolete
            };

            // Uses the stored client rather than building one, so no activity is needed for a
            // refresh.
            var refreshResult = await _auth0Client.RefreshTokenAsync(refreshToken, refreshParameters);

            if (!refreshResult.IsError)
            {
                return new AuthTokens
                {
                    AccessToken = refreshResult.AccessToken,
                    AccessTokenExpiration = refreshResult.AccessTokenExpiration,
                    IdentityToken = refreshResult.IdentityToken,
                    IdentityTokenExpiration = GetTokenExpiration(refreshResult.IdentityToken),
                    ErrorDescription = refreshResult.Error,
                    RefreshToken = refreshResult.RefreshToken,
                };
            }
            else
            {
                // Any refresh error surfaces as RefreshTokenInvalidException carrying the Auth0
                // error text.
                throw new RefreshTokenInvalidException($"Can't authenticate using refresh token. Error: {refreshResult.Error}");
            }
        }

        protected override Task<bool> LogoutFromAuth0(IWebViewWrapper webViewWrapper = null)
        {
            return PerformAndCancelOnActivityResume(webViewWrapper,
                async (client, cancellationToken) =>
                {
                    var logoutResult = await client.LogoutAsync(cancellationToken: cancellationToken);

                    // Returns false if the user closes the browser during logout and success is true if the user has completed logout in the browser.
                    return logoutResult == IdentityModel.OidcClient.Browser.BrowserResultType.Success;
                });
        }


        /// <summary>
        /// Runs action on a background task and returns a TaskCompletionSource task that settles by
        /// whichever comes first. One outcome is the action finishing with a result or an
        /// exception. The other is a 5-second timer started by the first OnResumed of the activity,
        /// which fails the task and cancels the action's token.
        /// </summary>
        private Task<T> PerformAndCancelOnActivityResume<T>(IWebViewWrapper webViewWrapper, Func<Auth0Client, CancellationToken, Task<T>> action)
        {
            var activity = webViewWrapper?.GetActivity();

            // A null wrapper or a wrapper without an activity fails immediately, before any client
            // is built or flow started.
            if (activity is null)
                throw new Exception("Unable to get current activity.");

            var auth0Client = GetAuth0Client(activity);

            var cts = new CancellationTokenSource();

            var tcs = new TaskCompletionSource<T>();

            // Set by RunAction once the action ends either way; read by the resume timer to skip
            // failing a task that already finished.
            bool taskCompleted = false;

            void ResumeAuthEvent(object sender, EventArgs e)
            {
                // Unsubscribes on the first resume so only one timer is ever started per call.
                activity.OnResumed -= ResumeAuthEvent;
                Task.Factory.StartNew(async () =>
                {
                    // Grace period after the user returns. For example, if the browser hands back
                    // a result 2 seconds after resume, taskCompleted is true at the 5-second check
                    // and no exception is set.
                    await Task.Delay(TimeSpan.FromSeconds(5));
                    if (taskCompleted)
                        return;

                    // TrySetException is used because RunAction may have set the result in the
                    // meantime; whichever finishes first decides the outcome.
                    tcs.TrySetException(new AuthenticationException("User didn't complete Auth0 flow or flow failed."));
                    // Cancels the pending Auth0 call so RunAction's await stops instead of waiting
                    // indefinitely.
                    cts.Cancel();
                    cts.Dispose();
                });
            }

            async Task RunAction()
            {
                try
                {
                    var result = await action(auth0Client, cts.Token);
                    taskCompleted = true;
                    tcs.TrySetResult(result);
                }
                catch (Exception ex)
                {
                    taskCompleted = true;
                    tcs.TrySetException(ex);
                }
                finally
                {
                    // Removes the handler so a resume after completion does not start a timer.
                    // Removing a handler that the resume event already removed has no effect.
                    activity.OnResumed -= ResumeAuthEvent;
                    cts.Dispose();
                }
            }

            // Subscribed before the action starts so a resume during the browser flow is always
            // observed.
            activity.OnResumed += ResumeAuthEvent;
            Task.Factory.StartNew(RunAction);
            return tcs.Task;
        }

        /// <summary>
        /// Decode JWT and retrieve token expiration
        /// </summary>
        public override DateTimeOffset GetTokenExpiration(string token)
        {
            try
            {
                // ReadJwtToken only decodes the token without validating its signature; ValidTo is
                // the exp claim as a UTC DateTime, implicitly converted to DateTimeOffset.
                return SecurityTokenHandler.ReadJwtToken(token).ValidTo;
            }
            catch (Exception ex)
            {
                // Any decoding failure, including a null or malformed token, is rethrown with the
                // original as inner exception.
                throw new Exception("Unable to get token expiration.", ex);
            }
        }

        public override UserInfo GetUserInfoFromToken(AuthTokens authTokens)
        {
            return GetIdentityFromToken(authTokens).GetUserInfo();
        }

        public System.Security.Principal.IIdentity GetIdentityFromToken(AuthTokens authTokens)
        {
            // Reads the identity token, not the access token; a missing or malformed ID token
            // makes ReadJwtToken throw here.
            var token = SecurityTokenHandler.ReadJwtToken(authTokens.IdentityToken);
            // Copies all claims of the decoded ID token into the identity, which
            // GetUserInfoFromToken then maps to UserInfo.
            return IdentityModel.Identity.Create(string.Empty, token.Claims.ToArray());
        }
    }
}

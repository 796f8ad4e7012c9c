/*
 * Cached token pair handed to callers. It carries either the access and identity tokens with their
 * expirations, or the exception that stopped them being obtained.
 */
using System;
using BrateVik.Core.Extensions;

namespace BrateVik.Mobile.DIP.Models {
    public class RuntimeAuthTokens {
        public RuntimeAuthTokens() {
        }

        public RuntimeAuthTokens(Exception exception) {
            Exception = exception;
        }

        public RuntimeAuthTokens(AuthTokens authTokens) {
            // The refresh token is not copied, so it never reaches callers that read or serialize
            // this object.
            AccessToken = authTokens.AccessToken;
            AccessTokenExpiration = authTokens.AccessTokenExpiration;
            IdentityToken = authTokens.IdentityToken;
            IdentityTokenExpiration = authTokens.IdentityTokenExpiration;
        }

        public string AccessToken { get; set; }
        public DateTimeOffset AccessTokenExpiration { get; set; }
        public string IdentityToken { get; set; }
        public DateTimeOffset IdentityTokenExpiration { get; set; }
        /// <summary>
        /// Whichever token expires first. The error results built in AuthService leave the identity
        /// expiry at its default minimum, so their Expiration is in the past.
        /// </summary>
        public DateTimeOffset Expiration => AccessTokenExpiration < IdentityTokenExpiration ? AccessTokenExpiration : IdentityTokenExpiration;

        public bool TryGetAccessToken(out string accessToken) {
            accessToken = AccessToken;
            // An error result reports false even if a token string was set, though the token is
            // still copied to the out parameter.
            return !IsInvalid && accessToken.IsNotEmpty();
        }

        public bool TryGetIdentityToken(out string identityToken) {
            identityToken = IdentityToken;
            return !IsInvalid && identityToken.IsNotEmpty();
        }

        public bool IsInvalid => Exception != null;
        public Exception Exception { get; }
    }
}

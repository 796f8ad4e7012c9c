/*
 * Tokens and expirations returned by the provider calls; RefreshToken may be null, and AuthService
 * then keeps the refresh token already stored.
 */
using System;

namespace BrateVik.Mobile.DIP.Models {
    public class AuthTokens {
        public string AccessToken { get; set; }
        public string IdentityToken { get; set; }
        public string RefreshToken { get; set; }
        public string ErrorDescription { get; set; }
        public DateTimeOffset AccessTokenExpiration { get; set; }
        public DateTimeOffset IdentityTokenExpiration { get; set; }
    }
}

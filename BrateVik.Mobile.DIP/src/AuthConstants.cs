/*
 * String keys for the auth code. TokenKeys name the secure-storage entries where AuthService keeps
 * the refresh token and user id. ClaimsConstants name the claim types that
 * AuthentificationExtensions looks up in a ClaimsIdentity.
 */
namespace BrateVik.Mobile.DIP {
    public static class AuthConstants {
        /// <summary>
        /// Changing either key value makes entries already saved under the old key unreachable, so
        /// a stored login would then read as logged out.
        /// </summary>
        public static class TokenKeys {
            public static string RefreshTokenKey = "Auth0RefreshTokenKey";
            public static string UserIdKey = "Auth0UserIdKey";
        }
        public static class ClaimsConstants {
            /// <summary>
            /// The first four values equal System.Security.Claims.ClaimTypes for name identifier,
            /// email, given name and surname; Picture is a bare claim name.
            /// </summary>
            public const string NameIdentifier = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";

            public const string EmailAddress = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress";

            public const string FirstName = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname";

            public const string LastName = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname";

            public const string Picture = "picture";

            public static class CustomClaims {
                public const string ClaimNamespace = "https://dorrevia.com";

                /// <summary>
                /// Each custom claim type is ClaimNamespace plus a path segment, so IdentityIdClaim
                /// ends in /identity_id; concatenation and interpolation below build the strings
                /// the same way.
                /// </summary>
                public static readonly string IdentityIdClaim = CustomClaims.ClaimNamespace + "/identity_id";
                public static readonly string Street = $"{CustomClaims.ClaimNamespace}/street";
                public static readonly string City = $"{CustomClaims.ClaimNamespace}/city";
                public static readonly string State = $"{CustomClaims.ClaimNamespace}/state";
                public static readonly string Zip = $"{CustomClaims.ClaimNamespace}/zip";
                public static readonly string Country = $"{CustomClaims.ClaimNamespace}/country";
                public static readonly string PhoneNumber = $"{CustomClaims.ClaimNamespace}/phone_number";
                public static readonly string Company = $"{CustomClaims.ClaimNamespace}/company";
                public static readonly string Department = $"{CustomClaims.ClaimNamespace}/department";
                public static readonly string Language = $"{CustomClaims.ClaimNamespace}/language";
            }
        }
    }
}

/*
 * Turns a ClaimsIdentity into a UserInfo. It collapses the claims into a type-to-value map and
 * looks up each field by the claim types in AuthConstants. Two shortcut methods read single claims
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Web;
using BrateVik.Mobile.DIP.Models;

namespace BrateVik.Mobile.DIP.Exntenstions {
    public static class AuthentificationExtensions {
        public static UserInfo GetUserInfo(this IIdentity identity) {
            // Identities that are not a ClaimsIdentity, or that carry one claim or none, yield
            // null rather than an empty UserInfo.
            if (!(identity is ClaimsIdentity claimsIdentity) || claimsIdentity.Claims.Count() <= 1) {
                return null;
            }

            var claims = GetClaims(claimsIdentity);

            var userId = GetValue(claims, AuthConstants.ClaimsConstants.NameIdentifier);
            // Missing claims leave fields null. FirstName falls back to the identity's Name, and
            // ExternalEdentity keeps the source identity.
            var userInfo = new UserInfo() {
                Id = userId,
                Email = GetValue(claims, AuthConstants.ClaimsConstants.EmailAddress),

                FirstName = GetValue(claims, AuthConstants.ClaimsConstants.FirstName) ?? claimsIdentity?.Name,
                LastName = GetValue(claims, AuthConstants.ClaimsConstants.LastName),

                Picture = GetValue(claims, AuthConstants.ClaimsConstants.Picture),

                Street = GetValue(claims, AuthConstants.ClaimsConstants.CustomClaims.Street),
                City = GetValue(claims, AuthConstants.ClaimsConstants.CustomClaims.City),
                Zip = GetValue(claims, AuthConstants.ClaimsConstants.CustomClaims.Zip),
                PhoneNumber = GetValue(claims, AuthConstants.ClaimsConstants.CustomClaims.PhoneNumber),
                Company = GetValue(claims, AuthConstants.ClaimsConstants.CustomClaims.Company),
                Department = GetValue(claims, AuthConstants.ClaimsConstants.CustomClaims.Department),
                Country = GetValue(claims, AuthConstants.ClaimsConstants.CustomClaims.Country),
                State = GetValue(claims, AuthConstants.ClaimsConstants.CustomClaims.State),
                Language = GetValue(claims, AuthConstants.ClaimsConstants.CustomClaims.Language),
                ExternalEdentity = claimsIdentity
            };

            // Falls back to Email when the identity_id claim is absent, which is why it is set
            // after the initializer; AuthService stores this value as the user id.
            userInfo.IdentityId = GetValue(claims, AuthConstants.ClaimsConstants.CustomClaims.IdentityIdClaim) ?? userInfo.Email;

            return userInfo;
        }

        public static string GetUserEmail(this IIdentity identity)
            => (identity as ClaimsIdentity)?.FindFirst(AuthConstants.ClaimsConstants.EmailAddress)?.Value;

        /// <summary>
        /// Reads only the identity_id claim, with no email fallback, so it can be null where
        /// GetUserInfo's IdentityId is not.
        /// </summary>
        public static string GetUsername(this IIdentity identity)
            => (identity as ClaimsIdentity)?.FindFirst(AuthConstants.ClaimsConstants.CustomClaims.IdentityIdClaim)?.Value;

        private static IDictionary<string, string> GetClaims(ClaimsIdentity claimsIdentity) {
            var claims = new Dictionary<string, string>();
            foreach (var claim in claimsIdentity.Claims) {
                // Only the first claim of each type is kept; a later duplicate, such as a second
                // email claim, is ignored.
                if (!claims.ContainsKey(claim.Type)) {
                    claims.Add(claim.Type, claim.Value);
                }
            }

            return claims;
        }

        private static string GetValue(IDictionary<string, string> claims, string claimType) {
            // An absent type gives null, since TryGetValue leaves value at its default.
            claims.TryGetValue(claimType, out string value);

            return value;
        }
    }
}

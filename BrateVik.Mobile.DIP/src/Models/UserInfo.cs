/*
 * User profile built from identity claims, with a derived FullName and the source ClaimsIdentity
 * kept but left out of serialization.
 */
using System.Security.Claims;

namespace BrateVik.Mobile.DIP.Models {
    public class UserInfo {
        public string Id { get; set; }
        public string IdentityId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName {
            get {
                // Joins and trims the names, returning null when both are empty: first Ann with
                // last null gives Ann, while both null give a lone space that trims to empty and
                // becomes null.
                var fullName = (FirstName + " " + LastName).Trim();
                if (string.IsNullOrWhiteSpace(fullName)) {
                    fullName = null;
                }
                return fullName;
            }
        }
        public string Picture { get; set; }
        public string Email { get; set; }

        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string PhoneNumber { get; set; }
        public string Language { get; set; }
        public string Department { get; set; }

        public ClaimsIdentity ExternalEdentity { get; set; }
        public string Company { get; set; }

        /// <summary>
        /// Json.NET's ShouldSerialize naming convention uses this to always omit ExternalEdentity
        /// when a UserInfo is serialized.
        /// </summary>
        public bool ShouldSerializeExternalEdentity()
            => false;
    }
}

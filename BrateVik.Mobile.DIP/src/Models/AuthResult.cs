/*
 * Result of an authentication attempt: an error flag with a message, or the user's details.
 */
namespace BrateVik.Mobile.DIP.Models {
    public class AuthResult {
        public bool IsError { get; set; }
        public string Error { get; set; }
        public UserInfo UserInfo { get; set; }
    }
}

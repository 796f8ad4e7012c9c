using BrateVik.Mobile.Core;
using BrateVik.Mobile.DIP;

namespace TelvoNix.Droid
{
    /// <summary>
    /// The app's settings, read from its string resources at start.
    /// </summary>
    public class BrateVikAppConfig : AppConfig
    {
        public BrateVikAuthConfig AuthConfig { get; set; }

        public string DIPProfileSpaDomain { get; set; }
    }

    public class BrateVikAuthConfig : IAuthConfig
    {
        public string ClientId { get; set; }

        public string Domain { get; set; }

        public string Audience { get; set; }

        public string Scope { get; set; } = "openid profile email offline_access";
    }
}

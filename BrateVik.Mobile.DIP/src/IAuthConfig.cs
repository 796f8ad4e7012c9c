/*
 * Provider settings; Scope is what AuthService adds to refresh requests lacking one.
 */
namespace BrateVik.Mobile.DIP
{
    public interface IAuthConfig
    {
        string Domain { get; }
        string ClientId { get; }
        string Scope { get; }
        string Audience { get; }
    }
}

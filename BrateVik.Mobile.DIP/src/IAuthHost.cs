/*
 * Host contract exposing the IAuthService used by AuthService.Current and AuthHandler.
 */
namespace BrateVik.Mobile.DIP {
    public interface IAuthHost : BrateVik.Mobile.Core.IHost {
        IAuthService AuthService { get; }
    }
}

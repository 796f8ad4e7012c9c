/*
 * Contract implemented by AuthService. Token-returning members report failures inside
 * RuntimeAuthTokens, Logout throws, and LogoutLocally only clears local state.
 */
using System;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.DIP.Models;

namespace BrateVik.Mobile.DIP {
    public interface IAuthService {
        Task<RuntimeAuthTokens> Login(IWebViewWrapper webViewWrapper = null);
        Task<bool> IsLoggedIn();
        Task<RuntimeAuthTokens> RefreshRuntimeAuthTokens();
        Task Logout(IWebViewWrapper webViewWrapper = null);
        Task LogoutLocally();
        Task<RuntimeAuthTokens> GetRuntimeAuthTokens();
        UserInfo GetUserInfoFromToken(AuthTokens authTokens);
        DateTimeOffset GetTokenExpiration(string token);
        Task<string> GetUserId();
    }
}

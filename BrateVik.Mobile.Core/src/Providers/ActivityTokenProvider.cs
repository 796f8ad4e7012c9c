using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Providers
{
    public interface IActivityTokenProvider
    {
        Task<string> GetActivityToken();
    }

    /// <summary>
    /// The token that ties this installation's recent activities together: made once and kept in
    /// the app's preferences.
    /// </summary>
    public class ActivityTokenProvider : IActivityTokenProvider
    {
        private const string PreferencesKey = "activityToken";

        public Task<string> GetActivityToken()
        {
            var token = Preferences.Get(PreferencesKey, null);
            if (token.IsEmpty())
            {
                token = Guid.NewGuid().ToString();
                Preferences.Set(PreferencesKey, token);
            }
            return Task.FromResult(token);
        }
    }
}

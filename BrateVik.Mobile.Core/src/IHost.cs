using System;
using BrateVik.Mobile.Core.Services;

namespace BrateVik.Mobile.Core
{
    /// <summary>
    /// The platform the app runs on, as the handlers see it through App.Host.
    /// </summary>
    public interface IHost
    {
        bool IsOffline { get; }

        event EventHandler<bool> IsOfflineStateChanged;

        IHardwareService Hardware { get; }

        IFirebaseService FirebaseService { get; }

        IInstabugService InstabugService { get; }

        IBackgroundService BackgroundService { get; }

        ISecureStorageService SecureStorageService { get; }

        IUIService UIService { get; }

        string DeviceCountryIso { get; }

        void SetCulture(string cultureIso);
    }
}

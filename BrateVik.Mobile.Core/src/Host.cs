/*
 * Base for platform hosts: offline state comes from Xamarin.Essentials connectivity, and
 * SetCulture forwards to CultureDidChange, which subclasses can override.
 */
using System;
using BrateVik.Mobile.Core.Services;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core
{
    /// <summary>
    /// What every platform host shares: the network state and the culture hook.
    /// </summary>
    public abstract class Host
    {
        protected Host()
        {
            // Every connectivity change raises IsOfflineStateChanged with the recomputed value,
            // even when it did not flip.
            Connectivity.ConnectivityChanged += (sender, e) => IsOfflineStateChanged?.Invoke(this, IsOffline);
        }

        public bool IsOffline => Connectivity.NetworkAccess != NetworkAccess.Internet;

        public event EventHandler<bool> IsOfflineStateChanged;

        public abstract IUIService UIService { get; }

        public void SetCulture(string cultureIso) => CultureDidChange(cultureIso);

        protected virtual void CultureDidChange(string cultureIso) { }
    }
}

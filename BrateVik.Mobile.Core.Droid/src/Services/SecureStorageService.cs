/*
 * Wraps MAUI SecureStorage so that exceptions are logged instead of reaching callers: reads give
 * null, removals give false, and writes do nothing. Only a failed read tries to recover, by
 * clearing a preferences file named from the package and reading once more.
 */
using System;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace BrateVik.Mobile.Core.Droid.Services;

public class SecureStorageService : ISecureStorageService
{
    public async Task<string?> GetAsync(string key)
    {
        try
        {
            return await SecureStorage.GetAsync(key);
        }
        catch (Exception exc)
        {
            App.LogError($"SecureStorage GetAsync Exception: {key} {exc}");

            // Likely an issue with broken key store on Android
            // Reset secure storage to try and fix
            try
            {
                App.LogInfo($"Attepting to reset secure storage: {key}");

                // The whole file is cleared, not only the entry for the failing key.
                var spName = string.Concat(AppInfo.Current.PackageName, ".microsoft.maui.essentials.preferences");
                var sp = AndroidHost.Context.GetSharedPreferences(spName, global::Android.Content.FileCreationMode.Private);
                // The null-conditional calls skip the clear if no editor exists, and Commit writes
                // synchronously before the retry.
                sp?.Edit()?.Clear()?.Commit();

                return await SecureStorage.GetAsync(key);
            }
            catch (Exception exc2)
            {
                // Reset failed
                App.LogError($"SecureStorage GetAsync Reset Exception: {key} {exc2}");

                // Callers cannot tell this null from a key that is absent.
                return null;
            }
        }
    }

    public bool Remove(string key)
    {
        try
        {
            return SecureStorage.Remove(key);
        }
        catch (Exception exc)
        {
            App.LogError($"SecureStorage Remove Exception: {key} {exc}");

            // A failure here looks the same as a key that was not removed.
            return false;
        }
    }

    public async Task SetAsync(string key, string value)
    {
        try
        {
            await SecureStorage.SetAsync(key, value);
        }
        catch (Exception exc)
        {
            // Nothing is reset or retried here, and the awaited task still completes normally.
            App.LogError($"SecureStorage SetAsync Exception: {key} {exc}");
        }
    }
}

/*
 * Keeps the dark-mode choice as an integer in the platform preferences store. Reads and int writes
 * pass through an enum check, so a stored or supplied number outside DarkModeState becomes
 * DarkModeState.Unspecified.
 */
using System;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Helpers
{
    public class DarkModeHelper
    {
        private const string KeyInPreferences = "darkMode";

        public static DarkModeState GetDarkModePreference()
        {
            // When the key has never been written, Preferences.Get returns the default 0.
            var s = Preferences.Get(KeyInPreferences, 0);
            if (Enum.IsDefined(typeof(DarkModeState), s))
            {
                return (DarkModeState)s;
            }
            return DarkModeState.Unspecified;
        }

        public static void SetDarkModePreference(DarkModeState preference)
        {
            Preferences.Set(KeyInPreferences, (int)preference);
        }

        public static void ResetDarkModePreference()
        {
            // Stores a raw 0, the same value a read sees when nothing was ever saved.
            Preferences.Set(KeyInPreferences, 0);
        }

        /// <summary>
        /// For example, an input of 99 that is not a DarkModeState member is saved as Unspecified
        /// instead of 99.
        /// </summary>
        public static void SetDarkModePreference(int preference)
        {
            if (Enum.IsDefined(typeof(DarkModeState), preference))
            {
                SetDarkModePreference((DarkModeState)preference);
                return;
            }
            SetDarkModePreference(DarkModeState.Unspecified);
        }
    }
}

/*
 * Three dark-mode states; Unspecified is the default value 0.
 */
namespace BrateVik.Mobile.Core.Helpers
{
    public enum DarkModeState
    {
        Unspecified,
        Enabled,
        Disabled
    }
}

/*
 * Keyboard show and hide events, with UNKNOW as the default value 0.
 */
namespace BrateVik.Mobile.Core.Models
{
    public enum KeyboardEvent
    {
        UNKNOW,
        SHOW,
        HIDE
    }
}

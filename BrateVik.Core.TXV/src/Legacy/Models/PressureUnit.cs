/*
 * Has the same members as Legacy.Enums.PressureUnit but is a distinct type, so values convert
 * between them by cast.
 */
namespace BrateVik.Core.TXV.Legacy.Models
{
    public enum PressureUnit
    {
        Bar,
        Psi,
    }
}

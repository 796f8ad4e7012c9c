/*
 * Bar takes the implicit value 0 and is therefore the default unit.
 */
namespace BrateVik.Core.TXV.Legacy.Enums
{
    public enum PressureUnit
    {
        Bar,
        Psi,
    }
}

/*
 * Gauge has the implicit value 0, so it is the default PressureType.
 */
namespace BrateVik.Core.TXV.Legacy.Enums
{
    public enum PressureType
    {
        Gauge,
        Absolute,
    }
}

/*
 * Two gauge types; Dry has value 0 and is the default.
 */
namespace BrateVik.Core.Units
{
    public enum GaugeType
    {
        Dry,
        Wet
    }
}

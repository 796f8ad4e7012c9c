/*
 * Ten flow units; M3pH has value 0 and is the default.
 */
namespace BrateVik.Core.Units
{
    public enum FlowUnit
    {
        M3pH,
        M3pM,
        M3pS,
        LpH,
        LpM,
        LpS,
        USGpM,
        UKGpM,
        M3pDay,
        USGpH,
    }
}

/*
 * USGpH derives from M3pH, overriding only the rate with 0.003785411784.
 */
namespace BrateVik.Core.Units.Flow
{
    [FlowUnitDescriber(FlowUnit.USGpH)]
    public class USGpH : M3pH
    {
        public override double UnitToSIConversionRate => 0.003785411784;
    }
}

/*
 * LpH derives from M3pH, overriding only the rate with 0.001.
 */
namespace BrateVik.Core.Units.Flow
{
    [FlowUnitDescriber(FlowUnit.LpH)]
    public class LpH : M3pH
    {
        public override double UnitToSIConversionRate => 0.001;
    }
}

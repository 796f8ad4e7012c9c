/*
 * UKGpM derives from M3pH, overriding only the rate with 0.27276595596.
 */
namespace BrateVik.Core.Units.Flow
{
    [FlowUnitDescriber(FlowUnit.UKGpM)]
    public class UKGpM : M3pH
    {
        public override double UnitToSIConversionRate => 0.27276595596;
    }
}

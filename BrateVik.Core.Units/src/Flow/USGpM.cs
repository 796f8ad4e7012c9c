/*
 * USGpM derives from M3pH, overriding only the rate with 0.227124.
 */
namespace BrateVik.Core.Units.Flow
{
    [FlowUnitDescriber(FlowUnit.USGpM)]
    public class USGpM : M3pH
    {
        public override double UnitToSIConversionRate => 0.227124;
    }
}

/*
 * M3pDay derives from M3pH, overriding only the rate with 0.04167.
 */
namespace BrateVik.Core.Units.Flow
{
    [FlowUnitDescriber(FlowUnit.M3pDay)]
    public class M3pDay : M3pH
    {
        public override double UnitToSIConversionRate => 0.04167;
    }
}

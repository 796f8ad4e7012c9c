/*
 * LpS derives from M3pH; its rate works out to 0.001 × 3600 = 3.6.
 */
namespace BrateVik.Core.Units.Flow
{
    [FlowUnitDescriber(FlowUnit.LpS)]
    public class LpS : M3pH
    {
        public override double UnitToSIConversionRate => 0.001 * 3600.0;
    }
}

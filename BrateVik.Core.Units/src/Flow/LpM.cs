/*
 * LpM derives from M3pH; its rate works out to 0.001 × 60 = 0.06.
 */
namespace BrateVik.Core.Units.Flow
{
    [FlowUnitDescriber(FlowUnit.LpM)]
    public class LpM : M3pH
    {
        public override double UnitToSIConversionRate => 0.001 * 60.0;
    }
}

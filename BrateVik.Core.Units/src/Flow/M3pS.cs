/*
 * M3pS derives from M3pH; its rate works out to 60 × 60 = 3600.
 */
namespace BrateVik.Core.Units.Flow
{
    [FlowUnitDescriber(FlowUnit.M3pS)]
    public class M3pS : M3pH
    {
        public override double UnitToSIConversionRate => 60.0 * 60.0;
    }
}

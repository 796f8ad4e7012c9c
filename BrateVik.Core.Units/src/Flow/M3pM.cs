/*
 * M3pM derives from M3pH with rate 60, sixty times M3pH's rate.
 */
namespace BrateVik.Core.Units.Flow
{
    [FlowUnitDescriber(FlowUnit.M3pM)]
    public class M3pM : M3pH
    {
        public override double UnitToSIConversionRate => 60.0;
    }
}

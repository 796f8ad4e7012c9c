/*
 * M3pH has rate 1, and the other flow units here derive from it.
 */
namespace BrateVik.Core.Units.Flow
{
    [FlowUnitDescriber(FlowUnit.M3pH)]
    public class M3pH : Unit<FlowUnitDescriberAttribute>
    {
        public override double UnitToSIConversionRate => 1;
    }
}

/*
 * W has rate 1, and the other power rates are stated relative to it.
 */
namespace BrateVik.Core.Units.Power
{
    [PowerUnitDescriber(PowerUnit.W)]
    public class W : Unit<PowerUnitDescriberAttribute>
    {
        // in Watt
        public override double UnitToSIConversionRate => 1;

    }
}

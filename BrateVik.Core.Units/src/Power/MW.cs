/*
 * MW is a power unit built directly on Unit, with rate 1,000,000.
 */
namespace BrateVik.Core.Units.Power
{


    [PowerUnitDescriber(PowerUnit.MW)]
    public class MW : Unit<PowerUnitDescriberAttribute>
    {
        public override double UnitToSIConversionRate => 1_000_000.0;
    }
}

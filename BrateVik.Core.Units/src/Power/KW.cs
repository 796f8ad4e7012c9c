/*
 * KW is a power unit built directly on Unit, with rate 1000.
 */
namespace BrateVik.Core.Units.Power
{
    [PowerUnitDescriber(PowerUnit.KW)]
    public class KW : Unit<PowerUnitDescriberAttribute>
    {
        public override double UnitToSIConversionRate => 1000;
    }
}

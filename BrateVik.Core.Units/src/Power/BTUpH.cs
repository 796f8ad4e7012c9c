/*
 * BTUpH is a power unit built directly on Unit, with rate 0.293255.
 */
namespace BrateVik.Core.Units.Power
{
    [PowerUnitDescriber(PowerUnit.BTUpH)]
    public class BTUpH : Unit<PowerUnitDescriberAttribute>
    {
        public override double UnitToSIConversionRate => 0.293255;
    }
}

/*
 * HP is a power unit built directly on Unit, with rate 745.7.
 */
namespace BrateVik.Core.Units.Power
{
    [PowerUnitDescriber(PowerUnit.HP)]
    public class HP : Unit<PowerUnitDescriberAttribute>
    {
        public override double UnitToSIConversionRate => 745.7;
    }
}

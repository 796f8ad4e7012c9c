/*
 * TR is a power unit built directly on Unit, with rate 3516.8528.
 */
namespace BrateVik.Core.Units.Power
{
    [PowerUnitDescriber(PowerUnit.TR)]
    public class TR : Unit<PowerUnitDescriberAttribute>
    {
        public override double UnitToSIConversionRate => 3516.8528;
    }
}

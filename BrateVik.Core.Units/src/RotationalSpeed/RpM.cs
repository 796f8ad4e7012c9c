/*
 * RpM is the only rotational speed unit shown, with rate 1.
 */
namespace BrateVik.Core.Units.RotationalSpeed
{
    [RotationalSpeedUnitDescriber(RotationalSpeedUnit.RpM)]
    public class RpM : Unit<RotationalSpeedUnitDescriberAttribute>
    {
        public override double UnitToSIConversionRate => 1;
    }
}

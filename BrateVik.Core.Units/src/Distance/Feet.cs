/*
 * Feet derives from Meter, inheriting ToMeter and FromMeter; rate 0.3048.
 */
namespace BrateVik.Core.Units.Distance
{

    [DistanceUnitDescriber(DistanceUnit.Feet)]
    public class Feet : Meter
    {

        public override double UnitToSIConversionRate => 0.3048;
    }
}

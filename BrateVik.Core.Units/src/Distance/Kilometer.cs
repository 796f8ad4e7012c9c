/*
 * Kilometer derives from Meter, inheriting ToMeter and FromMeter; rate 1000.
 */
namespace BrateVik.Core.Units.Distance
{
    [DistanceUnitDescriber(DistanceUnit.Kilometer)]
    public class Kilometer : Meter
    {
        public override double UnitToSIConversionRate => 1000.0;
    }
}

/*
 * Mile derives from Meter, inheriting ToMeter and FromMeter; rate 1609.
 */
namespace BrateVik.Core.Units.Distance
{
    [DistanceUnitDescriber(DistanceUnit.Mile)]
    public class Mile : Meter
    {
        public override double UnitToSIConversionRate => 1609.0;
    }
}

/*
 * Inch derives from Meter, inheriting ToMeter and FromMeter; rate 0.0254.
 */
namespace BrateVik.Core.Units.Distance
{
    [DistanceUnitDescriber(DistanceUnit.Inch)]
    public class Inch : Meter
    {

        public override double UnitToSIConversionRate => 0.0254;
    }
}

/*
 * Millimeter derives from Meter, inheriting ToMeter and FromMeter; rate 0.001.
 */
namespace BrateVik.Core.Units.Distance
{
    [DistanceUnitDescriber(DistanceUnit.Millimeter)]
    public class Millimeter : Meter
    {
        public override double UnitToSIConversionRate => 0.001;
    }
}

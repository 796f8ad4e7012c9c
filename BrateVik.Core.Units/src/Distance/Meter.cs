/*
 * Meter is the distance unit with rate 1; its virtual ToMeter and FromMeter just forward to ToSI
 * and FromSI for every subclass.
 */
namespace BrateVik.Core.Units.Distance
{
    [DistanceUnitDescriber(DistanceUnit.Meter)]
    public class Meter : Unit<DistanceUnitDescriberAttribute>
    {
        public override double UnitToSIConversionRate => 1.0;

        public virtual double ToMeter(double value) => ToSI(value);

        public virtual double FromMeter(double value) => FromSI(value);
    }
}

/*
 * Kelvin routes ToSI and FromSI through the virtual ToKelvin and FromKelvin, which return the
 * value unchanged, so subclasses override those methods and not only the rate.
 */
namespace BrateVik.Core.Units.Temperature
{
    [TemperatureUnitDescriber(TemperatureUnit.Kelvin)]
    public class Kelvin : Unit<TemperatureUnitDescriberAttribute>
    {
        public override double UnitToSIConversionRate => 1;

        public override double ToSI(double value) => ToKelvin(value);

        public override double FromSI(double value) => FromKelvin(value);

        public virtual double ToKelvin(double value) => value;

        public virtual double FromKelvin(double value) => value;
    }
}

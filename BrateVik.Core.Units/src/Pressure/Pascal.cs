/*
 * Pascal is the pressure unit with rate 1; its virtual ToPascal and FromPascal just forward to
 * ToSI and FromSI for every subclass.
 */
namespace BrateVik.Core.Units.Pressure
{
    [PressureUnitDescriber(PressureUnit.Pascal)]
    public class Pascal : Unit<PressureUnitDescriberAttribute>
    {
        public virtual double ToPascal(double value) => ToSI(value);

        public virtual double FromPascal(double value) => FromSI(value);

        public override double UnitToSIConversionRate => 1.0;
    }
}

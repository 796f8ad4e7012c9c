/*
 * KPa derives from Pascal, reusing ToPascal and FromPascal, with rate 1000.
 */
namespace BrateVik.Core.Units.Pressure
{
    [PressureUnitDescriber(PressureUnit.KPa)]
    public class KPa : Pascal
    {
        public override double UnitToSIConversionRate => 1000.0;

    }
}

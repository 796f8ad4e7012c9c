/*
 * MPa derives from Pascal, reusing ToPascal and FromPascal, with rate 1,000,000.
 */
namespace BrateVik.Core.Units.Pressure
{
    [PressureUnitDescriber(PressureUnit.MPa)]
    public class MPa : Pascal
    {
        public override double UnitToSIConversionRate => 1_000_000.0;

    }
}

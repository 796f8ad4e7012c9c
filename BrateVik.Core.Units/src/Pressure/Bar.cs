/*
 * Bar derives from Pascal, reusing ToPascal and FromPascal, with rate 100,000.
 */
namespace BrateVik.Core.Units.Pressure
{
    [PressureUnitDescriber(PressureUnit.Bar)]
    public class Bar : Pascal
    {
        public override double UnitToSIConversionRate => 100_000.0;
    }
}

/*
 * At derives from Pascal, reusing ToPascal and FromPascal, with rate 98066.5.
 */
namespace BrateVik.Core.Units.Pressure
{
    [PressureUnitDescriber(PressureUnit.At)]
    public class At : Pascal
    {
        public override double UnitToSIConversionRate => 98066.5;
    }
}

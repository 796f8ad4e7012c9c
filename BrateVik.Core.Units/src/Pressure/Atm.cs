/*
 * Atm derives from Pascal, reusing ToPascal and FromPascal, with rate 101,325.
 */
namespace BrateVik.Core.Units.Pressure
{
    [PressureUnitDescriber(PressureUnit.Atm)]
    public class Atm : Pascal
    {

        public override double UnitToSIConversionRate => 101_325.0;

    }
}

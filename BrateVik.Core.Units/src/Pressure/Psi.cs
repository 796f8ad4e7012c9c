/*
 * Psi derives from Pascal, reusing ToPascal and FromPascal, with rate 6894.7572931783.
 */
namespace BrateVik.Core.Units.Pressure
{
    [PressureUnitDescriber(PressureUnit.Psi)]
    public class Psi : Pascal
    {

        public override double UnitToSIConversionRate => 6894.7572931783;
    }
}

/*
 * InHg derives from Pascal, reusing ToPascal and FromPascal, with rate 3386.3886666667.
 */
namespace BrateVik.Core.Units.Pressure
{
    [PressureUnitDescriber(PressureUnit.InHg)]
    public class InHg : Pascal
    {

        public override double UnitToSIConversionRate => 3386.3886666667;

    }
}

/*
 * MumHg derives from Pascal, reusing ToPascal and FromPascal, with rate 0.133322387415.
 */
namespace BrateVik.Core.Units.Pressure
{
    [PressureUnitDescriber(PressureUnit.MumHg)]
    public class MumHg : Pascal
    {
        public override double UnitToSIConversionRate => 0.133322387415;
    }
}

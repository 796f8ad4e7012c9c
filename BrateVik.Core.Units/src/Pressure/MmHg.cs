/*
 * MmHg derives from Pascal, reusing ToPascal and FromPascal, with rate 133.32239.
 */
namespace BrateVik.Core.Units.Pressure
{
    [PressureUnitDescriber(PressureUnit.MmHg)]
    public class MmHg : Pascal
    {
        public override double UnitToSIConversionRate => 133.32239;

    }
}

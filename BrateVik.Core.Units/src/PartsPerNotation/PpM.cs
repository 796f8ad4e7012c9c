/*
 * PpM tags the PartsPerNotation describer and sets its conversion rate to one millionth, 0.000001.
 */
namespace BrateVik.Core.Units.PartsPerNotation
{
    [PartsPerNotationUnitDescriber(PartsPerNotationUnit.PpM)]
    public class PpM : Unit<PartsPerNotationUnitDescriberAttribute>
    {
        public override double UnitToSIConversionRate => 0.000_001;
    }
}

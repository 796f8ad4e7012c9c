namespace BrateVik.Core.Units.Area
{
    /// <summary>
    /// This is the area base unit, so its rate is 1.
    /// </summary>
    [AreaUnitDescriber(AreaUnit.SqrM)]
    public class SqrM : Unit<AreaUnitDescriberAttribute>
    {
        // Square meters in Square meters
        public override double UnitToSIConversionRate => 1.0;
    }
}

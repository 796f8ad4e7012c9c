namespace BrateVik.Core.Units.Area
{
    /// <summary>
    /// The area base unit is the square metre.
    /// </summary>
    [AreaUnitDescriber(AreaUnit.SqrFt)]
    public class SqrFt : Unit<AreaUnitDescriberAttribute>
    {
        // Square Feet in Square meters
        public override double UnitToSIConversionRate => 0.092903;
    }
}

namespace BrateVik.Core.Units.Power
{
    public class W : Unit<PowerUnitDescriberAttribute>
    {
        // in Watt
        public override double UnitToSIConversionRate => 1;

    }
}

namespace BrateVik.Core.Units.Pressure
{
    public class MPa : Pascal
    {
        /// <summary>
        /// One megapascal is 1,000,000 Pa.
        /// </summary>
        public override double UnitToSIConversionRate => 1_000_000.0;

    }
}

namespace BrateVik.Core.Units
{
    /// <summary>
    /// Enum members have implicit numeric values, so add new ones at the end to keep the existing
    /// numbers.
    /// </summary>
    public enum TemperatureUnit
    {
        Kelvin, //K
        Celsius, //C
        Fahrenheit//F
    }
}

/*
 * Values are implicit: Celsius 0 (the default), Fahrenheit 1, Kelvin 2.
 */
namespace BrateVik.Core.TXV.Legacy.Enums
{
    public enum TemperatureUnit
    {
        Celsius,
        Fahrenheit,
        Kelvin,
    }
}

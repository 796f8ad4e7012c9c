/*
 * Undefined is 0 and so is the default value; Unknown is a separate member.
 */
namespace BrateVik.Core.TXV.Enums
{
    public enum TemperatureRange
    {
        Undefined = 0,
        Standard = 1,
        Low = 2,
        Unknown = 3,
    }
}

/*
 * Ten units; PressureHelper.IsAbsoluteUnit treats Pascal, Atm and MumHg as absolute.
 */
namespace BrateVik.Core.Units
{
    public enum PressureUnit
    {
        Pascal,//Pa
        Psi,//Psi
        Bar,
        Atm,
        At,
        MmHg,
        InHg,
        KPa,
        MPa,
        MumHg
    }
}

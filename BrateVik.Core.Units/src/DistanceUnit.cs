namespace BrateVik.Core.Units
{
    /// <summary>
    /// Append new members at the end so existing numeric values are kept.
    /// </summary>
    public enum DistanceUnit
    {
        Meter, //m
        Feet,   //Ft
        Kilometer,//km
        Mile,
        Millimeter,//mm
        Inch,//in
    }
}

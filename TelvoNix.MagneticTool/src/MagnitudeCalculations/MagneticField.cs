/*
 * A reading of three field axes, with EMF computed once in the constructor as the vector length;
 * only the accuracy can change later.
 */
using TelvoNix.MagneticTool.Models;

namespace TelvoNix.MagneticTool.MagnitudeCalculations;

public struct MagneticField
{
    public MagneticField(double x, double y, double z, MagneticFieldCalibrationAccuracy accuracy)
    {
        X = x;
        Y = y;
        Z = z;
        EMF = CalculateEmf(X, Y, Z);
        Accuracy = accuracy;
    }

    public double X { get; }

    public double Y { get; }

    public double Z { get; }

    public double EMF { get; }

    public MagneticFieldCalibrationAccuracy Accuracy { get; set; }

    /// <summary>
    /// Example: (3, 4, 0) gives 5.
    /// </summary>
    public static double CalculateEmf(double x, double y, double z)
    {
        return Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2) + Math.Pow(z, 2));
    }
}

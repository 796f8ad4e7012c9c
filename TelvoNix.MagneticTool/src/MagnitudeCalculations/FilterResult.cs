/*
 * Output of the filter; Process sets only Magnitude.
 */
namespace TelvoNix.MagneticTool.MagnitudeCalculations;

public class FilterResult
{
    public double Magnitude { get; set; }

    public double Phase { get; set; }

    public double Frequency { get; set; }
}

/*
 * Calibration levels; Uncalibrated is -1, so Low, Medium and High take 0, 1 and 2.
 */
namespace TelvoNix.MagneticTool.Models;

public enum MagneticFieldCalibrationAccuracy
{
    Uncalibrated = -1,
    Low,
    Medium,
    High,
}

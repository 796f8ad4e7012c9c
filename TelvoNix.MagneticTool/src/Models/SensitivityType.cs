/*
 * Two sensitivity modes; Ac is 0, so it is the enum's default value.
 */
namespace TelvoNix.MagneticTool.Models;

public enum SensitivityType
{
    Ac,
    Dc,
}

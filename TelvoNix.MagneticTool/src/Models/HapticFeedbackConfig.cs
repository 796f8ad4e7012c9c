/*
 * Body for set-hapticfeedback; a null flag leaves that setting unchanged.
 */
namespace TelvoNix.MagneticTool.Models;

public class HapticFeedbackConfig
{
    public bool? IsSoundEnabled { get; set; }

    public bool? IsVibrationEnabled { get; set; }
}

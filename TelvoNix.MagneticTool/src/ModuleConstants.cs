/*
 * Scope string under which the module's handlers register and its messages are named.
 */
namespace TelvoNix.MagneticTool;

public class ModuleConstants
{
    public const string SCOPE = "magnetic-tool";
}

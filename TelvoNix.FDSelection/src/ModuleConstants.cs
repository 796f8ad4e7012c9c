/*
 * Exposes the fd-selection scope string as a constant, equal to FDSelectionModule.Scope.
 */
namespace TelvoNix.FDSelection
{
    public class ModuleConstants
    {
        public const string SCOPE = "fd-selection";

    }
}

/*
 * Holds the same scope literal as TXVSelectionModule.Scope.
 */
namespace TelvoNix.TXVSelection
{
    public class ModuleConstants
    {
        public const string SCOPE = "txv-selection";
    }
}

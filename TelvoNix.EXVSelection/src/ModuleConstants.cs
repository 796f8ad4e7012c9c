/*
 * Holds the module scope name, the same string as EXVSelectionModule.Scope.
 */
namespace TelvoNix.EXVSelection
{
    public class ModuleConstants
    {
        public const string SCOPE = "exv-selection";
    }
}

/*
 * Holds the scope name that the handlers and SVSelectionModule also use.
 */
namespace TelvoNix.SVSelection
{
    public class ModuleConstants
    {
        public const string SCOPE = "sv-selection";
    }
}

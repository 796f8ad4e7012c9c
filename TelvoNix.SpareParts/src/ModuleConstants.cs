/*
 * Holds the spare-parts scope string that every handler returns from Scope.
 */
namespace TelvoNix.SpareParts
{
    public class ModuleConstants
    {
        public const string SCOPE = "spare-parts";
    }
}

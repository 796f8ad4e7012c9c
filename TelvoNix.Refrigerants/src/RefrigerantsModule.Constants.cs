/*
 * Holds the module scope name, the same value as RefrigerantsModule.Scope.
 */
namespace TelvoNix.Refrigerants
{
    public class ModuleConstants
    {
        public const string SCOPE = "refrigerants";
    }
}

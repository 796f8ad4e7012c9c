/*
 * Holds the module scope string, matching ProductDataToolModule.Scope.
 */
namespace TelvoNix.ProductDataTool
{
    public class ModuleConstants
    {
        public const string SCOPE = "product-data-tool";
    }
}

/*
 * Holds the product-finder scope name as a compile-time constant.
 */
namespace TelvoNix.ProductFinder
{
    public class ModuleConstants
    {
        public const string SCOPE = "product-finder";
    }
}

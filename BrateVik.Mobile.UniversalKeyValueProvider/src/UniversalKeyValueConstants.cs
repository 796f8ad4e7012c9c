/*
 * Holds the scope name shared by the handler's attribute and its Scope property.
 */
namespace BrateVik.Mobile.UniversalKeyValueProvider;

internal class UniversalKeyValueConstants
{
    public const string UNIVERSAL_SCOPE = "universal";
}

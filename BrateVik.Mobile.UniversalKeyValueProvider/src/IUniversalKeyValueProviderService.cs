/*
 * Defines the string get and set calls the universal store handler makes per key.
 */
namespace BrateVik.Mobile.UniversalKeyValueProvider;

public interface IUniversalKeyValueProviderService
{
    string GetValue(string key);
    void SetValue(string key, string value); 
}

/*
 * Adapts a provider type to IUniversalKeyValueProviderService by calling T's public static
 * GetValue and SetValue through reflection, inherited statics included. If no such method is
 * found, GetValue yields null and SetValue does nothing.
 */
namespace BrateVik.Mobile.UniversalKeyValueProvider.Droid;

public class AndroidUniversalKeyValueProviderService<T> : IUniversalKeyValueProviderService where T : AppUniversalKeyValueProvider
{
    public string GetValue(string key) => typeof(T).GetMethod("GetValue", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy)?.Invoke(null, new string[] { key }) as string;

    public void SetValue(string key, string value) => typeof(T).GetMethod("SetValue", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy)?.Invoke(null, new string[] { key, value });
}

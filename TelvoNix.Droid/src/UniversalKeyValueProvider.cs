/*
 * Registers the app's exported content provider for shared key-value data and tells the base
 * provider which authority string resources it serves. The static constructor fills those
 * inherited fields before the type is first used.
 */
using Android.Content;
using BrateVik.Mobile.UniversalKeyValueProvider.Droid;
using TelvoNix.Droid;

namespace TelvoNix.Droid
{
    [ContentProvider(new string[] { "@string/universal_key_value_provider_reftools" }, Exported = true)]
    public class UniversalKeyValueProvider : AppUniversalKeyValueProvider
    {
        static UniversalKeyValueProvider()
        {
            AUTHORITY_RESOURCE = Resource.String.universal_key_value_provider_reftools;
            // Further authority resources, one for each listed string resource, kept alongside the
            // main authority.
            AUTHORITY_RESOURCES = new int[] {
                Resource.String.universal_key_value_provider_reftools_air_hvlp,
                Resource.String.universal_key_value_provider_reftools_airless,
                Resource.String.universal_key_value_provider_reftools_dust,
                Resource.String.universal_key_value_provider_reftools_electric,
                Resource.String.universal_key_value_provider_reftools_suction,
                Resource.String.universal_key_value_provider_reftools_tips
            };
        }
    }
}

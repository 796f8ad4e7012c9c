/*
 * Reads a dictionary entry, returning default(TValue), such as null or 0, when the key is absent.
 */
namespace BrateVik.Core.Extensions {
    using System.Collections.Generic;

    public static class DictionaryExtensions {
        public static TValue SafeGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) {
            dict.TryGetValue(key, out var val);
            return val;
        }
    }
}

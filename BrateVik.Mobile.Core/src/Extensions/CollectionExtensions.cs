/*
 * Small collection helpers: a dictionary lookup that never throws and a pass-through to
 * Enumerable.TakeLast.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrateVik.Mobile.Core.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Gives defaultValue for a null dictionary, a null key or an absent key.
        /// </summary>
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
            => dictionary != null && key != null && dictionary.TryGetValue(key, out var value) ? value : defaultValue;
    }

    public static class EnumerableExtensions
    {
        public static IEnumerable<T> TakeLast<T>(IEnumerable<T> source, int count) => Enumerable.TakeLast(source, count);
    }
}

/*
 * Extension helpers for sequences, lists and string dictionaries, mostly building SQL condition
 * fragments from value lists. String values go through ToSQLiteParameter, int and double values
 * are written into the text via ToInvariantString, and an empty list yields a constant condition
 * instead of an empty IN list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrateVik.Core.Extensions {
    public static class CollectionExtensions {
        /// <summary>
        /// Returns null, not an empty string, for a null or empty sequence; [1, 2, 3] gives "1,2,3"
        /// with no spaces.
        /// </summary>
        public static string ToCsv<T>(this IEnumerable<T> s) {
            if (s == null || !s.Any()) {
                return null;
            }

            return string.Join(",", s);
        }

        /// <summary>
        /// Lazy, so the null check runs only when enumeration starts; the first element per key
        /// wins, so ["ab", "ac", "b"] keyed by first letter yields "ab", "b".
        /// </summary>
        public static IEnumerable<TSource> DistinctOn<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) {
            if (source == null) {
                throw new ArgumentNullException(nameof(source));
            }
            var seenKeys = new HashSet<TKey>();
            foreach (TSource element in source) {
                if (seenKeys.Add(keySelector(element))) {
                    yield return element;
                }
            }
        }

        public static void RemoveAll<TSource>(this List<TSource> source) {
            if (source == null || source.Count is 0) return;
            source.RemoveRange(0, source.Count);
            source.Clear();
        }

        public static string ToSqlNotInQuery(this IEnumerable<string> refs, string col) => ToSqlInQuery(refs, col, true);

        /// <summary>
        /// Each value is wrapped as a parameter after the wildcards are added, so with prefix and
        /// suffix "ab" becomes a LIKE on "%ab%". An empty sequence yields "(false)".
        /// </summary>
        public static string ToSqlLikeQuery<T>(this IEnumerable<T> refs, string col, bool prefix = false, bool suffix = false) {
            string refStr = "false";

            if (refs.Count() != 0) {
                refStr = string.Join(" OR ", refs.Select(x => {
                    var val = x?.ToString() ?? string.Empty;
                    if (prefix) val = '%' + val;
                    if (suffix) val = val + '%';

                    // Terms are OR-ed, so ["a", "b"] on Name gives one LIKE per value inside a
                    // single pair of parentheses.
                    return col + " LIKE " + val.ToSQLiteParameter();
                }));
            }

            return "(" + refStr + ")";
        }

        /// <summary>
        /// Appends the item when absent and returns its index: with ["x", "y"], "y" gives 1 and
        /// isNew false, while "z" is appended and gives 2 and true.
        /// </summary>
        public static int MapItem(this List<string> map, string item, out bool isNew) {
            var index = map.IndexOf(item);
            if (index is -1) {
                isNew = true;
                map.Add(item);
                index = map.Count - 1;
            } else {
                isNew = false;
            }
            return index;
        }

        public static void SetValueIfNew(this Dictionary<string, string> dict, string key, string name) {
            if (dict == null) {
                return;
            }

            // Fills a missing key or one whose value is empty; a non-empty value is never
            // overwritten.
            if (key.IsNotEmpty() && (!dict.ContainsKey(key) || dict[key].IsEmpty())) {
                dict[key] = name;
            }
        }

        /// <summary>
        /// Values are passed as parameters rather than inlined. With no values IN gives "(false)",
        /// matching nothing, and NOT IN gives "(true)", matching every row.
        /// </summary>
        public static string ToSqlInQuery(this IEnumerable<string> refs, string col, bool notIn = false) {
            if (refs.Count() != 0) {
                var refStr = string.Join(", ", refs.Select(x => x.ToSQLiteParameter()));
                string not = notIn ? "NOT" : string.Empty;
                // The empty {1} slot gives "Id  IN (...)" for notIn false; unlike the empty case
                // the result has no outer parentheses.
                return string.Format("{0} {1} IN ({2})", col, not, refStr);
            } else {
                return notIn ? "(true)" : "(false)";
            }
        }

        public static string ToSqlInQuery(this IEnumerable<double> refs, string col) => NumbersToSqlInQuery(refs, col);

        public static string ToSqlInQuery(this IEnumerable<int> refs, string col) => NumbersToSqlInQuery(refs, col);

        private static string NumbersToSqlInQuery<T>(this IEnumerable<T> refs, string col) where T : IFormattable {
            if (refs.Count() != 0) {
                var refStr = string.Join(", ", refs.Select(x => x.ToInvariantString()));
                return string.Format("{0} IN ({1})", col, refStr);
            } else {
                return "(false)";
            }
        }
    }
}

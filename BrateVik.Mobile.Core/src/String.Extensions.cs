/*
 * Null-tolerant string helpers. Every emptiness test here treats null, empty and whitespace-only
 * strings alike.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace BrateVik.Mobile.Core
{
    public static class StringExtension
    {
        public static string NullIfEmpty(this string str, bool trim = true)
        {
            // Whitespace-only input also returns null, even when `trim` is false.
            if (str.IsEmpty()) return null;

            if (trim)
            {
                return str.Trim();
            }

            return str;
        }

        public static bool IsEmpty(this string str) => string.IsNullOrWhiteSpace(str);

        public static bool IsNotEmpty(this string str) => !string.IsNullOrWhiteSpace(str);

        public static string SafeToUpper(this string str, string defaultValue = null)
        {
            str = str ?? defaultValue;
            // `ToUpper` uses the current culture's casing rules.
            return str?.ToUpper();
        }

        public static string SafeToLower(this string str, string defaultValue = null)
        {
            str = str ?? defaultValue;
            return str?.ToLower();
        }

        public static string SelfOrDefault(this string str, Func<string> defaultvalue)
        {
            // The delegate runs only when `str` is blank, and its result is returned without
            // checking it.
            if (!str.IsEmpty()) return str;

            return defaultvalue();
        }

        public static string SelfOrDefault(this string str, params string[] defaultvalue)
        {
            if (!str.IsEmpty()) return str;

            // Returns the first non-blank default, or null if there is none. For example, `"
            // ".SelfOrDefault(null, "", "x")` gives "x".
            return defaultvalue.FirstOrDefault(x => x.IsNotEmpty());
        }

        public static List<string> SplitToList(this string str, char delimiter = ',',
            bool retrunNullIfEmptyString = false, bool excludeEmptyValues = false, bool lowerCaseAll = false)
        {
            if (retrunNullIfEmptyString && str.IsEmpty())
            {
                return null;
            }

            // Spaces and delimiters at the ends are stripped before splitting. For example, ",a,
            // ,b," becomes ["a", "", "b"], or ["a", "b"] when `excludeEmptyValues` is set. A null
            // input gives [""] unless it is returned as null or empties are excluded.
            var query = (str ?? string.Empty)
                .Trim(new char[] { ' ', delimiter }).Split(delimiter)
                .Select(x => x.Trim())
                .Where(x => !excludeEmptyValues || x.IsNotEmpty());

            if (lowerCaseAll)
            {
                query = query.Select(x => x.ToLower());
            }

            return query.ToList();
        }

        public static string ToValidFIleName(this string filename, string replaceWith = "-")
        {
            if (filename.IsEmpty())
            {
                return filename;
            }

            // Replace invalid chars
            filename = string.Join(replaceWith, filename.Split(Path.GetInvalidFileNameChars()));
            // Remove double occurrences
            return Regex.Replace(filename, "(" + Regex.Escape(replaceWith) + ")+", replaceWith);
        }
    }
}

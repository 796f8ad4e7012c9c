/*
 * Extension helpers for strings: emptiness checks, case conversion, splitting, URL building,
 * template interpolation, HTML and file-name cleanup, and JSON parsing. IsEmpty and IsNotEmpty
 * treat null, empty and whitespace-only text alike, and most other helpers rely on them to decide
 * when to return null, an empty string or the input unchanged. Several helpers are built on
 * others: ToPascalCase runs ToCamelCase first, SplitToIntList parses the output of SplitToList,
 * and the non-generic TryParseJson overloads forward to the generic ones with JToken.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrateVik.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null or whitespace-only input yields null; otherwise each '&gt;' and '&lt;' becomes its
        /// HTML entity.
        /// </summary>
        public static string EscapeHtmlTags(this string input)
        {
            if (input.IsEmpty())
            {
                return null;
            }

            var result = input
                .Replace(">", "&gt;")
                .Replace("<", "&lt;");

            if (result.IsEmpty())
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Trimming applies only to text that is not empty, because empty or whitespace input
        /// already returns null.
        /// </summary>
        public static string NullIfEmpty(this string str, bool trim = true)
        {
            return str.IsEmpty() ? null : trim ? str.Trim() : str;
        }

        public static bool IsEmpty(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        public static bool IsNotEmpty(this string str)
        {
            return !string.IsNullOrWhiteSpace(str);
        }

        public static string ToAbsoluteUrl(this string relativeUrl, string baseUrl)
        {
            if (relativeUrl.IsEmpty() || !Uri.IsWellFormedUriString(relativeUrl, UriKind.Relative))
            {
                return null;
            }

            if (baseUrl.IsEmpty())
            {
                return relativeUrl;
            }

            baseUrl = baseUrl.Trim('/');

            return baseUrl + "/" + relativeUrl.TrimStart('/');
        }

        /// <summary>
        /// The default is used only when the input is null; case conversion uses the current
        /// culture.
        /// </summary>
        public static string SafeToUpper(this string str, string defaultValue = null)
        {
            str = str ?? defaultValue;
            return str?.ToUpper();
        }

        public static string SafeToLower(this string str, string defaultValue = null)
        {
            str = str ?? defaultValue;
            return str?.ToLower();
        }

        /// <summary>
        /// Null and whitespace-only defaults are skipped; with no usable default the result is
        /// null.
        /// </summary>
        public static string SelfOrDefault(this string str, params string[] defaultValue)
        {
            return str.IsEmpty() ?
                defaultValue.FirstOrDefault(x => x.IsNotEmpty()) :
                str;
        }

        /// <summary>
        /// Select is lazy, so the defaults are invoked in order only until one returns non-empty
        /// text, and the rest are never called.
        /// </summary>
        public static string SelfOrDefault(this string str, params Func<string>[] defaultValue)
        {
            return str.IsNotEmpty() ?
                str :
                defaultValue
                    .Select(action => action.Invoke())
                    .FirstOrDefault(val => val.IsNotEmpty());
        }

        public static bool Contains(this string source, string value,
            StringComparison comparisonType)
        {
            if (source == null) return false;

            return source.IndexOf(value, comparisonType) >= 0;
        }

        /// <summary>
        /// The reference check makes two nulls equal, while a null compared with non-null text
        /// gives false.
        /// </summary>
        public static bool EqualsIgnoreCase(this string str, string value)
        {
            return str == value || (str?.Equals(value, StringComparison.OrdinalIgnoreCase) ?? false);
        }

        public static bool StartsWithIgnoreCase(this string str, string value)
        {
            return str?.StartsWith(value, StringComparison.OrdinalIgnoreCase) ?? false;
        }

        public static bool EndsWithIgnoreCase(this string str, string value)
        {
            return str?.EndsWith(value, StringComparison.OrdinalIgnoreCase) ?? false;
        }

        /// <summary>
        /// Converts a string in a PascalCase, camelCase, or Title Case to kebab-case.
        /// </summary>
        /// <param name="str">The str.</param>
        /// <returns></returns>
        public static string ToKebabCase(this string str)
        {
            // A hyphen goes before each uppercase letter except one at the very start, then
            // everything is lowercased: "PascalCase" gives "pascal-case".
            return Regex.Replace(str, "(?<!^)([A-Z])", "-$1").ToLower();
        }

        public static string ToCamelCase(this string s)
        {
            if(s.IsEmpty()) return s?.Trim(); // "Empty or whitespace"

            // Group 1 is a capital, group 2 the rest of that word, group 3 the remaining text or
            // end of string: "HelloWorld" matches as "H", "ello", "World" and becomes
            // "helloWorld".
            return Regex.Replace(s,
                @"([A-Z])([A-Z]+|[a-z0-9_]+)($|[A-Z]\w*)",
                match =>
                    // 2) Lowercase the 1st char of the str
                    match.Groups[1].Value.ToLower() +
                    // 3) Lowercase the remaining chars of the 1st word
                    match.Groups[2].Value.ToLower() +
                    // 4) Leave the remaining chars of the string alone
                    match.Groups[3].Value);
        }

        public static string ToPascalCase(this string s)
        {
            if(s.IsEmpty()) return s?.Trim(); // "Empty or whitespace"

            // "HelloWorld" becomes "helloWorld" here and then "HelloWorld" again once its first
            // character is uppercased.
            var camelCaseStr = s.ToCamelCase(); // "1) Generate camelCase"
            // "2) Uppercase the 1st char of -^"
            return char.ToUpper(camelCaseStr[0]) + camelCaseStr.Substring(1);
        }

        /// <summary>
        /// The bytes are UTF-8 with no byte-order mark, and the stream starts at position 0.
        /// </summary>
        public static MemoryStream ToMemoryStream(this string str) => new MemoryStream(Encoding.UTF8.GetBytes(str));

        public static string SubstringBefore(this string input, char delimiter)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentNullException("input");
            }
            return input.Substring(0, input.IndexOf(delimiter));
        }

        public static string SubstringAfter(this string input, char delimiter)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentNullException("input");
            }
            return input.Substring(input.IndexOf(delimiter));
        }

        /// <summary>
        /// Chunks are cut left to right and only the last may be shorter: "abcde" with length 2
        /// yields "ab", "cd", "e". The checks run on the first enumeration, not when the method is
        /// called.
        /// </summary>
        public static IEnumerable<string> SplitBy(this string str, int chunkLength)
        {
            if (String.IsNullOrEmpty(str)) throw new ArgumentException();
            if (chunkLength < 1) throw new ArgumentException();

            for (int i = 0; i < str.Length; i += chunkLength)
            {
                // Shrinks the length for the final partial chunk so Substring stays within the
                // string.
                if (chunkLength + i > str.Length)
                    chunkLength = str.Length - i;

                yield return str.Substring(i, chunkLength);
            }
        }

        /// <summary>
        /// Placeholders take the form "{" + prefix + key + "}"; with prefix "p." the text "{p.id}"
        /// looks up key "id". A null value becomes an empty string.
        /// </summary>
        public static string Interpolate(this string s, IDictionary<string, object> data, string prefix = "", bool keepOriginal = false)
        {
            if (string.IsNullOrWhiteSpace(s)) return s;

            // The loop reapplies substitution until the text stops changing, for at most one pass
            // more than there are keys, so values that contain placeholders get expanded too.
            // Unknown keys become "#MISSING", or stay as
            // written when keepOriginal is set; either way a later pass sees no change and the
            // loop ends.
            var regex = new Regex(@"\{" + Regex.Escape(prefix) + "(?<key>.+?)\\}");
            var original = s;
            // Example: with a = "{b}" and b = "x", pass 0 turns "{a}" into "{b}", pass 1 into "x",
            // and pass 2 sees no change and stops.
            for (var pass = 0; pass <= (data?.Count ?? 0); pass++)
            {
                var result = regex.Replace(original, m =>
                    data.TryGetValue(m.Groups["key"].Value, out var value) ? value?.ToString() ?? string.Empty :
                        keepOriginal ? m.Value : "#MISSING");

                if (result == original) break;
                original = result;
            }

            return original;
        }

        /// <summary>
        /// Returns the index of the first character the predicate accepts, or -1 when none does.
        /// </summary>
        public static int IndexOf(this string text, Func<char, bool> predicate)
        {
            for (var i = 0; i < text.Length; i++)
            {
                if (predicate(text[i])) return i;
            }

            return -1;
        }

        public static string[] SplitToArray(this string str, char delimiter = ',', bool returnNullIfEmptyString = false,
            bool excludeEmptyValues = false, bool lowerCaseAll = false)
        {
            if (returnNullIfEmptyString && str.IsEmpty())
            {
                return null;
            }

            // Outer spaces and delimiters are trimmed before splitting, so " a,,b, " splits into
            // "a", "", "b"; excludeEmptyValues drops the middle entry. Null input without
            // returnNullIfEmptyString yields one empty entry.
            var result = (str ?? string.Empty)
                .Trim(' ', delimiter).Split(delimiter).Select(x => x.Trim())
                .Where(x => !excludeEmptyValues || x.IsNotEmpty());

            if (lowerCaseAll)
            {
                result = result.Select(x => x.ToLower());
            }

            return result.ToArray();
        }

        /// <summary>
        /// Entries that fail int.TryParse take the default: "1,x,3" gives 1, 0, 3.
        /// </summary>
        public static List<int> SplitToIntList(this string str, char delimiter = ',', int defaultValue = 0)
        {
            var arr = str.SplitToList(delimiter);
            return arr.Select(v => int.TryParse(v, out var id) ? id : defaultValue).ToList();
        }

        /// <summary>
        /// Matches SplitToArray step for step but returns a List.
        /// </summary>
        public static List<string> SplitToList(this string str, char delimiter = ',', bool returnNullIfEmptyString = false,
            bool excludeEmptyValues = false, bool lowerCaseAll = false)
        {
            if (returnNullIfEmptyString && str.IsEmpty())
            {
                return null;
            }

            var result = (str ?? string.Empty)
                .Trim(' ', delimiter).Split(delimiter).Select(x => x.Trim())
                .Where(x => !excludeEmptyValues || x.IsNotEmpty());

            if (lowerCaseAll)
            {
                result = result.Select(x => x.ToLower());
            }

            return result.ToList();
        }

        public static string ToSQLiteParameter(this string s)
        {
            // Wraps the text in single quotes and doubles each quote inside it; null input gives
            // two quotes with nothing between them.
            return "'" + s?.Replace("'", "''") + "'";
        }

        public static string StripHTML(this string input)
        {
            if (input.IsEmpty())
            {
                return null;
            }

            // The lazy pattern removes each span from '<' to the nearest '>', so "<b>hi</b>"
            // becomes "hi". Text made only of tags and whitespace gives null.
            input = Regex.Replace(input, "<.*?>", string.Empty);

            return input.IsEmpty() ? null : input;
        }

        /// <summary>
        /// Path.GetInvalidFileNameChars depends on the operating system, so this set can differ
        /// between platforms; the space is always added.
        /// </summary>
        public static readonly char[] InvalidIdChars = Path.GetInvalidFileNameChars().Concat(new[] { ' ' }).ToArray();
        public static string ToValidFileName(this string text, string extension = null, string replaceWith = "-")
        {
            if (text.IsEmpty())
            {
                return string.Empty;
            }

            // Each invalid character or space becomes the replacement, and the final Regex.Replace
            // collapses runs of it: "a  b" gives "a--b" and then "a-b".
            text = string.Join(replaceWith, text.Split(InvalidIdChars));
            text = text.Trim();

            if (extension.IsNotEmpty())
            {
                // Dots are trimmed from the extension so "txt" and ".txt" both add ".txt".
                text += "." + extension?.Trim('.');
            }

            return Regex.Replace(text, "(?:" + Regex.Escape(replaceWith) + ")+", replaceWith);
        }

        public static string ToInvariantString(this IFormattable formattable)
        {
            // Passing a null format gives the type's default format, so 1.5 prints as "1.5"
            // whatever the current culture is.
            return formattable.ToString(null, CultureInfo.InvariantCulture);
        }

        public static bool TryParseJson(this string str, Action<JToken> handleValid) => str.TryParseJson<JToken>(handleValid);
        /// <summary>
        /// The callback runs only after a successful parse and conversion.
        /// </summary>
        public static bool TryParseJson<T>(this string str, Action<T> handleValid)
        {
            if(str.TryParseJson(out T result)) {
                handleValid(result);
                return true;
            }

            return false;
        }

        public static bool TryParseJson(this string str, out JToken result) => str.TryParseJson<JToken>(out result);
        /// <summary>
        /// Empty or whitespace text returns false without parsing. Any exception from parsing or
        /// conversion is caught, and result stays at default(T).
        /// </summary>
        public static bool TryParseJson<T>(this string str, out T result)
        {
            result = default(T);
            if (str.IsNotEmpty())
            {
                try
                {
                    var json = JToken.Parse(str);
                    result = json.ToObject<T>();
                    return true;
                }
                catch
                {
                    // NOP; will return false
                }
            }

            return false;
        }

        public static string TidyUrl(this string url) => url.Trim().TrimEnd('/');

        public static string CombineUrl(this string baseUrl, string path)
        {
            // Leading and trailing spaces and slashes are trimmed before the empty check, so "/"
            // alone throws.
            baseUrl = baseUrl?.Trim(' ', '/');
            if (baseUrl.IsEmpty())
            {
                throw new ArgumentNullException(nameof(baseUrl));
            }

            var basePath = string.Empty;
            var port = -1;
            // A base without a scheme is read as https, so a path in it stays a path.
            if (!Uri.IsWellFormedUriString(baseUrl, UriKind.Absolute)) baseUrl = "https://" + baseUrl;
            if (Uri.IsWellFormedUriString(baseUrl, UriKind.Absolute))
            {
                var baseUri = new Uri(baseUrl);
                baseUrl = baseUri.Host;
                port = baseUri.IsDefaultPort ? -1 : baseUri.Port;
                basePath = baseUri.AbsolutePath.TrimEnd('/');
            }

            var url = new UriBuilder
            {
                Scheme = "https",
                Host = baseUrl.Trim().TrimEnd('/'),
                Port = port,
                Path = basePath + "/" + path?.TrimStart('/')
            };

            return url.Uri.ToString();
        }
    }
}

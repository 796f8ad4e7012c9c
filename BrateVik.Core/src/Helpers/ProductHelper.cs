/*
 * Normalizes product code numbers into ids by trimming, lowercasing and turning '/' into '~'. Code
 * numbers are then compared and collected in that form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrateVik.Core.Helpers
{
	public static class ProductHelper
	{
		public static string CodeNumberToId(this string codeNumber)
		{
			// " AB/12 " becomes "ab~12", and null passes through as null.
			return codeNumber?.Trim().ToLower().Replace("/", "~");
		}

		public static bool CompareCodeNumbers(this string codeNumber1, string codeNumber2)
		{
			// A blank on either side never matches, even when both sides are blank.
			if (string.IsNullOrWhiteSpace(codeNumber1) || string.IsNullOrWhiteSpace(codeNumber2))
				return false;
			else if (codeNumber1 == codeNumber2)
				return true;
			else if (CodeNumberToId(codeNumber1) == CodeNumberToId(codeNumber2))
				return true;

			return false;
		}

		public static IDictionary<string, string> ToCodeNumberIdDictionary(this IEnumerable<string> codeNumbers)
		{
			if (codeNumbers is null)
				return new Dictionary<string, string>();

			// Distinct works on the raw strings, so "AB/1" and "ab/1" remain two keys that map to
			// the same id.
			return codeNumbers.Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToDictionary(x => x, CodeNumberToId);
		}

		public static IEnumerable<string> ToCodeNumberIds(this IEnumerable<string> codeNumbers)
		{
			// A list that is already a CodeNumberIdList is returned as it is, rather than being
			// normalized again.
			if (!(codeNumbers is CodeNumberIdList))
			{
				return new CodeNumberIdList(codeNumbers);
			}

			return codeNumbers;
		}

		internal class CodeNumberIdList : List<string>
		{
			public CodeNumberIdList(IEnumerable<string> codeNumbers)
			{
				if (codeNumbers is null)
					return;

				// Duplicates are removed after normalizing, so "AB/1" and "ab/1" yield the single
				// id "ab~1".
				var ids = codeNumbers.Where(x => !string.IsNullOrWhiteSpace(x)).Select(CodeNumberToId).Distinct();
				AddRange(ids);
			}
		}
	}
}

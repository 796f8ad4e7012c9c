/*
 * Turns text into a lowercase id: each run of spaces or invalid file-name characters becomes one
 * dash, so "My Unit/A" gives "my-unit-a".
 */
using System.IO;
using System.Linq;

namespace BrateVik.Core.Helpers
{
	public class DescribedEntityHelper
	{
		public static char[] InvalidIdChars = Path.GetInvalidFileNameChars().Concat(new[] { ' ' }).ToArray();

		public static string StringToId(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return string.Empty;

			text = string.Join("-", text.Split(InvalidIdChars, System.StringSplitOptions.RemoveEmptyEntries));
			text = text.Trim();
			text = text.ToLower();
			return text;
		}
	}
}

/*
 * Replaces %key% placeholders in a string with values from a JObject. The lookup ignores case and
 * falls back to the key with its dashes removed. Missing values become empty text, and in HTML
 * mode newlines become <br/>. An exception raised while filling one placeholder is recorded
 * against the current render count instead of being thrown.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BrateVik.Core.Helpers
{
	/// <summary>
	/// Allows to use a template string with %Keys% in it
	/// that should be replaced with values from JObject
	/// </summary>
	public sealed class StringTemplate : IDisposable
	{
		/// <summary>
		/// A key's first character is any non-% character, followed by letters, digits or dashes,
		/// as in "%first-name%".
		/// </summary>
		public static readonly Regex TemplatePlaceholderPattern = new Regex("%(?<key>[^%][A-Za-z0-9\\-]*)%");

		private readonly bool _isHtml;

		private Dictionary<string, JToken> _dict;

		private Dictionary<int, Exception> _errors;

		private int _position;

		public StringTemplate(JObject variables, bool isHtml = true)
		{
			if (variables is null)
				variables = new JObject();

			// The variables are copied with a case-insensitive comparer, so "%Name%" finds "name".
			_dict = new Dictionary<string, JToken>(variables.ToObject<IDictionary<string, JToken>>(), StringComparer.CurrentCultureIgnoreCase);
			_isHtml = isHtml;
		}

		public static string RenderTemplate(string template, JObject variables, bool isHtml = true)
		{
			using (var t = new StringTemplate(variables, isHtml))
			{
				return t.Render(template);
			}
		}

		public string Render(string template, bool? isHtmlTemplate = null)
		{
			// Counts the calls to Render; LogError uses the count as the key for errors raised
			// during that call.
			_position += 1;

			if (string.IsNullOrWhiteSpace(template))
			{
				return template;
			}

			var replacement = TemplatePlaceholderPattern.Replace(template, match =>
			{
				var key = match.Groups["key"].Value.ToLower().Trim();
				string result = string.Empty;

				try
				{
					JToken value = null;
					_dict?.TryGetValue(key, out value);

					if (value is null)
					{
						// For example, "first-name" is retried as "firstname".
						var dashlessKey = key.Replace("-", string.Empty);
						_dict?.TryGetValue(dashlessKey, out value);
					}

					result = value?.ToString();

					if (isHtmlTemplate ?? _isHtml)
					{
						// Only Environment.NewLine sequences are replaced, and the per-call flag
						// overrides the constructor's setting.
						result = result?.Replace(Environment.NewLine, "<br/>");
					}
				}
				catch (Exception ex)
				{
					LogError(ex);
				}
				return result ?? string.Empty;
			});

			return replacement;
		}

		public void Dispose()
		{
			// Once the dictionary is cleared, the null-conditional lookups leave every placeholder
			// rendering as empty text.
			_dict = null;
			_errors = null;
		}

		private void LogError(Exception ex)
		{
			if (_errors == null)
				_errors = new Dictionary<int, Exception>();

			_errors[_position] = ex;
		}
	}
}

/*
 * Describes one option as shown to a UI. When key, order, hidden or metadata is null it is left
 * out of the JSON, while id and name are always written.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrateVik.Core.Models.UI
{
	public class UIOptionModel<MetadataType>
	{
		[JsonProperty("key", NullValueHandling = NullValueHandling.Ignore)]
		public int? Key { get; set; }

		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("order", NullValueHandling = NullValueHandling.Ignore)]
		public int? SortOrder { get; set; }

		[JsonProperty("hidden", NullValueHandling = NullValueHandling.Ignore)]
		public bool? Hidden { get; set; }

		[JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
		public MetadataType Metadata { get; set; }
	}

	/// <summary>
	/// Uses the string-to-object dictionary that EntityDescriberAttribute.GetMetadata produces.
	/// </summary>
	public class UIOptionModel : UIOptionModel<Dictionary<string, object>>
	{
	}
}

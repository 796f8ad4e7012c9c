/*
 * Holds the descriptive data for an entity type as an attribute. Id is normalized when set, Name
 * falls back to Id, and ToUIOption copies the values, together with the metadata from GetMetadata,
 * into a UIOptionModel.
 */
using BrateVik.Core.Helpers;
using BrateVik.Core.Models.UI;
using System;
using System.Collections.Generic;

namespace BrateVik.Core
{
	public abstract class EntityDescriberAttribute : Attribute, IEntityDescriber
	{
		private string _Id;

		private string _Name;

		public abstract int Key { get; }
		public int SortOrder { get; set; }

		public bool Hidden { get; set; }

		public string DisplayName { get; set; }

		public string Id
		{
			get => _Id;
			// Normalizes on assignment, so Id = "My Unit" stores "my-unit".
			set { _Id = DescribedEntityHelper.StringToId(value); }
		}

		public virtual string Name
		{
			// When Name was never set, the normalized Id is shown in its place.
			get => _Name ?? Id;
			set { _Name = value; }
		}

		public virtual Dictionary<string, object> GetMetadata()
		{
			var metadata = new Dictionary<string, object>();
			// A blank DisplayName leaves the metadata dictionary empty.
			if (!string.IsNullOrWhiteSpace(DisplayName))
			{
				metadata["displayName"] = DisplayName;
			}
			return metadata;
		}

		public virtual UIOptionModel ToUIOption()
		{
			return new UIOptionModel()
			{
				Key = Key,
				Id = Id,
				Hidden = Hidden,
				Name = Name,
				SortOrder = SortOrder,
				Metadata = GetMetadata()
			};
		}

		public static string StringToId(string text) => DescribedEntityHelper.StringToId(text);
	}
}

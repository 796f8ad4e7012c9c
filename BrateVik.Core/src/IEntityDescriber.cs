/*
 * Describes an entity with identifiers, display name, sort order and visibility, and converts it
 * to metadata or a UI option; only Key is read-only.
 */
using System.Collections.Generic;
using BrateVik.Core.Models.UI;

namespace BrateVik.Core {
    public interface IEntityDescriber {
        string DisplayName { get; set; }
        bool Hidden { get; set; }
        string Id { get; set; }
        int Key { get; }
        string Name { get; set; }
        int SortOrder { get; set; }

        Dictionary<string, object> GetMetadata();
        UIOptionModel ToUIOption();
    }
}

/*
 * Response model that lists refrigerant choices for a UI, each wrapping its MetadataModel and
 * keyed by a string.
 */
using BrateVik.Core.Models.UI;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Models.UI
{
    public class UIModel
    {
        [JsonProperty("refrigerants")]
        public Dictionary<string, UIOptionModel<MetadataModel>> Refrigerants { get; internal set; }
    }
}

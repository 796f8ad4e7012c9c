/*
 * Request to open a URL, with embedded-view and dark-mode flags that default to false when absent.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models.UI
{
    public class OpenUrlRequestModel
    {
        [JsonProperty("url")]
        public string URL { get; set; }

        [JsonProperty("preferEmbedded")]
        public bool preferEmbedded { set; get; }

        [JsonProperty("darkMode")]
        public bool DarkMode { get; set; }
    }
}

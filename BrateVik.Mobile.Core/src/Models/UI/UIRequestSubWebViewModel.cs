/*
 * Sub web view request with URL, title and display flags; the JSON keys match the property names
 * as spelled.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models.UI
{
    public class UIRequestSubWebViewModel
    {
        [JsonProperty("url")]
        public string Url { set; get; }

        [JsonProperty("title")]
        public string Title { set; get; }

        [JsonProperty("disableHistoy")]
        public bool DisableHistoy { set; get; }

        [JsonProperty("enableWebContentLinks")]
        public bool EnableWebContentLinks { set; get; }

        /// <summary>
        /// Keeps 100 when the field is missing from the JSON.
        /// </summary>
        [JsonProperty("delayWebContentDisplay")]
        public int DelayWebContentDisplay { set; get; } = 100;

        [JsonProperty("waitUntilClosed")]
        public bool WaitUntilClosed { set; get; }
    }
}

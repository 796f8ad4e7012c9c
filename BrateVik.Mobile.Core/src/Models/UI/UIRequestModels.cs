/*
 * Request models the page sends for alerts, confirms, remote file sharing and custom URLs, each
 * property bound to its camelCase JSON name.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models.UI
{
    public class UIRequestAlertModel : UIRequestAlertBaseModel
    {
        /// <summary>
        /// Json.NET keeps an initialized value when the JSON has no such field, so an alert without
        /// "button" shows DEFAULT_YES_BUTTON.
        /// </summary>
        [JsonProperty("button")]
        public string Button { get; set; } = DEFAULT_YES_BUTTON;
    }

    public class UIRequestConfirmModel : UIRequestAlertBaseModel
    {
        [JsonProperty("yesButton")]
        public string YesButton { get; set; } = DEFAULT_YES_BUTTON;

        [JsonProperty("noButton")]
        public string NoButton { get; set; } = DEFAULT_NO_BUTTON;

        [JsonProperty("destructive")]
        public bool Destructive { get; set; }
    }

    public class SharedRemoteFileRequestModel
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }

    public class CanOpenCustomUrlRequestModel
    {
        /// <summary>
        /// The JSON name is "url" although the property is CustomURL.
        /// </summary>
        [JsonProperty("url")]
        public string CustomURL { get; set; }
    }

    public class OpenCustomUrlRequestModel : CanOpenCustomUrlRequestModel
    {
        [JsonProperty("fallbackUrl")]
        public string FallbackUrl { get; set; }
    }
}

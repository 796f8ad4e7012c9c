/*
 * Share-text request with subject and body; clientX and clientY are optional and stay null when
 * not sent.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models.UI
{
    public class ShareTextRequestModel
    {
        [JsonProperty("subject")]
        public string Subject { set; get; }

        [JsonProperty("body")]
        public string Body { set; get; }

        [JsonProperty("clientX")]
        public int? ClientX { set; get; }

        [JsonProperty("clientY")]
        public int? ClientY { set; get; }
    }
}

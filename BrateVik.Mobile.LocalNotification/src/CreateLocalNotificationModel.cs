/*
 * JSON request for scheduling a local notification, with its text, reference id, delay and a URL
 * to open.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.LocalNotification {
    public class CreateLocalNotificationModel
    {
        [JsonProperty("headline")]
        public string Headline { get; set; }

        [JsonProperty("bodyText")]
        public string BodyText { get; set; }

        [JsonProperty("referenceId")]
        public string ReferenceId { get; set; }

        /// <summary>
        /// Delay in seconds, passed to the service as its timer value.
        /// </summary>
        [JsonProperty("seconds")]
        public int Seconds { get; set; }

        [JsonProperty("url")]
        public string OnOpenUrl { get; set; }
    }
}

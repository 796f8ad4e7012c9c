/*
 * JSON request for cancelling a local notification, by numeric id or reference id.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.LocalNotification {

    public class CancelLocalNotificationModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("referenceId")]
        public string ReferanceId { get; set; }
    }
}

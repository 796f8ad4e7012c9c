/*
 * Alert request with subject and message; the default button labels are constants and are not
 * serialized.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models.UI
{
    public class UIRequestAlertBaseModel
    {
        public const string DEFAULT_YES_BUTTON = "OK";
        public const string DEFAULT_NO_BUTTON = "Cancel";

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}

/*
 * Share-text request extended with an array of email recipients.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models.UI
{
    public class SendEmailRequestModel : ShareTextRequestModel
    {
        [JsonProperty("recipients")]
        public string[] Recipients { get; set; }
    }
}

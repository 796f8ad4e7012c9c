/*
 * Permission outcome; T must be a struct so ActionRequired can be null when no action is needed.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models
{
    public class PermissionResult<T> where T : struct
    {
        [JsonProperty("isEnabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("actionRequired")]
        public T? ActionRequired { get; set; }
    }
}

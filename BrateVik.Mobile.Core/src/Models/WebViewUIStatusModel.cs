/*
 * Carries a single flag telling whether a modal is visible.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models
{
    public class WebViewUIStatusModel
    {
        [JsonProperty("modalVisible")]
        public bool IsModalVisible { set; get; }
    }
}

/*
 * Body for set-advanced-options; a missing enabled value means off.
 */
using Newtonsoft.Json;

namespace TelvoNix.MagneticTool.Models;
public class AdvancedOptionsConfig
{
    [JsonProperty("enabled")]
    public bool? Enabled { get; set; }
}

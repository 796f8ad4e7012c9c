/*
 * Payload sent to the page when either threshold state changes, carrying both current states.
 */
using Newtonsoft.Json;

namespace TelvoNix.MagneticTool.Models;
public class MagnetometerThresholdReached
{
    [JsonProperty("isDcThresholdReached")]
    public bool IsDcThresholdReached { get; set; }

    [JsonProperty("isAcThresholdReached")]
    public bool IsAcThresholdReached { get; set; }
}

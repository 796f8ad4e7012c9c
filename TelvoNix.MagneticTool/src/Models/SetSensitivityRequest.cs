/*
 * Body for set-sensitivity; a type other than Ac sets the DC threshold.
 */
using Newtonsoft.Json;

namespace TelvoNix.MagneticTool.Models;

public class SetSensitivityRequest
{
    [JsonProperty("sensitivityType")]
    public SensitivityType SensitivityType { get; set; }

    [JsonProperty("sensitivity")]
    public double Sensitivity { get; set; }
}

/*
 * Serialisable pair of rounded AC and DC magnitudes under camelCase JSON names.
 */
using Newtonsoft.Json;

namespace TelvoNix.MagneticTool.Models;
public class MagnetometerCalculations
{
    [JsonProperty("acMagnitude")]
    public int AcMagnitude { get; set; }

    [JsonProperty("dcMagnitude")]
    public int DcMagnitude { get; set; }
}

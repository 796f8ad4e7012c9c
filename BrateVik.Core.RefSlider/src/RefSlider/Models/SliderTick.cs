/*
 * Describes one tick on a slider axis: its value, position and optional size serialize under
 * one-letter keys, while the pixel position and a pressure tick's temperature are kept out of the
 * JSON.
 */
using Newtonsoft.Json;

namespace BrateVik.Core.RefSlider.Models
{
    public class SliderTick
    {
        [JsonProperty("v")]
        public double Value { get; set; }

        [JsonProperty("p")]
        public float Position { get; set; }

        [JsonIgnore]
        public float PositionPixel { get; set; }

        /// <summary>
        /// Omitted from the JSON when null.
        /// </summary>
        [JsonProperty("s", NullValueHandling = NullValueHandling.Ignore)]
        public SliderTickSizes? Size { get; set; }
    }

    public class SliderTemperatureTick : SliderTick
    { }

    public class SliderPressureTick : SliderTick
    {
        [JsonIgnore]
        public double Temperature { get; set; }
    }
}

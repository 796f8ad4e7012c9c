/*
 * Keeps the user's input as text, with numeric views that are parsed on demand and cached until
 * the text changes.
 */
using System;
using Newtonsoft.Json;
using System.Globalization;

namespace BrateVik.Core.RefSlider.Models
{
    /// <summary>Holds the position of the slider's handle and the input to pressure and temperature editlines.</summary>
    public class SliderUiStatus
    {
        /// <summary>
        /// Backing value; the property setter clamps any assignment into 0 to 1, so 1.4 is stored
        /// as 1 and -0.2 as 0.
        /// </summary>
        float _PositionOfHandle = 0.0f;

        /// <summary>Slider handle position. [0.0.. 1.0]</summary>
        [JsonProperty("positionOfHandle")]
        public float PositionOfHandle { get => _PositionOfHandle; set => _PositionOfHandle = Math.Max(0f, Math.Min(1f, value)); }

        /// <summary>
        /// Setting the text drops the cached number, so the next read of Pressure parses the new
        /// text.
        /// </summary>
        [JsonProperty("pressure")]
        public string PressureInput { get => _PressureInput; set { _PressureInput = value; _Pressure = null; } }
        string _PressureInput;

        [JsonProperty("temperature")]
        public string TemperatureInput { get => _TemperatureInput; set { _TemperatureInput = value; _Temperature = null; } }
        string _TemperatureInput;

        double? _Pressure;
        /// <summary>
        /// A successful parse is cached, but a null result is not, so unparseable text is parsed
        /// again on every read. Setting writes the value back as text rounded to five decimals, for
        /// example 2.123456 becomes "2.12346", and null becomes an empty string.
        /// </summary>
        [JsonIgnore]
        public double? Pressure { get => _Pressure ?? (_Pressure = InputValue(PressureInput)); set { PressureInput = OutputValue(value); _Pressure = null; } }

        double? _Temperature;
        [JsonIgnore]
        public double? Temperature { get => _Temperature ?? (_Temperature = InputValue(TemperatureInput)); set { TemperatureInput = OutputValue(value); _Temperature = null; } }

        /// <summary>
        /// Trims and turns commas into dots before an invariant-culture parse, so " 3,5 " yields
        /// 3.5; blank or unparseable text yields null.
        /// </summary>
        private double? InputValue(string input)
        {
            if (!string.IsNullOrWhiteSpace(input))
            {
                input = input.Trim().Replace(",", ".");
                if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
                { return value; }
            }

            return null;
        }

        private string OutputValue(double? input)
        {
            return input.HasValue ? Math.Round(input.Value, 5).ToString(CultureInfo.InvariantCulture) : string.Empty;
        }
    }
}

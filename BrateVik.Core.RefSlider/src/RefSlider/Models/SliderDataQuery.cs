/*
 * Extends the reference query with slider layout options, the previous query and the UI status,
 * and uses them to decide whether the user's typed pressure or temperature may carry over to the
 * new result.
 */
using BrateVik.Core.Units;
using BrateVik.Core.Refrigerants.Models;
using Newtonsoft.Json;

namespace BrateVik.Core.RefSlider.Models
{
    public class SliderDataQuery : RefQueryModel
    {
        [JsonProperty("prevQuery")]
        public RefQueryModel PreviousQuery { get; set; }

        [JsonProperty("uiStatus")]
        public SliderUiStatus UiStatus { get; set; }

        /// <summary>
        /// Public field with a default of 1000; the JSON attribute still maps it like the
        /// properties.
        /// </summary>
        [JsonProperty("sliderHeight")]
        public int SliderHeight = 1000;

        [JsonProperty("includeTemperaturePlots")]
        public bool IncludeTemperaturePlots { get; set; }

        [JsonProperty("reducePressurePlotGaps")]
        public bool ReducePressurePlotGaps { get; set; } = false;

        [JsonProperty("maximumPlotGaps")]
        public int MaximumPlotGaps { get; set; } = 3;

        [JsonProperty("sliderLabeledTickSpacing")]
        public int SliderLabeledTickSpacing = 25;

        /// <summary>
        /// Carrying values over needs both the status and the previous query and an unchanged
        /// refrigerant id; if either is null the result is false.
        /// </summary>
        private bool CanPersistInputValues()
        {
            return UiStatus != null && PreviousQuery != null && RefId == PreviousQuery.RefId;
        }

        /// <summary>
        /// True only when the pressure text parses and the calculation point or the pressure unit
        /// differs from the previous query; with both unchanged it returns false.
        /// </summary>
        public bool ShouldPersistPressure()
        {
            return CanPersistInputValues() && UiStatus.Pressure.HasValue
                && (PressureCalculationPoint != PreviousQuery.PressureCalculationPoint
                    || PressureUnit != PreviousQuery.PressureUnit);
        }

        /// <summary>
        /// Unlike pressure, this needs no change in settings, only temperature text that parses.
        /// </summary>
        public bool CanPersistTemperature()
        {
            return CanPersistInputValues() && UiStatus.Temperature.HasValue;
        }
    }
}

/*
 * Carries one slider result for a refrigerant as a JSON payload: the fluid's reference points, the
 * pressure and temperature ranges of the slider, the tick lists for each axis, and any warnings or
 * plotting error. It is built through one of the constructors, one of which keeps the originating
 * query, but that query is left out of the JSON. The two error properties are computed from a
 * stored exception that is not serialized, so only the exception's message reaches the output.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BrateVik.Core.Refrigerants;
using BrateVik.Core.Refrigerants.Models;

namespace BrateVik.Core.RefSlider.Models
{
    public class SliderData
    {
        [JsonProperty("uiStatus")]
        public SliderUiStatus UiStatus { get; set; } = new SliderUiStatus();

        /// <summary>
        /// Both tick lists and the secondary tick dictionary start empty rather than null, so
        /// callers can add to them directly and empty collections serialize as empty arrays or
        /// objects.
        /// </summary>
        public SliderData()
        {
            this.TemperatureTicks = new List<SliderTemperatureTick>();
            this.PressureTicks = new List<SliderPressureTick>();
            this.SecondaryPressureTicks = new Dictionary<string, List<SliderPressureTick>>();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the tick collections exist before the query
        /// is stored.
        /// </summary>
        public SliderData(SliderDataQuery query) : this()
        {
            this.Query = query;
        }

        /// <summary>
        /// Excluded from serialization; it stays available only on the server-side object.
        /// </summary>
        [JsonIgnore]
        public SliderDataQuery Query { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("hasBubbleCalculation")]
        public bool HasBubbleCalculation { get; set; }

        [JsonProperty("criticalPressure")]
        public double CriticalPressure { get; internal set; }

        [JsonProperty("molarMass")]
        public double? MolarMass { get; internal set; }

        [JsonProperty("criticalTemperature")]
        public double CriticalTemperature { get; set; }

        [JsonProperty("triplePressure")]
        public double? TriplePressure { get; set; }

        [JsonProperty("tripleTemperature")]
        public double? TripleTemperature { get; set; }

        [JsonProperty("boilTemperature")]
        public double BoilTemperature { get; set; }

        [JsonProperty("minPressure")]
        public double MinPressure { get; set; }

        [JsonProperty("maxPressure")]
        public double MaxPressure { get; set; }

        [JsonProperty("SliderMinPressure")]
        public double SliderMinPressure { get; set; }

        [JsonProperty("sliderMaxPressure")]
        public double SliderMaxPressure { get; set; }

        [JsonProperty("minTemperature")]
        public double MinTemperature { get; set; }

        [JsonProperty("maxTemperature")]
        public double MaxTemperature { get; set; }

        [JsonProperty("sliderMinTemperature")]
        public double SliderMinTemperature { get; set; }

        [JsonProperty("sliderMaxTemperature")]
        public double SliderMaxTemperature { get; set; }

        [JsonProperty("sliderCriticalTemperature")]
        public double SliderCriticalTemperature { get; set; }

        [JsonProperty("sliderCriticalTemperaturePercentage")]
        public double SliderCriticalTemperaturePercentage { get; set; }

        [JsonProperty("sliderCriticalTemperaturePx")]
        public double SliderCriticalTemperaturePx { get; set; }

        [JsonProperty("temperature")]
        public List<SliderTemperatureTick> TemperatureTicks { get; set; }

        [JsonProperty("pressure")]
        public List<SliderPressureTick> PressureTicks { get; set; }

        [JsonProperty("secondaryPressure")]
        public Dictionary<string, List<SliderPressureTick>> SecondaryPressureTicks { get; set; }

        [JsonProperty("metadata")]
        public MetadataModel Metadata { get; set; }

        /// <summary>
        /// Stays null until the first AddWarning call, so a result with no warnings serializes this
        /// as null under default settings rather than as an empty list.
        /// </summary>
        [JsonProperty("warnings")]
        public List<string> Warnings { get; set; }

        /// <summary>
        /// Creates the list on first use, then appends; repeated warnings are kept as separate
        /// entries.
        /// </summary>
        public void AddWarning(string warning)
        {
            if (this.Warnings == null)
            { this.Warnings = new List<string>(); }

            this.Warnings.Add(warning);
        }

        /// <summary>
        /// Computed on every read from PlottingException, so it always matches whether an exception
        /// is stored.
        /// </summary>
        [JsonProperty("hasPlottingError")]
        public bool HasPlottingError => PlottingException != null;

        /// <summary>
        /// Null when no exception is stored, otherwise that exception's message text.
        /// </summary>
        [JsonProperty("plottingError")]
        public string PlottingError => HasPlottingError ? PlottingException.Message : null;

        /// <summary>
        /// Not serialized itself; setting it is what turns on the two computed error properties
        /// above.
        /// </summary>
        [JsonIgnore]
        public SliderPlottingException PlottingException { get; set; }
    }
}

/*
 * Holds the option lists a UI reads, each a string-keyed dictionary of UIOptionModel written to
 * JSON under its camelCase name. Setters are internal, so code outside this assembly can read each
 * dictionary but cannot assign a new one.
 */
using BrateVik.Core.Models.UI;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrateVik.Core.Units.Models.UI
{
    public class UIModel
    {
        /// <summary>
        /// Each property stays null until assigned; under default Newtonsoft.Json settings a null
        /// property is still written, as null.
        /// </summary>
        [JsonProperty("pressureUnits")]
        public Dictionary<string, UIOptionModel> PressureUnits { get; internal set; }

        [JsonProperty("temperatureUnits")]
        public Dictionary<string, UIOptionModel> TemperatureUnits { get; internal set; }

        [JsonProperty("distanceUnits")]
        public Dictionary<string, UIOptionModel> DistanceUnits { get; internal set; }

        [JsonProperty("areaUnits")]
        public Dictionary<string, UIOptionModel> AreaUnits { get; internal set; }

        [JsonProperty("flowUnits")]
        public Dictionary<string, UIOptionModel> FlowUnits { get; internal set; }

        [JsonProperty("powerUnits")]
        public Dictionary<string, UIOptionModel> PowerUnits { get; internal set; }

        /// <summary>
        /// These two lists, and GwpArs and GaugeTypes, hold calculation and reference choices
        /// rather than measurement units.
        /// </summary>
        [JsonProperty("pressureCalculationPoints")]
        public Dictionary<string, UIOptionModel> PressureCalculationPoints { get; internal set; }

        [JsonProperty("pressureReferencePoints")]
        public Dictionary<string, UIOptionModel> PressureReferencePoints { get; internal set; }

        [JsonProperty("gwpArs")]
        public Dictionary<string, UIOptionModel> GwpArs { get; internal set; }

        [JsonProperty("gaugeTypes")]
        public Dictionary<string, UIOptionModel> GaugeTypes { get; internal set; }

        [JsonProperty("partsPerNotationUnits")]
        public Dictionary<string, UIOptionModel> PartsPerNotationUnits { get; internal set; }

        [JsonProperty("rotationalSpeedUnits")]
        public Dictionary<string, UIOptionModel> RotationalSpeedUnits { get; internal set; }
    }
}

/*
 * Holds descriptive data for one refrigerant, read from and written to JSON through the Newtonsoft
 * attribute names. Every value, including numeric quantities such as GWP, ODP, triple point, LFL,
 * glide and density, is kept as a string, so the text passes through unchanged and callers must
 * parse it themselves. The Celsius/Fahrenheit and metric/imperial pairs are separate fields, and
 * nothing here keeps them consistent with each other. UIModel uses this type as the payload of
 * each refrigerant option.
 */
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace BrateVik.Core.Refrigerants.Models
{
    public class MetadataModel
    {
        [JsonProperty("rNumber")]
        public string RNumber { get; set; }

        [JsonProperty("naturalName")]
        public string NaturalName { get; set; }

        [JsonProperty("gwpAr4")]
        public string GwpAr4 { get; set; }

        [JsonProperty("gwpAr5")]
        public string GwpAr5 { get; set; }

        [JsonProperty("gwpAr6")]
        public string GwpAr6 { get; set; }

        [JsonProperty("odp")]
        public string Odp { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("class")]
        public string Class { get; set; }

        [JsonProperty("chemicalBlend")]
        public string ChemicalBlend { get; set; }

        [JsonProperty("chemicalFormula")]
        public string ChemicalFormula { get; set; }

        [JsonProperty("casNumber")]
        public string CasNumber { get; set; }

        [JsonProperty("safetyGroup")]
        public string SafetyGroup { get; set; }

        /// <summary>
        /// The triple point comes in two independent strings, one per temperature scale, and no
        /// conversion links them.
        /// </summary>
        [JsonProperty("triplePointCelsius")]
        public string TriplePointCelsius { get; set; }

        [JsonProperty("triplePointFahrenheit")]
        public string TriplePointFahrenheit { get; set; }

        [JsonProperty("oil")]
        public string Oil { get; set; }

        [JsonProperty("ped")]
        public string Ped { get; set; }

        [JsonProperty("lflKgM")]
        public string LflKgM { get; set; }

        [JsonProperty("lflLbFt")]
        public string LflLbFt { get; set; }

        [JsonProperty("autoIgnitionTemperatureCelsius")]
        public string AutoIgnitionTemperatureCelsius { get; set; }

        [JsonProperty("autoIgnitionTemperatureFahrenheit")]
        public string AutoIgnitionTemperatureFahrenheit { get; set; }

        [JsonProperty("normalGlideCelsius")]
        public string NormalGlideCelsius { get; set; }

        [JsonProperty("normalGlideFahrenheit")]
        public string NormalGlideFahrenheit { get; set; }

        [JsonProperty("normalDensityKgM")]
        public string NormalDensityKgM { get; set; }

        [JsonProperty("normalDensityLbFt")]
        public string NormalDensityLbFt { get; set; }

        /// <summary>
        /// Only this member is numeric; a JSON value that is not an integer fails deserialization
        /// instead of being carried as text like the other fields.
        /// </summary>
        [JsonProperty("sortOrder")]
        public int Sortorder { get; set; }
    }
}

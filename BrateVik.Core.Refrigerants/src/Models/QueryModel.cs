/*
 * Carries the unit, reference-point and ambient settings of a refrigerant lookup and derives the
 * ambient offset that Refrigerant applies to pressures. Altitude and ambient pressure share one
 * stored value: altitude is computed from AmbientPressureInPascal on read and overwrites it on
 * write. DeriveValues must run after the inputs are set. The full constructor calls it, and so
 * does OnDeserializedMethod after JSON is filled in. It first forces an atmospheric reference to
 * absolute when the unit is absolute, then fills GaugePressureCompensationInPascal and
 * GaugeRelativePressure, which Refrigerant.GetTemperature/GetPressure(query) pass on as the
 * ambient pressure.
 */
using BrateVik.Core.Units;
using BrateVik.Core.Units.Helpers;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace BrateVik.Core.Refrigerants.Models
{
    public class QueryModel
    {
        /// <summary>
        /// Used by deserialization; the derived values stay zero until DeriveValues runs, which
        /// OnDeserializedMethod does.
        /// </summary>
        public QueryModel() { }

        /// <summary>
        /// The arguments are applied in order, the altitude before the ambient pressure, then
        /// derived values are computed.
        /// secondaryPressureUnits is not stored.
        /// </summary>
        public QueryModel(
            TemperatureUnit temperatureUnit,
            PressureUnit pressureUnit,
            PressureUnit[] secondaryPressureUnits,
            PressureReferencePoint pressureReferencePoint,
            double ambientPressureInPascal,
            double? altitudeInMeter,
            GaugeType gaugeType,
            PressureCalculationPoint pressureCalculationPoint)
        {
            TemperatureUnit = temperatureUnit;
            PressureUnit = pressureUnit;
            PressureReferencePoint = pressureReferencePoint;
            // The altitude is read back from the ambient pressure, which is kept as given.
            AltitudeInMeter = altitudeInMeter;
            AmbientPressureInPascal = ambientPressureInPascal;
            GaugeType = gaugeType;
            PressureCalculationPoint = pressureCalculationPoint;
            // Must come last, so that the reference-point check and the compensation see the final
            // unit, gauge type and ambient pressure.
            DeriveValues();
        }

        [JsonProperty("temperatureUnit")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public TemperatureUnit TemperatureUnit { get; set; }

        [JsonProperty("pressureUnit")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PressureUnit PressureUnit { get; set; }

        [JsonProperty("secondaryPressureUnits", ItemConverterType = typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PressureUnit[] SecondaryPressureUnits { get; set; }

        [JsonProperty("pressureReferencePoint")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PressureReferencePoint PressureReferencePoint { get; set; }

        [JsonProperty("pressureCalculationPoint")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PressureCalculationPoint PressureCalculationPoint { get; set; }

        /// <summary>
        /// Gets or sets the instrument elevation.
        /// This influence the AmbientPressureInPascal property
        /// </summary>
        /// <value>
        /// The elevation.
        /// </value>
        [JsonProperty("altitudeInMeter")]
        public double? AltitudeInMeter
        {
            get
            {
                // No backing field exists, so serializing writes an altitude recomputed from the
                // ambient pressure, not the value that was assigned.
                return PressureHelper.GetAltitudeFromAtmosphericPressure(this.AmbientPressureInPascal);
            }
            set
            {
                // When JSON holds both "altitudeInMeter" and "ambientPressureInPascal", whichever
                // setter runs last decides the ambient pressure.
                if (value.HasValue)
                {
                    this.AmbientPressureInPascal = PressureHelper.GetAtmosphericPressureAtAltitude(value.Value);
                }
                else
                {
                    // A null altitude clears the ambient pressure to 0 instead of keeping the
                    // sea-level default.
                    this.AmbientPressureInPascal = 0;
                }
            }
        }

        [JsonProperty("ambientPressureInPascal")]
        public double AmbientPressureInPascal { get; set; } = PressureHelper.PressureAtSeaLevel;

        [JsonProperty("gaugeType")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public GaugeType GaugeType { get; set; }

        /// <summary>
        /// Derived only; DeriveValues recomputes it, so any value read from JSON is replaced after
        /// deserialization.
        /// </summary>
        [JsonProperty("gaugePressureCompensationInPascal")]
        public double GaugePressureCompensationInPascal { get; private set; }

        [JsonProperty("gaugeRelativePressure")]
        public double GaugeRelativePressure { get; private set; }

        /// <summary>
        /// Virtual so subclasses can add derivations; an override should still call this so the
        /// validation runs before the compensation.
        /// </summary>
        public virtual void DeriveValues()
        {
            ValidatePressureReferencePoint();
            UpdateGaugeRelativePressure();
        }

        private void ValidatePressureReferencePoint()
        {
            // An absolute unit cannot carry a gauge reading, so Atmospheric is switched to
            // Absolute; UpdateGaugeRelativePressure then takes its zero branch.
            if (PressureReferencePoint == PressureReferencePoint.Atmospheric
                && (PressureHelper.IsAbsoluteUnit(this.PressureUnit))
                )
            {
                this.PressureReferencePoint = PressureReferencePoint.Absolute;
            }
        }

        private void UpdateGaugeRelativePressure()
        {
            if (this.PressureReferencePoint == PressureReferencePoint.Atmospheric)
            {
                // For example, an ambient pressure 1000 Pa below sea level gives a compensation of
                // 1000; a higher site gives a positive value, a pressure above sea level a
                // negative one.
                this.GaugePressureCompensationInPascal = Math.Round(PressureHelper.PressureAtSeaLevel - this.AmbientPressureInPascal);
                if (GaugeType == GaugeType.Dry)
                {
                    //Nothing
                }
                else if (GaugeType == GaugeType.Wet)
                {
                    // A wet gauge keeps a fifth of the difference: 1000 becomes 200, and
                    // GaugeRelativePressure is sea level minus 200. A dry gauge keeps the full
                    // 1000.
                    this.GaugePressureCompensationInPascal *= 0.2;
                }
                // Refrigerant adds this to a gauge pressure before lookup and subtracts it after,
                // so it acts as the effective ambient pressure.
                this.GaugeRelativePressure = PressureHelper.PressureAtSeaLevel - this.GaugePressureCompensationInPascal;
            }
            else
            {
                // With no atmospheric reference, a zero offset leaves pressures unchanged in
                // Refrigerant's query overloads.
                this.GaugePressureCompensationInPascal = 0;
                this.GaugeRelativePressure = 0;
            }
        }
        
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // Runs after Newtonsoft has set every property, so the derived values match the
            // deserialized inputs.
            DeriveValues();
        }
    }
}

/*
 * Drives the refrigerant provider through JSON-built PressureQuery and TemperatureQuery objects
 * and checks saturation results against a published value, exact unit relations or round trips.
 * Further tests pin the bubble-point rule for blends, R744's linear transcritical line, refusal of
 * unknown names, and a finite pressure for every listed refrigerant.
 */
using System;
using BrateVik.Core.Refrigerants;
using BrateVik.Core.Refrigerants.Models;
using Newtonsoft.Json;
using Xunit;

namespace BrateVik.Core.Tests
{
    // Through IDCSRefrigerantsProvider, with queries read from JSON as the refrigerants module does.
    public class RefrigerantTests
    {
        readonly IDCSRefrigerantsProvider provider = new RALNEZORefrigerantsProvider();

        /// <summary>
        /// Newtonsoft's reader accepts the unquoted property names and single-quoted strings used
        /// below, and it maps enum names such as 'Celsius' by name.
        /// </summary>
        static T Query<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        [Fact]
        public void Converts_saturation_pressure_and_temperature_both_ways()
        {
            // Published R134a: 2.928 bar absolute at 0 °C.
            var p = provider.GetPressure("R134a", Query<PressureQuery>(
                "{temperature: 0, temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Absolute'}"));
            Assert.InRange(p, 2.90, 2.96);

            // The lower-case name must resolve too. p is written with the invariant culture so the
            // JSON keeps a decimal point in any locale.
            var t = provider.GetTemperature("r134a", Query<TemperatureQuery>(
                "{pressure: " + p.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Absolute'}"));
            Assert.InRange(t, -0.05, 0.05);
        }

        [Fact]
        public void Gauge_readings_are_relative_to_the_ambient_pressure_at_altitude()
        {
            var absolute = provider.GetPressure("R134a", Query<PressureQuery>(
                "{temperature: 0, temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Absolute'}"));
            var gauge = provider.GetPressure("R134a", Query<PressureQuery>(
                "{temperature: 0, temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Atmospheric'}"));
            // Gauge pressure is absolute pressure minus one standard atmosphere, 1.01325 bar, at
            // the default altitude, checked to four decimals.
            Assert.Equal(absolute - 1.01325, gauge, 4);

            var high = provider.GetPressure("R134a", Query<PressureQuery>(
                "{temperature: 0, temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Atmospheric', altitudeInMeter: 1000}"));
            // At 1000 m the standard-atmosphere ambient pressure is about 0.899 bar, so the gauge
            // reading rises by about 0.114 bar.
            Assert.InRange(high - gauge, 0.112, 0.116);

            // A unit that is absolute by nature ignores the gauge reference.
            var pascal = provider.GetPressure("R134a", Query<PressureQuery>(
                "{temperature: 0, temperatureUnit: 'Celsius', pressureUnit: 'Pascal', pressureReferencePoint: 'Atmospheric'}"));
            Assert.Equal(absolute, pascal / 100000, 4);

            // Fahrenheit converts by offset: 32 °F is 0 °C; psi by factor.
            var psi = provider.GetPressure("R134a", Query<PressureQuery>(
                "{temperature: 32, temperatureUnit: 'Fahrenheit', pressureUnit: 'Psi', pressureReferencePoint: 'Absolute'}"));
            // Bar times 100000 gives pascals, which are divided by 6894.757 Pa per psi; about 2.93
            // bar comes to about 42.5 psi.
            Assert.Equal(absolute * 100000 / 6894.7572931783, psi, 2);
        }

        [Fact]
        public void Bubble_point_applies_only_to_blends_that_allow_it()
        {
            string dew = "{temperature: 0, temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Absolute', pressureCalculationPoint: 'Dew'}";
            string bubble = dew.Replace("'Dew'", "'Bubble'");

            Assert.True(provider.GetRefrigerant("R407C").BubbleCalculationPointEnabled);
            // At 0 °C, R407C's bubble pressure must exceed its dew pressure by more than 0.5 bar,
            // while R134a, with the flag off, gives the same value for both points.
            Assert.True(provider.GetPressure("R407C", Query<PressureQuery>(bubble)) - provider.GetPressure("R407C", Query<PressureQuery>(dew)) > 0.5);

            Assert.False(provider.GetRefrigerant("R134a").BubbleCalculationPointEnabled);
            Assert.Equal(provider.GetPressure("R134a", Query<PressureQuery>(dew)), provider.GetPressure("R134a", Query<PressureQuery>(bubble)));
        }

        [Fact]
        public void Above_the_critical_limit_the_transcritical_line_is_used()
        {
            var t = 313.15; // 40 °C, above R744's 31 °C critical point
            var p = provider.GetPressure("R744", Query<PressureQuery>(
                "{temperature: 40, temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Absolute'}"));
            // The expected value is the line a1·T − a2 with T in kelvin, read as pascals and
            // divided by 100000 for bar. The reverse lookup must then return 40 °C.
            Assert.Equal((Refrigerant.transcritical_coeffs_a1 * t - Refrigerant.Transcritical_coeffs_a2) / 100000, p, 3);

            var back = provider.GetTemperature("R744", Query<TemperatureQuery>(
                "{pressure: " + p.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Absolute'}"));
            Assert.Equal(40, back, 2);
        }

        [Fact]
        public void Unknown_refrigerant_is_refused()
        {
            // TryGetRefrigerant reports failure with a null refrigerant, while GetRefrigerant
            // throws, with any exception type accepted.
            Assert.False(provider.TryGetRefrigerant("R9999", out var refrigerant, out var id));
            Assert.Null(refrigerant);
            Assert.ThrowsAny<Exception>(() => provider.GetRefrigerant("R9999"));
        }

        [Fact]
        public void Every_listed_refrigerant_answers_a_finite_pressure()
        {
            Assert.Equal(provider.AvailableRefrigerants.Length, provider.AvailableRefrigerantIds.Length);
            foreach (var name in provider.AvailableRefrigerants)
            {
                Assert.True(provider.TryGetRefrigerant(name, out var refrigerant, out var id), name);
                Assert.Equal(id, RALNEZORefrigerantsNavigator.FluidNameToId(refrigerant.Fluid));
                // The midpoint of get_const_Tmin and HintMaxTemperatureInKelvin, in kelvin, must
                // give a positive, finite dew pressure, and the id must match FluidNameToId of the
                // fluid.
                var mid = (refrigerant.get_const_Tmin + refrigerant.HintMaxTemperatureInKelvin) / 2;
                Assert.True(refrigerant.GetPressure(mid, out var p, Units.PressureCalculationPoint.Dew, Units.PressureReferencePoint.Absolute), name);
                Assert.True(double.IsFinite(p) && p > 0, name);
            }
        }
    }
}

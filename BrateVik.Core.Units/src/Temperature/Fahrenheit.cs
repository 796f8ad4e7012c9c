/*
 * Fahrenheit converts by offset and scale: ToKelvin(32) = (32 + 459.67) × 5/9 = 273.15, and
 * FromKelvin reverses it, both rounded to 5 decimals. Its rate is NaN.
 */
using System;

namespace BrateVik.Core.Units.Temperature
{
    [TemperatureUnitDescriber(TemperatureUnit.Fahrenheit)]
    public class Fahrenheit : Kelvin
    {
        public override double UnitToSIConversionRate => double.NaN;

        public override double ToKelvin(double temperatureInFahrenheit) => Math.Round((temperatureInFahrenheit + 459.67) * 5.0 / 9.0, 5);

        public override double FromKelvin(double temperatureInKelvin) => Math.Round((temperatureInKelvin) * 9.0 / 5.0 - 459.67, 5);
    }
}

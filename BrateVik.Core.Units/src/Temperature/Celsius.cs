/*
 * Celsius converts by offset, not by rate: ToKelvin(25) = 25 − (−273.15) = 298.15, and FromKelvin
 * reverses it, both rounded to 5 decimals. Its rate is NaN.
 */
using System;

namespace BrateVik.Core.Units.Temperature
{
    [TemperatureUnitDescriber(TemperatureUnit.Celsius)]
    public class Celsius : Kelvin
    {
        public const double AbsoluteZzero = -273.15;

        public override double UnitToSIConversionRate => double.NaN;

        public override double ToKelvin(double temperatureInCelsius) => Math.Round(temperatureInCelsius - AbsoluteZzero,5);

        public override double FromKelvin(double temperatureInKelvin) => Math.Round(temperatureInKelvin + AbsoluteZzero, 5);
    }
}

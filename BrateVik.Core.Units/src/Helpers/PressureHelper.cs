/*
 * Converts between altitude and sea-level-based atmospheric pressure in pascals, and sorts
 * pressure units into absolute or not. The methods are static and share the same constants, and
 * both conversions round to one decimal place.
 */
using System;

namespace BrateVik.Core.Units.Helpers
{
    public class PressureHelper
    {
        private const double AssumedTemperatureAtSeaLevel = 288.15;
        public const double PressureAtSeaLevel = 101325;
        private const double TemperatureLapseRate = 0.0065;
        private const double GravitationalLapseRateFactor = 5.2559;

        /// <summary>
        /// Only Pascal, Atm and MumHg return true; every other unit, including KPa, MPa and Bar,
        /// returns false.
        /// </summary>
        public static bool IsAbsoluteUnit(PressureUnit pressureUnit)
        {
            switch (pressureUnit)
            {
                case PressureUnit.Pascal:
                case PressureUnit.Atm:
                case PressureUnit.MumHg:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// At 0 m this gives 101325 Pa, and at 1000 m the base is about 0.97744, giving about
        /// 89874.6 Pa.
        /// </summary>
        public static double GetAtmosphericPressureAtAltitude(double altitudeInMeter)
        {
            double x = TemperatureLapseRate * altitudeInMeter;
            double areaAtmosphericPressureInPascal = PressureAtSeaLevel * Math.Pow(1 - (x / AssumedTemperatureAtSeaLevel), GravitationalLapseRateFactor);
            return Math.Round(areaAtmosphericPressureInPascal, 1);
        }

        public static double GetAltitudeFromAtmosphericPressure(double atmosphericPressureInPascal)
        {
            // Inverse of the altitude formula: 0.190262... is 1/5.2559. 101325 Pa gives 0 m. A
            // pressure of zero gives about 44330.8 m, and a negative pressure gives NaN.
            double x = (1 - Math.Pow((atmosphericPressureInPascal / PressureAtSeaLevel), 0.190262371810727)) * AssumedTemperatureAtSeaLevel / TemperatureLapseRate;
            return Math.Round(x, 1);
        }
    }
}

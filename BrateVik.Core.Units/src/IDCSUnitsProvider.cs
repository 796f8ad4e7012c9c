/*
 * Contract exposing distance, pressure and temperature units as enum-keyed dictionaries, enum
 * lookups, and a UIModel of selectable options.
 */
using BrateVik.Core.Units.Models.UI;
using System.Collections.Generic;

namespace BrateVik.Core.Units
{
    public interface IDCSUnitsProvider
    {
        Dictionary<DistanceUnit, IUnit> DistanceUnits { get; }
        Dictionary<PressureUnit, IUnit> PressureUnits { get; }
        Dictionary<TemperatureUnit, IUnit> TemperatureUnits { get; }

        IUnit GetUnit(DistanceUnit distanceUnit);
        IUnit GetUnit(PressureUnit pressureUnit);
        IUnit GetUnit(TemperatureUnit temperatureUnit);
        UIModel UIModel { get; }
    }
}

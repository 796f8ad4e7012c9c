using BrateVik.Core.Units.Models.UI;
using System.Collections.Generic;

namespace BrateVik.Core.Units
{
    /// <summary>
    /// Every member forwards to the static RALNEZOUnitsNavigator, so all instances share the same
    /// dictionaries and UI model. A change made through one instance is seen through every other.
    /// </summary>
    public class RALNEZOUnitsProvider : IDCSUnitsProvider
    {
        public Dictionary<PressureUnit, IUnit> PressureUnits => RALNEZOUnitsNavigator.PressureUnits;
        public Dictionary<TemperatureUnit, IUnit> TemperatureUnits => RALNEZOUnitsNavigator.TemperatureUnits;
        public Dictionary<DistanceUnit, IUnit> DistanceUnits => RALNEZOUnitsNavigator.DistanceUnits;
        /// <summary>
        /// The overloads are resolved by enum type, so each unit family has its own lookup path.
        /// </summary>
        public IUnit GetUnit(PressureUnit pressureUnit) => RALNEZOUnitsNavigator.GetUnit(pressureUnit);
        public IUnit GetUnit(TemperatureUnit temperatureUnit) => RALNEZOUnitsNavigator.GetUnit(temperatureUnit);
        public IUnit GetUnit(DistanceUnit distanceUnit) => RALNEZOUnitsNavigator.GetUnit(distanceUnit);
        public UIModel UIModel => RALNEZOUnitsNavigator.UIModel;
    }
}

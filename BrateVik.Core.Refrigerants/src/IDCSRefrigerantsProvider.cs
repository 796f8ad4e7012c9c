/*
 * Contract for resolving refrigerants by name and converting between pressure and temperature
 * queries. Each query can take an already resolved IRefrigerant or a fluid string, and ClearCache
 * lets callers reset provider state.
 */
using BrateVik.Core.Refrigerants.Models;
using BrateVik.Core.Refrigerants.Models.UI;

namespace BrateVik.Core.Refrigerants
{
    public interface IDCSRefrigerantsProvider
    {
        UIModel UIModel { get; }

        string[] AvailableRefrigerants { get; }
        string[] AvailableRefrigerantIds { get; }

        /// <summary>
        /// Non-throwing lookup form. It also hands back the resolved fluid id alongside the
        /// refrigerant.
        /// </summary>
        bool TryGetRefrigerant(string fluid, out IRefrigerant refrigerant, out string fluidId);

        IRefrigerant GetRefrigerant(string fluid);

        double GetPressure(IRefrigerant refrigerant, PressureQuery query);
        double GetPressure(string fluid, PressureQuery query);

        double GetTemperature(IRefrigerant refrigerant, TemperatureQuery query);
        double GetTemperature(string fluid, TemperatureQuery query);

        void ClearCache();
    }
}

/*
 * Declares the provider contract: resolve a fluid name to an IRefrigerant, then query pressure,
 * temperature or slider data for it.
 */
using System.Threading;
using System.Threading.Tasks;
using BrateVik.Core.Refrigerants;
using BrateVik.Core.Refrigerants.Models;
using BrateVik.Core.RefSlider.Models;

namespace BrateVik.Core.RefSlider
{
    public interface IDCSRefSliderProvider
    {
        IRefrigerant GetRefrigerant(string fluid);

        double GetPressure(IRefrigerant refrigerant, PressureQuery query);
        /// <summary>
        /// Each query also has an overload that takes the fluid name directly.
        /// </summary>
        double GetPressure(string fluid, PressureQuery query);

        double GetTemperature(IRefrigerant refrigerant, TemperatureQuery query);
        double GetTemperature(string fluid, TemperatureQuery query);

        /// <summary>
        /// Slider data is the only asynchronous, cancellable query.
        /// </summary>
        Task<SliderData> GetSlideDate(IRefrigerant refrigerant, SliderDataQuery query, CancellationToken cancellationToken = default(CancellationToken));

        Task<SliderData> GetSlideDate(string fluid, SliderDataQuery query, CancellationToken cancellationToken = default(CancellationToken));
    }
}

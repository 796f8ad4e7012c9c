/*
 * Serves slider data and pressure and temperature conversions for refrigerants. It hands lookups
 * and conversions to the injected refrigerants provider and builds plots through SliderQuery with
 * the injected units provider. The string overloads first resolve the fluid to a refrigerant, then
 * fall through to the refrigerant overloads.
 */
using System.Threading;
using System.Threading.Tasks;

using BrateVik.Core.Refrigerants;
using BrateVik.Core.Refrigerants.Models;
using BrateVik.Core.Units;

namespace BrateVik.Core.RefSlider
{
	public class RALNEZORefSliderProvider : IDCSRefSliderProvider
	{
		readonly IDCSUnitsProvider unitsProvider;
		readonly IDCSRefrigerantsProvider refrigerantsProvider;

		public RALNEZORefSliderProvider(IDCSUnitsProvider unitsProvider, IDCSRefrigerantsProvider refrigerantsProvider)
		{
			this.unitsProvider = unitsProvider;
			this.refrigerantsProvider = refrigerantsProvider;
		}

		public IRefrigerant GetRefrigerant(string fluid) => refrigerantsProvider.GetRefrigerant(fluid);

		public Task<Models.SliderData> GetSlideDate(string fluid, Models.SliderDataQuery query, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Whatever the lookup returns, null included, is passed on to the refrigerant
			// overload.
			var refrigerant = GetRefrigerant(fluid);

			return GetSlideDate(refrigerant, query, cancellationToken);
		}

		public Task<Models.SliderData> GetSlideDate(IRefrigerant refrigerant, Models.SliderDataQuery query, CancellationToken cancellationToken = default(CancellationToken))
		{
			// A missing refrigerant yields a null Task rather than a task, so callers must check
			// the result before awaiting it.
			if (refrigerant == null)
				return null;

			// Each call builds a fresh SliderQuery, and the provider keeps no plot state between
			// calls.
			return new SliderQuery(unitsProvider, refrigerant, query).Plot(cancellationToken);
		}

		public double GetPressure(string fluid, PressureQuery query) => refrigerantsProvider.GetPressure(fluid, query);

		public double GetPressure(IRefrigerant refrigerant, PressureQuery query) => refrigerantsProvider.GetPressure(refrigerant, query);

		public double GetTemperature(string fluid, TemperatureQuery query) => refrigerantsProvider.GetTemperature(fluid, query);

		public double GetTemperature(IRefrigerant refrigerant, TemperatureQuery query) => refrigerantsProvider.GetTemperature(refrigerant, query);
	}
}

/*
 * Checks unit conversion, the unit lists offered to the UI and the refrigerant slider. Conversions
 * go through SI units: pascal for pressure and kelvin for temperature. The slider test rebuilds
 * each pressure tick from the refrigerant's dew-point pressure at the tick's temperature and
 * compares the two.
 */
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.Refrigerants;
using BrateVik.Core.RefSlider;
using BrateVik.Core.RefSlider.Models;
using BrateVik.Core.Units;
using Newtonsoft.Json;
using Xunit;

namespace BrateVik.Core.Tests
{
    public class UnitsAndSliderTests
    {
        readonly IDCSUnitsProvider units = new RALNEZOUnitsProvider();

        [Fact]
        public void Units_convert_through_SI()
        {
            // 2 bar times 100000 Pa per bar gives 200000 Pa.
            Assert.Equal(200000, units.GetUnit(PressureUnit.Bar).ToSI(2));
            // The double overload without a precision compares exactly, so the psi factor must
            // produce exactly this value.
            Assert.Equal(14.50377, units.GetUnit(PressureUnit.Psi).FromSI(100000));
            // Temperatures convert by offset, not by factor.
            Assert.Equal(298.15, units.GetUnit(TemperatureUnit.Celsius).ToSI(25));
            // 273.15 K is 0 °C, which is 32 °F; the comparison is rounded to 5 decimal places.
            Assert.Equal(32, units.GetUnit(TemperatureUnit.Fahrenheit).FromSI(273.15), 5);
        }

        [Fact]
        public void UI_model_lists_every_unit()
        {
            var ui = units.UIModel;
            // Compares lowercased, sorted names, so the UI keys must cover every PressureUnit
            // member regardless of casing.
            Assert.Equal(System.Enum.GetNames(typeof(PressureUnit)).Select(n => n.ToLower()).OrderBy(n => n), ui.PressureUnits.Keys.Select(k => k.ToLower()).OrderBy(n => n));
            Assert.Equal(3, ui.TemperatureUnits.Count);
            Assert.Equal(6, ui.DistanceUnits.Count);
            Assert.Equal(10, ui.FlowUnits.Count);
            Assert.Equal(6, ui.PowerUnits.Count);
            Assert.Equal(2, ui.AreaUnits.Count);
            Assert.Single(ui.PartsPerNotationUnits);
            Assert.Single(ui.RotationalSpeedUnits);
            Assert.Equal(true, ui.PressureUnits["pascal"].Metadata["isAbsolute"]);
            Assert.Equal(new[] { "absolute", "atmospheric" }, ui.PressureReferencePoints.Keys.OrderBy(k => k));
        }

        [Fact]
        public async Task Slider_ticks_lie_on_the_saturation_curve()
        {
            var refrigerants = new RALNEZORefrigerantsProvider();
            IDCSRefSliderProvider slider = new RALNEZORefSliderProvider(units, refrigerants);
            // Newtonsoft accepts the unquoted property names and single-quoted strings in this
            // JSON.
            var query = JsonConvert.DeserializeObject<SliderDataQuery>(
                "{refId: 'r134a', temperatureUnit: 'Celsius', pressureUnit: 'Bar', pressureReferencePoint: 'Absolute', includeTemperaturePlots: true}");

            // The slider is called with "R134a" while the query says 'r134a'.
            var data = await slider.GetSlideDate("R134a", query);

            Assert.False(data.HasPlottingError, data.PlottingError);
            Assert.NotEmpty(data.PressureTicks);
            Assert.NotEmpty(data.TemperatureTicks);
            Assert.All(data.PressureTicks, t => Assert.InRange(t.Value, data.MinPressure, data.MaxPressure));
            Assert.All(data.TemperatureTicks, t => Assert.InRange(t.Value, data.MinTemperature, data.MaxTemperature));
            var r134a = refrigerants.GetRefrigerant("R134a");
            // Only ticks above 0.5 bar are checked against the curve.
            foreach (var tick in data.PressureTicks.Where(t => t.Value > 0.5))
            {
                // The tick temperature is in Celsius, so adding 273.15 converts it to kelvin. The
                // result in Pa is divided by 100000 to get bar and compared at 1 decimal place.
                r134a.GetPressure(tick.Temperature + 273.15, out var pascal, PressureCalculationPoint.Dew, PressureReferencePoint.Absolute);
                Assert.Equal(tick.Value, pascal / 100000, 1);
            }
        }
    }
}

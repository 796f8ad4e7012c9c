/*
 * Builds the data for a refrigerant temperature–pressure slider. The constructor clamps the
 * requested height and tick spacing and derives the slider's temperature and pressure bounds from
 * the refrigerant's saturation curve. Plot then fills a SliderData with refrigerant constants,
 * warnings, tick lists and the handle state. Temperature runs linearly along the slider, and each
 * pressure tick sits at the pixel of its saturation temperature, so pressure spacing follows the
 * curve. Refrigerant calls go through GetTemperature and GetPressure, which throw
 * SliderPlottingException on failure and read the calculation point from the shared query object,
 * which Plot also modifies.
 */
using BrateVik.Core.Helpers;
using BrateVik.Core.Refrigerants;
using BrateVik.Core.RefSlider.Models;
using BrateVik.Core.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Core.RefSlider
{
    public class SliderQuery
    {
        private readonly IDCSUnitsProvider unitsProvider;
        private readonly IRefrigerant refrigerant;
        private readonly SliderDataQuery query;

        private readonly IUnit pressureUnit;
        private readonly IUnit temperatureUnit;
        /// <summary>
        /// Gauge offset in pascal. It is added to a displayed pressure to get the absolute value
        /// the refrigerant needs, and subtracted on the way back.
        /// </summary>
        private readonly double pressureReferenceInPascal;
        /// <summary>
        /// Slider height after clamping to 300–5000 px. It scales every pixel position and bounds
        /// the tick refinement loops.
        /// </summary>
        private readonly int pixelSize;
        /// <summary>
        /// Tick spacing after clamping to 10–50 px. A pixel gap wider than this gets subdivided.
        /// </summary>
        private readonly int minPxDiff;
        private readonly double pressureReference;

        private readonly double minPressurePascal;
        private readonly double maxPressurePascal;

        /// <summary>
        /// Gauge-relative bounds in the primary pressure unit, used as the tick range for the
        /// primary pressure scale.
        /// </summary>
        private readonly double minPressure;
        private readonly double maxPressure;

        private readonly double minTemperatureKelvin;
        private readonly double maxTemperatureKelvin;

        /// <summary>
        /// Display-unit temperature bounds rounded to 5 decimals. Every plot position is a fraction
        /// of the span between them.
        /// </summary>
        private readonly double minTemperature;
        private readonly double maxTemperature;

        /// <summary>
        /// Bounds used for temperature tick generation and range checks. They start equal to
        /// minTemperature and maxTemperature.
        /// </summary>
        private readonly double minTempView;
        private readonly double maxTempView;

        private readonly double temperatureRange;


        public SliderQuery(IDCSUnitsProvider unitsProvider, IRefrigerant refrigerant, SliderDataQuery query)
        {
            this.unitsProvider = unitsProvider;
            this.refrigerant = refrigerant ?? throw new ArgumentNullException(nameof(refrigerant));
            this.query = query ?? throw new ArgumentNullException(nameof(query));

            pressureUnit = unitsProvider.GetUnit(query.PressureUnit);
            temperatureUnit = unitsProvider.GetUnit(query.TemperatureUnit);

            pressureReferenceInPascal = query.GaugeRelativePressure;

            var size = query.SliderHeight;
            var threshold = query.SliderLabeledTickSpacing;

            // Out-of-range requests are clamped, not rejected. For example, 200 becomes 300 and
            // 8000 becomes 5000. Plot compares the clamped values with the query to emit warnings.
            pixelSize = Math.Min(Math.Max(size, 300), 5000);
            minPxDiff = Math.Min(Math.Max(threshold, 10), 50);

            pressureReference = pressureUnit.FromSI(pressureReferenceInPascal);

            // The lower bound is the saturation temperature at the refrigerant's hinted minimum
            // pressure. The upper bound is the hinted maximum temperature. A failed lookup throws
            // from the constructor, outside Plot's catch blocks.
            GetTemperature(refrigerant.HintMinPressureInPascal, out var minKelvin);
            maxTemperatureKelvin = refrigerant.HintMaxTemperatureInKelvin;
            minTemperatureKelvin = minKelvin;


            // Pressure bounds are recomputed from the two temperature bounds, so both scales cover
            // the same stretch of the saturation curve.
            GetPressure(minKelvin, out var minP);
            GetPressure(maxTemperatureKelvin, out var maxP);

            minPressurePascal = minP;
            maxPressurePascal = maxP;

            // Subtracting the reference converts absolute pressures into the gauge-relative values
            // shown on the slider.
            minPressure = pressureUnit.FromSI(minP) - pressureReference;
            maxPressure = pressureUnit.FromSI(maxP) - pressureReference;

            minTemperature = MathHelper.Round(temperatureUnit.FromSI(minKelvin), 5);
            maxTemperature = MathHelper.Round(temperatureUnit.FromSI(maxTemperatureKelvin), 5);

            minTempView = minTemperature;
            maxTempView = maxTemperature;

            temperatureRange = maxTemperature - minTemperature;
        }

        public async Task<SliderData> Plot(CancellationToken cancellationToken = default)
        {
            SliderData data = null;
            try
            {
                // The height-based critical values set here are placeholders. Both are overwritten
                // with the computed position further down.
                data = new SliderData(query)
                {
                    Id = refrigerant.Fluid,
                    BoilTemperature = MathHelper.Round(temperatureUnit.FromSI(refrigerant.GetBoilTemperature()), 5),
                    CriticalTemperature = MathHelper.Round(temperatureUnit.FromSI(refrigerant.HintCriticalTemperature), 5),
                    CriticalPressure = MathHelper.Round(pressureUnit.FromSI(refrigerant.HintCriticalPressure), 5),
                    MolarMass = !double.IsNaN(refrigerant.get_const_molar_mass) ? MathHelper.Round(refrigerant.get_const_molar_mass * 1000, 5) : null,
                    HasBubbleCalculation = refrigerant.BubbleCalculationPointEnabled,
                    SliderCriticalTemperature = MathHelper.Round(temperatureUnit.FromSI(refrigerant.Tcr_aserep_limit), 5),
                    SliderCriticalTemperaturePx = query.SliderHeight,
                    SliderCriticalTemperaturePercentage = 100,

                    TripleTemperature = refrigerant.ttrip != null ? MathHelper.Round(temperatureUnit.FromSI(refrigerant.ttrip.Value), 5) : null,
                    TriplePressure = refrigerant.ptrip != null ? MathHelper.Round(pressureUnit.FromSI(refrigerant.ptrip.Value), 5) : null,
                };

                // This changes the caller's query. It must happen before the tick tasks start,
                // because every GetTemperature and GetPressure call reads
                // query.PressureCalculationPoint.
                if (query.PressureCalculationPoint == PressureCalculationPoint.Bubble
                    && !refrigerant.BubbleCalculationPointEnabled)
                {
                    query.PressureCalculationPoint = PressureCalculationPoint.Dew;

                    data.AddWarning($"Bubble point calculation is not available for this refrigerant. Dew calculation will be used instead.");
                }

                // The clamped height is written back to the query, so the returned data and the
                // caller's query agree on what was plotted.
                if (pixelSize != query.SliderHeight)
                {
                    data.AddWarning($"Requested height is out of the supported range. 300px -> 5000px. Slider will be plotted for {pixelSize}px instead");
                    query.SliderHeight = pixelSize;
                }

                if (minPxDiff != query.SliderLabeledTickSpacing)
                {
                    data.AddWarning($"Requested tick spacing is out of the supported range. 10px -> 50px. Slider will be plotted with {minPxDiff}px spacing instead");
                    query.SliderLabeledTickSpacing = minPxDiff;
                }

                // Collects every tick task so a single WhenAll can wait for all of them.
                // Cancellation or a plotting failure inside any task surfaces at that await.
                var ticksTaskList = new List<Task>();

                ticksTaskList.Add(Task.Factory.StartNew(() =>
                {
                    data.PressureTicks = PopulateRange(data.PressureTicks,
                        minPressure,
                        maxPressure,
                        GetPressureTick,
                        query.ReducePressurePlotGaps,
                        cancellationToken);
                }));

                var secondaryPressureTicksTaskList = new List<Task<KeyValuePair<string, List<SliderPressureTick>>>>();

                // calculate secondary pressure units
                if (query.SecondaryPressureUnits != null)
                {
                    // Distinct keeps each unit from being computed twice. The local minPressure
                    // and maxPressure shadow the fields and hold that unit's own gauge-relative
                    // bounds, which are derived from the shared pascal limits.
                    foreach (var pressureUnit in query.SecondaryPressureUnits.Distinct())
                    {
                        secondaryPressureTicksTaskList.Add(Task.Factory.StartNew(() =>
                        {
                            var pressureIUnit = unitsProvider.GetUnit(pressureUnit);
                            var pReference = pressureIUnit.FromSI(pressureReferenceInPascal);

                            var minPressure = pressureIUnit.FromSI(minPressurePascal) - pReference;
                            var maxPressure = pressureIUnit.FromSI(maxPressurePascal) - pReference;

                            var result = new List<SliderPressureTick>();

                            result = PopulateRange(result,
                                minPressure,
                                maxPressure,
                                (pr, sliderTickSizes) => GetPressureTick(pr, sliderTickSizes, pressureIUnit, minPressure, maxPressure),
                                query.ReducePressurePlotGaps,
                                cancellationToken);

                            // The unit's lowercase name becomes the key in SecondaryPressureUnits'
                            // dictionary.
                            return new KeyValuePair<string, List<SliderPressureTick>>(pressureUnit.ToString().ToLower(), result);
                        }
                        ));
                    }
                    // Secondary tasks are also listed separately so their results can be read
                    // after the shared await.
                    ticksTaskList.AddRange(secondaryPressureTicksTaskList);
                }

                ticksTaskList.Add(Task.Factory.StartNew(() =>
                {
                    // The task always runs, but it leaves TemperatureTicks untouched unless
                    // temperature plots were requested.
                    if (query.IncludeTemperaturePlots)
                    {
                        data.TemperatureTicks = PopulateRange(data.TemperatureTicks, minTempView, maxTempView, GetTemperatureTick, false, cancellationToken);
                    }
                }));

                data.SliderMinPressure = MathHelper.Round(minPressure, 5);
                data.SliderMaxPressure = MathHelper.Round(maxPressure, 5);

                data.SliderMinTemperature = MathHelper.Round(minTemperature, 5);
                data.SliderMaxTemperature = MathHelper.Round(maxTemperature, 5);

                // The refrigerant can report its own absolute limits. In that case pressures lose
                // the gauge offset in pascal before unit conversion. Otherwise the reported limits
                // are just the slider bounds.
                if (refrigerant.HintUseActualMinAndMaxPressureAndTempreture)
                {
                    data.MinPressure = pressureUnit.FromSI(refrigerant.get_const_pmin - pressureReferenceInPascal);
                    data.MaxPressure = pressureUnit.FromSI(refrigerant.get_const_pmax - pressureReferenceInPascal);

                    data.MinTemperature = temperatureUnit.FromSI(refrigerant.get_const_Tmin);
                    data.MaxTemperature = temperatureUnit.FromSI(refrigerant.get_const_Tmax);
                }
                else
                {
                    data.MinPressure = data.SliderMinPressure;
                    data.MaxPressure = data.SliderMaxPressure;

                    data.MinTemperature = data.SliderMinTemperature;
                    data.MaxTemperature = data.SliderMaxTemperature;
                }

                // The critical temperature is positioned like a tick. The returned fraction, for
                // example 0.75, is stored as 75.
                data.SliderCriticalTemperaturePx = GetTemperaturePixelPosition(data.SliderCriticalTemperature, out var percentage);
                data.SliderCriticalTemperaturePercentage = percentage * 100;

                // try persist pressure perspective
                if (query.ShouldPersistPressure())
                {
                    // The previous pressure is rebuilt as an absolute pascal value using the
                    // previous unit and previous gauge offset. Clamping it to this slider's limits
                    // keeps the handle on the scale after a refrigerant or unit change.
                    var prevPressureUnit = unitsProvider.GetUnit(query.PreviousQuery.PressureUnit);
                    var prevPressure = query.UiStatus.Pressure.Value;
                    var prevPressureSI = prevPressureUnit.ToSI(prevPressure) + query.PreviousQuery.GaugeRelativePressure;
                    // adapt to current range
                    prevPressureSI = Math.Max(minPressurePascal, Math.Min(maxPressurePascal, prevPressureSI));
                    // adapt to current gauge pressure
                    prevPressureSI -= query.GaugeRelativePressure;
                    // to match slider's pressure unit
                    var uiPressure = pressureUnit.FromSI(prevPressureSI);

                    // calculate temperature
                    var uiTemperature = this.ToTemperature(uiPressure);

                    data.UiStatus.Temperature = uiTemperature;
                    data.UiStatus.Pressure = uiPressure;
                    data.UiStatus.PositionOfHandle = plotPosition(uiTemperature);
                }
                // try persist perspective
                else if (query.CanPersistTemperature())
                {
                    // adapt to current temperature unit
                    var prevTemperatureUnit = unitsProvider.GetUnit(query.PreviousQuery.TemperatureUnit);
                    // The previous temperature is only converted to the current unit, not clamped.
                    // A value outside the new range yields a handle position outside 0–1.
                    var prevTemperature = query.UiStatus.Temperature.Value;
                    var prevTemperatureSI = prevTemperatureUnit.ToSI(prevTemperature);
                    // to match slider's temperature unit
                    var uiTemperature = temperatureUnit.FromSI(prevTemperatureSI);

                    data.UiStatus.Temperature = uiTemperature;
                    // calculate pressure
                    data.UiStatus.Pressure = ToPressure(uiTemperature);
                    data.UiStatus.PositionOfHandle = plotPosition(uiTemperature);
                }
                else
                {
                    // With nothing to persist, the handle keeps its previous fractional position,
                    // or 0 (the bottom) when there was no previous status. Temperature and
                    // pressure are then derived from that position.
                    data.UiStatus.PositionOfHandle = (query.UiStatus?.PositionOfHandle ?? default);
                    data.UiStatus.Temperature = temperatureOfPlotPosition(data.UiStatus.PositionOfHandle);
                    data.UiStatus.Pressure = ToPressure(data.UiStatus.Temperature.Value);
                }

                // wait all ticks calculation tasks to be finished.
                await Task.WhenAll(ticksTaskList);
                // Every task has finished by now, so reading Result does not block.
                data.SecondaryPressureTicks = secondaryPressureTicksTaskList.Select(t => t.Result).ToDictionary(x => x.Key, x => x.Value);
            }
            catch (SliderPlottingException spe)
            {
                // Data is null if the failure happened while the initializer was still building
                // it, and then null is returned.
                if (data != null)
                    data.PlottingException = spe;
            }
            catch (OperationCanceledException)
            {
                // Cancellation from this method or from any tick task yields null instead of
                // partial data.
                return null;
            }
            catch (Exception e)
            {
                // Any other error is wrapped with the fluid and query, and the partially filled
                // data is still returned.
                if (data != null)
                    data.PlottingException = new SliderPlottingException(refrigerant.Fluid, query, null, null, e);
            }

            return data;
        }

        public bool GetTemperature(double pressureInPascal, out double temperatureInKelvin)
        {
            // The pressure is always treated as absolute. A failed lookup becomes an exception
            // carrying the pressure, so when this method returns it always returns true.
            var result = refrigerant.GetTemperature(pressureInPascal, out temperatureInKelvin, query.PressureCalculationPoint, PressureReferencePoint.Absolute);
            if (!result)
                throw new SliderPlottingException(refrigerant.Fluid, query, null, pressureInPascal);
            return true;
        }

        public bool GetPressure(double temperatureInKelvin, out double pressureInPascal)
        {
            // Same contract as GetTemperature: the temperature is absolute in kelvin, failure
            // throws with the temperature attached, and a return always means true.
            var result = refrigerant.GetPressure(temperatureInKelvin, out pressureInPascal, query.PressureCalculationPoint, PressureReferencePoint.Absolute);
            if (!result)
                throw new SliderPlottingException(refrigerant.Fluid, query, temperatureInKelvin, null);
            return true;
        }

        public double ToTemperature(double pressure) => ToTemperature(pressureUnit, pressure);

        /// <summary>
        /// The pressure is gauge-relative in the given unit. For example, 0 with a 101325 Pa
        /// reference is looked up as 101325 Pa absolute. The result is in the slider's temperature
        /// unit.
        /// </summary>
        public double ToTemperature(IUnit pressureUnit, double pressure)
        {
            var prSI = pressureUnit.ToSI(pressure) + pressureReferenceInPascal;

            var result = this.GetTemperature(prSI, out var tSI);

            return this.temperatureUnit.FromSI(tSI);
        }

        public double ToPressure(double temperature)
        {
            var tSI = temperatureUnit.ToSI(temperature);

            var result = this.GetPressure(tSI, out var prSI);

            // The absolute saturation pressure is turned back into a gauge-relative value in the
            // primary unit.
            return this.pressureUnit.FromSI(prSI - pressureReferenceInPascal);
        }

        /// <summary>
        /// This gives a fraction from 0 at minTemperature to 1 at maxTemperature. For example, with
        /// bounds −40 and 60, a temperature of 10 gives (10+40)/100 = 0.5.
        /// </summary>
        private float plotPosition(double temp) => (float)MathHelper.Round((temp - minTemperature) / temperatureRange, 5);

        /// <summary>
        /// This is the inverse of plotPosition. With the same bounds, position 0.5 gives 100·0.5−40
        /// = 10.
        /// </summary>
        private double temperatureOfPlotPosition(double position) => temperatureRange * position + minTemperature;


        /// <summary>
        /// The out value is the 0–1 fraction, and the return value is that fraction times the
        /// height. For example, 0.5 on a 600 px slider gives 300.
        /// </summary>
        private float GetTemperaturePixelPosition(double val, out float percentage)
        {
            percentage = plotPosition(val);
            return (float)MathHelper.Round(percentage * pixelSize, 5);
        }

        private SliderTemperatureTick GetTemperatureTick(double temp, SliderTickSizes? sliderTickSizes = default)
        {
            // The value is rounded before the bound check, so a value equal to a bound after
            // rounding counts as in range.
            temp = MathHelper.Round(temp, 5);
            float percentage, pixel;

            if (temp >= minTempView && temp <= maxTempView)
            {
                pixel = GetTemperaturePixelPosition(temp, out percentage);
            }
            else if (temp < minTempView)
            {
                // Out-of-range ticks are pinned to an end with sentinel positions −1 and 101.
                // PopulateRange's final filter removes them.
                percentage = -1;
                pixel = 0;
            }
            else
            {
                percentage = 101;
                pixel = pixelSize;
            }

            return new SliderTemperatureTick()
            {
                Position = percentage,
                PositionPixel = pixel,
                Value = temp,
                Size = sliderTickSizes
            };
        }

        private SliderPressureTick GetPressureTick(double pr, SliderTickSizes? sliderTickSizes) => GetPressureTick(pr, sliderTickSizes, pressureUnit, minPressure, maxPressure);

        /// <summary>
        /// A pressure tick is placed at the pixel of its saturation temperature, so its position
        /// depends on the pressure unit and gauge offset passed in. Out-of-range pressures are
        /// pinned to an end and marked with the same −1/101 sentinels as temperature ticks.
        /// </summary>
        private SliderPressureTick GetPressureTick(double pr, SliderTickSizes? sliderTickSizes, IUnit pressureUnit, double minPressure, double maxPressure)
        {
            pr = MathHelper.Round(pr, 5);
            double v;
            float percentage, pixel;

            if (pr >= minPressure && pr <= maxPressure)
            {
                v = ToTemperature(pressureUnit, pr);
                pixel = GetTemperaturePixelPosition(v, out percentage);
            }
            else if (pr < minPressure)
            {
                v = minTemperature;
                percentage = -1;
                pixel = 0;
            }
            else
            {
                v = maxTemperature;
                percentage = 101;
                pixel = pixelSize;
            }

            return new SliderPressureTick()
            {
                Position = percentage,
                PositionPixel = pixel,
                Temperature = MathHelper.Round(v, 5),
                Value = pr,
                Size = sliderTickSizes
            };
        }

        /// <summary>
        /// Splits the gap between two neighbouring ticks into up to nine inner ticks, with a step
        /// that is a power of ten derived from the value span. It returns null when the pixel gap
        /// is already within minPxDiff or the step is too fine, and AnalyzeRange takes that as
        /// unsplittable.
        /// </summary>
        private List<T> AnalyzeTickRange<T>(T minTick, T maxTick, Func<double, SliderTickSizes?, T> getNewTick, CancellationToken cancellationToken) where T : SliderTick
        {
            var maxMinPxDiff = maxTick.PositionPixel - minTick.PositionPixel;

            if (maxMinPxDiff > minPxDiff)
            {
                // Both ends are promoted to labelled ticks, even when they started with size None.
                minTick.Size = SliderTickSizes.Labeled;
                maxTick.Size = SliderTickSizes.Labeled;

                var ticksList = new List<T>();

                var zeros = MathHelper.CountZeros(maxTick.Value - minTick.Value);
                var divider = 10;
                var divisionNum = Math.Pow(divider, zeros);
                // When one step covers the whole span, the step drops a decade. For example, a
                // step of 100 between 0 and 100 becomes 10, which yields inner values 90 down to
                // 10.
                if (MathHelper.Round(maxTick.Value - divisionNum, 5) == minTick.Value)
                {
                    divisionNum = MathHelper.Round(divisionNum / divider, 5);
                }

                //  min value supported for calculation
                var isAcceptableMonitoringValue = MathHelper.CountZeros(divisionNum) > -5;
                // A step with CountZeros of −5 or lower counts as too fine, and no ticks are
                // produced.
                if (!isAcceptableMonitoringValue)
                {
                    return null;
                }

                for (var i = 1; i < divider; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Values count down from the upper tick. The loop stops early once a value
                    // rounds to exactly the lower tick's value.
                    var v = MathHelper.Round(maxTick.Value - (divisionNum * i), 5);

                    if (v == minTick.Value)
                    {
                        break;
                    }

                    // The fifth tick (i = 5) is medium. If the gap is more than twice the spacing,
                    // it is promoted to labelled so the midpoint carries a label.
                    var tick = getNewTick(v, i == divider / 2 ? SliderTickSizes.Medium : SliderTickSizes.Small);

                    if (tick.Size == SliderTickSizes.Medium && maxMinPxDiff > minPxDiff * 2)
                    {
                        tick.Size = SliderTickSizes.Labeled;
                    }

                    // Inserting at the front keeps the list ascending even though values are
                    // produced in descending order.
                    ticksList.Insert(0, tick);
                }

                return ticksList;
            }

            return null;
        }

        /// <summary>
        /// Builds an ascending tick list from minValue to maxValue. It starts from the two end
        /// ticks and repeatedly subdivides any neighbouring pair whose pixel gap exceeds minPxDiff.
        /// When reduceGaps is set, a second pass bisects gaps wider than the query's
        /// MaximumPlotGaps.
        /// </summary>
        private List<T> AnalyzeRange<T>(double minValue, double maxValue, Func<double, SliderTickSizes?, T> getNewTick, bool reduceGaps, CancellationToken cancellationToken) where T : SliderTick
        {
            var stpList = new List<T>();
            var minStp = getNewTick(minValue, SliderTickSizes.None);
            var maxStp = getNewTick(maxValue, SliderTickSizes.None);
            stpList.Add(minStp);
            stpList.Add(maxStp);
            var iterationStep = default(int);
            var repeat = default(int);
            // Safety limits: the list never grows to pixelSize entries, and at most 2·pixelSize
            // subdivisions run per pass. For 600 px that means under 600 ticks and 1200
            // subdivisions.
            var repeatLimit = pixelSize * 2;
            var iterationLimit = pixelSize;
            var minGap = minPxDiff;

            while (iterationStep < (stpList.Count - 1)
                && stpList.Count < iterationLimit
                && repeat < repeatLimit)
            {
                cancellationToken.ThrowIfCancellationRequested();

                minStp = stpList[iterationStep];
                maxStp = stpList[iterationStep + 1];

                var minMaxPxDiff = maxStp.PositionPixel - minStp.PositionPixel;

                // The same index is re-examined after each insertion. The gap between the left
                // tick and its new right neighbour keeps being split until it fits, and later gaps
                // are handled as the index advances.
                while (minMaxPxDiff > minGap
                    && repeat < repeatLimit)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    repeat++;
                    var ticks = AnalyzeTickRange(minStp, maxStp, getNewTick, cancellationToken);

                    if ((ticks?.Count ?? 0) == 0)
                    {
                        // we can break at this point because minStp, maxStp can not be split any more with the desired precision
                        break;
                    }

                    // Inner ticks go between the pair. The last element is never displaced, so the
                    // list's final tick stays the original maximum.
                    stpList.InsertRange(iterationStep + 1, ticks);

                    minStp = stpList[iterationStep];
                    maxStp = stpList[iterationStep + 1];
                    minMaxPxDiff = maxStp.PositionPixel - minStp.PositionPixel;
                }

                iterationStep++;
            }

            if (!reduceGaps)
            {
                return stpList;
            }

            iterationStep = default;
            repeat = default;
            minGap = query.MaximumPlotGaps;

            while (iterationStep < (stpList.Count - 1)
                && stpList.Count < iterationLimit
                && repeat < repeatLimit)
            {
                cancellationToken.ThrowIfCancellationRequested();

                minStp = stpList[iterationStep];
                maxStp = stpList[iterationStep + 1];

                // This pass bisects by value, not by step size. The inserted ticks have no size
                // and are placed only to narrow pixel gaps along the nonlinear pressure scale.
                while ((maxStp.PositionPixel - minStp.PositionPixel) > minGap
                    && repeat < repeatLimit)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    repeat++;

                    var valueDiff = maxStp.Value - minStp.Value;
                    var valuesMiddle = minStp.Value + (valueDiff / 2);

                    var tick = getNewTick(valuesMiddle, default);

                    stpList.Insert(iterationStep + 1, tick);

                    minStp = stpList[iterationStep];
                    maxStp = stpList[iterationStep + 1];
                }
                
                iterationStep++;
            }

            return stpList;
        }

        /// <summary>
        /// Appends the ticks for a value range to result and returns only the ticks whose position
        /// is within 0–100. This drops the pinned sentinel ticks created when the rounded bounds
        /// extend past the slider.
        /// </summary>
        private List<T> PopulateRange<T>(List<T> result, double minValue, double maxValue, Func<double, SliderTickSizes?, T> getNewTick, bool reduceGaps, CancellationToken cancellationToken) where T : SliderTick
        {
            // The bounds are widened with RoundTo10th, using false for the minimum and true for
            // the maximum, before ticks are generated.
            var minRoundValue = MathHelper.RoundTo10th(minValue, false);
            var maxRoundValue = MathHelper.RoundTo10th(maxValue, true);

            if (minRoundValue < 0)
            {
                // A negative range is analysed separately up to 0, so zero always appears as a
                // tick. Its final 0 tick is dropped because the positive range below starts at 0
                // and adds it again.
                var minNegative = this.AnalyzeRange(minRoundValue, 0, getNewTick, reduceGaps, cancellationToken);
                // last tick will be 0 value. Remove it
                minNegative.RemoveAt(minNegative.Count - 1);

                result.AddRange(minNegative);

            }

            result.AddRange(this.AnalyzeRange(Math.Max(minRoundValue, 0), maxRoundValue, getNewTick, reduceGaps, cancellationToken));

            return result.Where(x => x.Position <= 100 && x.Position >= 0).ToList();
        }
    }
}

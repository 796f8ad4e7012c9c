/*
 * Base class for refrigerant property models, where subclasses supply critical and limit
 * constants, state functions and saturation curves. GetTemperature and GetPressure form overload
 * chains. The query overloads convert units to SI and pass QueryModel.GaugeRelativePressure as the
 * ambient pressure; the ambient overloads add or subtract that offset; the core overloads pick the
 * dew or bubble curve below the critical limit and a fixed linear transcritical line at or above
 * it. The bubble curve is used only when the Fluid name matches a pattern, and that result is
 * cached on first use. Static helpers evaluate Chebyshev and power series and interpolate, for use
 * by subclass curve code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static BrateVik.Core.Helpers.MathHelper;

namespace BrateVik.Core.Refrigerants
{
    public abstract class Refrigerant : DescribedEntity<RefrigerantDescriberAttribute>, IRefrigerant, IDisposable
    {
        /// <summary>
        /// Molar gas constant in J/(mol·K); get_const_molar_mass divides it by the specific gas
        /// constant.
        /// </summary>
        public const double UniversalR = 8.314459848;

        //slope and intercept to correct the transcritical point
        public const double transcritical_coeffs_a1 = 259999.99;
        /// <summary>
        /// The two transcritical methods use p = a1·T − a2 and T = (p + a2)/a1, which are exact
        /// inverses. For example, T = 300 K gives 259999.99·300 − 71701997.39 = 6297999.61 Pa.
        /// </summary>
        public const double Transcritical_coeffs_a2 = 71701997.39000000;

        #region Abstract properties

        /// <summary>
        /// Used here only to decide whether bubble-point calculation is enabled.
        /// </summary>
        public abstract string Fluid { get; }
        public abstract double get_const_pcr { get;  }
        public abstract double get_const_Tcr { get; }
        public abstract double get_const_vcr { get; }
        public abstract double get_const_R { get; }
        public abstract double get_const_pmin { get; }
        public abstract double get_const_pmax { get; }
        public abstract double get_const_Tmin { get; }
        public abstract double get_const_Tmax { get; }
        public abstract double get_const_vmax { get; }

        #endregion

        #region Hint

        public virtual double HintCriticalPressure => get_const_pcr;
        public virtual double HintCriticalTemperature => get_const_Tcr;
        public virtual double HintCriticalTemperatureMargin => 5.0D;
        /// <summary>
        /// By default 5 K below the critical temperature.
        /// </summary>
        public virtual double HintMaxTemperatureInKelvin => get_const_Tcr - HintCriticalTemperatureMargin;
        /// <summary>
        /// At least 30000 Pa, even when the fluid's own minimum is lower.
        /// </summary>
        public virtual double HintMinPressureInPascal => Math.Max(30000, get_const_pmin);

        public virtual bool HintUseActualMinAndMaxPressureAndTempreture => false;

        #endregion

        public abstract bool p_Tv(ref double T, ref double v, out double p);

        public abstract bool h_Tv(ref double T, ref double v, out double h);

        public abstract bool s_Tv(ref double T, ref double v, out double s);

        /// <summary>
        /// Not cached; each read runs a fresh saturation lookup at sea-level pressure.
        /// </summary>
        public virtual double BoilTemperature => GetBoilTemperature();

        /// <summary>
        /// Null until BubbleCalculationPointEnabled first runs.
        /// </summary>
        private bool? _BubbleCalculationPointEnabled;

        /// <summary>
        /// Zero by default, so the subcritical limits equal the critical constants unless a
        /// subclass widens the margin.
        /// </summary>
        public virtual double Tcr_margin => 0;

        public virtual double pcr_margin => 0;
        /// <summary>
        /// With R in J/(kg·K), this gives kg/mol.
        /// </summary>
        public virtual double get_const_molar_mass => UniversalR / get_const_R;

        public virtual double? ptrip { get; }

        public virtual double? ttrip { get; }

        public virtual bool BubbleCalculationPointEnabled
        {
            get
            {
                if (!_BubbleCalculationPointEnabled.HasValue)
                {
                    // The unanchored, case-insensitive pattern needs "r4" followed by at least two
                    // digits, so "R404A" and "R410A" match and "R134a" and "R32" do not. Fluid is
                    // read only once, and the result then stays fixed for this instance.
                    _BubbleCalculationPointEnabled = !string.IsNullOrWhiteSpace(Fluid) && BubbleCalculationPointEnabledExp.IsMatch(Fluid);
                }
                return _BubbleCalculationPointEnabled == true;
            }
        }

        /// <summary>
        /// Public and mutable; replacing it affects only instances that have not yet cached their
        /// result.
        /// </summary>
        public static Regex BubbleCalculationPointEnabledExp = new Regex(@"r4[0-9]{2,}", RegexOptions.IgnoreCase);

        /// <summary>
        /// Saturation temperature at sea-level pressure, on the bubble curve when enabled and the
        /// dew curve otherwise. The success flag is dropped, so a failed lookup comes back as NaN,
        /// which the default curve methods produce.
        /// </summary>
        public virtual double GetBoilTemperature()
        {
            double result;

            double pa = Units.Helpers.PressureHelper.PressureAtSeaLevel;

            if (BubbleCalculationPointEnabled)
                this.T_B_p(ref pa, out result);
            else
                this.T_D_p(ref pa, out result);

            return Round(result, 5, MidpointRounding.ToEven);
        }

        /// <summary>
        /// No range check is made and it returns true for any pressure, so values far outside the
        /// transcritical region still produce a temperature.
        /// </summary>
        public bool GetTranscriticalTemperature(ref double pressureInPascal, out double temperatureInKelvin)
        {
            //get the corrected temperature 
            temperatureInKelvin = (pressureInPascal + Transcritical_coeffs_a2) / transcritical_coeffs_a1;

            return true;
        }

        public bool GetTranscriticalPressure(ref double temperatureInKelvin, out double pressureInPascal)
        {
            pressureInPascal = (transcritical_coeffs_a1 * temperatureInKelvin) - Transcritical_coeffs_a2;

            return true;
        }

        /// <summary>
        /// Boundary between saturation lookup and the transcritical line for temperatures.
        /// </summary>
        public double Tcr_aserep_limit => get_const_Tcr - Tcr_margin;

        /// <summary>
        /// Boundary between saturation lookup and the transcritical line for pressures.
        /// </summary>
        public double pcr_aserep_limit => get_const_pcr - pcr_margin;

        public bool GetTemperature(double pressureInPascal, out double temperatureInKelvin, Units.PressureCalculationPoint pressureCalculationPoint, Units.PressureReferencePoint pressureReferencePoint)
        {
            // Atmospheric readings are gauge values, so sea-level pressure is added to make them
            // absolute; any other reference adds nothing.
            var ambientPressureInPascal = pressureReferencePoint == Units.PressureReferencePoint.Atmospheric ? Units.Helpers.PressureHelper.PressureAtSeaLevel : 0;
            return GetTemperature(pressureInPascal, out temperatureInKelvin, pressureCalculationPoint, ambientPressureInPascal);
        }

        public bool GetTemperature(double pressureInPascal, out double temperatureInKelvin, Units.PressureCalculationPoint pressureCalculationPoint, double ambientPressureInPascal)
        {
            // For example, a gauge reading of 200000 Pa with ambient A becomes 200000 + A absolute
            // before the curve lookup.
            pressureInPascal += ambientPressureInPascal;
            return GetTemperature(pressureInPascal, out temperatureInKelvin, pressureCalculationPoint);
        }

        public bool GetTemperature(double pressureInPascal, out double temperatureInKelvin, Units.PressureCalculationPoint pressureCalculationPoint = Units.PressureCalculationPoint.Dew)
        {
            // Pressures strictly below the limit use saturation curves; at or above it, the linear
            // transcritical line is used.
            if (pcr_aserep_limit > pressureInPascal)
            {
                // Without bubble support, the dew curve is used even when Bubble is requested.
                if (!BubbleCalculationPointEnabled || pressureCalculationPoint == Units.PressureCalculationPoint.Dew)
                {
                    return T_D_p(ref pressureInPascal, out temperatureInKelvin);
                }
                else
                {
                    return T_B_p(ref pressureInPascal, out temperatureInKelvin);
                }
            }
            else
            {
                //return temperature from own method
                return GetTranscriticalTemperature(ref pressureInPascal, out temperatureInKelvin);
            }
        }

        public bool GetTemperature(Models.TemperatureQuery query, out double temperature)
        {
            // Temperatures and pressures are converted to SI (K and Pa) for the core lookup, and
            // the result is converted back to the query's units.
            var t_unit = Units.RALNEZOUnitsNavigator.GetUnit(query.TemperatureUnit);
            var p_unit = Units.RALNEZOUnitsNavigator.GetUnit(query.PressureUnit);

            var p = p_unit.ToSI(query.Pressure);

            // GaugeRelativePressure is zero unless the query is atmospheric, and it only changes
            // when DeriveValues runs; after a property is changed directly, the offset keeps its
            // old value.
            var ret = GetTemperature(p, out double t, query.PressureCalculationPoint, query.GaugeRelativePressure);

            // The conversion runs even when the lookup failed, so a NaN result is passed through
            // in the caller's unit.
            temperature = t_unit.FromSI(t);

            return ret;
        }

        public bool GetPressure(double temperatureInKelvin, out double pressureInPascal, Units.PressureCalculationPoint pressureCalculationPoint, Units.PressureReferencePoint pressureReferencePoint)
        {
            var ambientPressureInPascal = pressureReferencePoint == Units.PressureReferencePoint.Atmospheric ? Units.Helpers.PressureHelper.PressureAtSeaLevel : 0;
            return GetPressure(temperatureInKelvin, out pressureInPascal, pressureCalculationPoint, ambientPressureInPascal);
        }

        /// <summary>
        /// Function to find the pressure (both liquid and gas) respective to the temperature
        /// </summary>
        /// <param name="temperatureInKelvin">temperature to calculate the pressures for</param>
        /// <param name="ambientPressureInPascal">ambient pressure</param>
        /// <returns>false if there is something wrong</returns>


        public bool GetPressure(double temperatureInKelvin, out double pressureInPascal, Units.PressureCalculationPoint pressureCalculationPoint, double ambientPressureInPascal)
        {
            // The curve result is absolute; the ambient offset is subtracted only on success, so a
            // failure leaves the NaN untouched.
            var ret = GetPressure(temperatureInKelvin, out pressureInPascal, pressureCalculationPoint);

            if (ret)
            {
                pressureInPascal = pressureInPascal - ambientPressureInPascal;
            }
            return ret;
        }

        public bool GetPressure(double temperatureInKelvin, out double pressureInPascal, Units.PressureCalculationPoint pressureCalculationPoint)
        {
            bool ret;

            // At or above the temperature limit, the transcritical line gives the pressure and the
            // dew/bubble choice is skipped.
            if (Tcr_aserep_limit > temperatureInKelvin)
            {
                if (!BubbleCalculationPointEnabled || pressureCalculationPoint == Units.PressureCalculationPoint.Dew)
                {
                    ret = bnd_p_T_D(temperatureInKelvin, out pressureInPascal);
                }
                else
                    ret = bnd_p_T_B(temperatureInKelvin, out pressureInPascal);
            }
            else
            {
                //get pressure from transcritial parameters
                return GetTranscriticalPressure(ref temperatureInKelvin, out pressureInPascal);
            }

            return ret;
        }

        public bool GetPressure(Models.PressureQuery query, out double pressure)
        {
            var t_unit = Units.RALNEZOUnitsNavigator.GetUnit(query.TemperatureUnit);
            var p_unit = Units.RALNEZOUnitsNavigator.GetUnit(query.PressureUnit);

            var t = t_unit.ToSI(query.Temperature);

            // Uses the same gauge offset as the temperature query, here subtracted to give a
            // reading relative to ambient.
            var ret = GetPressure(t, out double p, query.PressureCalculationPoint, query.GaugeRelativePressure);

            pressure = p_unit.FromSI(p);

            return ret;
        }

        /// <summary>
        /// Default bubble curve: it fails with NaN, so a subclass must override it for bubble
        /// lookups to work.
        /// </summary>
        public virtual bool bnd_p_T_B(double T, out double _out)
        {
            _out = double.NaN;
            return false;
        }
        /// <summary>
        /// Default dew curve: it fails with NaN, and subcritical pressure lookups depend on an
        /// override.
        /// </summary>
        public virtual bool bnd_p_T_D(double T, out double _out)
        {
            _out = double.NaN;
            return false;
        }
        /// <summary>
        /// Default inverse bubble curve; it fails unless overridden.
        /// </summary>
        public virtual bool T_B_p(ref double p_sat, out double T)
        {
            T = double.NaN;
            return false;
        }
        /// <summary>
        /// Default inverse dew curve; GetBoilTemperature and subcritical GetTemperature depend on
        /// an override.
        /// </summary>
        public virtual bool T_D_p(ref double p_sat, out double T)
        {
            T = double.NaN;
            return false;
        }

        #region Private Methods

        /// <summary>
        /// Lowercase wrappers let subclass formula code call exp and log without the Math prefix.
        /// </summary>
        protected static double exp(double d) => Math.Exp(d);

        protected static double log(double d) => Math.Log(d);


        /// <summary>
        /// Evaluates the Chebyshev series Σ coeffs[k]·T_k(x) with a Clenshaw-style recurrence after
        /// mapping x_ from [start, start + 2·halfwidth] onto [−1, 1]. Example mapping: start 200
        /// and halfwidth 50 send 250 to 0 and 300 to 1. An empty list gives 0 and false. Inputs
        /// outside the interval are not rejected.
        /// </summary>
        protected static bool evaluate_cheb_1d(double _x_start, double _x_halfwidth, ref List<double> coeffs, ref double x_, out double y)
        {
            var NC = coeffs.Count;

            if (NC < 1)
            {
                y = 0;
                return false;
            }
            else
            {
                double x = (x_ - _x_start - _x_halfwidth) / _x_halfwidth, c0;
                double c1;
                if (NC == 1)
                {
                    c0 = coeffs[0];
                    c1 = 0.0D;

                }
                else
                if (NC == 2)
                {
                    c0 = coeffs[0];
                    c1 = coeffs[1];
                }
                else
                {
                    double tc, x2 = 2 * x;
                    // Worked case with three coefficients [a, b, c]: c0 = b and c1 = c; one loop
                    // pass gives c0 = a − c and c1 = b + 2cx; the result is a + bx + c(2x² − 1).
                    c0 = coeffs[-2 + NC];
                    c1 = coeffs[-1 + NC];
                    for (int i = 3; i < (NC + 1); i++)
                    {
                        tc = c0;
                        c0 = coeffs[-i + NC] - c1;
                        c1 = tc + c1 * x2;
                    }
                }
                y = c0 + c1 * x;
                return true;
            }
        }

        /// <summary>
        /// Evaluates a 2-D Chebyshev series. Each row coeffs[i] is a series in y and is reduced to
        /// one value, and those values then form a 1-D series in x. The row length is taken from
        /// coeffs[0], so every row must have at least that many entries or indexing fails.
        /// </summary>
        protected static bool evaluate_cheb_2d(double _x_start, double _x_halfwidth, double _y_start, double _y_halfwidth, ref List<List<double>> coeffs, ref double x_, ref double y_, out double z)
        {
            double y;


            int NC0 = coeffs.Count;
            if (NC0 < 1)
            {
                z = 0;
                return false;
            }
            else
            {
                int NC1 = coeffs[0].Count;
                if (NC1 < 1)
                {
                    z = 0;
                    return false;
                }
                else
                {
                    List<double> new_out, c0, c1;
                    y = (y_ - _y_start - _y_halfwidth) / _y_halfwidth;
                    new_out = new List<double>();
                    c0 = new List<double>();
                    c1 = new List<double>();
                    // The lists are sized to NC0 before they are written by index.
                    c0.Resize(NC0, 1);
                    c1.Resize(NC0, 1);
                    new_out.Resize(NC0, 1);
                    if (NC1 == 1)
                    {
                        for (int i = 0; i < NC0; i++)
                        {
                            c0[i] = coeffs[i][0];
                            c1[i] = 0.0D;
                        }
                    }
                    else
                    {
                        if (NC1 == 2)
                        {
                            for (int i = 0; i < NC0; i++)
                            {
                                c0[i] = coeffs[i][0];
                                c1[i] = coeffs[i][1];
                            }
                        }
                        else
                        {
                            double y2 = 2 * y;
                            for (int i = 0; i < NC0; i++)
                            {
                                c0[i] = coeffs[i][-2 + NC1];
                                c1[i] = coeffs[i][-1 + NC1];
                            }

                            for (int j = 3; j < (NC1 + 1); j++)
                            {
                                // A copy of c0 from before the update plays the role of tc from
                                // the 1-D recurrence, separately for each row.
                                new_out = new List<double>(c0);
                                for (int m = 0; m < NC0; m++)
                                {
                                    c0[m] = coeffs[m][-j + NC1] - c1[m];
                                    c1[m] = new_out[m] + c1[m] * y2;
                                }
                            }
                        }
                    }

                    // new_out is reused to hold the y-reduced value of each row, which becomes the
                    // coefficient list for the x direction.
                    for (int l = 0; l < NC0; l++)
                        new_out[l] = c0[l] + c1[l] * y;
                    return evaluate_cheb_1d(_x_start, _x_halfwidth, ref new_out, ref x_, out z);
                }
            }
        }

        /// <summary>
        /// Computes Σ coeffs[j]·x^(lo+j) by building x^lo first and then multiplying by x once per
        /// term. Example: lo = −1, coeffs [2, 3], x = 2 gives 2·0.5 + 3·1 = 4. An empty list gives
        /// 0 and false.
        /// </summary>
        protected static bool evaluate_poly_1d(int lo, ref List<double> coeffs, ref double x, out double y)
        {
            int NC = coeffs.Count;
            double x_n;
            if (NC < 1)
            {
                y = 0;
                return false;
            }
            else
            {
                x_n = 1.0D;
                if (lo < 0)
                {
                    // Negative powers of zero are undefined, so the result is an infinity that
                    // takes the sign of the leading coefficient, and the call reports failure.
                    if (x == 0.0D)
                    {
                        y = CopySign(double.PositiveInfinity, coeffs[0]);
                        return false;
                    }

                    for (int i = lo; i < 0; i++)
                        x_n /= x;
                }
                else
                {
                    for (int i = 0; i < lo; i++)
                        x_n *= x;
                }

                y = coeffs[0] * x_n;
                for (int j = 1; j < NC; j++)
                {
                    x_n *= x;
                    y += coeffs[j] * x_n;
                };
                return true;
            }
        }

        /// <summary>
        /// Evaluates Σ_i Σ_j coeffs[i][j]·x^(lox+i)·y^(loy+j). Each row is summed in y first, and
        /// the row totals then form a series in x. If any row fails, for example because it is
        /// empty or because y is zero with a negative loy, z is 0 and the whole call fails.
        /// </summary>
        protected static bool evaluate_poly_2d(int lox, int loy, ref List<List<double>> coeffs, ref double x, ref double y, out double z)
        {

            int NC = coeffs.Count;
            double dx;
            if (NC < 1)
            {
                z = 0;
                return false;
            }
            else
            {
                List<double> dy;
                dy = new List<double>();
                // Only a preallocation hint; Add still grows the list to NC entries.
                dy.Capacity = NC - 1;
                for (int i = 0; i < NC; i++)
                {
                    var temp = coeffs[i];
                    if (!evaluate_poly_1d(loy, ref temp, ref y, out dx))
                    {
                        z = 0;
                        return false;
                    }

                    dy.Add(dx);
                }

                return evaluate_poly_1d(lox, ref dy, ref x, out z);
            }
        }


        protected static double rel_diff(double a, double p) => rel_diff(ref a, ref p);

        /// <summary>
        /// Relative to the first argument: a = 100 and b = 101 give 0.01. If a is zero, the divisor
        /// is the smallest positive double, so any difference gives a huge value.
        /// </summary>
        protected static double rel_diff(ref double a, ref double b) => Math.Abs(a - b) / Math.Max(Math.Abs(a), double.Epsilon);


        /// <summary>
        /// Linear interpolation between (x_lo, y_lo) and (x_hi, y_hi). Outside [x_lo, x_hi] it
        /// returns the nearer end value and reports false. Example: x_lo 0, x_hi 10, y_lo 1, y_hi 3
        /// at x = 5 gives 2.
        /// </summary>
        protected static bool smooth_linear_out(double x_lo, double x_hi, ref double y_lo, ref double y_hi, ref double x, out double y)
        {
            if (x_lo > x)
            {
                y = y_lo;
                return false;
            }
            else
            if (x_hi < x)
            {
                y = y_hi;
                return false;
            }
            else
            if (4.94e-322 > Math.Abs(x_lo - x_hi))
            {
                y = 0.5D * (y_hi + y_lo);
                return true;
            }
            else
            {
                y = (y_hi - y_lo) / (x_hi - x_lo) * (x - x_lo) + y_lo;
                return true;
            }
        }

        /// <summary>
        /// Shorthand for failure returns in subclass code: it sets NaN and returns false.
        /// </summary>
        protected bool NaN(out double x)
        {
            x = double.NaN;
            return false;
        }

        #endregion




        #region IDisposible Pattern

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion
    }
}

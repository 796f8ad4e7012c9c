/*
 * Provides this fluid's state functions and boundary inversion. p_Tv turns temperature and
 * specific volume into pressure through RT/(v−b) plus four power terms in (v−b). h_Tv and s_Tv
 * call p_Tv, then add volume sums from the same A, B and C lists and an ideal-gas part integrated
 * from mh_cp. Two 26-term Chebyshev series, evaluated by the base class from Tmin with span
 * argument 65.0, give the B and D boundary pressures. T_B_p and T_D_p solve those for temperature
 * by damped Newton iteration.
 */
using BrateVik.Core.Units;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute's fluid name matches Fluid, and the get_const_ overrides hand this class's
    /// constants to base-class code.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R422A")]
    public class R422A : BrateVik.Core.Refrigerants.Refrigerant, BrateVik.Core.Refrigerants.IRefrigerant, IDisposable
    {
        public const double pcr = 3665130.5427487805;
        /// <summary>
        /// Tcr appears in every evaluation as the scale of e^(−K·T/Tcr).
        /// </summary>
        public const double Tcr = 343.86426835774336;
        public const double vcr = 0.0018538650757433017;
        /// <summary>
        /// R is used in RT/(v−b), in the flow work p·v − R·T and in the entropy term R·ln((v−b)/T).
        /// </summary>
        public const double R = 73.18781670915803;
        /// <summary>
        /// These bounds are only reported. The state functions accept any T and v.
        /// </summary>
        public const double pmin = 22998.505619137213;
        public const double pmax = 2881421.5491971388;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 473.15;
        public const double vmin = 0.0006637074165178376;
        public const double vmax = 1.5046762699918463;

        public override string Fluid => "R422A";
        public override double get_const_pcr => pcr;
        public override double get_const_Tcr => Tcr;
        public override double get_const_vcr => vcr;
        public override double get_const_R => R;
        public override double get_const_pmin => pmin;
        public override double get_const_pmax => pmax;
        public override double get_const_Tmin => Tmin;
        public override double get_const_Tmax => Tmax;
        public override double get_const_vmax => vmax;


        /// <summary>
        /// Both rel_diff checks, on the temperature update and on pressure against p_sat, must fall
        /// under 1e-9 together for the solvers to stop.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;

        /// <summary>
        /// There are at most 100 solver passes. Passes 0–5 are scaled by 0.25, and after iter
        /// exceeds 5 the full step is used.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;

        private const double delta_default = 1.22e-05;

        /// <summary>
        /// This is the temperature offset for the forward-difference slope in T_B_p and T_D_p.
        /// </summary>
        private const double dT_step = 0.004195144073964469;
        private const double dv_step = 2.261715392406828e-08;

        /// <summary>
        /// Entries 0–3 divide by (v−b)^2 through (v−b)^5 in p_Tv. Entry 4 is used only by the
        /// extended term.
        /// </summary>
        private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0 };
        private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0 };
        private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
        /// <summary>
        /// Because this is false, no extended-term branch runs.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Heat-capacity coefficients: 0–4 for T^0 to T^4 and 5–8 for T^−1 to T^−4.
        /// </summary>
        private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0 };
        /// <summary>
        /// This offset makes the h and s divisors (i+1)·(v−b)^(i+1), so for i = 0 to 3 they are 1,
        /// 2, 3 and 4 times rising powers.
        /// </summary>
        private const int mh_offset = 2;
        private const double mh_b = 0.0007836150174561825;
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0;
        private const double mh_cdot = 0;
        /// <summary>
        /// Reference offsets are added at the end of h_Tv and s_Tv.
        /// </summary>
        private const double mh_href = 0;
        private const double mh_sref = -1306.7449553442102;

        /// <summary>
        /// These are the Chebyshev coefficient lists for the B and D boundaries, 26 each.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double> { 997112.659784338, 1.36825664273447e+06, 474228.835273707, 80251.355052711, 5434.50079770396, 567.602507237615, 297.067626710901, 92.1717583060024, 35.0342864196914, 12.2953940266176, 3.63921046736572, 1.52911759991908, 0.733758820894816, 0.231389081681521, 0.0513643136761977, 0.0237497637902143, 0.00818641400507919, -0.00664023805049798, -0.0145325925578206, -0.0173133153703189, -0.015487817585553, -0.00486883664866284, 0.00783995918918165, 0.0183346840846204, 0.017738834978864, 0.0126643556921171 };
        private List<double> bnd_p_T_D_coeffs = new List<double> { 968341.870760176, 1.34431223966937e+06, 476860.076911517, 83789.0627778358, 6484.52243879316, 923.930565810652, 445.209271854211, 152.694833053969, 64.6013623564687, 27.3240504708436, 10.6325460244553, 4.80448462688019, 2.45221266890716, 1.13874487410272, 0.491126908293498, 0.242448749464043, 0.129813206031833, 0.0627289790209994, 0.029711379332381, 0.0158875704549085, 0.00838926170458629, 0.00403829082788969, 0.00203045425537391, 0.00115847800046431, 0.000554260623541166, 0.000248441316946311 };

        /// <summary>
        /// Returns RT/(v−b) plus Σ (A_i + B_i·T + C_i·e^(−K·T/Tcr))/(v−b)^(i+2) for i = 0–3, and
        /// always reports success.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double temperatureFactor = Refrigerant.exp(-mh_K * T / Tcr);
            double reducedVolume = v - mh_b;
            p = R * T / reducedVolume;
            double volumePower = reducedVolume;
            for (int i = 0; i < 4; i++)
            {
                // Multiplying before use starts the powers at (v−b)^2.
                volumePower *= reducedVolume;
                p = p + (mh_A[i] + mh_B[i] * T + mh_C[i] * temperatureFactor) / volumePower;
            }
            double exponent = mh_alpha * v;
            // The alpha·v < 50 guard limits exp when the extended term is enabled.
            if (mh_extended && exponent < 50.0)
            {
                double expTerm = Refrigerant.exp(exponent);
                p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * temperatureFactor) / (expTerm * (1.0 + mh_cdot * expTerm));
            }
            return true;
        }

        /// <summary>
        /// Starts from p_Tv, then builds enthalpy from the A and C volume sums, the integrated cp,
        /// p·v − R·T and mh_href. If p_Tv fails, it gives NaN and false.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double pressure = -1.0;
            if (!p_Tv(ref T, ref v, out pressure))
            {
                h = double.NaN;
                return false;
            }

            double reducedVolume = v - mh_b;
            double sumA = 0.0;
            double sumC = 0.0;
            double volumePower = reducedVolume;
            double divisor = 0.0;
            for (int i = 0; i < 4; i++)
            {
                // Worked example: i = 1 gives 2·(v−b)^2. That matches integrating 1/(v−b)^3 from v
                // to infinity.
                divisor = (i - 1 + mh_offset) * volumePower;
                volumePower = reducedVolume * volumePower;
                sumA += mh_A[i] / divisor;
                sumC += mh_C[i] / divisor;
            }
            double exponent = mh_alpha * v;
            if (mh_extended && exponent < 40.0)
            {
                double expTerm = Refrigerant.exp(-exponent);
                double extension = (1.0 / mh_alpha) * (expTerm - mh_cdot * (1.0 + (1.0 / mh_alpha) * expTerm));
                sumA += mh_A[4] * extension;
                sumC += mh_C[4] * extension;
            }
            // This factor equals f − T·df/dT for f = e^(−K·T/Tcr).
            sumC = Refrigerant.exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * sumC;

            double idealPart = 0.0;
            double temperaturePower = T;
            // Integrates cp over T: polynomial terms to T^5/5, then cp[5]·ln T. Resetting
            // temperaturePower lets k = 6 give −cp[6]/T, k = 7 give −cp[7]/(2T²) and k = 8 give
            // −cp[8]/(3T³).
            for (int k = 0; k < 5; k++)
            {
                idealPart += mh_cp[k] * temperaturePower / (1 + k);
                temperaturePower *= T;
            }
            idealPart += mh_cp[5] * Refrigerant.log(T);
            temperaturePower = T;
            for (int k = 6; k < 9; k++)
            {
                idealPart += mh_cp[k] / ((5 - k) * temperaturePower);
                temperaturePower *= T;
            }
            double flowWork = pressure * v - R * T;
            h = sumA + sumC + idealPart + flowWork + mh_href;
            return true;
        }

        /// <summary>
        /// Entropy is the negated B sum, the C sum times (K/Tcr)·e^(−K·T/Tcr), the integral of
        /// cp/T, R·ln((v−b)/T) and mh_sref.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double pressure = -1.0;
            if (!p_Tv(ref T, ref v, out pressure))
            {
                s = double.NaN;
                return false;
            }

            double reducedVolume = v - mh_b;
            double sumB = 0.0;
            double sumC = 0.0;
            double volumePower = reducedVolume;
            double divisor = 0.0;
            for (int i = 0; i < 4; i++)
            {
                divisor = (i - 1 + mh_offset) * volumePower;
                volumePower = reducedVolume * volumePower;
                sumB += mh_B[i] / divisor;
                sumC += mh_C[i] / divisor;
            }
            double exponent = mh_alpha * v;
            if (mh_extended && exponent < 40.0)
            {
                double expTerm = Refrigerant.exp(-exponent);
                double extension = (1.0 / mh_alpha) * (expTerm - mh_cdot * (1.0 + (1.0 / mh_alpha) * expTerm));
                sumB += mh_A[4] * extension;
                sumC += mh_C[4] * extension;
            }
            sumB = -sumB;
            sumC = mh_K * Refrigerant.exp(-mh_K * T / Tcr) / Tcr * sumC;

            double temperaturePower = T;
            double idealPart = mh_cp[0] * Refrigerant.log(T);
            for (int k = 1; k < 5; k++)
            {
                idealPart += mh_cp[k] * temperaturePower / k;
                temperaturePower *= T;
            }
            temperaturePower = T;
            // The divisors (4−k)·T^(k−4) turn k = 5–8 into −cp[5]/T through −cp[8]/(4T⁴).
            for (int k = 5; k < 9; k++)
            {
                idealPart += mh_cp[k] / ((4 - k) * temperaturePower);
                temperaturePower *= T;
            }
            double volumePart = R * Refrigerant.log(reducedVolume / T);
            s = sumB + sumC + idealPart + volumePart + mh_sref;
            return true;
        }

        /// <summary>
        /// Evaluates the B series from Tmin with the span argument 65.0. This differs from R421A
        /// and R422B, which pass 70.0.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            return Refrigerant.evaluate_cheb_1d(Tmin, 65.0, ref bnd_p_T_B_coeffs, ref T, out _out);
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            return Refrigerant.evaluate_cheb_1d(Tmin, 65.0, ref bnd_p_T_D_coeffs, ref T, out _out);
        }

        /// <summary>
        /// Damped secant-style Newton search for the temperature whose B boundary pressure equals
        /// p_sat, starting from a fixed guess. For example, a 500 overshoot with slope 10000 per K
        /// moves T down by 0.25·500/10000 = 0.0125 K on an early pass.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double temperature = 273.50713417887164;
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                double pressure;
                double pressureStep;
                bnd_p_T_B(temperature, out pressure);
                double next = temperature + dT_step;
                bnd_p_T_B(next, out pressureStep);
                double slope = (pressureStep - pressure) / dT_step;
                double damping = iter > nstab_default ? 1.0 : stab_default;
                next = temperature - damping * (pressure - p_sat) / slope;
                // The value returned is next, the freshly stepped temperature.
                if (Refrigerant.rel_diff(ref temperature, ref next) < rel_diff_limit && Refrigerant.rel_diff(ref pressure, ref p_sat) < rel_diff_limit)
                {
                    T = next;
                    return true;
                }
                temperature = next;
            }
            // If the search does not converge within 100 passes, T is NaN and the method returns
            // false.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Uses the same search and starting point as T_B_p, applied to bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double temperature = 273.50713417887164;
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                double pressure;
                double pressureStep;
                bnd_p_T_D(temperature, out pressure);
                double next = temperature + dT_step;
                bnd_p_T_D(next, out pressureStep);
                double slope = (pressureStep - pressure) / dT_step;
                double damping = iter > nstab_default ? 1.0 : stab_default;
                next = temperature - damping * (pressure - p_sat) / slope;
                if (Refrigerant.rel_diff(ref temperature, ref next) < rel_diff_limit && Refrigerant.rel_diff(ref pressure, ref p_sat) < rel_diff_limit)
                {
                    T = next;
                    return true;
                }
                temperature = next;
            }
            T = double.NaN;
            return false;
        }
    }
}

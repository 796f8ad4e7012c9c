/*
 * Models the fluid named "R744" with fixed constants, an equation of state and two fitted boundary
 * curves. p_Tv gives pressure from temperature and specific volume as R*T/(v - mh_b) plus four
 * correction terms. h_Tv and s_Tv call p_Tv first, then add the volume integrals of those same
 * terms to ideal-gas parts built from mh_cp. bnd_p_T_B and bnd_p_T_D turn a temperature into a
 * boundary pressure through evaluate_cheb_1d. T_B_p and T_D_p invert those curves with a damped
 * finite-difference Newton search. Every method reads per-instance coefficient lists, and the only
 * ordering is the one h_Tv and s_Tv impose on themselves by calling p_Tv.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute and the Fluid property carry the same string. The get_const_* overrides below
    /// pass the public constants to the base class unchanged.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R744")]
    public class R744 : Refrigerant
    {
        /// <summary>
        /// Of these constants, only Tcr and R enter the equation of state here. Tcr scales
        /// temperature inside every exp(-mh_K*T/Tcr) factor, and R multiplies T in the leading
        /// ideal-gas term and in the R*T corrections of h_Tv and s_Tv.
        /// </summary>
        public const double pcr = 7.3773e6;
        public const double Tcr = 304.1282;
        public const double vcr = 0.002138579977029291;
        public const double R = 188.92291825911502;
        public const double pmin = 782805.1056436865;
        public const double pmax = 6.434244250852296e6;
        public const double Tmin = 226.58999999999997;
        public const double Tmax = 523.15;
        public const double vmin = 0.0008656333737600353;
        public const double vmax = 0.12567603836360525;
        /// <summary>
        /// Convergence threshold for T_B_p and T_D_p. In the same pass, both the change in T and
        /// the gap between the boundary pressure and the target must fall below it.
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Pass limit for T_B_p and T_D_p. A search that uses every pass without converging returns
        /// false with T set to NaN.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-5;
        /// <summary>
        /// Forward-difference step for the boundary-curve slope: the slope is (p(T + dT_step) -
        /// p(T)) / dT_step. The curve is therefore also evaluated slightly above each guess.
        /// </summary>
        private const double dT_step = 3.71036404e-3;
        private const double dv_step = 2.609067571975735e-08;
        /// <summary>
        /// Turns loop indices into divisors. In the integral loops, index - mh_offset + 3 equals
        /// index + 1. The cp loops use index + 1 and 5 - index in h_Tv, and 4 - index in s_Tv.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Volume shift subtracted from v in every term. v must stay above it, since v - mh_b is
        /// raised to powers in the denominators and s_Tv takes its logarithm.
        /// </summary>
        private const double mh_b = 0.00078361501745618245;
        /// <summary>
        /// Scale inside exp(-mh_K*T/Tcr), the factor that multiplies every mh_C coefficient. At T =
        /// Tcr the factor is exp(-mh_K).
        /// </summary>
        private const double mh_K = 5.1086101284935089;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Constant added last in s_Tv. It shifts every entropy by the same amount and leaves
        /// differences unchanged.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;

        public override string Fluid => "R744";

        public override double HintMinPressureInPascal => 515664.654276265;

        public override double HintCriticalTemperatureMargin => -31.0;

        public override double Tcr_margin => 0.8;

        public override double pcr_margin => 134223.41720000001;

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
        /// Both values are returned through nullable types, so callers must accept a possible null.
        /// This class always returns a value.
        /// </summary>
        public override double? ptrip => new double?(517964.3434);

        public override double? ttrip => new double?(216.592);

        /// <summary>
        /// Computes p = R*T/(v - mh_b) plus the sum over k = 0..3 of (mh_A[k] + mh_B[k]*T +
        /// mh_C[k]*exp(-mh_K*T/Tcr)) / (v - mh_b)^(k+2). T and v are taken by ref but only read.
        /// Every shown path returns true, so v equal to mh_b produces a non-finite p while the flag
        /// stays true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            // The exponential depends only on T, so it is computed once and shared by all four
            // correction terms.
            var num1 = exp(-mh_K * T / Tcr);
            var num2 = v - mh_b;
            p = R * T / num2;
            var num3 = num2;
            // num3 is multiplied before each use, so the divisors run from (v - mh_b)^2 to ^5.
            // With v - mh_b = 0.002 they are 4e-6, 8e-9, 1.6e-11 and 3.2e-14.
            for (var index = 0; index < 4; ++index)
            {
                num3 *= num2;
                p += (mh_A[index] + mh_B[index] * T + mh_C[index] * num1) / num3;
            }
            var num4 = 0.0 * v;
            if (mh_extended && num4 < 50.0)
            {
                var num5 = exp(num4);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * num1) / (num5 * (1.0 + 0.0 * num5));
            }
            return true;
        }

        /// <summary>
        /// Builds enthalpy as ideal-gas enthalpy plus residual internal energy plus (p*v - R*T).
        /// The residual part integrates p_Tv's correction terms from infinite volume down to v, so
        /// it must use the same mh_A, mh_C, mh_K and powers as p_Tv. Otherwise h no longer matches
        /// p.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            // p is needed for the p*v term near the end; on failure h is left as NaN.
            if (!p_Tv(ref T, ref v, out var p))
            {
                h = double.NaN;
                return false;
            }
            var num1 = v - mh_b;
            var num2 = 0.0;
            var num3 = 0.0;
            var num4 = num1;
            // Accumulates mh_A[k] / ((k+1)*(v - mh_b)^(k+1)) in num2, and the same with mh_C in
            // num3. These are the antiderivatives of the pressure corrections. With v - mh_b =
            // 0.002, the divisors num5 are 0.002, 8e-6, 2.4e-8 and 6.4e-11.
            for (var index = 0; index < 4; ++index)
            {
                var num5 = (index - mh_offset + 3) * num4;
                num4 = num1 * num4;
                num2 += mh_A[index] / num5;
                num3 += mh_C[index] / num5;
            }
            var num6 = 0.0 * v;
            if (mh_extended && num6 < 40.0)
            {
                var num5 = exp(-num6);
                var num7 = double.PositiveInfinity * (num5 - 0.0 * (1.0 + double.PositiveInfinity * num5));
                num2 += mh_A[4] * num7;
                num3 += mh_C[4] * num7;
            }
            // The mh_C sum gets the factor exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr), which comes from
            // T*dp/dT - p. In that expression the mh_B terms cancel because they are linear in T,
            // which is why h_Tv never reads mh_B.
            var num8 = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * num3;
            var num9 = 0.0;
            var num10 = T;
            // Ideal-gas enthalpy is the integral of cp(T), where mh_cp[0..4] multiply T^0..T^4 and
            // mh_cp[5..8] divide by T^1..T^4. This loop adds mh_cp[k]*T^(k+1)/(k+1); for example,
            // k = 1 adds mh_cp[1]*T^2/2.
            for (var index = 0; index < 5; ++index)
            {
                num9 += mh_cp[index] * num10 / (index + mh_offset - 1);
                num10 *= T;
            }
            // mh_cp[5]/T integrates to a logarithm. The next loop has divisors 5 - index, which
            // are -1, -2 and -3, giving -mh_cp[6]/T, -mh_cp[7]/(2T^2) and -mh_cp[8]/(3T^3).
            var num11 = num9 + mh_cp[5] * log(T);
            var num12 = T;
            for (var index = 6; index < 9; ++index)
            {
                num11 += mh_cp[index] / ((mh_offset + 3 - index) * num12);
                num12 *= T;
            }
            // The cp integral is an ideal enthalpy, so subtracting R*T leaves ideal internal
            // energy, and adding the real p*v restores enthalpy.
            var num13 = p * v - R * T;
            h = num2 + num8 + num11 + num13 + 0.0;
            return true;
        }

        /// <summary>
        /// Builds entropy as the integral of cp/T, plus R*ln((v - mh_b)/T), plus residual terms and
        /// mh_sref. The residual integrates dp/dT, so the main loop reads mh_B and mh_C but not
        /// mh_A, the reverse of h_Tv. It needs T &gt; 0 and v &gt; mh_b for the logarithms.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            if (!p_Tv(ref T, ref v, out var p))
            {
                s = double.NaN;
                return false;
            }
            var num1 = v - mh_b;
            var num2 = 0.0;
            var num3 = 0.0;
            var num4 = num1;
            // Uses the same divisors as h_Tv, (k+1)*(v - mh_b)^(k+1), applied this time to mh_B
            // and mh_C.
            for (var index = 0; index < 4; ++index)
            {
                var num5 = (index - mh_offset + 3) * num4;
                num4 = num1 * num4;
                num2 += mh_B[index] / num5;
                num3 += mh_C[index] / num5;
            }
            var num6 = 0.0 * v;
            if (mh_extended && num6 < 40.0)
            {
                var num5 = exp(-num6);
                var num7 = double.PositiveInfinity * (num5 - 0.0 * (1.0 + double.PositiveInfinity * num5));
                num2 += mh_A[4] * num7;
                num3 += mh_C[4] * num7;
            }
            // The mh_B sum enters negated, and the mh_C sum carries the T-derivative of
            // exp(-mh_K*T/Tcr), which is -mh_K/Tcr times the exponential. Together they make the
            // residual part of the integral of dp/dT.
            var num8 = -num2;
            var num9 = mh_K * exp(-mh_K * T / Tcr) / Tcr * num3;
            var num10 = T;
            // Integrates cp/T. mh_cp[0] gives mh_cp[0]*ln T, then mh_cp[k]*T^k/k is added for k =
            // 1..4; k = 2 adds mh_cp[2]*T^2/2. The next loop divides by 4 - index, which is -1 to
            // -4 for mh_cp[5..8].
            var num11 = mh_cp[0] * log(T);
            for (var index = 1; index < 5; ++index)
            {
                num11 += mh_cp[index] * num10 / index;
                num10 *= T;
            }
            var num12 = T;
            for (var index = 5; index < 9; ++index)
            {
                num11 += mh_cp[index] / ((mh_offset + 2 - index) * num12);
                num12 *= T;
            }
            // The ideal volume term uses v - mh_b, matching the R*T/(v - mh_b) lead term of p_Tv.
            var num13 = R * log(num1 / T);
            s = num8 + num9 + num11 + num13 + mh_sref;
            return true;
        }

        /// <summary>
        /// Boundary pressure at T, evaluated from the 26 entries of bnd_p_T_B_coeffs. The first
        /// constant passed agrees with Tmin to many digits. The returned flag is evaluate_cheb_1d's
        /// own.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            return evaluate_cheb_1d(226.59000000000026, 35.779999999999859, ref bnd_p_T_B_coeffs, ref T, out _out);
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            return evaluate_cheb_1d(226.59000000000026, 35.779999999999859, ref bnd_p_T_D_coeffs, ref T, out _out);
        }

        /// <summary>
        /// Finds the T whose bnd_p_T_B pressure equals p_sat, starting from 265.3591. Each pass
        /// takes a Newton step using a forward-difference slope. The step is scaled by 0.25 in
        /// passes 0 to 5 and taken in full from pass 6 on. p_sat is taken by ref but only read.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            var val1 = 265.3591;
            double T_prim = double.NaN;
            double p_bnd;
            var num1 = 0;
            while (num1 < iter_max_default)
            {
                bnd_p_T_B(val1, out p_bnd);
                T_prim = val1 + dT_step;
                bnd_p_T_B(T_prim, out var p_bnd2);
                // Slope is pressure change per unit T. A flat curve here makes the step below
                // divide by zero.
                var num2 = (p_bnd2 - p_bnd) / dT_step;
                // Quarter steps in the first six passes keep early moves small. For example, a
                // pressure excess of 2e5 over a slope of 1e5 moves T by 0.5 instead of 2.
                var num3 = 0.25;
                if (num1 > 5)
                    num3 = 1.0;
                T_prim = val1 - num3 * (p_bnd - p_sat) / num2;
                // Stops only when the change in T and the remaining pressure mismatch are both
                // under rel_diff_limit. At that point T_prim already holds the newer estimate, and
                // that is the value returned.
                if (rel_diff(ref val1, ref T_prim) < rel_diff_limit && rel_diff(ref p_bnd, ref p_sat) < rel_diff_limit)
                    break;
                val1 = T_prim;
                ++num1;
            }
            // num1 reaches iter_max_default only if no pass broke out, so a break on the last pass
            // still counts as success.
            if (num1 == iter_max_default)
            {
                T = double.NaN;
                return false;
            }
            T = T_prim;
            return true;
        }

        /// <summary>
        /// Same solver as T_B_p, with the same start, damping and stopping rules, but run on
        /// bnd_p_T_D. Keep the two in step when editing either.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            var val1 = 265.3591;
            double T_prim = double.NaN;
            double p_bnd;
            var num1 = 0;
            while (num1 < iter_max_default)
            {
                bnd_p_T_D(val1, out p_bnd);
                T_prim = val1 + dT_step;
                bnd_p_T_D(T_prim, out var p_bnd2);
                var num2 = (p_bnd2 - p_bnd) / dT_step;
                var num3 = 0.25;
                if (num1 > 5)
                    num3 = 1.0;
                T_prim = val1 - num3 * (p_bnd - p_sat) / num2;
                if (rel_diff(ref val1, ref T_prim) < rel_diff_limit && rel_diff(ref p_bnd, ref p_sat) < rel_diff_limit)
                    break;
                val1 = T_prim;
                ++num1;
            }
            if (num1 == iter_max_default)
            {
                T = double.NaN;
                return false;
            }
            T = T_prim;
            return true;
        }

        /// <summary>
        /// mh_A, mh_B and mh_C each hold five entries. The main loops read indices 0 to 3; index 4
        /// appears only inside the mh_extended branches.
        /// </summary>
        private List<double> mh_A = new List<double>()
        {
            -133.520640267309,
            0.383055242306873,
            -0.00156249994679794,
            5.50411766003612E-06,
            0.0
        };
        private List<double> mh_B = new List<double>()
        {
            0.111606057223498,
            -0.000488291268872771,
            2.96243538065019E-06,
            -1.18851699362356E-08,
            0.0
        };
        private List<double> mh_C = new List<double>()
        {
            -2144.6374772337,
            2.52515909031852,
            0.0302152220603037,
            -0.000147759150488116,
            0.0
        };
        private bool mh_extended = false;
        /// <summary>
        /// Nine heat-capacity coefficients in the layout described at h_Tv. h_Tv and s_Tv integrate
        /// this one list with different divisors, so reordering it changes both results.
        /// </summary>
        private List<double> mh_cp = new List<double>()
        {
            614.718740701857,
            1.02371246778146,
            -0.00148810756794919,
            6.34714671409685E-06,
            -5.96575029017505E-09,
            25142.8180630971,
            -20299285.7740616,
            1833583557.29903,
            0.0
        };
        /// <summary>
        /// Twenty-six coefficients passed by ref to evaluate_cheb_1d from bnd_p_T_B. T_B_p reaches
        /// them through that method.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
        {
            3096197.55888575,
            2781462.52610546,
            508864.439657734,
            43375.1560509262,
            3200.12546173996,
            796.456144021182,
            230.337110558636,
            72.2790751305475,
            26.5782394600034,
            10.7601975365738,
            4.79288367958864,
            2.23047067510207,
            0.886210734358634,
            0.214377581747894,
            -0.0230298760309198,
            -0.0554091745515319,
            -0.0295575677509861,
            -0.0049712817372617,
            0.00567899007203524,
            0.00692747327419372,
            0.00493902727992515,
            0.00284381651148377,
            0.00143476148599458,
            0.000667694401841117,
            0.000271458279401321,
            0.00010738005027879
        };
        private List<double> bnd_p_T_D_coeffs = new List<double>()
        {
            3096197.55888578,
            2781462.5261054,
            508864.439657813,
            43375.1560508526,
            3200.12546181523,
            796.456143974212,
            230.337110601122,
            72.2790751007599,
            26.5782395058025,
            10.7601974919285,
            4.79288373430439,
            2.23047064599168,
            0.886210763667401,
            0.214377557807333,
            -0.0230298159686522,
            -0.0554092376422427,
            -0.0295575113323025,
            -0.00497136308688547,
            0.00567907571734516,
            0.006927399036971,
            0.00493907060795711,
            0.00284378688787816,
            0.00143480060352286,
            0.000667678719098654,
            0.000271458856573537,
            0.000107368569550316
        };
    }
}

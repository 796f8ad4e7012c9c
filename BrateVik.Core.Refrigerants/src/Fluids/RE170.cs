/*
 * Gives the fluid named "RE170" its constants, an equation of state in temperature and specific
 * volume, and two boundary curves with inverses. h_Tv and s_Tv build on p_Tv, adding the volume
 * integrals of its correction terms to ideal-gas parts from mh_cp. bnd_p_T_B and bnd_p_T_D produce
 * a boundary pressure from temperature via evaluate_cheb_1d. T_B_p and T_D_p invert them with a
 * damped Newton iteration. All of these read the instance's coefficient lists, and the only
 * required sequencing is internal.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Both the attribute and Fluid carry the fluid's name. The get_const_* overrides return the
    /// constants unchanged.
    /// </summary>
    [RefrigerantDescriber(Fluid = "RE170")]
    public class RE170 : Refrigerant
    {
        /// <summary>
        /// Tcr and R are the constants used in the equations below: Tcr in the exponential factor,
        /// and R in the ideal-gas terms.
        /// </summary>
        public const double pcr = 5.3368e6;
        public const double Tcr = 400.378;
        public const double vcr = 0.0036543492323631603;
        public const double R = 180.48060338053557;
        public const double pmin = 8416.397993645689;
        public const double pmax = 4.2372016363421865e6;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 513.15;
        public const double vmin = 0.0012537614622760962;
        public const double vmax = 11.001111492895284;
        /// <summary>
        /// Shared tolerance for the T step and the pressure mismatch in the boundary inverses.
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Maximum Newton passes for T_B_p and T_D_p before they give up with NaN.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-5;
        /// <summary>
        /// Forward-difference increment for the boundary-curve slope.
        /// </summary>
        private const double dT_step = 4.8846116e-3;
        private const double dv_step = 4.4583060634830556e-08;
        /// <summary>
        /// With this value, the integral loops divide by index + 1, and the cp loops by index + 1,
        /// 5 - index or 4 - index.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Subtracted from v everywhere. v must exceed it for the divisions and the logarithm in
        /// s_Tv.
        /// </summary>
        private const double mh_b = 0.00078361501745618245;
        /// <summary>
        /// Sets how fast exp(-mh_K*T/Tcr) decays with T. That factor weights every mh_C entry.
        /// </summary>
        private const double mh_K = 5.1086101284935089;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Constant entropy offset added at the end of s_Tv.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;

        public override string Fluid => "RE170";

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
        /// Computes R*T/(v - mh_b) plus, for k = 0..3, (mh_A[k] + mh_B[k]*T +
        /// mh_C[k]*exp(-mh_K*T/Tcr)) / (v - mh_b)^(k+2). The flag is true on every shown path. T
        /// and v are read through ref without being changed.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            var num1 = exp(-mh_K * T / Tcr);
            var num2 = v - mh_b;
            p = R * T / num2;
            var num3 = num2;
            // Divisors grow from the square to the fifth power. With v - mh_b = 0.1 they are 0.01,
            // 0.001, 1e-4 and 1e-5.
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
        /// Enthalpy is ideal-gas enthalpy plus residual internal energy plus p*v - R*T. The
        /// residual integrates p_Tv's corrections over volume, so changes to p_Tv's terms must be
        /// carried here.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            if (!p_Tv(ref T, ref v, out var p))
            {
                h = double.NaN;
                return false;
            }
            var num1 = v - mh_b;
            var num2 = 0.0;
            var num3 = 0.0;
            var num4 = num1;
            // Sums mh_A[k] and mh_C[k] over (k+1)*(v - mh_b)^(k+1). With v - mh_b = 0.1, num5 is
            // 0.1, 0.02, 0.003 and 4e-4.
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
            // Result of T*dp/dT - p on the exponential term. The mh_B terms cancel in it, so h_Tv
            // leaves mh_B unread.
            var num8 = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * num3;
            var num9 = 0.0;
            var num10 = T;
            // Integral of the polynomial part of cp, in which mh_cp[k] pairs with T^k for k =
            // 0..4. Each pass adds mh_cp[k]*T^(k+1)/(k+1); k = 3 adds mh_cp[3]*T^4/4.
            for (var index = 0; index < 5; ++index)
            {
                num9 += mh_cp[index] * num10 / (index + mh_offset - 1);
                num10 *= T;
            }
            // mh_cp[5]/T integrates to a log. mh_cp[6..8] follow with divisors -1, -2 and -3.
            var num11 = num9 + mh_cp[5] * log(T);
            var num12 = T;
            for (var index = 6; index < 9; ++index)
            {
                num11 += mh_cp[index] / ((mh_offset + 3 - index) * num12);
                num12 *= T;
            }
            // Subtracts the ideal R*T and adds the real p*v to pass from internal energy to
            // enthalpy.
            var num13 = p * v - R * T;
            h = num2 + num8 + num11 + num13 + 0.0;
            return true;
        }

        /// <summary>
        /// Entropy is the integral of cp/T, plus R*ln((v - mh_b)/T), plus the residual integral of
        /// dp/dT, plus mh_sref. The constant mh_A terms vanish under dp/dT, so the main loop reads
        /// mh_B and mh_C. It needs T &gt; 0 and v &gt; mh_b.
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
            // Same divisor sequence as in h_Tv, applied to mh_B and mh_C.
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
            // Negated mh_B sum plus the mh_C sum times mh_K/Tcr times the exponential, the
            // T-derivative of the exponential factor.
            var num8 = -num2;
            var num9 = mh_K * exp(-mh_K * T / Tcr) / Tcr * num3;
            var num10 = T;
            // For the cp/T integral, mh_cp[0] becomes a log and mh_cp[1..4] become mh_cp[k]*T^k/k.
            // Then mh_cp[5..8] use divisors -1 to -4.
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
            // Ideal volume term on v - mh_b, matching p_Tv's R*T/(v - mh_b).
            var num13 = R * log(num1 / T);
            s = num8 + num9 + num11 + num13 + mh_sref;
            return true;
        }

        /// <summary>
        /// Boundary pressure from bnd_p_T_B_coeffs. The first constant passed equals Tmin to many
        /// digits, and the flag comes from evaluate_cheb_1d.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            return evaluate_cheb_1d(203.15000000000046, 91.99999999999976, ref bnd_p_T_B_coeffs, ref T, out _out);
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            return evaluate_cheb_1d(203.15000000000046, 91.99999999999976, ref bnd_p_T_D_coeffs, ref T, out _out);
        }

        /// <summary>
        /// Inverts bnd_p_T_B for p_sat from a start of 301.764. The Newton step uses a
        /// forward-difference slope and is scaled by 0.25 in passes 0 to 5, then by 1.0.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // Starting temperature for the search. A zero slope anywhere along the path would
            // stall it.
            var val1 = 301.764;
            double T_prim = double.NaN;
            double p_bnd;
            var num1 = 0;
            while (num1 < iter_max_default)
            {
                bnd_p_T_B(val1, out p_bnd);
                T_prim = val1 + dT_step;
                bnd_p_T_B(T_prim, out var p_bnd2);
                // Slope from two curve evaluations dT_step apart.
                var num2 = (p_bnd2 - p_bnd) / dT_step;
                // Early damping example: a mismatch of 4e4 over a slope of 2e4 gives a full step
                // of 2, trimmed to 0.5.
                var num3 = 0.25;
                if (num1 > 5)
                    num3 = 1.0;
                T_prim = val1 - num3 * (p_bnd - p_sat) / num2;
                // Exits only when the T step and the pressure mismatch both pass the tolerance,
                // returning the just-computed T_prim.
                if (rel_diff(ref val1, ref T_prim) < rel_diff_limit && rel_diff(ref p_bnd, ref p_sat) < rel_diff_limit)
                    break;
                val1 = T_prim;
                ++num1;
            }
            // Only a loop that never broke out leaves num1 equal to the limit.
            if (num1 == iter_max_default)
            {
                T = double.NaN;
                return false;
            }
            T = T_prim;
            return true;
        }

        /// <summary>
        /// Repeats T_B_p's scheme on bnd_p_T_D; both should change together.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            var val1 = 301.764;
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
        /// Five entries each in mh_A, mh_B and mh_C. The main loops use indices 0 to 3; index 4
        /// appears only in the mh_extended branches.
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
        /// Nine cp coefficients: indices 0 to 4 multiply T^0 to T^4, and indices 5 to 8 divide by
        /// T^1 to T^4. Both h_Tv and s_Tv depend on this order.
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
        /// Twenty-six entries handed by ref to evaluate_cheb_1d for bnd_p_T_B.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
        {
            1318464.92903909,
            1949819.78872687,
            789975.27031318,
            162741.64669133,
            13225.207407882,
            1488.02188338703,
            1032.11310903173,
            296.163795435813,
            93.9679897420591,
            40.2619377113386,
            14.8251587774758,
            5.6940099650247,
            2.31275440127102,
            0.891883317178406,
            0.327563050234959,
            0.120007023767168,
            0.0499108886004884,
            0.0248434307081966,
            0.012186194056365,
            0.0047034523709051,
            0.00123890653040574,
            0.000332818489210101,
            0.000313678858415494,
            0.000294806550461311,
            0.000158964806448869,
            4.39859860919093E-05
        };
        private List<double> bnd_p_T_D_coeffs = new List<double>()
        {
            1318464.92903904,
            1949819.78872696,
            789975.2703131,
            162741.646691407,
            13225.2074078285,
            1488.02188345237,
            1032.11310896535,
            296.163795497443,
            93.9679896879126,
            40.2619377609233,
            14.8251587350817,
            5.69400999974923,
            2.3127543863061,
            0.891883330712471,
            0.327563023709258,
            0.120007029785321,
            0.0499109026456697,
            0.0248434168935967,
            0.0121862091144984,
            0.00470343567885455,
            0.00123892470300973,
            0.000332817778711528,
            0.000313676118591927,
            0.000294833799166493,
            0.000158945640333276,
            4.39996530813252E-05
        };
    }
}

/*
 * Computes pressure, specific enthalpy and specific entropy from temperature and specific volume,
 * using terms in powers of (v − mh_b) with the coefficient lists mh_A, mh_B and mh_C and a
 * temperature series in mh_cp. It also finds a temperature from a pressure on two boundary curves.
 * h_Tv and s_Tv each call p_Tv first and return NaN with false if it fails, then build their
 * volume sums the same way. bnd_p_T_B and bnd_p_T_D turn a temperature into a pressure by passing
 * a 26-entry coefficient list to evaluate_cheb_1d. T_B_p and T_D_p invert those curves with a
 * damped Newton search whose slope is a forward difference.
 */
namespace BrateVik.Core.Refrigerants.Fluids
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Used for calculating the properties of R1234yf (fluid='2,3,3,3-tetrafluoroprop-1-ene').
    /// </summary>
    [RefrigerantDescriber(Fluid = "R1234yf")]
    public class R1234yf : Refrigerant, IRefrigerant
    {
        #region Constants
        /// <summary>
        /// Critical pressure; units: Pa
        /// </summary>
        public const double pcr = 3.3822e+06;

        /// <summary>
        /// Critical temperature; units: K
        /// </summary>
        public const double Tcr = 367.85;

        /// <summary>
        /// Critical specific volume; units: m³/kg
        /// </summary>
        public const double vcr = 0.0021028130841506294;

        /// <summary>
        /// Specific gas constant; units: J kg⁻¹ K⁻¹
        /// </summary>
        public const double R = 72.90725816660112;

        /// <summary>
        /// Minimum pressure; units: Pa
        /// </summary>
        public const double pmin = 5558.832896415936;

        /// <summary>
        /// Maximum pressure; units: Pa
        /// </summary>
        public const double pmax = 2.787893557997661e+06;

        /// <summary>
        /// Minimum temperature; units: K
        /// </summary>
        public const double Tmin = 183.14999999999998;

        /// <summary>
        /// Maximum temperature; units: K
        /// </summary>
        public const double Tmax = 398.15;

        /// <summary>
        /// Minimum specific volume; units: m³/kg
        /// </summary>
        public const double vmin = 0.0007025228062192654;

        /// <summary>
        /// Maximum specific volume; units: m³/kg
        /// </summary>
        public const double vmax = 5.219652161739073;

        // Internal constants
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Caps the Newton loops in T_B_p and T_D_p; after this many passes without convergence
        /// they return NaN and false.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        /// <summary>
        /// Forward-difference step in K for the slope in T_B_p and T_D_p; a 100 Pa rise over this
        /// step gives a slope of about 22283 Pa/K.
        /// </summary>
        private const double dT_step = 0.00448777;
        private const double dv_step = 2.565431962663768E-08;
        /// <summary>
        /// Turns the loop divisor in h_Tv and s_Tv into (i + 1)·(v − mh_b)^(i+1): index 0 gives
        /// 1·(v − mh_b), index 3 gives 4·(v − mh_b)^4.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Subtracted from v in every property method; v must exceed it, since p_Tv divides by v −
        /// mh_b and s_Tv takes the log of (v − mh_b)/T.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Multiplies T/Tcr in the temperature factor of the mh_C terms; the literal inside the exp
        /// calls has the same value.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0d;
        private const double mh_cdot = 0d;
        private const double mh_href = 0d;
        /// <summary>
        /// Constant offset added last to the entropy in s_Tv.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;
        #endregion Constants

        #region Properties
        /// <summary>
        /// Name of the refrigerant fluid.
        /// </summary>
        public override string Fluid => "R1234yf";
        /// <summary>
        /// Critical pressure [Pa].
        /// </summary>
        public override double get_const_pcr => pcr;

        /// <summary>
        ///  Critical temperature [K].
        /// </summary>
        public override double get_const_Tcr => Tcr;

        /// <summary>
        /// Critical specific volume [m³/kg].
        /// </summary>
        public override double get_const_vcr => vcr;

        /// <summary>
        /// Specific gas constant [J kg⁻¹ K⁻¹].
        /// </summary>
        public override double get_const_R => R;

        /// <summary>
        /// Minimum pressure.
        /// </summary>
        public override double get_const_pmin => pmin;

        /// <summary>
        /// Maximum pressure.
        /// </summary>
        public override double get_const_pmax => pmax;

        /// <summary>
        /// Minimum temperature.
        /// </summary>
        public override double get_const_Tmin => Tmin;

        /// <summary>
        /// Maximum temperature.
        /// </summary>
        public override double get_const_Tmax => Tmax;

        /// <summary>
        /// Maximum specific volume.
        /// </summary>
        public override double get_const_vmax => vmax;
        #endregion Properties

        /// <summary>
        /// Calculates pressure as a function of temperature [K] and specific volume [m³/kg].
        /// </summary>
        /// <param name="T">temperature [K]</param>
        /// <param name="v">specific volume [m³/kg]</param>
        /// <param name="p">pressure [Pa]</param>
        /// <returns>true if evaluation was successful, false otherwise</returns>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            // Exponential factor shared by every mh_C term; at T = Tcr it equals exp(−mh_K), about
            // 0.0060.
            double e2 = exp(-5.108610128493509*T/Tcr);
            double a0 = v - mh_b;
            p = R*T/a0;

            double a1, b1;
            // a2 is multiplied before use, so term i is divided by (v − mh_b)^(i+2): index 0 by
            // the square, index 3 by the fifth power.
            double a2 = a0;
            for (int i = 0; i < 4; ++i)
            {
                a2 *= a0;
                p += (mh_A[i] + mh_B[i]*T + mh_C[i]*e2)/a2;
            }
            a1 = 0d*v;
            if (this.mh_extended && a1 < 50d)
            {
                b1 = exp(a1);
                p += (mh_A[4] + mh_B[4]*T + mh_C[4]*e2)/(b1*(1d + 0d*b1));
            }
            // Success is reported without checking T or v against the Tmin/Tmax or vmin/vmax
            // constants.
            return true;
        }

        /// <summary>
        /// Calculates specific enthalpy as a function of temperature [K] and specific volume [m³/kg].
        /// </summary>
        /// <param name="T">temperature [K]</param>
        /// <param name="v">specific volume [m³/kg]</param>
        /// <param name="h">specific enthalpy [J/kg]</param>
        /// <returns>true if evaluation was successful, false otherwise</returns>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            // The pressure feeds the p·v − R·T term at the end; on failure h becomes NaN and false
            // is returned before any other work.
            if (!this.p_Tv(ref T, ref v, out p))
            {
                h = Double.NaN;
                return false;
            }

            double tmp;
            double tmp1 = 0;
            double tmp2 = 0;
            double b1 = v - mh_b;
            double b2;
            double tmp4 = b1;
            double e3;
            double tmp5;

            for (int i = 0; i < 4; ++i)
            {
                // tmp4 still holds b1^(i+1) here, so for b1 = 0.01 the index-1 divisor is 2·0.0001
                // = 0.0002. Each sum is the integral from v to infinity of the matching 1/b1^(i+2)
                // pressure term, and mh_B does not enter it.
                b2 = (i-1+mh_offset)*tmp4;
                tmp4 = b1*tmp4;
                tmp1 += mh_A[i]/b2;
                tmp2 += mh_C[i]/b2;
            }

            tmp = 0d * v;

            if (this.mh_extended && tmp < 40d)
            {
                b2 = exp(-tmp);
                e3 = double.PositiveInfinity * (b2 - 0d*(1d + double.PositiveInfinity*b2));
                tmp1 += mh_A[4] * e3;
                tmp2 += mh_C[4] * e3;
            }

            // Scales the mh_C sum by exp(−mh_K·T/Tcr)·(1 + mh_K·T/Tcr); at T = Tcr that factor is
            // about 0.037.
            tmp2 = exp(-5.108610128493509 * T / Tcr) * (1d+mh_K*T/Tcr) * tmp2;

            tmp5 = -0d;
            // tmp5 holds only temperature terms: indices 0–4 add mh_cp[i]·T^(i+1)/(i+1), so index
            // 2 contributes mh_cp[2]·T³/3.
            tmp4 = T;
            for (int i = 0; i < 5; ++i)
            {
                tmp5 += mh_cp[i]*tmp4/(1+i);
                tmp4 *= T;
            }
            // Index 5 is the antiderivative of mh_cp[5]/T, so T must be positive for the log.
            tmp5 += mh_cp[5] * log(T);

            // Indices 6–8 add mh_cp[i]/((5 − i)·T^(i−5)), the antiderivative of mh_cp[i]·T^(4−i);
            // index 6 gives −mh_cp[6]/T.
            tmp4 = T;
            for (int i = 6; i < 9; ++i)
            {
                tmp5 += mh_cp[i]/((5-i)*tmp4);
                tmp4 *= T;
            }

            // p·v − R·T is zero at ideal-gas behaviour and otherwise adds the departure of p·v
            // from R·T to the enthalpy.
            e3 = p*v - R*T;
            h = tmp1 + tmp2 + tmp5 + e3 + mh_cdot;

            return true;
        }

        /// <summary>
        /// Calculates specific entropy as a function of temperature [K] and specific volume [m³/kg].
        /// </summary>
        /// <param name="T">temperature [K]</param>
        /// <param name="v">specific volume [m³/kg]</param>
        /// <param name="s">specific entropy [J/(kg·K)]</param>
        /// <returns>true if evaluation was successful, false otherwise</returns>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            // On failure of p_Tv, s is set to NaN and false is returned before any term is built.
            if (!this.p_Tv(ref T, ref v, out p))
            {
                s = Double.NaN;
                return false;
            }

            double tmp;
            double tmp1 = 0;
            double tmp2 = 0;
            // Same divisor pattern as h_Tv, but tmp1 collects mh_B instead of mh_A.
            double b1 = v - mh_b;
            double b2;
            double tmp4 = b1;
            double e3;
            double tmp5;

            for (int i = 0; i < 4; ++i)
            {
                b2 = (i-1+mh_offset)*tmp4;
                tmp4 = b1*tmp4;
                tmp1 += mh_B[i]/b2;
                tmp2 += mh_C[i]/b2;
            }

            tmp = 0d * v;

            if (this.mh_extended && tmp < 40d)
            {
                b2 = exp(-tmp);
                e3 = double.PositiveInfinity * (b2 - 0d*(1d + double.PositiveInfinity*b2));
                tmp1 += mh_A[4] * e3;
                tmp2 += mh_C[4] * e3;
            }

            // Integrating the mh_B part of the pressure's temperature derivative towards v gives
            // this negative sign.
            tmp1 = -tmp1;
            // mh_K·exp(−mh_K·T/Tcr)/Tcr is the size of the temperature derivative of the factor
            // used in p_Tv, here applied to the mh_C sum.
            tmp2 =  mh_K * exp(-5.108610128493509 * T / Tcr) / Tcr * tmp2;

            tmp4 = T;
            // Integrates the mh_cp series divided by T: index 0 gives mh_cp[0]·ln T, indices 1–4
            // give mh_cp[i]·T^i/i.
            tmp5 = mh_cp[0] * log(T);
            for (int i = 1; i < 5; ++i)
            {
                tmp5 += mh_cp[i]*tmp4/i;
                tmp4 *= T;
            }

            // Indices 5–8 add mh_cp[i]/((4 − i)·T^(i−4)); index 5 gives −mh_cp[5]/T and index 8
            // gives −mh_cp[8]/(4·T⁴).
            tmp4 = T;
            for (int i = 5; i < 9; ++i)
            {
                tmp5 += mh_cp[i]/((4-i)*tmp4);
                tmp4 *= T;
            }

            // Needs v > mh_b and T > 0; for v − mh_b = 0.05 and T = 300 it adds about −634
            // J/(kg·K).
            e3 = R * log(b1/T);
            s = tmp1 + tmp2 + tmp5 + e3 + mh_sref;

            return true;
        }
        /// <summary>
        /// Hands the two fixed numbers and bnd_p_T_B_coeffs to evaluate_cheb_1d and returns its
        /// flag unchanged.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool _rslt = evaluate_cheb_1d(193.14999999999998, 82.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return _rslt;
        }

        /// <summary>
        /// Same evaluation as bnd_p_T_B with the second coefficient list.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool _rslt = evaluate_cheb_1d(193.14999999999998, 82.5, ref bnd_p_T_D_coeffs, ref T, out _out);
            return _rslt;
        }

        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat by Newton iteration from 275.5 K; each pass evaluates the
        /// curve twice, at T and T + dT_step.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double _T = 275.5;
            double _p2, _p1, _dpdT, x2, x3;
            double _relax = 0.25;
            for (int _iter = 0; _iter < iter_max_default; ++_iter)
            {
                _ = bnd_p_T_B(_T, out _p1);
                x2 = _T + dT_step;
                _ = bnd_p_T_B(x2, out _p2);
                _dpdT = (_p2 - _p1) / dT_step;
                // Passes 0–5 take a quarter of the Newton step and later passes the full step.
                // With p1 − p_sat = 1000 Pa and a slope of 10000 Pa/K, the move is 0.025 K early
                // and 0.1 K later.
                if( _iter > 5)
                    x3 = 1d;
                else
                    x3 = _relax;
                x2 = _T - x3 * (_p1 - p_sat) / _dpdT;
                // Both the temperature change and the gap between p1, taken at the old
                // temperature, and p_sat must fall below rel_diff_limit. The new estimate x2 is
                // returned.
                if( rel_diff(ref _T, ref x2) < rel_diff_limit && rel_diff(ref _p1, ref p_sat) < rel_diff_limit )
                {
                    T = x2;
                    return true;
                }
                _T = x2;
            }
            T = Double.NaN;
            return false;
        }

        /// <summary>
        /// Same Newton search as T_B_p, with the same start, damping and stopping rules, applied to
        /// bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double _T = 275.5;
            double _p2, _p1, _dpdT, x2, x3;
            double _relax = 0.25;
            for (int _iter = 0; _iter < iter_max_default; ++_iter)
            {
                _ = bnd_p_T_D(_T, out _p1);
                x2 = _T + dT_step;
                _ = bnd_p_T_D(x2, out _p2);
                _dpdT = (_p2 - _p1) / dT_step;
                if( _iter > 5)
                    x3 = 1d;
                else
                    x3 = _relax;
                x2 = _T - x3 * (_p1 - p_sat) / _dpdT;
                if( rel_diff(ref _T, ref x2) < rel_diff_limit && rel_diff(ref _p1, ref p_sat) < rel_diff_limit )
                {
                    T = x2;
                    return true;
                }
                _T = x2;
            }
            T = Double.NaN;
            return false;
        }

        #region Misc
        /// <summary>
        /// Constant parts of the volume terms; the loops read only indices 0–3.
        /// </summary>
        private List<double> mh_A = new List<double>()
        {
            -133.520640267309,
            0.383055242306873,
            -0.00156249994679794,
            5.50411766003612E-06,
            0d
        };
        /// <summary>
        /// Coefficients of the terms linear in T, used in p_Tv and, negated, in s_Tv, but not in
        /// h_Tv.
        /// </summary>
        private List<double> mh_B = new List<double>()
        {
            0.111606057223498,
            -0.000488291268872771,
            2.96243538065019E-06,
            -1.18851699362356E-08,
            0d
        };
        /// <summary>
        /// Coefficients scaled by exp(−mh_K·T/Tcr) in all three property methods, each with its own
        /// temperature factor.
        /// </summary>
        private List<double> mh_C = new List<double>()
        {
            -2144.6374772337,
            2.52515909031852,
            0.0302152220603037,
            -0.000147759150488116,
            0d
        };
        private bool mh_extended = false;
        /// <summary>
        /// Temperature series: h_Tv integrates it with index 5 as the 1/T term, and s_Tv integrates
        /// it divided by T with index 0 as the log term.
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
            0d
        };
        /// <summary>
        /// 26 coefficients passed by reference to evaluate_cheb_1d in bnd_p_T_B.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
        {
          860009.509900981
        ,  1277292.84334976
        ,  526037.235064158
        ,  112839.430545504
        ,  10019.3490508985
        ,  806.890269596588
        ,  570.652904732836
        ,  180.773685328014
        ,  66.5854399945273
        ,  37.3768963702475
        ,  18.911915150095
        ,  8.64079595373268
        ,  3.35051462800937
        ,  1.01601083674291
        ,  0.333457482935557
        ,  0.247765432422085
        ,  0.206010090658869
        ,  0.114183778486045
        ,  0.0416172264430619
        ,  0.0157757876028649
        ,  0.0124683179806193
        ,  0.0101521839716925
        ,  0.00570144873476642
        ,  0.00237387948857333
        ,  0.000814114251033422
        ,  0.000398185010691941
        };
        /// <summary>
        /// 26 coefficients for bnd_p_T_D, differing from bnd_p_T_B_coeffs only in later digits.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double>()
        {
          860009.509901011
        ,  1277292.84334971
        ,  526037.235064199
        ,  112839.430545464
        ,  10019.3490509516
        ,  806.890269532314
        ,  570.652904789449
        ,  180.773685285741
        ,  66.5854400212358
        ,  37.3768963550016
        ,  18.9119151727713
        ,  8.64079590714546
        ,  3.35051467759637
        ,  1.01601079493547
        ,  0.333457511346778
        ,  0.247765406488964
        ,  0.206010109893091
        ,  0.114183754925172
        ,  0.0416172559336349
        ,  0.0157757612477975
        ,  0.0124683259348812
        ,  0.0101521841362323
        ,  0.00570145088894182
        ,  0.00237387431254807
        ,  0.000814121142236628
        ,  0.000398196514138732
        };
        #endregion Misc
    }
}

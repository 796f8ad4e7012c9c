/*
 * Evaluates pressure, specific enthalpy and specific entropy from temperature and specific volume,
 * with terms in powers of (v − mh_b) weighted by mh_A, mh_B and mh_C and a temperature series in
 * mh_cp. It also inverts two pressure–temperature boundary curves. h_Tv and s_Tv call p_Tv before
 * anything else and return NaN with false if it fails. bnd_p_T_B and bnd_p_T_D pass Tmin, 90 and a
 * 26-entry coefficient list to evaluate_cheb_1d. T_B_p and T_D_p solve those curves for
 * temperature by a damped Newton search with a forward-difference slope.
 */
namespace BrateVik.Core.Refrigerants.Fluids
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Used for calculating the properties of R124.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R124")]
    public class R124 : Refrigerant, IRefrigerant
    {
        #region Constants
        /// <summary>
        /// Critical pressure; units: Pa
        /// </summary>
        public const double pcr = 3.624295e+06;

        /// <summary>
        /// Critical temperature; units: K
        /// </summary>
        public const double Tcr = 395.425;

        /// <summary>
        /// Critical specific volume; units: m³/kg
        /// </summary>
        public const double vcr = 0.0017857142968431125;

        /// <summary>
        /// Specific gas constant; units: J kg⁻¹ K⁻¹
        /// </summary>
        public const double R = 60.922951808023456;

        /// <summary>
        /// Minimum pressure; units: Pa
        /// </summary>
        public const double pmin = 3790.25964087957;

        /// <summary>
        /// Maximum pressure; units: Pa
        /// </summary>
        public const double pmax = 2.8830682831042972e+06;

        /// <summary>
        /// Minimum temperature; units: K
        /// </summary>
        public const double Tmin = 203.14999999999998;

        /// <summary>
        /// Maximum temperature; units: K
        /// </summary>
        public const double Tmax = 453.15;

        /// <summary>
        /// Minimum specific volume; units: m³/kg
        /// </summary>
        public const double vmin = 0.0006094578784480088;

        /// <summary>
        /// Maximum specific volume; units: m³/kg
        /// </summary>
        public const double vmax = 7.28209052085501;

        // Internal constants
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Upper bound on Newton passes in T_B_p and T_D_p; reaching it yields NaN and false.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        /// <summary>
        /// Forward-difference step in K for the boundary slope; 100 Pa across it corresponds to
        /// about 20729 Pa/K.
        /// </summary>
        private const double dT_step = 0.004824185;
        private const double dv_step = 2.1785714421485972E-08;
        /// <summary>
        /// Gives the divisor (i + 1)·(v − mh_b)^(i+1) in h_Tv and s_Tv: index 0 uses 1·(v − mh_b),
        /// index 2 uses 3·(v − mh_b)³.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Subtracted from v in every property method; v must be above it for the division in p_Tv
        /// and the log in s_Tv.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Multiplier of T/Tcr in the exponential of the mh_C terms; the exp calls repeat the same
        /// value as a literal.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0d;
        private const double mh_cdot = 0d;
        private const double mh_href = 0d;
        /// <summary>
        /// Constant offset added at the end of s_Tv.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;
        #endregion Constants

        #region Properties
        /// <summary>
        /// Name of the refrigerant fluid.
        /// </summary>
        public override string Fluid => "R124";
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
            // Factor applied to every mh_C term; at T = Tcr it is exp(−mh_K), roughly 0.0060.
            double e2 = exp(-5.108610128493509*T/Tcr);
            double a0 = v - mh_b;
            p = R*T/a0;

            double a1, b1;
            // Because a2 is multiplied before the division, index i divides by (v − mh_b)^(i+2),
            // from the square up to the fifth power.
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
            // Success is returned with no check of T or v against the range constants above.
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
            // p is needed for the final p·v − R·T term; a failed p_Tv gives NaN and false
            // immediately.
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
                // tmp4 equals b1^(i+1) at this point; with b1 = 0.1 the index-2 divisor is 3·0.001
                // = 0.003. The sums integrate the pressure's 1/b1^(i+2) terms from v to infinity,
                // and mh_B does not appear.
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

            // Scales the mh_C sum by exp(−mh_K·T/Tcr)·(1 + mh_K·T/Tcr), about 0.037 at T = Tcr.
            tmp2 = exp(-5.108610128493509 * T / Tcr) * (1d+mh_K*T/Tcr) * tmp2;

            tmp5 = -0d;
            // Pure temperature part: indices 0–4 add mh_cp[i]·T^(i+1)/(i+1), so index 4 gives
            // mh_cp[4]·T⁵/5.
            tmp4 = T;
            for (int i = 0; i < 5; ++i)
            {
                tmp5 += mh_cp[i]*tmp4/(1+i);
                tmp4 *= T;
            }
            // mh_cp[5]·ln T integrates the 1/T term and needs T > 0.
            tmp5 += mh_cp[5] * log(T);

            // Indices 6–8 add mh_cp[i]/((5 − i)·T^(i−5)), the antiderivatives of mh_cp[i]·T^(4−i).
            tmp4 = T;
            for (int i = 6; i < 9; ++i)
            {
                tmp5 += mh_cp[i]/((5-i)*tmp4);
                tmp4 *= T;
            }

            // Adds the difference between p·v and R·T, which vanishes when p·v equals R·T.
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
            // A failed p_Tv makes s NaN and returns false before any term is formed.
            if (!this.p_Tv(ref T, ref v, out p))
            {
                s = Double.NaN;
                return false;
            }

            double tmp;
            double tmp1 = 0;
            double tmp2 = 0;
            // Same divisors as h_Tv, but tmp1 here sums mh_B.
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

            // Negated because the mh_B part of the pressure's temperature derivative is integrated
            // towards v.
            tmp1 = -tmp1;
            // mh_K·exp(−mh_K·T/Tcr)/Tcr is the size of the temperature derivative of the p_Tv
            // exponential.
            tmp2 =  mh_K * exp(-5.108610128493509 * T / Tcr) / Tcr * tmp2;

            tmp4 = T;
            // Integral of the mh_cp series divided by T: mh_cp[0]·ln T, then mh_cp[i]·T^i/i for
            // indices 1–4.
            tmp5 = mh_cp[0] * log(T);
            for (int i = 1; i < 5; ++i)
            {
                tmp5 += mh_cp[i]*tmp4/i;
                tmp4 *= T;
            }

            // Indices 5–8 add mh_cp[i]/((4 − i)·T^(i−4)); index 7 gives −mh_cp[7]/(3·T³).
            tmp4 = T;
            for (int i = 5; i < 9; ++i)
            {
                tmp5 += mh_cp[i]/((4-i)*tmp4);
                tmp4 *= T;
            }

            // Requires v > mh_b and T > 0; with v − mh_b = 0.05 and T = 300 it adds about −634
            // J/(kg·K).
            e3 = R * log(b1/T);
            s = tmp1 + tmp2 + tmp5 + e3 + mh_sref;

            return true;
        }
        /// <summary>
        /// Evaluates the curve through evaluate_cheb_1d with Tmin, 90 and bnd_p_T_B_coeffs,
        /// returning its flag as is.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool _rslt = evaluate_cheb_1d(Tmin, 90d, ref bnd_p_T_B_coeffs, ref T, out _out);
            return _rslt;
        }

        /// <summary>
        /// Same call as bnd_p_T_B, with bnd_p_T_D_coeffs.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool _rslt = evaluate_cheb_1d(Tmin, 90d, ref bnd_p_T_D_coeffs, ref T, out _out);
            return _rslt;
        }

        /// <summary>
        /// Newton search for the T at which bnd_p_T_B(T) equals p_sat, from 299.2875 K, evaluating
        /// the curve at T and T + dT_step on each pass.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double _T = 299.2875;
            double _p2, _p1, _dpdT, x2, x3;
            double _relax = 0.25;
            for (int _iter = 0; _iter < iter_max_default; ++_iter)
            {
                _ = bnd_p_T_B(_T, out _p1);
                x2 = _T + dT_step;
                _ = bnd_p_T_B(x2, out _p2);
                _dpdT = (_p2 - _p1) / dT_step;
                // The first six passes use a quarter of the Newton step, later ones the full step.
                // With a 1000 Pa mismatch and a slope of 10000 Pa/K, that is 0.025 K, then 0.1 K.
                if( _iter > 5)
                    x3 = 1d;
                else
                    x3 = _relax;
                x2 = _T - x3 * (_p1 - p_sat) / _dpdT;
                // Both relative tests must hold: the temperature change, and p1 (from the old
                // temperature) against p_sat.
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
        /// Same procedure as T_B_p, with identical start and limits, solving bnd_p_T_D instead.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double _T = 299.2875;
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
        /// Constant parts of the volume terms; only indices 0–3 are read by the loops.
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
        /// Coefficients of the T-linear terms, used in p_Tv and, with a sign change, in s_Tv.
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
        /// Coefficients carrying exp(−mh_K·T/Tcr), used in all three property methods.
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
        /// Temperature series: h_Tv integrates it with index 5 as 1/T, and s_Tv integrates it
        /// divided by T with index 0 as the log term.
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
        /// 26 coefficients given by reference to evaluate_cheb_1d in bnd_p_T_B.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
        {
          873981.104049436
        ,  1314514.77013493
        ,  557622.919876612
        ,  124207.29255728
        ,  11136.7109750943
        ,  691.43858500573
        ,  620.766645574469
        ,  194.530615678949
        ,  54.3550069496579
        ,  25.0813360307537
        ,  10.6747141383573
        ,  4.60987247168613
        ,  2.11727848868727
        ,  0.978912312438972
        ,  0.465102731837532
        ,  0.227703094598432
        ,  0.114564864211115
        ,  0.0591070678451518
        ,  0.0310102578534874
        ,  0.0164439103498728
        ,  0.00873658066849569
        ,  0.00465930646098741
        ,  0.00244256958587278
        ,  0.00130055549197705
        ,  0.000621561007856877
        ,  0.000330931227944574
        };
        /// <summary>
        /// 26 coefficients for bnd_p_T_D, agreeing with bnd_p_T_B_coeffs except in later digits.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double>()
        {
          873981.104049436
        ,  1314514.77013492
        ,  557622.919876618
        ,  124207.292557278
        ,  11136.7109750913
        ,  691.438585000433
        ,  620.766645579053
        ,  194.530615670751
        ,  54.3550069527608
        ,  25.0813360254818
        ,  10.6747141437108
        ,  4.60987246623915
        ,  2.11727849060418
        ,  0.978912310835503
        ,  0.465102730278913
        ,  0.227703102241802
        ,  0.114564863578945
        ,  0.059107076894194
        ,  0.0310102382720364
        ,  0.0164439464454254
        ,  0.00873654721759475
        ,  0.00465933326269477
        ,  0.00244254857202915
        ,  0.00130058203311463
        ,  0.000621540316455081
        ,  0.000330950500730752
        };
        #endregion Misc
    }
}

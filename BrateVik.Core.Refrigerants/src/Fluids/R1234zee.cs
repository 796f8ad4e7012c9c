/*
 * Computes pressure, specific enthalpy and specific entropy from temperature and specific volume,
 * using powers of (v − mh_b) weighted by mh_A, mh_B and mh_C plus a temperature series in mh_cp.
 * It also recovers temperature from pressure on two boundary curves. p_Tv runs first inside h_Tv
 * and s_Tv, and its failure turns their results into NaN with false. bnd_p_T_B and bnd_p_T_D map a
 * temperature to a pressure through evaluate_cheb_1d and a 26-entry coefficient list. T_B_p and
 * T_D_p invert those curves by a damped Newton search that estimates the slope by forward
 * difference.
 */
namespace BrateVik.Core.Refrigerants.Fluids
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Used for calculating the properties of R1234ze(E) (fluid='trans-1,3,3,3-tetrafluoropropene').
    /// </summary>
    [RefrigerantDescriber(Fluid = "R1234ze(E)")]
    public class R1234zee : Refrigerant, IRefrigerant
    {
        #region Constants
        /// <summary>
        /// Critical pressure; units: Pa
        /// </summary>
        public const double pcr = 3.6349e+06;

        /// <summary>
        /// Critical temperature; units: K
        /// </summary>
        public const double Tcr = 382.513;

        /// <summary>
        /// Critical specific volume; units: m³/kg
        /// </summary>
        public const double vcr = 0.0020439930086936092;

        /// <summary>
        /// Specific gas constant; units: J kg⁻¹ K⁻¹
        /// </summary>
        public const double R = 72.90725356361187;

        /// <summary>
        /// Minimum pressure; units: Pa
        /// </summary>
        public const double pmin = 5526.540613055797;

        /// <summary>
        /// Maximum pressure; units: Pa
        /// </summary>
        public const double pmax = 2.7394997158875675e+06;

        /// <summary>
        /// Minimum temperature; units: K
        /// </summary>
        public const double Tmin = 203.14999999999998;

        /// <summary>
        /// Maximum temperature; units: K
        /// </summary>
        public const double Tmax = 403.15;

        /// <summary>
        /// Minimum specific volume; units: m³/kg
        /// </summary>
        public const double vmin = 0.00069927413594934;

        /// <summary>
        /// Maximum specific volume; units: m³/kg
        /// </summary>
        public const double vmax = 5.316050291442893;

        // Internal constants
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Maximum number of Newton passes in T_B_p and T_D_p before they give up with NaN and
        /// false.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        /// <summary>
        /// Forward-difference step in K for the boundary slope; a 100 Pa rise over it means about
        /// 21429 Pa/K.
        /// </summary>
        private const double dT_step = 0.0046666586;
        private const double dv_step = 2.4936714706062033E-08;
        /// <summary>
        /// Makes the divisor in h_Tv and s_Tv (i + 1)·(v − mh_b)^(i+1), from 1·(v − mh_b) at index
        /// 0 to 4·(v − mh_b)^4 at index 3.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Subtracted from v throughout; v must be larger, because p_Tv divides by v − mh_b and
        /// s_Tv takes log((v − mh_b)/T).
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Scales T/Tcr in the exponential factor of the mh_C terms; the literal in the exp calls
        /// equals it.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0d;
        private const double mh_cdot = 0d;
        private const double mh_href = 0d;
        /// <summary>
        /// Constant added last to the entropy in s_Tv.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;
        #endregion Constants

        #region Properties
        /// <summary>
        /// Name of the refrigerant fluid.
        /// </summary>
        public override string Fluid => "R1234ze(E)";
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
            // Exponential shared by all mh_C terms; at T = Tcr it is exp(−mh_K), about 0.0060.
            double e2 = exp(-5.108610128493509*T/Tcr);
            double a0 = v - mh_b;
            p = R*T/a0;

            double a1, b1;
            // a2 is multiplied before it divides, so index 0 uses (v − mh_b)² and index 3 uses (v
            // − mh_b)^5.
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
            // Reports success without comparing T or v to the Tmin/Tmax or vmin/vmax constants.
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
            // p is needed for the p·v − R·T term; if p_Tv fails, h is NaN and false is returned at
            // once.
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
                // Before advancing, tmp4 is b1^(i+1); with b1 = 0.02 the index-0 divisor is 0.02
                // and the index-1 divisor is 2·0.0004 = 0.0008. The sums integrate the 1/b1^(i+2)
                // pressure terms from v to infinity, and mh_B is left out.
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

            // Multiplies the mh_C sum by exp(−mh_K·T/Tcr)·(1 + mh_K·T/Tcr), about 0.037 at T =
            // Tcr.
            tmp2 = exp(-5.108610128493509 * T / Tcr) * (1d+mh_K*T/Tcr) * tmp2;

            tmp5 = -0d;
            // Temperature-only part: indices 0–4 add mh_cp[i]·T^(i+1)/(i+1), e.g. mh_cp[1]·T²/2
            // for index 1.
            tmp4 = T;
            for (int i = 0; i < 5; ++i)
            {
                tmp5 += mh_cp[i]*tmp4/(1+i);
                tmp4 *= T;
            }
            // The log is the antiderivative of mh_cp[5]/T and requires T > 0.
            tmp5 += mh_cp[5] * log(T);

            // Indices 6–8 add mh_cp[i]/((5 − i)·T^(i−5)); index 7 gives −mh_cp[7]/(2·T²).
            tmp4 = T;
            for (int i = 6; i < 9; ++i)
            {
                tmp5 += mh_cp[i]/((5-i)*tmp4);
                tmp4 *= T;
            }

            // Adds how far p·v lies from R·T, which is zero for ideal-gas behaviour.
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
            // If p_Tv fails, s is NaN and false is returned before any sum is formed.
            if (!this.p_Tv(ref T, ref v, out p))
            {
                s = Double.NaN;
                return false;
            }

            double tmp;
            double tmp1 = 0;
            double tmp2 = 0;
            // Same (i + 1)·b1^(i+1) divisors as h_Tv, with mh_B taking the place of mh_A in tmp1.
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

            // The negative sign comes from integrating the mh_B part of the pressure's temperature
            // derivative towards v.
            tmp1 = -tmp1;
            // mh_K·exp(−mh_K·T/Tcr)/Tcr is the magnitude of the temperature derivative of the
            // exponential in p_Tv.
            tmp2 =  mh_K * exp(-5.108610128493509 * T / Tcr) / Tcr * tmp2;

            tmp4 = T;
            // Integrates the mh_cp series over T after dividing by T: index 0 becomes mh_cp[0]·ln
            // T, indices 1–4 mh_cp[i]·T^i/i.
            tmp5 = mh_cp[0] * log(T);
            for (int i = 1; i < 5; ++i)
            {
                tmp5 += mh_cp[i]*tmp4/i;
                tmp4 *= T;
            }

            // Indices 5–8 add mh_cp[i]/((4 − i)·T^(i−4)); index 6 gives −mh_cp[6]/(2·T²).
            tmp4 = T;
            for (int i = 5; i < 9; ++i)
            {
                tmp5 += mh_cp[i]/((4-i)*tmp4);
                tmp4 *= T;
            }

            // Requires v > mh_b and T > 0; v − mh_b = 0.05 at T = 300 adds about −634 J/(kg·K).
            e3 = R * log(b1/T);
            s = tmp1 + tmp2 + tmp5 + e3 + mh_sref;

            return true;
        }
        /// <summary>
        /// Passes the two fixed numbers and bnd_p_T_B_coeffs to evaluate_cheb_1d; its success flag
        /// is returned as is.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool _rslt = evaluate_cheb_1d(203.15000000000035, 82.49999999999982, ref bnd_p_T_B_coeffs, ref T, out _out);
            return _rslt;
        }

        /// <summary>
        /// Same evaluation as bnd_p_T_B, using bnd_p_T_D_coeffs instead.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool _rslt = evaluate_cheb_1d(203.15000000000035, 82.49999999999982, ref bnd_p_T_D_coeffs, ref T, out _out);
            return _rslt;
        }

        /// <summary>
        /// Newton search for the T where bnd_p_T_B(T) equals p_sat, starting at 292.8315 K, with
        /// two curve evaluations per pass.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double _T = 292.8315;
            double _p2, _p1, _dpdT, x2, x3;
            double _relax = 0.25;
            for (int _iter = 0; _iter < iter_max_default; ++_iter)
            {
                _ = bnd_p_T_B(_T, out _p1);
                x2 = _T + dT_step;
                _ = bnd_p_T_B(x2, out _p2);
                _dpdT = (_p2 - _p1) / dT_step;
                // Passes 0–5 move a quarter of the Newton step, then full steps follow. A mismatch
                // of 1000 Pa at 10000 Pa/K moves 0.025 K, then 0.1 K.
                if( _iter > 5)
                    x3 = 1d;
                else
                    x3 = _relax;
                x2 = _T - x3 * (_p1 - p_sat) / _dpdT;
                // Stops only when the temperature change and the gap between p1, evaluated at the
                // previous temperature, and p_sat are both below rel_diff_limit.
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
        /// Mirrors T_B_p, with the same start, damping and stopping tests, but inverts bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double _T = 292.8315;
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
        /// Constant volume-term coefficients; the loops read indices 0–3.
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
        /// Coefficients of terms linear in T, present in p_Tv and, negated, in s_Tv, absent from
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
        /// Coefficients multiplied by exp(−mh_K·T/Tcr), used by all three property methods with
        /// different temperature factors.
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
        /// it over T divided by T with index 0 as the log term.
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
        /// 26 coefficients handed by reference to evaluate_cheb_1d from bnd_p_T_B.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
        {
          844000.235009664
        ,  1254321.80503908
        ,  518117.86648039
        ,  111952.49698528
        ,  9898.0347136546
        ,  546.510020868371
        ,  445.264707635577
        ,  144.079383072568
        ,  43.4966447592686
        ,  18.6121380520738
        ,  7.01996430833548
        ,  2.54848593981252
        ,  0.920589590413298
        ,  0.387852123060643
        ,  0.237796494153524
        ,  0.135285765896885
        ,  0.0454564526266213
        ,  0.00504491129755079
        ,  0.00236797118826614
        ,  0.00616171079047667
        ,  0.0045038727274436
        ,  0.00111512845188332
        ,  -0.000253193827555229
        ,  -2.62284206435479e-05
        ,  0.000242410461986353
        ,  0.000172803661032599
        };
        /// <summary>
        /// 26 coefficients for bnd_p_T_D, matching bnd_p_T_B_coeffs except in later digits.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double>()
        {
          844000.235009681
        ,  1254321.80503905
        ,  518117.866480428
        ,  111952.496985257
        ,  9898.03471368625
        ,  546.51002082299
        ,  445.264707682211
        ,  144.079383048005
        ,  43.4966447742105
        ,  18.6121380298462
        ,  7.01996432317126
        ,  2.54848591881076
        ,  0.920589623968759
        ,  0.387852082650624
        ,  0.237796523533774
        ,  0.135285736625879
        ,  0.0454564681571237
        ,  0.00504490656371907
        ,  0.00236796847463901
        ,  0.00616171521857013
        ,  0.00450386921797403
        ,  0.00111511721166887
        ,  -0.000253176082721437
        ,  -2.62368025097745e-05
        ,  0.000242418636579048
        ,  0.000172803226365508
        };
        #endregion Misc
    }
}

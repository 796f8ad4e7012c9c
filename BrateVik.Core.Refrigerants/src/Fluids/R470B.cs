/*
 * Models the refrigerant tagged "R470B" with a closed-form equation of state and fitted saturation
 * curves. p_Tv gives pressure from temperature and specific volume. h_Tv and s_Tv each call p_Tv
 * first, then add residual and ideal-gas parts built from the same coefficient lists. bnd_p_T_B
 * and bnd_p_T_D return bubble and dew pressure at a temperature by handing their coefficient lists
 * to evaluate_cheb_1d. T_B_p and T_D_p invert those two curves with a damped finite-difference
 * Newton search. The only shared state is fixed coefficient data, so the calls need no particular
 * order.
 */
using BrateVik.Core.Units;
using System;
using System.Collections.Generic;
using BrateVik.Core.Refrigerants;
using BrateVik.Core.Refrigerants.Equations;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute carries the same fluid name, "R470B", that the Fluid property returns.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R470B")]
    public class R470B : Refrigerant, IRefrigerant, IDisposable
    {
        #region mh properties

        /// <summary>
        /// Temperature-independent coefficients, one for each power of (v − mh_b) from 2 to 5. The
        /// fifth entry is read only by the extended term, which stays off while mh_extended is
        /// false.
        /// </summary>
        private List<double> mh_A = new List<double>()
        {
            -133.520640267309,
             0.383055242306873,
            -0.00156249994679794,
             5.50411766003612E-06,
             0
        };

        /// <summary>
        /// Coefficients multiplied by T in each pressure term. s_Tv uses them as the temperature
        /// slope of those terms to build its first residual sum.
        /// </summary>
        private List<double> mh_B = new List<double>()
        {
             0.111606057223498,
            -0.000488291268872771,
             2.96243538065019E-06,
            -1.18851699362356E-08,
             0
        };

        /// <summary>
        /// Coefficients multiplied by exp(−mh_K·T/Tcr). h_Tv and s_Tv scale their sum with factors
        /// taken from that exponential's temperature dependence.
        /// </summary>
        private List<double> mh_C = new List<double>()
        {
            -2144.6374772337,
             2.52515909031852,
             0.0302152220603037,
            -0.000147759150488116,
             0
        };

        /// <summary>
        /// While this is false, p_Tv, h_Tv and s_Tv skip the exponential-in-volume term, so the
        /// fifth list entries, mh_alpha and mh_cdot never reach a result.
        /// </summary>
        private bool mh_extended = false;

        /// <summary>
        /// Heat-capacity fit cp(T) = cp0 + cp1·T + … + cp4·T⁴ + cp5/T + cp6/T² + cp7/T³ + cp8/T⁴.
        /// h_Tv integrates cp dT and s_Tv integrates cp/T dT, term by term.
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
             0
        };

        #endregion

        #region Dewpoint and Bubblepoint Coefficients

        // Bubblepoint coefficients
        private List<double> bnd_p_T_B_coeffs = new List<double>()
        {
             1805768.65324387,  2583702.68612706,  918665.334575129,  109231.547009801,
            -28260.3551716274, -16245.2184521581, -8195.15320135337, -5019.98805290216,
            -2969.68549207738, -1772.92196933892, -1078.32016586522, -665.752996762482,
            -417.524401666337, -264.377153041016, -168.303446456011, -107.168936402159,
            -67.79019932357,   -42.6606543964818, -26.8906492771187, -17.4553101396846,
            -11.6978833751994, -8.39724862885519, -5.94361994923486, -4.44933957505644,
            -2.72518391857408, -1.91519248475634
        };

        // Dewpoint coefficients
        private List<double> bnd_p_T_D_coeffs = new List<double>()
        {
             1263902.8640423,   1991990.54966884,  971545.656794021,  290544.116012714,
             59878.5635518631,  18020.6020080619,  9839.61578999269,  5296.05478099699,
             2936.74595340754,  1732.90242815717,  1044.12491307074,  643.900468096548,
             406.259939977478,  260.100293418579,  168.28468368377,   109.896635321152,
             72.3781134761001,  48.0778840589818,  32.0309253188937,  21.470474573013,
             14.2746215730513,  9.63214092761171,  6.26228171950818,  4.25721066585715,
             2.44310917291327,  1.66967224281254
        };

        #endregion

        #region Constants

        /// <summary>
        /// Of these constants, the calculations below read only Tcr, R and Tmin. pcr, vcr, pmin,
        /// pmax, Tmax and vmax are only passed out through the get_const_ properties.
        /// </summary>
        public const double pcr = 5466386.883773159;
        public const double Tcr = 367.4378961859276;
        public const double vcr = 0.002079507372004093;
        public const double R = 92.66297709036452;
        public const double pmin = 392.30009355921146;
        public const double pmax = 4618537.498639918;
        public const double Tmin = 178.14999999999998;
        public const double Tmax = 483.15;
        public const double vmin = 0.0006613570139121221;
        public const double vmax = 114.12108231253315;

        /// <summary>
        /// A temperature is accepted only when both tests in the Newton searches fall below this
        /// relative difference.
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Caps each Newton search at 100 passes. Reaching the cap yields NaN and false.
        /// </summary>
        private const int iter_max_default = 100;
        /// <summary>
        /// Passes with iter from 0 to 5 (six passes) take only stab_default of the Newton step;
        /// later passes take the full step.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22E-05;
        /// <summary>
        /// Temperature increment for the forward-difference slope dp/dT in T_B_p and T_D_p.
        /// </summary>
        private const double dT_step = 0.004482742333468317;
        private const double dv_step = 2.5369989938449932E-08;
        /// <summary>
        /// Combined with the loop index i, (i − 1 + mh_offset) gives the divisors 1 to 4 that h_Tv
        /// and s_Tv apply to the terms coef/(k·(v − mh_b)^k).
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Every residual term divides by a power of v − mh_b, and s_Tv takes log(v − mh_b), so v
        /// must exceed this value for the results to be finite and real.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Sets how fast the C-term factor exp(−mh_K·T/Tcr) decays. At T = Tcr the factor is
        /// exp(−5.1086…), about 0.006.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0;
        private const double mh_cdot = 0;
        /// <summary>
        /// Constant offsets added last to h and s. With mh_href at 0, enthalpy gets no shift, while
        /// entropy is moved by mh_sref.
        /// </summary>
        private const double mh_href = 0;
        private const double mh_sref = -1306.7449553442102;

        #endregion

        #region Abstract Implementation of IRefrigerant

        public override string Fluid { get => "R470B"; }
        public override double get_const_pcr { get => pcr; }
        public override double get_const_Tcr { get => Tcr; }
        public override double get_const_vcr { get => vcr; }
        public override double get_const_R { get => R; }
        public override double get_const_pmin { get => pmin; }
        public override double get_const_pmax { get => pmax; }
        public override double get_const_Tmin { get => Tmin; }
        public override double get_const_Tmax { get => Tmax; }
        public override double get_const_vmax { get => vmax; }

        /// <summary>
        /// Computes p = R·T/(v − mh_b) + Σ (A_k + B_k·T + C_k·e)/(v − mh_b)^k for k = 2 to 5, with
        /// e = exp(−mh_K·T/Tcr). It always returns true and never assigns T or v, even though both
        /// are passed by ref.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_term = exp(-mh_K * T / Tcr);
            double denom = v - mh_b;

            p = R * T / denom;

            double temp_var, temp_var2;
            double denom2 = denom;

            // denom2 starts at v − mh_b and is multiplied before it is used, so pass i divides by
            // (v − mh_b)^(i+2), giving powers 2, 3, 4 and 5 for i = 0 to 3.
            for (int i = 0; i < 4; i++)
            {
                denom2 *= denom;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_term) / denom2;
            }

            temp_var = mh_alpha * v;

            // The temp_var < 50 test bounds exp(temp_var) before it is used in a divisor. With
            // mh_extended false, this block does not run here.
            if (mh_extended && temp_var < 50)
            {
                temp_var2 = exp(temp_var);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_term) / (temp_var2 * (1 + mh_cdot * temp_var2));
            }

            return true;

        }

        /// <summary>
        /// Computes h = h_pressure + h_ideal + mh_href, where h_pressure = Σ A_k/(k·(v−b)^k) + (1 +
        /// mh_K·T/Tcr)·exp(−mh_K·T/Tcr)·Σ C_k/(k·(v−b)^k) + p·v − R·T. p comes from p_Tv; a false
        /// return from p_Tv gives NaN and false.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {

            double p = -1;

            bool ret = p_Tv(ref T, ref v, out p);

            if (!ret)
            {
                h = double.NaN;
                return false;
            }

            double h_pressure;
            double h_ideal;

            double denom = v - mh_b;

            double denom2 = 0;
            double term1 = 0;
            double term2 = 0;
            double denom1 = denom;

            double temp_var;
            double temp_var2;

            // denom2 is formed before denom1 is raised, so pass i divides by (i+1)·(v−b)^(i+1).
            // For example, i = 2 divides by 3·(v−b)³.
            for (int i = 0; i < 4; i++)
            {
                denom2 = (i - 1 + mh_offset) * denom1;
                denom1 = denom * denom1;
                term1 = term1 + mh_A[i] / denom2;
                term2 = term2 + mh_C[i] / denom2;
            }

            temp_var = mh_alpha * v;

            if (mh_extended && temp_var < 40)
            {
                temp_var2 = exp(-temp_var);
                double lambda_term = (1 / mh_alpha) * (temp_var2 - mh_cdot * (1 + (1 / mh_alpha) * temp_var2));
                term1 = term1 + mh_A[4] * lambda_term;
                term2 = term2 + mh_C[4] * lambda_term;
            }

            // The C sum is scaled once after the loop, because its temperature factor is the same
            // for every power.
            term2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * term2;

            // v·p uses the pressure returned by the p_Tv call above, and R·T is subtracted
            // alongside it.
            h_pressure = term1 + term2 + v * p - R * T;

            h_ideal = 0;

            double temp = T;

            // Integrates the polynomial part as cp_i·T^(i+1)/(i+1), so i = 0 adds cp0·T and i = 4
            // adds cp4·T⁵/5.
            for (int i = 0; i < 5; i++)
            {
                h_ideal = h_ideal + mh_cp[i] * temp / (1 + i);
                temp *= T;
            }

            // cp5/T integrates to cp5·ln T, which needs T > 0.
            h_ideal = h_ideal + mh_cp[5] * log(T);

            temp = T;

            // temp restarts at T, so i = 6, 7 and 8 add −cp6/T, −cp7/(2T²) and −cp8/(3T³), the
            // integrals of cp_i/T^(i−4).
            for (int i = 6; i < 9; i++)
            {
                h_ideal = h_ideal + mh_cp[i] / (((5.0 - i)) * temp);
                temp *= T;
            }

            h = h_pressure + h_ideal + mh_href;

            return true;

        }

        /// <summary>
        /// Computes s = s_pressure + s_ideal + mh_sref, where s_pressure = −Σ B_k/(k·(v−b)^k) +
        /// (mh_K/Tcr)·exp(−mh_K·T/Tcr)·Σ C_k/(k·(v−b)^k) + R·ln((v−b)/T). The pressure from p_Tv is
        /// not used afterwards; only its success flag matters.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {

            double p = -1;

            bool ret = p_Tv(ref T, ref v, out p);

            if (!ret)
            {
                s = double.NaN;
                return false;
            }

            double s_pressure;
            double s_ideal;

            double denom = v - mh_b;

            double denom2 = 0;
            double term1 = 0;
            double term2 = 0;
            double denom1 = denom;

            double temp_var;
            double temp_var2;

            for (int i = 0; i < 4; i++)
            {
                denom2 = (i - 1 + mh_offset) * denom1;
                denom1 = denom * denom1;
                term1 = term1 + mh_B[i] / denom2;
                term2 = term2 + mh_C[i] / denom2;
            }


            temp_var = mh_alpha * v;

            if (mh_extended && temp_var < 40)
            {
                temp_var2 = exp(-temp_var);
                double lambda_term = (1 / mh_alpha) * (temp_var2 - mh_cdot * (1 + (1 / mh_alpha) * temp_var2));
                term1 = term1 + mh_A[4] * lambda_term;
                term2 = term2 + mh_C[4] * lambda_term;
            }

            // The B sum enters negated, and the C sum is multiplied by the derivative factor of
            // its exponential. Both are applied once, to the finished sums.
            term1 = -term1;
            term2 = mh_K * exp(-mh_K * T / Tcr) * term2 / Tcr;

            double temp = T;

            // Integrates cp/T: cp0/T gives cp0·ln T, and i = 1 to 4 give cp_i·T^i/i (for example
            // cp1·T when i = 1).
            s_ideal = mh_cp[0] * log(T);

            for (int i = 1; i < 5; i++)
            {
                s_ideal = s_ideal + mh_cp[i] * temp / i;
                temp *= T;
            }

            temp = T;

            // For i = 5 to 8, temp runs from T to T⁴, adding −cp5/T, −cp6/(2T²), −cp7/(3T³) and
            // −cp8/(4T⁴).
            for (int i = 5; i < 9; i++)
            {
                s_ideal = s_ideal + mh_cp[i] / ((4.0 - i) * temp);
                temp *= T;
            }

            // ln((v − mh_b)/T) is real only for v > mh_b and T > 0.
            s_pressure = term1 + term2 + R * log(denom / T);

            s = s_pressure + s_ideal + mh_sref;

            return true;

        }

        /// <summary>
        /// Passes the 26 bubble-point coefficients, with Tmin and 92.5, to the inherited
        /// evaluate_cheb_1d and returns its flag and value as they come.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool ret = evaluate_cheb_1d(Tmin, 92.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return ret;
        }

        /// <summary>
        /// Performs the same evaluation over the dew-point coefficient list.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool ret = evaluate_cheb_1d(Tmin, 92.5, ref bnd_p_T_D_coeffs, ref T, out _out);
            return ret;
        }

        /// <summary>
        /// Inverts bnd_p_T_B starting from 272.79…. Each pass evaluates the bubble pressure at T
        /// and at T + dT_step, forms a forward-difference slope, and moves T by (p_guess −
        /// p_sat)/slope, scaled by 0.25 on passes 0 to 5. Example: p_guess − p_sat = 1000 with
        /// slope 5000 gives a full step of −0.2, cut to −0.05 on an early pass.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            bool ret = true;

            // Create initial guess
            double T_guess = 272.7939480929638;

            int iter = 0;

            bool converged = false;

            double p_sat_guess;
            double T_mod;
            double p_sat_mod;
            double dpdT;
            double new_modifier = 1.0;

            while (iter < iter_max_default)
            {
                ret = bnd_p_T_B(T_guess, out p_sat_guess);

                T_mod = T_guess + dT_step;

                ret = bnd_p_T_B(T_mod, out p_sat_mod);

                dpdT = (p_sat_mod - p_sat_guess) / dT_step;

                if (iter > nstab_default)
                    new_modifier = 1;
                else
                    new_modifier = stab_default;

                T_mod = T_guess - new_modifier * (p_sat_guess - p_sat) / dpdT;

                converged = false;

                // Both conditions must hold: the step must have settled (relative T change below
                // 1e-9), and the curve pressure at T_guess must match p_sat. A small step alone is
                // not enough.
                if ((rel_diff(ref T_guess, ref T_mod) < rel_diff_limit))
                {
                    if ((rel_diff(ref p_sat_guess, ref p_sat) < rel_diff_limit))
                    {
                        converged = true;
                    }
                }

                if (converged)
                {
                    // Returns T_mod, which is one step past the guess whose pressure was checked.
                    T = T_mod;
                    return true;
                }   

                T_guess = T_mod;

                iter++;
            }

            // After iter_max_default passes without meeting both tests, T is NaN and the result is
            // false.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Runs the same damped search as T_B_p, but on the dew curve bnd_p_T_D and from the same
        /// starting temperature.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            bool ret = true;

            // Create initial guess
            double T_guess = 272.7939480929638;

            int iter = 0;

            bool converged = false;

            double p_sat_guess;
            double T_mod;
            double p_sat_mod;
            double dpdT;
            double new_modifier = 1.0;

            while (iter < iter_max_default)
            {
                ret = bnd_p_T_D(T_guess, out p_sat_guess);

                T_mod = T_guess + dT_step;

                ret = bnd_p_T_D(T_mod, out p_sat_mod);

                dpdT = (p_sat_mod - p_sat_guess) / dT_step;

                if (iter > nstab_default)
                    new_modifier = 1;
                else
                    new_modifier = stab_default;

                T_mod = T_guess - new_modifier * (p_sat_guess - p_sat) / dpdT;

                converged = false;

                if ((rel_diff(ref T_guess, ref T_mod) < rel_diff_limit))
                {
                    if ((rel_diff(ref p_sat_guess, ref p_sat) < rel_diff_limit))
                    {
                        converged = true;
                    }
                }

                if (converged)
                {
                    T = T_mod;
                    return true;
                }
                else
                {
                    T_guess = T_mod;
                }
                iter++;
            }

            T = double.NaN;
            return false;
        }

        #endregion

    }
}

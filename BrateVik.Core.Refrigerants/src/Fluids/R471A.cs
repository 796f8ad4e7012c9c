/*
 * Describes the refrigerant tagged "R471A" through one equation of state in temperature and
 * specific volume, plus separate bubble and dew pressure curves. h_Tv and s_Tv start with a p_Tv
 * call and then combine volume sums over the A, B and C lists with closed-form integrals of the
 * mh_cp heat-capacity fit. The saturation-pressure methods pass a 26-entry coefficient list to
 * evaluate_cheb_1d, and T_B_p and T_D_p solve those curves for temperature with a
 * finite-difference Newton loop damped on its early passes. Every field is fixed data, so
 * instances hold no changing state.
 */
using BrateVik.Core.Units;
using System;
using System.Collections.Generic;
using BrateVik.Core.Refrigerants;
using BrateVik.Core.Refrigerants.Equations;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Registers the class under "R471A", the same name the Fluid property returns.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R471A")]
    public class R471A : Refrigerant, IRefrigerant, IDisposable
    {
        #region mh properties

        /// <summary>
        /// Constant parts of the four residual pressure terms over (v − mh_b)² to (v − mh_b)⁵.
        /// Entry 4 belongs to the extended term only.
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
        /// Parts of each pressure term that grow linearly with T. In s_Tv, the negated sum of these
        /// terms forms one entropy contribution.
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
        /// Parts of each pressure term weighted by exp(−mh_K·T/Tcr), which h_Tv and s_Tv
        /// differentiate in temperature.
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
        /// Keeps the exponential-in-volume branch of p_Tv, h_Tv and s_Tv from running, so mh_alpha
        /// and mh_cdot are never read in a result.
        /// </summary>
        private bool mh_extended = false;

        /// <summary>
        /// Nine-term cp(T): powers T⁰ to T⁴ in entries 0–4, then T⁻¹ to T⁻⁴ in entries 5–8. Entry 8
        /// is zero here.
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
             993762.564161496, 1488203.96614702, 625330.573895058, 138548.532856268,
             13338.2231449588, 1369.74274628172, 898.647756651466, 301.52030501842,
             89.3659792429473, 27.1222656298563, 2.15397751503837, -5.10684535670653,
             -6.05990702113606, -5.2194086081686, -4.10513730793198, -3.14956021329558,
             -2.34373764190534, -1.67914329618791, -1.17682143167643, -0.835080595018737,
             -0.589662504362695, -0.419343967115177, -0.281844318740392, -0.198560515568833,
             -0.116435052257627, -0.0827900503105471
        };

        // Dewpoint coefficients
        private List<double> bnd_p_T_D_coeffs = new List<double>()
        {
             962062.089180111, 1455350.929832, 629230.774613706, 148228.808209586, 17784.9199465546,
             3091.35878177436, 1757.59729946384, 768.68522897053, 358.358941612764, 190.476376623562,
             103.329546605305, 58.7746479993606, 35.1029840579698, 21.6874797525494, 13.6260924254551,
             8.60495955617183, 5.51819604296924, 3.65662606134027, 2.45319199965627, 1.62308886215885,
             1.05279924454826, 0.719822826267964, 0.500938884790854, 0.36084592187252, 0.214286363343018,
             0.139237660530598
        };

        #endregion

        #region Constants

        /// <summary>
        /// Tcr and R feed the equations below. The other constants here reach callers only through
        /// the get_const_ properties, and vmin not even there.
        /// </summary>
        public const double pcr = 3527838.7827172726;
        public const double Tcr = 385.431906542328;
        public const double vcr = 0.002042399248555077;
        public const double R = 68.09671939515493;
        public const double pmin = 3629.7927295634313;
        public const double pmax = 3219081.6372637334;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 423.15;
        public const double vmin = 0.0006610865803262876;
        public const double vmax = 7.936405431208701;

        /// <summary>
        /// The relative tolerance that both the step test and the pressure test of the Newton loops
        /// must meet.
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 5.000e-324;
        /// <summary>
        /// After this many passes without convergence, the saturation-temperature searches give up
        /// with NaN.
        /// </summary>
        private const int iter_max_default = 100;
        /// <summary>
        /// The Newton step is multiplied by stab_default while iter ≤ 5, then by 1 from iter 6 on.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22E-05;
        /// <summary>
        /// Temperature offset for the forward difference that estimates dp/dT during the saturation
        /// searches.
        /// </summary>
        private const double dT_step = 0.004702269259816402;
        private const double dv_step = 2.491727083237194E-08;
        /// <summary>
        /// Gives the divisor (i + 1) for loop index i in h_Tv and s_Tv, so the powers 1 to 4 of (v
        /// − mh_b) are divided by 1, 2, 3 and 4.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Subtracted from v before every power and logarithm; v must stay above it.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Divided by Tcr inside every exponential, so e.g. T = Tcr/2 gives exp(−2.554…).
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0;
        private const double mh_cdot = 0;
        /// <summary>
        /// Additive reference offsets for h and s, applied after everything else.
        /// </summary>
        private const double mh_href = 0;
        private const double mh_sref = -1306.7449553442102;

        #endregion

        #region Abstract Implementation of IRefrigerant

        public override string Fluid { get => "R471A"; }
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
        /// Returns R·T/(v − mh_b) plus four terms (A_k + B_k·T + C_k·exp(−mh_K·T/Tcr))/(v − mh_b)^k
        /// for k = 2 to 5. It reports true on every path and leaves T and v unassigned despite the
        /// ref.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_term = exp(-mh_K * T / Tcr);
            double denom = v - mh_b;

            p = R * T / denom;

            double temp_var, temp_var2;
            double denom2 = denom;

            // Each pass first multiplies denom2 by (v − mh_b), so the divisors run (v−b)², (v−b)³,
            // (v−b)⁴ and (v−b)⁵.
            for (int i = 0; i < 4; i++)
            {
                denom2 *= denom;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_term) / denom2;
            }

            temp_var = mh_alpha * v;

            // Reached only when mh_extended is true, which it is not for this fluid.
            if (mh_extended && temp_var < 50)
            {
                temp_var2 = exp(temp_var);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_term) / (temp_var2 * (1 + mh_cdot * temp_var2));
            }

            return true;

        }

        /// <summary>
        /// Builds enthalpy from three parts: the residual volume sums, the p·v − R·T correction
        /// using p_Tv's pressure, and the integral of the heat-capacity fit, then adds mh_href. If
        /// p_Tv fails, h is NaN and the result is false.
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

            // Pass i divides by (i+1)·(v−b)^(i+1). For example, i = 0 divides A_0 and C_0 by 1·(v
            // − b).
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

            // Multiplies the finished C sum by (1 + mh_K·T/Tcr)·exp(−mh_K·T/Tcr), a factor shared
            // by every power.
            term2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * term2;

            // This combination needs the p from the earlier p_Tv call, which is why h_Tv calls
            // p_Tv first.
            h_pressure = term1 + term2 + v * p - R * T;

            h_ideal = 0;

            double temp = T;

            // Adds cp_i·T^(i+1)/(i+1) for i = 0 to 4. For example, i = 1 contributes cp1·T²/2.
            for (int i = 0; i < 5; i++)
            {
                h_ideal = h_ideal + mh_cp[i] * temp / (1 + i);
                temp *= T;
            }

            // Adds the logarithm of T, so T must be positive.
            h_ideal = h_ideal + mh_cp[5] * log(T);

            temp = T;

            // With temp reset to T, the divisor (5 − i)·temp gives −cp6/T, −cp7/(2T²) and
            // −cp8/(3T³).
            for (int i = 6; i < 9; i++)
            {
                h_ideal = h_ideal + mh_cp[i] / (((5.0 - i)) * temp);
                temp *= T;
            }

            h = h_pressure + h_ideal + mh_href;

            return true;

        }

        /// <summary>
        /// Builds entropy from −Σ B_k/(k·(v−b)^k), the C sum times (mh_K/Tcr)·exp(−mh_K·T/Tcr),
        /// R·ln((v−b)/T) and the integral of cp/T, then adds mh_sref. p_Tv's pressure itself is not
        /// reused here.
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

            // Uses the same (i+1)·(v−b)^(i+1) divisors as h_Tv, but sums B instead of A.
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

            // Applies the sign and the temperature-derivative factor to the finished sums rather
            // than inside the loop.
            term1 = -term1;
            term2 = mh_K * exp(-mh_K * T / Tcr) * term2 / Tcr;

            double temp = T;

            // cp0/T integrates to cp0·ln T, and the loop then adds cp_i·T^i/i for i = 1 to 4.
            s_ideal = mh_cp[0] * log(T);

            for (int i = 1; i < 5; i++)
            {
                s_ideal = s_ideal + mh_cp[i] * temp / i;
                temp *= T;
            }

            temp = T;

            // Negative powers: i = 5 adds −cp5/T, and i = 8 adds −cp8/(4T⁴).
            for (int i = 5; i < 9; i++)
            {
                s_ideal = s_ideal + mh_cp[i] / ((4.0 - i) * temp);
                temp *= T;
            }

            // Needs v > mh_b and T > 0 for the logarithm to be real.
            s_pressure = term1 + term2 + R * log(denom / T);

            s = s_pressure + s_ideal + mh_sref;

            return true;

        }

        /// <summary>
        /// Instead of Tmin, the fixed pair 203.14999… and 89 is passed to evaluate_cheb_1d with the
        /// bubble-point list; the method returns that call's flag and value.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool ret = evaluate_cheb_1d(203.14999999999998, 89, ref bnd_p_T_B_coeffs, ref T, out _out);
            return ret;
        }

        /// <summary>
        /// Evaluates the dew-point list with the same fixed pair of arguments.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool ret = evaluate_cheb_1d(203.14999999999998, 89, ref bnd_p_T_D_coeffs, ref T, out _out);
            return ret;
        }

        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat for T starting from 284.29…. Each pass uses a
        /// forward-difference slope over dT_step and a step of (p_guess − p_sat)/slope, quartered
        /// on passes 0 to 5. Example: a pressure excess of 2000 with slope 4000 moves T by −0.5 on
        /// a full pass, or −0.125 on a damped one.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            bool ret = true;

            // Create initial guess
            double T_guess = 284.29095327116397;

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

                // Convergence requires both a settled temperature step and a matching pressure at
                // the current guess, each within 1e-9 relative.
                if ((rel_diff(ref T_guess, ref T_mod) < rel_diff_limit))
                {
                    if ((rel_diff(ref p_sat_guess, ref p_sat) < rel_diff_limit))
                    {
                        converged = true;
                    }
                }

                if (converged)
                {
                    // The returned temperature is the newly stepped T_mod, not the guess that was
                    // tested.
                    T = T_mod;
                    return true;
                }   

                T_guess = T_mod;

                iter++;
            }

            // Reached only after iter_max_default passes fail the test.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Same procedure as T_B_p, but on the dew curve bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            bool ret = true;

            // Create initial guess
            double T_guess = 284.29095327116397;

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

/*
 * Supplies R420A's constants and property functions to the Refrigerant base class. p_Tv evaluates
 * the pressure series, and h_Tv and s_Tv reuse it by first calling p_Tv and then summing
 * closed-form volume integrals of its terms with an integrated heat-capacity polynomial from
 * mh_cp. The boundary curves B and D map temperature to pressure through evaluate_cheb_1d over a
 * span starting at Tmin. T_B_p and T_D_p invert those curves numerically. The coefficient tables
 * are instance fields that are only read.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Refrigerant fluid constants and methods for R420A
    /// </summary>
    [RefrigerantDescriber(Fluid = "R420A")]
    public class R420A : Refrigerant
    {
        /// <summary>
        /// R420A refrigerant fluid constants
        /// </summary>
        #region Dimensional_Constants

        public const double pcr = 4086006.2594368635;
        public const double Tcr = 377.9120398283855;
        public const double vcr = 0.0019895208336063236;
        public const double R = 81.6383017097835;
        public const double pmin = 7287.1300677382915;
        public const double pmax = 3017817.976387723;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 443.15;
        public const double vmin = 0.0006750815029224115;
        public const double vmax = 4.96288900112984;

        #endregion

        #region Function_Parameters
        /// <summary>
        /// Convergence parameters
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 5e-324;
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;

        private const double delta_default = 1.22e-5;
        /// <summary>
        /// Step for the forward-difference slope in T_B_p and T_D_p.
        /// </summary>
        private const double dT_step = 0.004610526885906303;
        private const double dv_step = 2.4272154169997147e-08;


        // Modified Helmholtz equation parameters
        private const int mh_offset = 2;
        /// <summary>
        /// Volumes must stay above mh_b: p_Tv divides by powers of v − mh_b and s_Tv takes its log.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        private const double mh_K = 5.108610128493509;

        private const double mh_alpha = 0;
        private const double mh_cdot = 0;
        /// <summary>
        /// Constant added to every enthalpy result; it changes absolute values but not differences
        /// between states.
        /// </summary>
        private const double mh_href = 0; // kJ/kg
        private const double mh_sref = -1306.7449553442102; // J/kgK
        #endregion

        public override string Fluid
        {
            get
            {
                return "R420A";
            }
        }

        public override double get_const_pcr
        {
            get
            {
                return pcr;
            }
        }

        public override double get_const_Tcr
        {
            get
            {
                return Tcr;
            }
        }

        public override double get_const_vcr
        {
            get
            {
                return vcr;
            }
        }

        public override double get_const_R
        {
            get
            {
                return R;
            }
        }

        public override double get_const_pmin
        {
            get
            {
                return pmin;
            }
        }

        public override double get_const_pmax
        {
            get
            {
                return pmax;
            }
        }

        public override double get_const_Tmin
        {
            get
            {
                return Tmin;
            }
        }

        public override double get_const_Tmax
        {
            get
            {
                return Tmax;
            }
        }

        public override double get_const_vmax
        {
            get
            {
                return vmax;
            }
        }

        #region Modified_Helmholtz

        /// <summary>
        /// Entry i of each row belongs to the term divided by (v − mh_b)^(i+2); only indices 0 to 3
        /// are read by the loops.
        /// </summary>
        private List<double> mh_A = new List<double> { -1.335206402673090e+02, 3.830552423068730e-01, -1.562499946797940e-03, 5.504117660036120e-06, 0.000000000000000e+00 };

        private List<double> mh_B = new List<double> { 1.116060572234980e-01, -4.882912688727710e-04, 2.962435380650190e-06, -1.188516993623560e-08, 0.000000000000000e+00 };

        private List<double> mh_C = new List<double> { -2.144637477233700e+03, 2.525159090318520e+00, 3.021522206030370e-02, -1.477591504881160e-04, 0.000000000000000e+00 };

        private bool mh_extended = false;

        /// <summary>
        /// Pressure as R·T/(v − mh_b) plus four terms, each (mh_A[i] + mh_B[i]·T +
        /// mh_C[i]·exp(−mh_K·T/Tcr)) divided by a rising power of v − mh_b.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double err;
            double exp_fac = exp(-mh_K * T / Tcr);

            double vmb1 = v - mh_b;
            p = R * T / vmb1;

            double Sum;
            double vmb1_inv_n;

            vmb1_inv_n = vmb1;
            for (int i = 0; i < 4; i++)
            {
                vmb1_inv_n *= vmb1;
                // Multiplying before the division makes i = 0 use (v − mh_b)^2, so the lead R·T
                // term is not repeated here.
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_fac) / vmb1_inv_n;
            }

            err = 0 * v;

            if (mh_extended && err < 50.0)
            {
                Sum = exp(err);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_fac) / (Sum * (1 + 0 * Sum));
            }
            return true;
        }

        /// <summary>
        /// Ideal-gas enthalpy plus the volume integral of T·∂p/∂T − p, then p·v − R·T, where p
        /// comes from p_Tv.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            double err;
            if (!p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }
            double exp_fac;

            double b_vi;
            double vmb1_inv_n;
            double h_sum; double h_sum_2;

            double pcp_sum;

            double vmb1;

            vmb1 = v - mh_b;

            h_sum = 0;
            h_sum_2 = 0;
            vmb1_inv_n = vmb1;

            for (int i = 0; i < 4; i++)
            {
                // Equals (i + 1)·(v − mh_b)^(i+1), the divisor produced by integrating the 1/(v −
                // mh_b)^(i+2) term of p_Tv.
                b_vi = (i - 1 + mh_offset) * vmb1_inv_n;
                vmb1_inv_n = vmb1 * vmb1_inv_n;

                h_sum += mh_A[i] / b_vi;
                h_sum_2 += mh_C[i] / b_vi;
            }

            err = 0 * v;
            if (mh_extended && err < 40)
            {
                exp_fac = exp(-err);
                double a = double.PositiveInfinity * (exp_fac - (0 * (1 + double.PositiveInfinity * exp_fac)));
                h_sum += mh_A[4] * a;
                h_sum_2 += mh_C[4] * a;
            }

            // T·∂p/∂T − p of the mh_C terms carries exp(−mh_K·T/Tcr)·(1 + mh_K·T/Tcr); mh_B terms
            // cancel and are not summed.
            h_sum_2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * h_sum_2;

            // ideal part has danger of 'catastrophic cancelation'
            double h_sum_1 = 0;
            double TT = T;
            // Polynomial part of ∫cp dT: mh_cp[i]·T^i integrates to mh_cp[i]·T^(i+1)/(i+1).
            for (int i = 0; i < 5; i++) { h_sum_1 += mh_cp[i] * TT / (1 + i); TT *= T; }
            // mh_cp[5]/T in cp integrates to mh_cp[5]·ln T, so T must be positive.
            h_sum_1 += mh_cp[5] * log(T);
            TT = T;
            // mh_cp[6..8] over T^2..T^4 integrate to mh_cp[i]/((5 − i)·T^(i−5)), giving divisors
            // −1·T, −2·T^2 and −3·T^3.
            for (int i = 6; i < 9; i++) { h_sum_1 += mh_cp[i] / ((5 - i) * TT); TT *= T; }

            // Replaces the R·T contained in the ideal-gas enthalpy with the real p·v.
            pcp_sum = p * v - R * T;

            h = (h_sum + h_sum_2 + h_sum_1 + pcp_sum + mh_href);
            return true;
        }

        /// <summary>
        /// Entropy from ∫cp/T dT, the volume integral of ∂p/∂T of p_Tv's terms, R·ln((v − mh_b)/T)
        /// and mh_sref.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            double err;
            if (!p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }

            double exp_fac;

            double b_vi, vmb1_inv_n;
            double s_sum, s_sum_2;
            double s_sum_1, TT;
            double vmb1;

            vmb1 = v - mh_b;
            s_sum = s_sum_2 = 0;
            vmb1_inv_n = vmb1;
            for (int i = 0; i < 4; i++)
            {
                b_vi = (i - 1 + mh_offset) * vmb1_inv_n;
                vmb1_inv_n = vmb1 * vmb1_inv_n;

                // Only the T-dependent coefficients enter, because mh_A vanishes under ∂p/∂T.
                s_sum += mh_B[i] / b_vi;
                s_sum_2 += mh_C[i] / b_vi;
            }

            err = 0 * v;
            if (mh_extended && err < 40)
            {
                exp_fac = exp(-err);
                double a = double.PositiveInfinity * (exp_fac - (0 * (1 + double.PositiveInfinity * exp_fac)));
                s_sum += mh_A[4] * a;
                s_sum_2 += mh_C[4] * a;
            }

            s_sum = -s_sum;
            // The exponential's derivative contributes mh_K/Tcr·exp(−mh_K·T/Tcr), with a positive
            // sign.
            s_sum_2 = mh_K * exp(-mh_K * T / Tcr) / Tcr * s_sum_2;

            // ideal part has danger of catastrophic cancelation
            s_sum_1 = mh_cp[0] * log(T); TT = T;
            for (int i = 1; i < 5; i++) { s_sum_1 += (mh_cp[i] * TT / i); TT *= T; }
            TT = T;
            // mh_cp[i]/T^(i−4) integrates to mh_cp[i]/((4 − i)·T^(i−4)), with divisors −1 to −4
            // for i = 5..8.
            for (int i = 5; i < 9; i++) { s_sum_1 += mh_cp[i] / ((4 - i) * TT); TT *= T; }

            // Gives −∞ at v = mh_b and NaN below it.
            s = (s_sum + s_sum_2 + s_sum_1 + R * log(vmb1 / T) + mh_sref);
            return true;
        }


        /// <summary>
        /// Heat-capacity coefficients shared by h_Tv and s_Tv: indices 0–4 are polynomial in T and
        /// 5–8 are inverse powers.
        /// </summary>
        private List<double> mh_cp = new List<double> { 6.147187407018570e+02, 1.023712467781460e+00, -1.488107567949190e-03,
            6.347146714096850e-06, -5.965750290175050e-09, 2.514281806309710e+04, -2.029928577406160e+07,
            1.833583557299030e+09, 0.000000000000000e+00 };

        #endregion

        #region Boundary_Functions

        // Boundary liquid pressure vs temperature function
        private List<double> bnd_p_T_B_coeffs = new List<double> { 9.54050103328410E+05, 1.40663917762091E+06, 569493.512816655,
            118855.336579241, 9650.463599601, 456.761759330547, 452.687480233298, 136.868611874882, 34.7061404442812,
            13.1721728431685, 4.38974400311351, 1.43946440446591, 0.49668955427683, 0.151127320455447, 0.0220670697264315,
            -0.0261651845818237, -0.0405127914285575, -0.0366307394334686, -0.0261297472960481, -0.00958335035905035,
            0.00369057480710676, 0.0191844413428088, 0.0251151181541082, 0.033630782398573, 0.0270491685071809, 0.0283088998517716 };

        // Boundary vapor pressure vs temperature function
        private List<double> bnd_p_T_D_coeffs = new List<double> { 936303.877903629, 1.38353016498071E+06, 564546.806474933, 120585.625836086, 11019.9138492043, 917.680016984535, 607.108328367726,
            201.289211842967, 62.4829530201495, 25.4990356700642, 10.0781783727054, 4.12160185774456, 1.79659919848623,
            0.808711259119964, 0.375890213374783, 0.178625550340631, 0.0860022024767596, 0.0417689512342143, 0.0204109385387632,
            0.0100436637807409, 0.00496937991037066, 0.00248407664819096, 0.0012348856689843, 0.000630270908402577,
            0.000294670331612085, 0.000153487698893175};

        /// <summary>
        /// Offset is Tmin and the range is 80; the flag from evaluate_cheb_1d is passed back
        /// unchanged.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            double offset = Tmin;
            double range = 80;
            bool err;
            err = evaluate_cheb_1d(offset, range, ref bnd_p_T_B_coeffs, ref T, out _out);
            return err;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            double offset = Tmin;
            double range = 80;
            bool err;
            err = evaluate_cheb_1d(offset, range, ref bnd_p_T_D_coeffs, ref T, out _out);
            return err;
        }


        /// <summary>
        /// Inverts bnd_p_T_B for p_sat, which is only read. It returns false with T = NaN if
        /// iter_max_default passes fail to converge.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {

            // Using a variation of Newton's method, fix an iteration limit, maximum step change in p and a
            // convergence threshold (this value is chosen based on the values calculated - ensures that the
            // Newton's method iteration has converged to close to machine accuracy)


            // Start halfway between the minimum and the critical temperature,
            // as well as values for the pressure and the derivatives
            double T_out = 0.5 * (Tmin + Tcr);
            // The starting value here is 0.5·(203.15 + 377.91…) ≈ 290.53.
            double p_sat_out;
            double dpsat_dT;
            double T_out_tmp;

            int i; double f;
            // Start of the iterative loop
            for (i = 0; i < iter_max_default; i++)
            {
                // Calculate psat and dpsat_dT
                bnd_p_T_B(T_out, out p_sat_out);
                T_out_tmp = T_out + dT_step;
                bnd_p_T_B(T_out_tmp, out dpsat_dT);
                // dpsat_dT first held the pressure at T_out + dT_step; this line turns it into the
                // slope.
                dpsat_dT = (dpsat_dT - p_sat_out) / dT_step;

                // Start with a stability factor of 0.25, moving to a value
                // of 1.0 after five iterations at the latest
                // the stability factor is used to prevent overshooting the step change (too large step size)
                if (i > nstab_default)
                    f = 1.0;
                else
                    f = stab_default;
                // Damping applies while i ≤ nstab_default, that is, on passes 0 to 5. With
                // residual 1000 and slope 20000, the step is 0.0125 when damped and 0.05 when
                // full.
                T_out_tmp = T_out - f * (p_sat_out - p_sat) / dpsat_dT;

                // Stop when the relative difference between the best guess and the
                // iterated step is small - showing the iteration has converged
                if (rel_diff(ref T_out, ref T_out_tmp) < rel_diff_limit && rel_diff(ref p_sat_out, ref p_sat) < rel_diff_limit)
                {
                    T = T_out_tmp;
                    return true;
                }
                T_out = T_out_tmp;
            }
            // Only reached after iter_max_default passes without both tests holding.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Same scheme as T_B_p, but applied to curve D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_out = 0.5 * (Tmin + Tcr);
            double p_sat_out;
            double dpsat_dT;
            double T_out_tmp;
            int i; double f;
            for (i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_D(T_out, out p_sat_out);
                T_out_tmp = T_out + dT_step;
                bnd_p_T_D(T_out_tmp, out dpsat_dT);
                dpsat_dT = (dpsat_dT - p_sat_out) / dT_step;

                if (i > nstab_default)
                    f = 1.0;
                else
                    f = stab_default;
                T_out_tmp = T_out - f * (p_sat_out - p_sat) / dpsat_dT;

                // converged ?
                if (rel_diff(ref T_out, ref T_out_tmp) < rel_diff_limit && rel_diff(ref p_sat_out, ref p_sat) < rel_diff_limit)
                {
                    T = T_out_tmp;
                    return true;
                }
                T_out = T_out_tmp;
            }
            T = double.NaN;
            return false;
        }
        #endregion
    }
}

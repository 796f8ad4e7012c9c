/*
 * Supplies R417A's constants and property functions to the Refrigerant base class. p_Tv evaluates
 * a pressure equation in T and v built from R, mh_b, mh_K and the mh_A, mh_B and mh_C rows. h_Tv
 * and s_Tv each call p_Tv first, then add closed-form volume integrals of that same equation to
 * ideal-gas parts built from mh_cp. Two boundary curves, B and D, give pressure from temperature
 * through evaluate_cheb_1d with fixed coefficient lists. T_B_p and T_D_p invert those curves by a
 * damped Newton iteration that uses a forward-difference slope.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Refrigerant fluid constants and methods for R417A
    /// </summary>
    [RefrigerantDescriber(Fluid = "R417A")]
    public class R417A : Refrigerant
    {
        /// <summary>
        /// R417A refrigerant fluid constants
        /// </summary>
        #region Dimensional_Constants

        public const double pcr = 3894374.394665866;
        /// <summary>
        /// Tcr scales temperature in every exp(−mh_K·T/Tcr) factor and, together with Tmin, sets
        /// the Newton starting point in T_B_p and T_D_p.
        /// </summary>
        public const double Tcr = 358.5705117190639;
        public const double vcr = 0.001927210380862145;
        public const double R = 77.89018197143898;
        public const double pmin = 5833.45134839827;
        public const double pmax = 3077707.600048944;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 453.15;
        public const double vmin = 0.0006506078143645388;
        public const double vmax = 6.0492460029500075;

        #endregion

        #region Function_Parameters
        /// <summary>
        /// Convergence parameters
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 5e-324;
        private const int iter_max_default = 100;
        /// <summary>
        /// The step is scaled by stab_default while i is 0 through 5, which is six passes because
        /// the test is i &gt; nstab_default; from i = 6 on, the full Newton step is taken.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;

        private const double delta_default = 1.22e-5;
        /// <summary>
        /// Width of the forward difference in the Newton loops: the slope is (p(T + dT_step) −
        /// p(T)) / dT_step.
        /// </summary>
        private const double dT_step = 0.004374560242972580;
        private const double dv_step = 2.3511966646518168e-08;

        // Modified Helmholtz equation parameters
        private const int mh_offset = 2;
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// mh_K sets how fast the mh_C terms fade with temperature; at T = Tcr their factor is
        /// exp(−5.1086…) ≈ 0.00605.
        /// </summary>
        private const double mh_K = 5.108610128493509;

        private const double mh_alpha = 0;
        private const double mh_cdot = 0;
        /// <summary>
        /// mh_href and mh_sref are added last in h_Tv and s_Tv, so changing them shifts every
        /// enthalpy or entropy by a constant and leaves differences between states unchanged.
        /// </summary>
        private const double mh_href = 0; // kJ/kg
        private const double mh_sref = -1306.7449553442102; // J/kgK

        #endregion

        public override string Fluid
        {
            get
            {
                return "R417A";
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
        /// One coefficient per power of 1/(v − mh_b), with entry i belonging to the 1/(v −
        /// mh_b)^(i+2) term of p_Tv; the loops read indices 0 to 3. mh_A holds the part independent
        /// of T, and mh_B the part linear in T.
        /// </summary>
        private List<double> mh_A = new List<double> { -1.335206402673090e+02, 3.830552423068730e-01, -1.562499946797940e-03, 5.504117660036120e-06, 0.000000000000000e+00 };

        private List<double> mh_B = new List<double> { 1.116060572234980e-01, -4.882912688727710e-04, 2.962435380650190e-06, -1.188516993623560e-08, 0.000000000000000e+00 };

        private List<double> mh_C = new List<double> { -2.144637477233700e+03, 2.525159090318520e+00, 3.021522206030370e-02, -1.477591504881160e-04, 0.000000000000000e+00 };

        private bool mh_extended = false;

        /// <summary>
        /// Computes p = R·T/(v − mh_b) + Σ(mh_A[i] + mh_B[i]·T + mh_C[i]·e)/(v − mh_b)^(i+2) for i
        /// = 0..3, with e = exp(−mh_K·T/Tcr); T and v are ref parameters but are only read.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double err;
            double exp_fac = exp(-mh_K * T / Tcr);

            double vmb1 = v - mh_b;
            p = R * T / vmb1;

            double Sum;
            double vmb1_inv_n;

            // The running power starts at v − mh_b and is multiplied before each use, so the
            // divisors run from (v − mh_b)^2 to (v − mh_b)^5; with v − mh_b = 0.01 they are 1e-4,
            // 1e-6, 1e-8 and 1e-10.
            vmb1_inv_n = vmb1;
            for (int i = 0; i < 4; i++)
            {
                vmb1_inv_n *= vmb1;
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
        /// Enthalpy is ideal-gas enthalpy (the integral of the mh_cp heat-capacity form), plus the
        /// integral of T·∂p/∂T − p of p_Tv's series from infinite volume down to v, plus p·v − R·T.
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

            // b_vi = (i + 1)·(v − mh_b)^(i+1): for i = 0 it is v − mh_b, for i = 1 it is 2·(v −
            // mh_b)^2. This is the divisor left after integrating 1/(v − mh_b)^(i+2) over v.
            for (int i = 0; i < 4; i++)
            {
                b_vi = (i - 1 + mh_offset) * vmb1_inv_n;
                vmb1_inv_n = vmb1 * vmb1_inv_n;

                // mh_B is absent here because a term linear in T cancels in T·∂p/∂T − p.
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

            // Forming T·∂p/∂T − p for mh_C[i]·exp(−mh_K·T/Tcr) leaves the factor
            // exp(−mh_K·T/Tcr)·(1 + mh_K·T/Tcr), which is applied once to the whole mh_C sum.
            h_sum_2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * h_sum_2;

            // ideal part has danger of 'catastrophic cancelation'
            double h_sum_1 = 0;
            double TT = T;
            for (int i = 0; i < 5; i++) { h_sum_1 += mh_cp[i] * TT / (1 + i); TT *= T; }
            h_sum_1 += mh_cp[5] * log(T);
            TT = T;
            for (int i = 6; i < 9; i++) { h_sum_1 += mh_cp[i] / ((5 - i) * TT); TT *= T; }

            // The ideal-gas integral already contains R·T, so adding p·v − R·T swaps that for the
            // real p·v; this is why p_Tv must run before this point.
            pcp_sum = p * v - R * T;

            h = (h_sum + h_sum_2 + h_sum_1 + pcp_sum + mh_href);
            return true;
        }

        /// <summary>
        /// Entropy is the cp/T integral, plus the integral of ∂p/∂T of p_Tv's series, plus R·ln((v
        /// − mh_b)/T) and mh_sref; a false result from p_Tv gives NaN.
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
            s_sum_2 = mh_K * exp(-mh_K * T / Tcr) / Tcr * s_sum_2;

            // ideal part has danger of catastrophic cancelation
            s_sum_1 = mh_cp[0] * log(T); TT = T;
            for (int i = 1; i < 5; i++) { s_sum_1 += (mh_cp[i] * TT / i); TT *= T; }
            TT = T;
            for (int i = 5; i < 9; i++) { s_sum_1 += mh_cp[i] / ((4 - i) * TT); TT *= T; }

            // v must exceed mh_b, because at v = mh_b the log is −∞ and below it the log is NaN.
            s = (s_sum + s_sum_2 + s_sum_1 + R * log(vmb1 / T) + mh_sref);
            return true;
        }


        private List<double> mh_cp = new List<double> { 6.147187407018570e+02, 1.023712467781460e+00, -1.488107567949190e-03,
            6.347146714096850e-06, -5.965750290175050e-09, 2.514281806309710e+04, -2.029928577406160e+07,
            1.833583557299030e+09, 0.000000000000000e+00 };

        #endregion

        #region Boundary_Functions

        // Boundary liquid pressure vs temperature function
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1.001533386557650e+06, 1.465127800372100e+06,
            5.817258059310950e+05, 1.178655046478390e+05, 9.266132978258090e+03, 5.120021135883620e+02, 4.186017148855080e+02,
            1.108239120279080e+02, 2.701837808867660e+01, 7.554347306909100e+00, -4.853391092486490e-01, -1.475357501391690e+00,
            -9.002914551114530e-01, -5.845975773042910e-01, -4.212777707321430e-01, -2.670118494952070e-01, -1.680248182756960e-01,
            -1.284693438611160e-01, -9.861903431414640e-02, -5.575016382785410e-02, -1.032201880343680e-02, 2.305310596632580e-02,
            3.752788462190970e-02, 3.469942414870850e-02, 2.167567363984440e-02, 8.142130608325300e-03};

        // Boundary vapor pressure vs temperature function
        private List<double> bnd_p_T_D_coeffs = new List<double> { 944355.398216221, 1406119.74594226, 583720.067966913,
            127891.70103179, 12603.1532073301, 1504.70188832497, 921.560448430208, 339.697850845893, 132.567641461117,
            63.237741221344, 28.6617698765041, 13.2060493092089, 6.62450347492529, 3.49733926051968, 1.80909409030148,
            0.912506039609902, 0.480048868375728, 0.265451993835876, 0.143810227667807, 0.0756014609480352, 0.0409016086635547,
            0.0230545631123098, 0.0125714021805499, 0.00695362587724621, 0.00357378933829508, 0.00193536462240151
        };

        /// <summary>
        /// Passes a literal offset and range, not Tmin, to evaluate_cheb_1d together with the B
        /// coefficients, and returns its flag; changing Tmin therefore does not move this curve.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool err;
            double offset = 193.14999999999998;
            double range = 77.5;
            err = evaluate_cheb_1d(offset, range, ref bnd_p_T_B_coeffs, ref T, out _out);
            return err;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool err;
            double offset = 193.14999999999998;
            double range = 77.5;
            err = evaluate_cheb_1d(offset, range, ref bnd_p_T_D_coeffs, ref T, out _out);
            return err;
        }


        /// <summary>
        /// Searches for the T at which bnd_p_T_B(T) equals p_sat, starting at 0.5·(Tmin + Tcr) ≈
        /// 270.86. It returns true with the updated T, or false with NaN once iter_max_default
        /// passes are used; p_sat is only read.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_out = 0.5 * (Tmin + Tcr);
            
            double p_sat_out;
            double dpsat_dT;
            double T_out_tmp;

            int i; double f;
            for (i =0; i < iter_max_default; i++)
            {

                bnd_p_T_B(T_out, out p_sat_out);
                T_out_tmp = T_out + dT_step;
                bnd_p_T_B(T_out_tmp, out dpsat_dT);
                dpsat_dT = (dpsat_dT - p_sat_out) / dT_step;

                // Worked step: with residual p_sat_out − p_sat = 1000 and slope 20000, a full step
                // moves T by 0.05, while f = 0.25 moves it by 0.0125.
                if (i > nstab_default)
                    f = 1.0;
                else
                    f = stab_default;
                T_out_tmp = T_out - f * (p_sat_out - p_sat) / dpsat_dT;

                // converged ?
                if (rel_diff(ref T_out, ref T_out_tmp) < rel_diff_limit && rel_diff(ref p_sat_out, ref p_sat) < rel_diff_limit)
                {
                    // Both tests must hold: the change in T made by this step, and the mismatch
                    // between the target and p_sat_out taken at the T before the step. The T
                    // returned is the one after the step.
                    T = T_out_tmp;
                    return true;
                }
                T_out = T_out_tmp;
            }
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Runs the T_B_p scheme on curve D with the same start, step width, damping and limits.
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

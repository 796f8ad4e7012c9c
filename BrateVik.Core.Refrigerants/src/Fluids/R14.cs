/*
 * Supplies R14 property routines to the shared Refrigerant base: pressure, enthalpy and entropy
 * from temperature and specific volume, plus a saturation boundary pressure from temperature and
 * its inverse. p_Tv is the core equation of state. h_Tv and s_Tv call it first, then add residual
 * sums built from the mh_A, mh_B and mh_C lists and ideal-gas sums from mh_cp. bnd_p_T_B and
 * bnd_p_T_D evaluate stored 26-term coefficient series over temperature, and T_B_p and T_D_p
 * invert them by damped Newton iteration with a finite-difference slope. All numbers live in the
 * Init region; the lists are instance fields, but no code in this file writes to them.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute's Fluid string matches the Fluid property below, tagging this class as the R14
    /// implementation.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R14")]
    public class R14 : Refrigerant
    {
        public R14() : base() { }

        #region Props

        public override string Fluid { get => "R14"; }
        /// <summary>
        /// Each get_const_ property returns the matching public constant from the Init region, so
        /// code holding only a Refrigerant reference can read R14's limits.
        /// </summary>
        public override double get_const_pcr { get => R14.pcr; }
        public override double get_const_Tcr { get => R14.Tcr; }
        public override double get_const_vcr { get => R14.vcr; }
        public override double get_const_R { get => R14.R; }
        public override double get_const_pmin { get => R14.pmin; }
        public override double get_const_pmax { get => R14.pmax; }
        public override double get_const_Tmin { get => R14.Tmin; }
        public override double get_const_Tmax { get => R14.Tmax; }
        public override double get_const_vmax { get => R14.vmax; }

        #endregion Props

        #region Functions

        /// <summary>
        /// Computes p = R*T/Z plus four terms (A[i] + B[i]*T + C[i]*exp(-K*T/Tcr)) / Z^(i+2) for i
        /// = 0..3, where Z = v - mh_b. T and v are passed by ref but not written, and this body
        /// always returns true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_term = exp(-1.0 * mh_K * T / R14.Tcr);
            double Z = v - mh_b;
            p = (R * T) / Z;
            // rm_v starts at Z and is multiplied by Z before each use, so the loop divides by Z^2,
            // Z^3, Z^4 and Z^5 in turn.
            double rm_v = Z;
            int mh_tab_n_max = 4;
            for (int i = 0; i < mh_tab_n_max; i++)
            {
                rm_v = rm_v * Z;
                p = p + ((((mh_A[i] + (mh_B[i] * T)) + (mh_C[i] * exp_term))) / rm_v);
            }
            // With mh_alpha, mh_cdot and mh_href all 0.0 this argument is 0. Because mh_extended
            // is false the block is skipped, so only indices 0..3 of the coefficient lists reach
            // p.
            double exp_arg_33 = (mh_alpha + mh_cdot * (v - mh_href)) * (v - mh_href);
            if (mh_extended && exp_arg_33 < 50.0)
            {
                double exp_term_33 = exp(exp_arg_33);
                p = p + ((mh_A[4] + (mh_B[4] * T) + (mh_C[4] * exp_term)) / (exp_term_33 * (1.0 + (mh_alpha + 2.0 * mh_cdot * (v - mh_href)) * (v - mh_href))));
            }
            return true;
        }

        /// <summary>
        /// Builds h from three parts: residual sums over the same powers of Z as p_Tv, an ideal-gas
        /// polynomial in T, and p*v - R*T. If p_Tv returns false, h is NaN and false is returned.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            // compute temperature-dependent functions offsets for pressure
            double p;
            if (!p_Tv(ref T, ref v, out p))
            { h = double.NaN; return false; }
            double Z = v - mh_b;
            double Z_sum_A = 0.0;
            double Z_sum_C = 0.0;
            double rm_Z = Z;
            double Z_tmp;
            for (int i = 0; i <= 3; i++)
            {
                // With mh_offset = 2, Z_tmp is (i+1)*Z^(i+1), giving Z, 2*Z^2, 3*Z^3 and 4*Z^4 for
                // i = 0..3, one power lower than the Z^(i+2) denominators in p_Tv.
                Z_tmp = (i - 1 + mh_offset) * rm_Z;
                rm_Z = Z * rm_Z;
                Z_sum_A = Z_sum_A + mh_A[i] / Z_tmp;
                Z_sum_C = Z_sum_C + mh_C[i] / Z_tmp;
            }
            // include extended truncation terms
            double exp_arg_33 = (mh_alpha + mh_cdot * (v - mh_href)) * (v - mh_href);
            if (mh_extended && exp_arg_33 < 40.0)
            {
                double exp_term_33 = exp(-1.0 * exp_arg_33);
                Z_sum_A = Z_sum_A + mh_A[4] * ((-1.0 / (mh_alpha + 2.0 * mh_cdot * (v - mh_href))) * (exp_term_33 - (mh_alpha + 2.0 * mh_cdot * (v - mh_href)) * (1.0 + (mh_alpha + mh_cdot * (v - mh_href)) * exp_term_33)));
                Z_sum_C = Z_sum_C + mh_C[4] * ((-1.0 / (mh_alpha + 2.0 * mh_cdot * (v - mh_href))) * (exp_term_33 - (mh_alpha + 2.0 * mh_cdot * (v - mh_href)) * (1.0 + (mh_alpha + mh_cdot * (v - mh_href)) * exp_term_33)));
            }
            // The C sum is scaled by exp(-K*T/Tcr)*(1 + K*T/Tcr). At T = Tcr this factor is
            // exp(-K)*(1 + K), about 0.037 with mh_K near 5.11.
            Z_sum_C = exp(-1.0 * mh_K * T / R14.Tcr) * (1.0 + (mh_K * T) / R14.Tcr) * Z_sum_C;
            // compute idea gas contribution to specific enthalpy
            double sum_cp = 0.0;
            double rm_T = T;
            int idx;
            // Adds mh_cp[k]*T^(k+1)/(k+1) for k = 0..4, for example mh_cp[1]*T^2/2. mh_cp[5] then
            // enters as mh_cp[5]*ln T.
            for (idx = 0; idx < 5; idx++)
            {
                sum_cp = sum_cp + (mh_cp[idx] * rm_T / (1.0 + idx));
                rm_T = rm_T * T;
            }
            sum_cp = sum_cp + mh_cp[5] * log(T);
            rm_T = T;
            // For idx = 6..8 the divisor (5 - idx)*T^(idx-5) is -T, -2*T^2 and -3*T^3. Together
            // with the terms above, this is the temperature antiderivative of mh_cp[0] + ... +
            // mh_cp[4]*T^4 + mh_cp[5]/T + ... + mh_cp[8]/T^4.
            for (idx = 6; idx < 9; idx++)
            {
                sum_cp = sum_cp + (mh_cp[idx] / ((5 - idx) * rm_T));
                rm_T = rm_T * T;
            }
            double h_ig = 0.0 + sum_cp;
            // This term uses the pressure from p_Tv, which is why h_Tv must call p_Tv before
            // anything else.
            double change_of_sp_h = p * v - R * T;
            h = Z_sum_A + Z_sum_C + h_ig + change_of_sp_h + 0.0;
            return true;
        }

        /// <summary>
        /// Follows the same structure as h_Tv, but the residual sums use mh_B and mh_C, and the
        /// ideal-gas part integrates the same heat-capacity form divided by T. mh_sref is added as
        /// a fixed offset.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            // compute temperature-dependent functions offsets for pressure
            double p;
            if (!p_Tv(ref T, ref v, out p))
            { s = double.NaN; return false; }
            double Z = v - mh_b;
            double Z_sum_B = 0.0;
            double Z_sum_C = 0.0;
            double rm_Z = Z;
            double Z_tmp;
            for (int i = 0; i <= 3; i++)
            {
                // The divisors match those in h_Tv: Z, 2*Z^2, 3*Z^3 and 4*Z^4 for i = 0..3.
                Z_tmp = (i - 1 + mh_offset) * rm_Z;
                rm_Z = Z * rm_Z;
                Z_sum_B = Z_sum_B + mh_B[i] / Z_tmp;
                Z_sum_C = Z_sum_C + mh_C[i] / Z_tmp;
            }
            // include extended truncation terms
            double exp_arg_33 = (mh_alpha + mh_cdot * (v - mh_href)) * (v - mh_href);
            if (mh_extended && exp_arg_33 < 40.0)
            {
                double exp_term_33 = exp(-1.0 * exp_arg_33);
                Z_sum_B = Z_sum_B + mh_A[4] * ((-1.0 / (mh_alpha + 2.0 * mh_cdot * (v - mh_href))) * (exp_term_33 - (mh_alpha + 2.0 * mh_cdot * (v - mh_href)) * (1.0 + (mh_alpha + mh_cdot * (v - mh_href)) * exp_term_33)));
                Z_sum_C = Z_sum_C + mh_C[4] * ((-1.0 / (mh_alpha + 2.0 * mh_cdot * (v - mh_href))) * (exp_term_33 - (mh_alpha + 2.0 * mh_cdot * (v - mh_href)) * (1.0 + (mh_alpha + mh_cdot * (v - mh_href)) * exp_term_33)));
            }
            // The B sum is negated, while the C sum is scaled by K*exp(-K*T/Tcr)/Tcr instead of
            // the factor that h_Tv uses.
            Z_sum_B = -Z_sum_B;
            Z_sum_C = mh_K * exp(-1.0 * mh_K * T / R14.Tcr) / R14.Tcr * Z_sum_C;
            // compute ideal gas contribution to specific entropy
            double sum_cp = 0.0;
            double rm_T = T;
            // The ideal-gas entropy starts with mh_cp[0]*ln T, then adds mh_cp[k]*T^k/k for k =
            // 1..4. Because rm_T starts at T, k = 1 contributes mh_cp[1]*T.
            sum_cp = sum_cp + mh_cp[0] * log(T);
            for (int idx = 1; idx < 5; idx++)
            {
                sum_cp = sum_cp + (mh_cp[idx] * rm_T / idx);
                rm_T = rm_T * T;
            }
            rm_T = T;
            // For idx = 5..8 the divisor (4 - idx)*T^(idx-4) is -T, -2*T^2, -3*T^3 and -4*T^4,
            // which is the antiderivative of mh_cp[idx]/T^(idx-3).
            for (int idx = 5; idx < 9; idx++)
            {
                sum_cp = sum_cp + (mh_cp[idx] / ((4 - idx) * rm_T));
                rm_T = rm_T * T;
            }
            double change_of_s = R * log(Z / T);
            s = Z_sum_B + Z_sum_C + sum_cp + change_of_s + mh_sref;
            return true;
        }

        /// <summary>
        /// Evaluates the 26-entry bnd_p_T_B_coeffs at T through the base evaluator, passing Tmin
        /// and 45.0 as its two interval arguments, and returns the evaluator's bool unchanged.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(R14.Tmin, 45.0, ref bnd_p_T_B_coeffs, ref T, out _out);
            return success;
        }

        /// <summary>
        /// Does the same with bnd_p_T_D_coeffs. Those agree with the B list in their leading digits
        /// and differ only deep in the mantissas, so the two curves nearly coincide.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(R14.Tmin, 45.0, ref bnd_p_T_D_coeffs, ref T, out _out);
            return success;
        }

        /// <summary>
        /// Finds the T whose bnd_p_T_B value equals p_sat by Newton steps. It starts midway between
        /// Tmin and Tcr, at 0.5*(133.15 + 227.51) = 180.33.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_guess = 0.5 * (R14.Tmin + R14.Tcr);
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_B(T_guess, out double v_guess_tmp);
                // The slope comes from a forward difference over dT_step, so each iteration costs
                // two boundary evaluations. v_guess_tmp holds the boundary value at T_guess.
                double T_guess2 = T_guess + R14.dT_step;
                bnd_p_T_B(T_guess2, out double v_guess_2_tmp);
                double der_p_T = (v_guess_2_tmp - v_guess_tmp) / R14.dT_step;
                double eta_stab;
                // Iterations 0 through 5 take 0.25 of a full Newton step. Since nstab_default = 5,
                // iter > 5 first holds at iter 6, and full steps follow.
                if (iter > nstab_default)
                    eta_stab = 1.0;
                else
                    eta_stab = stab_default;
                T_guess2 = T_guess - eta_stab * (v_guess_tmp - p_sat) / der_p_T;
                // The loop stops only when rel_diff of T before and after the step and rel_diff of
                // the boundary value against p_sat are both below 1e-9. It returns the newly
                // stepped T.
                if (rel_diff(ref T_guess, ref T_guess2) < rel_diff_limit && rel_diff(ref v_guess_tmp, ref p_sat) < rel_diff_limit)
                { T = T_guess2; return true; }
                T_guess = T_guess2;
            }
            // After 100 iterations without meeting both tests, T is set to NaN and false is
            // returned.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Mirrors T_B_p on the bnd_p_T_D curve, with the same start point, damping and tolerances.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_guess = 0.5 * (R14.Tmin + R14.Tcr);
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_D(T_guess, out double v_guess_tmp);
                double T_guess2 = T_guess + R14.dT_step;
                bnd_p_T_D(T_guess2, out double v_guess_2_tmp);
                double der_p_T = (v_guess_2_tmp - v_guess_tmp) / R14.dT_step;
                double eta_stab;
                if (iter > nstab_default)
                    eta_stab = 1.0;
                else
                    eta_stab = stab_default;
                T_guess2 = T_guess - eta_stab * (v_guess_tmp - p_sat) / der_p_T;
                if (rel_diff(ref T_guess, ref T_guess2) < rel_diff_limit && rel_diff(ref v_guess_tmp, ref p_sat) < rel_diff_limit)
                { T = T_guess2; return true; }
                T_guess = T_guess2;
            }
            T = double.NaN;
            return false;
        }
        #endregion Functions

        #region Init

        // constants associated with specific mathematical expressions
        public const double pcr = 3750000.000000;
        /// <summary>
        /// Tcr scales the exponential in all three property methods, and together with Tmin it sets
        /// the Newton starting temperature.
        /// </summary>
        public const double Tcr = 227.510000;
        public const double vcr = 0.0015982100012339703;
        public const double R = 94.47176284513124;
        public const double pmin = 40085.364884795825;
        public const double pmax = 3305310.709951371;
        /// <summary>
        /// Tmin also serves as the first interval argument of both boundary series.
        /// </summary>
        public const double Tmin = 133.14999999999998;
        public const double Tmax = 523.150000;
        public const double vmin = 0.0005968793859658973;
        public const double vmax = 0.9990719465512814;
        /// <summary>
        /// rel_diff_limit is the convergence tolerance of both temperature inversions.
        /// </summary>
        private const double rel_diff_limit = 1.0e-9, eps_limit = 5.0E-324;
        /// <summary>
        /// iter_max_default caps each Newton loop at 100 iterations. nstab_default sets how many
        /// early iterations use stab_default.
        /// </summary>
        private const int iter_max_default = 100, nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000, nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        // constants for perturbations
        private const double delta_default = 1.22E-5;
        // constants for finite difference approximations
        private const double dT_step = 0.0027756219999999997;
        private const double dv_step = 1.9498162015054438E-08;
        // constants associated with specific mathematical expressions
        private const int mh_offset = 2;
        /// <summary>
        /// mh_b is subtracted from v to form Z in every property method, so every division by a
        /// power of Z fails at v = mh_b.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// mh_K sets the decay exp(-mh_K*T/Tcr) applied to the mh_C terms.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        /// <summary>
        /// mh_alpha, mh_cdot and mh_href feed only the extended branches, which mh_extended = false
        /// turns off.
        /// </summary>
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// mh_sref is added to every entropy from s_Tv, so changing it shifts all s values by the
        /// same amount.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;
        // function-specific constants
        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.00000550411766003612, 0.0 };
        /// <summary>
        /// Entry i = 0..3 of mh_A, mh_B and mh_C pairs with the Z^(i+2) term of p_Tv. The fifth
        /// entry, 0.0 here, is read only by the extended branches.
        /// </summary>
        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, -0.0000000118851699362356, 0.0 };
        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 };
        /// <summary>
        /// With this flag false, the extended blocks in p_Tv, h_Tv and s_Tv never run.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Nine ideal-gas coefficients: indices 0..4 go with T^0..T^4 and indices 5..8 with
        /// T^-1..T^-4 in the heat-capacity form that h_Tv and s_Tv integrate.
        /// </summary>
        private List<double> mh_cp = new List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -0.00000000596575029017505, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0 };
        /// <summary>
        /// The series for bnd_p_T_B, read in order by the base evaluator. Its entries shrink from
        /// about 1.15e6 to about 2.3e-3.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>() { 1153577.630894630000, 1549260.191940160000, 511990.285749883000, 81634.555018129200, 6363.89242499807, 1420.763691665980, 632.289632934836, 233.904906307252, 103.282477332999, 47.877083275984500, 22.757786643701300, 11.240924715529700, 5.692487909512850, 2.946043179751760, 1.553353156570550, 0.831843468765014, 0.451438069940325, 0.247883433907945, 0.137397932731857, 0.076900299042772, 0.043196593301183600, 0.024540730437826100, 0.013718077913392100, 0.007885174447362470, 0.004012671644444930, 0.002326649134238760 };
        private List<double> bnd_p_T_D_coeffs = new List<double>() { 1153577.63089463000, 1549260.19194015000, 511990.285749892000, 81634.5550181439000, 6363.89242499095000, 1420.76369166245000, 632.289632945981000, 233.904906299833000, 103.282477339094000, 47.8770832840112000, 22.7577866359854000, 11.2409247090700000, 5.69248791599088000, 2.94604316985845000, 1.55335317375622000, 0.831843444758693000, 0.451438091348701000, 0.247883407450898000, 0.137397949810946000, 0.0769002841034873000, 0.0431966054060347000, 0.0245407193067214000, 0.0137180770121329000, 0.00788517099205469000, 0.00401268266590847000, 0.00232664416184120000 };
        #endregion Init
    }
}

/*
 * Gives the Refrigerant base its R141b equation of state and saturation boundary. p_Tv turns
 * temperature and specific volume into pressure. h_Tv and s_Tv reuse that pressure and the same
 * mh_A, mh_B and mh_C lists for residual sums, then add ideal-gas sums from mh_cp. bnd_p_T_B and
 * bnd_p_T_D evaluate 26-term coefficient series in temperature, and T_B_p and T_D_p recover
 * temperature from a given pressure by damped Newton iteration. Every number comes from the
 * constants and lists in the Init region, which nothing in this file modifies.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute's Fluid value equals the Fluid property, marking this class as the R141b
    /// implementation.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R141b")]
    public class R141b : Refrigerant
    {
        public R141b() : base() { }

        #region Props

        public override string Fluid { get => "R141b"; }
        /// <summary>
        /// The get_const_ properties forward the public constants below, so R141b's limits can be
        /// read through a Refrigerant reference.
        /// </summary>
        public override double get_const_pcr { get => R141b.pcr; }
        public override double get_const_Tcr { get => R141b.Tcr; }
        public override double get_const_vcr { get => R141b.vcr; }
        public override double get_const_R { get => R141b.R; }
        public override double get_const_pmin { get => R141b.pmin; }
        public override double get_const_pmax { get => R141b.pmax; }
        public override double get_const_Tmin { get => R141b.Tmin; }
        public override double get_const_Tmax { get => R141b.Tmax; }
        public override double get_const_vmax { get => R141b.vmax; }

        #endregion Props

        #region Functions

        /// <summary>
        /// Returns p = R*T/Z plus (A[i] + B[i]*T + C[i]*exp(-K*T/Tcr)) / Z^(i+2) for i = 0..3, with
        /// Z = v - mh_b. The ref parameters are only read, and the result is always true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_term = exp(-1.0 * mh_K * T / R141b.Tcr);
            double Z = v - mh_b;
            p = (R * T) / Z;
            // rm_v is multiplied by Z before each use, so the four terms are divided by Z^2
            // through Z^5.
            double rm_v = Z;
            int mh_tab_n_max = 4;
            for (int i = 0; i < mh_tab_n_max; i++)
            {
                rm_v = rm_v * Z;
                p = p + ((((mh_A[i] + (mh_B[i] * T)) + (mh_C[i] * exp_term))) / rm_v);
            }
            // Since mh_alpha, mh_cdot and mh_href are 0.0, this argument is 0. mh_extended is
            // false, so the block is skipped and the fifth list entries are never used.
            double exp_arg_33 = (mh_alpha + mh_cdot * (v - mh_href)) * (v - mh_href);
            if (mh_extended && exp_arg_33 < 50.0)
            {
                double exp_term_33 = exp(exp_arg_33);
                p = p + ((mh_A[4] + (mh_B[4] * T) + (mh_C[4] * exp_term)) / (exp_term_33 * (1.0 + (mh_alpha + 2.0 * mh_cdot * (v - mh_href)) * (v - mh_href))));
            }
            return true;
        }

        /// <summary>
        /// Combines residual sums over powers of Z, an ideal-gas polynomial in T, and p*v - R*T,
        /// which needs the pressure from p_Tv. A false result from p_Tv gives NaN and false.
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
                // With mh_offset = 2, Z_tmp equals (i+1)*Z^(i+1): Z, 2*Z^2, 3*Z^3 and 4*Z^4 for i
                // = 0..3.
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
            // The C sum is multiplied by exp(-K*T/Tcr)*(1 + K*T/Tcr). At T = Tcr, with mh_K near
            // 5.11, that is about 0.037.
            Z_sum_C = exp(-1.0 * mh_K * T / R141b.Tcr) * (1.0 + (mh_K * T) / R141b.Tcr) * Z_sum_C;
            // compute idea gas contribution to specific enthalpy
            double sum_cp = 0.0;
            double rm_T = T;
            int idx;
            // Adds mh_cp[k]*T^(k+1)/(k+1) for k = 0..4, for example mh_cp[0]*T, then mh_cp[5]*ln
            // T.
            for (idx = 0; idx < 5; idx++)
            {
                sum_cp = sum_cp + (mh_cp[idx] * rm_T / (1.0 + idx));
                rm_T = rm_T * T;
            }
            sum_cp = sum_cp + mh_cp[5] * log(T);
            rm_T = T;
            // For idx = 6..8, (5 - idx)*T^(idx-5) is -T, -2*T^2 and -3*T^3. The whole sum is the
            // T-antiderivative of mh_cp[0] + ... + mh_cp[4]*T^4 + mh_cp[5]/T + ... + mh_cp[8]/T^4.
            for (idx = 6; idx < 9; idx++)
            {
                sum_cp = sum_cp + (mh_cp[idx] / ((5 - idx) * rm_T));
                rm_T = rm_T * T;
            }
            double h_ig = 0.0 + sum_cp;
            // This is the only place h_Tv uses p, and the reason p_Tv has to run first.
            double change_of_sp_h = p * v - R * T;
            h = Z_sum_A + Z_sum_C + h_ig + change_of_sp_h + 0.0;
            return true;
        }

        /// <summary>
        /// Mirrors h_Tv, but with mh_B in place of mh_A, a different scaling of the C sum, the
        /// heat-capacity form divided by T for the ideal-gas part, and the constant mh_sref added
        /// at the end.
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
                // Same divisors as h_Tv: (i+1)*Z^(i+1) for i = 0..3.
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
            // The B sum changes sign, and the C sum is multiplied by K*exp(-K*T/Tcr)/Tcr.
            Z_sum_B = -Z_sum_B;
            Z_sum_C = mh_K * exp(-1.0 * mh_K * T / R141b.Tcr) / R141b.Tcr * Z_sum_C;
            // compute ideal gas contribution to specific entropy
            double sum_cp = 0.0;
            double rm_T = T;
            // Entropy ideal-gas part: mh_cp[0]*ln T, then mh_cp[k]*T^k/k for k = 1..4, because
            // rm_T starts at T.
            sum_cp = sum_cp + mh_cp[0] * log(T);
            for (int idx = 1; idx < 5; idx++)
            {
                sum_cp = sum_cp + (mh_cp[idx] * rm_T / idx);
                rm_T = rm_T * T;
            }
            rm_T = T;
            // For idx = 5..8 the divisors are -T, -2*T^2, -3*T^3 and -4*T^4, the antiderivatives
            // of mh_cp[idx]/T^(idx-3).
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
        /// Evaluates the 26 bnd_p_T_B_coeffs at T with the base evaluator, whose two interval
        /// arguments are 213.15 and 127.5 here, and returns its bool.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(213.14999999999998, 127.50000000000000, ref bnd_p_T_B_coeffs, ref T, out _out);
            return success;
        }

        /// <summary>
        /// Same call on bnd_p_T_D_coeffs, which match the B list to many digits and differ only
        /// near the end of each value.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(213.14999999999998, 127.50000000000000, ref bnd_p_T_D_coeffs, ref T, out _out);
            return success;
        }

        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat for T by Newton iteration. It starts at 0.5*(183.15 + 477.5)
        /// = 330.325.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_guess = 0.5 * (R141b.Tmin + R141b.Tcr);
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_B(T_guess, out double v_guess_tmp);
                // Forward difference over dT_step for the slope; v_guess_tmp holds the boundary
                // value at T_guess.
                double T_guess2 = T_guess + R141b.dT_step;
                bnd_p_T_B(T_guess2, out double v_guess_2_tmp);
                double der_p_T = (v_guess_2_tmp - v_guess_tmp) / R141b.dT_step;
                double eta_stab;
                // The first six iterations (iter 0..5) use stab_default = 0.25 to shorten the
                // step. From iter 6 on, full steps are taken.
                if (iter > nstab_default)
                    eta_stab = 1.0;
                else
                    eta_stab = stab_default;
                T_guess2 = T_guess - eta_stab * (v_guess_tmp - p_sat) / der_p_T;
                // Converged only when both rel_diff values, the T step and the pressure mismatch
                // against p_sat, are below 1e-9. The stepped T_guess2 is returned.
                if (rel_diff(ref T_guess, ref T_guess2) < rel_diff_limit && rel_diff(ref v_guess_tmp, ref p_sat) < rel_diff_limit)
                { T = T_guess2; return true; }
                T_guess = T_guess2;
            }
            // If 100 iterations pass without convergence, T is NaN and the result is false.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Same procedure as T_B_p, applied to the bnd_p_T_D curve.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_guess = 0.5 * (R141b.Tmin + R141b.Tcr);
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_D(T_guess, out double v_guess_tmp);
                double T_guess2 = T_guess + R141b.dT_step;
                bnd_p_T_D(T_guess2, out double v_guess_2_tmp);
                double der_p_T = (v_guess_2_tmp - v_guess_tmp) / R141b.dT_step;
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
        public const double pcr = 4212000.000000;
        /// <summary>
        /// Tcr appears in the exponential of every property method and, with Tmin, in the Newton
        /// starting temperature.
        /// </summary>
        public const double Tcr = 477.500000;
        public const double vcr = 0.0021807422748543566;
        public const double R = 71.094372499885;
        public const double pmin = 708.2549532094816;
        public const double pmax = 3667288.190094136;
        /// <summary>
        /// In this file Tmin is used only for the Newton start and for get_const_Tmin.
        /// </summary>
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 483.150000;
        public const double vmin = 0.0006910356667764345;
        public const double vmax = 48.495870440642655;
        /// <summary>
        /// rel_diff_limit is the tolerance both temperature inversions test against.
        /// </summary>
        private const double rel_diff_limit = 1.0e-9, eps_limit = 5.0E-324;
        /// <summary>
        /// Each Newton loop runs at most iter_max_default = 100 times, and damping applies while
        /// iter &lt;= nstab_default.
        /// </summary>
        private const int iter_max_default = 100, nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000, nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        // constants for perturbations
        private const double delta_default = 1.22E-5;
        // constants for finite difference approximations
        private const double dT_step = 0.00582550000000000 * 1.0;
        private const double dv_step = 2.6605055753223152E-08;
        // constants associated with specific mathematical expressions
        private const int mh_offset = 2;
        /// <summary>
        /// Z = v - mh_b in every property method, so all the Z-power divisions break down at v =
        /// mh_b.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// mh_K controls the factor exp(-mh_K*T/Tcr) on the mh_C terms.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        /// <summary>
        /// mh_alpha, mh_cdot and mh_href only reach the extended branches, which are off because
        /// mh_extended is false.
        /// </summary>
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Constant offset added to every s_Tv result; changing it shifts all entropies equally.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;
        // function-specific constants
        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.00000550411766003612, 0.0 };
        /// <summary>
        /// Entries 0..3 of mh_A, mh_B and mh_C match the Z^2..Z^5 terms of p_Tv. The trailing 0.0
        /// is read only in the extended branches.
        /// </summary>
        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, -0.0000000118851699362356, 0.0 };
        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 };
        /// <summary>
        /// False here, so the extended blocks in all three property methods are skipped.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Nine coefficients: 0..4 for T^0..T^4 and 5..8 for T^-1..T^-4, in the heat-capacity form
        /// that h_Tv and s_Tv integrate.
        /// </summary>
        private List<double> mh_cp = new List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -0.00000000596575029017505, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0 };
        /// <summary>
        /// Series for bnd_p_T_B, consumed in order by the evaluator. Its values fall from about
        /// 1.05e6 to about 9.8e-3.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>() { 1049118.513707860000, 1637704.825510510000, 763442.104921126000, 193714.906297767000, 19496.4132404885000, 1002.863958565650000, 1618.669299596410000, 703.995901163705000, 241.771408861352000, 123.291345635488000, 59.5326051886157000, 28.6650482079386000, 14.9530415497193000, 7.91089186031756000, 4.274133098332790, 2.364147120140250, 1.326815383240430, 0.755469074966159, 0.4350235245787430000, 0.2533806621082050, 0.1481403241364600, 0.08779192761796280, 0.0510304789064308, 0.030643734989756200, 0.01612091067659680, 0.00977435999816397 };
        private List<double> bnd_p_T_D_coeffs = new List<double>() { 1049118.513707860000, 1637704.825510500000, 763442.104921117000, 193714.906297782000, 19496.4132404639000, 1002.863958592580000, 1618.669299579410000, 703.995901169500000, 241.771408853776000, 123.291345644274000, 59.5326051780605000, 28.6650482263174000, 14.9530415344173000, 7.91089185737775000, 4.27413309745716000, 2.36414713356236000, 1.326815356870710, 0.755469083841767, 0.4350235219058190000, 0.2533806669682750000, 0.1481403187989400000, 0.08779193119873110, 0.0510304708836277000, 0.030643742687902500, 0.01612089617355460, 0.00977436054802207 };

        #endregion Init
    }
}

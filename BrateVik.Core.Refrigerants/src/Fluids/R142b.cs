/*
 * Implements the R142b equation of state and saturation boundary for the Refrigerant base. p_Tv
 * computes pressure from temperature and specific volume. h_Tv and s_Tv first obtain that
 * pressure, then sum residual terms from mh_A, mh_B and mh_C with ideal-gas terms from mh_cp.
 * bnd_p_T_B and bnd_p_T_D evaluate 26-term coefficient series over temperature, and T_B_p and
 * T_D_p invert them with damped Newton steps using a finite-difference slope. All inputs are the
 * constants and lists of the Init region, none of which this file changes after construction.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute's Fluid string is the same as the Fluid property, identifying this class as
    /// R142b.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R142b")]
    public class R142b : Refrigerant
    {
        public R142b() : base() { }

        #region Props

        public override string Fluid { get => "R142b"; }
        /// <summary>
        /// The get_const_ overrides return the public constants below, exposing R142b's limits
        /// through the base type.
        /// </summary>
        public override double get_const_pcr { get => R142b.pcr; }
        public override double get_const_Tcr { get => R142b.Tcr; }
        public override double get_const_vcr { get => R142b.vcr; }
        public override double get_const_R { get => R142b.R; }
        public override double get_const_pmin { get => R142b.pmin; }
        public override double get_const_pmax { get => R142b.pmax; }
        public override double get_const_Tmin { get => R142b.Tmin; }
        public override double get_const_Tmax { get => R142b.Tmax; }
        public override double get_const_vmax { get => R142b.vmax; }

        #endregion Props

        #region Functions

        /// <summary>
        /// Returns R*T/Z plus (A[i] + B[i]*T + C[i]*exp(-K*T/Tcr)) / Z^(i+2) for i = 0..3, where Z
        /// = v - mh_b. T and v are not modified, and true is always returned.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_term = exp(-1.0 * mh_K * T / R142b.Tcr);
            double Z = v - mh_b;
            p = (R * T) / Z;
            // rm_v is multiplied by Z before each use, giving denominators Z^2, Z^3, Z^4 and Z^5.
            double rm_v = Z;
            int mh_tab_n_max = 4;
            for (int i = 0; i < mh_tab_n_max; i++)
            {
                rm_v = rm_v * Z;
                p = p + ((((mh_A[i] + (mh_B[i] * T)) + (mh_C[i] * exp_term))) / rm_v);
            }
            // This argument is 0 because mh_alpha, mh_cdot and mh_href are 0.0, and the block is
            // skipped because mh_extended is false.
            double exp_arg_33 = (mh_alpha + mh_cdot * (v - mh_href)) * (v - mh_href);
            if (mh_extended && exp_arg_33 < 50.0)
            {
                double exp_term_33 = exp(exp_arg_33);
                p = p + ((mh_A[4] + (mh_B[4] * T) + (mh_C[4] * exp_term)) / (exp_term_33 * (1.0 + (mh_alpha + 2.0 * mh_cdot * (v - mh_href)) * (v - mh_href))));
            }
            return true;
        }

        /// <summary>
        /// Sums residual terms over powers of Z, an ideal-gas polynomial in T, and p*v - R*T, which
        /// is why p_Tv is called first. A failed p_Tv yields NaN and false.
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
                // mh_offset = 2 makes Z_tmp = (i+1)*Z^(i+1), that is Z, 2*Z^2, 3*Z^3 and 4*Z^4.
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
            // Multiplies the C sum by exp(-K*T/Tcr)*(1 + K*T/Tcr). At T = Tcr, with mh_K near
            // 5.11, the factor is about 0.037.
            Z_sum_C = exp(-1.0 * mh_K * T / R142b.Tcr) * (1.0 + (mh_K * T) / R142b.Tcr) * Z_sum_C;
            // compute idea gas contribution to specific enthalpy
            double sum_cp = 0.0;
            double rm_T = T;
            int idx;
            // Adds mh_cp[k]*T^(k+1)/(k+1) for k = 0..4, for example mh_cp[2]*T^3/3, then
            // mh_cp[5]*ln T.
            for (idx = 0; idx < 5; idx++)
            {
                sum_cp = sum_cp + (mh_cp[idx] * rm_T / (1.0 + idx));
                rm_T = rm_T * T;
            }
            sum_cp = sum_cp + mh_cp[5] * log(T);
            rm_T = T;
            // For idx = 6..8 the divisors are -T, -2*T^2 and -3*T^3. Together these give the
            // T-antiderivative of mh_cp[0] + ... + mh_cp[4]*T^4 + mh_cp[5]/T + ... + mh_cp[8]/T^4.
            for (idx = 6; idx < 9; idx++)
            {
                sum_cp = sum_cp + (mh_cp[idx] / ((5 - idx) * rm_T));
                rm_T = rm_T * T;
            }
            double h_ig = 0.0 + sum_cp;
            // Uses p from p_Tv; without that earlier call h would have no pressure term.
            double change_of_sp_h = p * v - R * T;
            h = Z_sum_A + Z_sum_C + h_ig + change_of_sp_h + 0.0;
            return true;
        }

        /// <summary>
        /// Parallels h_Tv, using mh_B instead of mh_A, a K/Tcr scaling on the C sum, the
        /// heat-capacity form divided by T, and a final mh_sref offset.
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
                // Divisors are again (i+1)*Z^(i+1) for i = 0..3, as in h_Tv.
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
            // Negates the B sum and scales the C sum by K*exp(-K*T/Tcr)/Tcr.
            Z_sum_B = -Z_sum_B;
            Z_sum_C = mh_K * exp(-1.0 * mh_K * T / R142b.Tcr) / R142b.Tcr * Z_sum_C;
            // compute ideal gas contribution to specific entropy
            double sum_cp = 0.0;
            double rm_T = T;
            // mh_cp[0]*ln T, then mh_cp[k]*T^k/k for k = 1..4, because rm_T starts at T.
            sum_cp = sum_cp + mh_cp[0] * log(T);
            for (int idx = 1; idx < 5; idx++)
            {
                sum_cp = sum_cp + (mh_cp[idx] * rm_T / idx);
                rm_T = rm_T * T;
            }
            rm_T = T;
            // For idx = 5..8, (4 - idx)*T^(idx-4) gives -T, -2*T^2, -3*T^3 and -4*T^4, the
            // antiderivatives of mh_cp[idx]/T^(idx-3).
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
        /// Passes 203.15 and 95.0 as the two interval arguments, with the 26 bnd_p_T_B_coeffs, to
        /// the base evaluator and returns its bool.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(203.15, 94.99999999999999, ref bnd_p_T_B_coeffs, ref T, out _out);
            return success;
        }

        /// <summary>
        /// Same evaluation with bnd_p_T_D_coeffs, which match the B list except in trailing digits.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(203.15, 94.99999999999999, ref bnd_p_T_D_coeffs, ref T, out _out);
            return success;
        }

        /// <summary>
        /// Newton solve of bnd_p_T_B(T) = p_sat, starting at 0.5*(203.15 + 410.26) = 306.705.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_guess = 0.5 * (R142b.Tmin + R142b.Tcr);
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_B(T_guess, out double v_guess_tmp);
                // The slope is a forward difference over dT_step; v_guess_tmp is the boundary
                // value at T_guess.
                double T_guess2 = T_guess + R142b.dT_step;
                bnd_p_T_B(T_guess2, out double v_guess_2_tmp);
                double der_p_T = (v_guess_2_tmp - v_guess_tmp) / R142b.dT_step;
                double eta_stab;
                // Steps are cut to 0.25 for iter 0 through 5 and are full once iter exceeds
                // nstab_default = 5.
                if (iter > nstab_default)
                    eta_stab = 1.0;
                else
                    eta_stab = stab_default;
                T_guess2 = T_guess - eta_stab * (v_guess_tmp - p_sat) / der_p_T;
                // Both rel_diff checks, the T step and the mismatch against p_sat, must be under
                // 1e-9. The returned value is the new T_guess2.
                if (rel_diff(ref T_guess, ref T_guess2) < rel_diff_limit && rel_diff(ref v_guess_tmp, ref p_sat) < rel_diff_limit)
                { T = T_guess2; return true; }
                T_guess = T_guess2;
            }
            // Failure to converge in 100 iterations gives NaN and false.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Identical Newton procedure on the bnd_p_T_D curve.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_guess = 0.5 * (R142b.Tmin + R142b.Tcr);
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_D(T_guess, out double v_guess_tmp);
                double T_guess2 = T_guess + R142b.dT_step;
                bnd_p_T_D(T_guess2, out double v_guess_2_tmp);
                double der_p_T = (v_guess_2_tmp - v_guess_tmp) / R142b.dT_step;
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
        public const double pcr = 4055000.000000;
        /// <summary>
        /// Tcr scales the exponential in the property methods and sets, with Tmin, the starting
        /// guess of both inversions.
        /// </summary>
        public const double Tcr = 410.260000;
        public const double vcr = 0.002242167834065393;
        public const double R = 82.73503523507581;
        public const double pmin = 3511.1883680530777;
        public const double pmax = 3004523.1871948973;
        /// <summary>
        /// Tmin is used for the Newton start and is reported by get_const_Tmin.
        /// </summary>
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 453.150000;
        public const double vmin = 0.0007533526097450656;
        public const double vmax = 10.675415203353145;
        /// <summary>
        /// rel_diff_limit is the convergence threshold in T_B_p and T_D_p.
        /// </summary>
        private const double rel_diff_limit = 1.0e-9, eps_limit = 5.0E-324;
        /// <summary>
        /// Caps each inversion at 100 iterations; nstab_default bounds the damped phase.
        /// </summary>
        private const int iter_max_default = 100, nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000, nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        // constants for perturbations
        private const double delta_default = 1.22E-5;
        // constants for finite difference approximations
        private const double dT_step = 0.00500517200000000 * 1.0;
        private const double dv_step = 2.7354447575597793E-08;
        // constants associated with specific mathematical expressions
        private const int mh_offset = 2;
        /// <summary>
        /// Every property method forms Z = v - mh_b, so the Z-power divisions fail at v = mh_b.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// mh_K is the rate in exp(-mh_K*T/Tcr) on the mh_C terms.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        /// <summary>
        /// mh_alpha, mh_cdot and mh_href are read only in the extended branches, disabled by
        /// mh_extended.
        /// </summary>
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Fixed entropy offset; every s_Tv value moves by any change here.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;
        // function-specific constants
        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.00000550411766003612, 0.0 };
        /// <summary>
        /// Indices 0..3 of mh_A, mh_B and mh_C feed the Z^2..Z^5 terms. The 0.0 at index 4 is read
        /// only by the extended branches.
        /// </summary>
        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, -0.0000000118851699362356, 0.0 };
        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 };
        /// <summary>
        /// With this false, all three extended blocks are skipped.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Indices 0..4 go with T^0..T^4 and 5..8 with T^-1..T^-4 in the heat-capacity form
        /// integrated by h_Tv and s_Tv.
        /// </summary>
        private List<double> mh_cp = new List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -0.00000000596575029017505, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0 };
        /// <summary>
        /// Series for bnd_p_T_B, read in order by the evaluator, decreasing from about 9.1e5 to
        /// about 6.8e-5.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>() { 910128.840435768000, 1371085.292146650000, 582435.467861421000, 128646.442236453000, 10706.2864954892000, 521.879708613394000, 672.674630693478000, 221.02920665184200, 61.845664763802200, 26.659789873351700, 10.0920146470995000, 3.853802268297640, 1.612749135541570, 0.677792992302112, 0.293057248867017, 0.13015373058229100, 0.058711686533582000, 0.026937164736510700, 0.012524282089289900, 0.005891539659807160, 0.00279520049525553, 0.00133981949358421, 0.000639349321613668, 0.000310787855098303, 0.000138484913137774, 0.0000680096308667115 };
        private List<double> bnd_p_T_D_coeffs = new List<double>() { 910128.840435782000, 1371085.292146630000, 582435.467861456000, 128646.442236420000, 10706.2864955203000, 521.879708586995000, 672.674630722715000, 221.02920661962800, 61.845664794830800, 26.6597898549712000, 10.0920146649642000, 3.853802247515880, 1.61274915589842000, 0.677792988786046000, 0.29305725215938000, 0.13015372833062500, 0.058711688269587800, 0.026937162116871000, 0.0125242826045199000, 0.005891536060224540, 0.0027951991152487400, 0.00133981924691387000, 0.000639358830134309000, 0.000310778865321522000, 0.000138495525202227000, 0.000068002445873021500 };

        #endregion Init
    }
}

/*
 * Gives R442A's property routines to the Refrigerant base. p_Tv, h_Tv and s_Tv take temperature T
 * and specific volume v; p_Tv builds pressure from b = v − mh_b, and the other two reuse p_Tv's
 * result. Enthalpy and entropy come from volume integrals over the same mh_A, mh_B and mh_C lists,
 * plus terms from the mh_cp polynomial in T. Two boundary pressures are evaluated from coefficient
 * lists via evaluate_cheb_1d. T_B_p and T_D_p recover T from a given pressure by repeating damped
 * Newton steps on those boundaries.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R442A")]
    public class R442A : Refrigerant
    {
        // -- Constants --
        public const double pcr = 4747669.080104623;
        public const double Tcr = 355.5676881388123;
        public const double vcr = 0.0021163397022759952;
        public const double R = 101.68731744103377;
        public const double pmin = 17037.384118666872;
        public const double pmax = 3533766.6937114466;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 443.15;
        public const double vmin = 0.0006939291703956001;
        public const double vmax = 2.643366137764826;
        /// <summary>
        /// Stopping tolerance, compared against rel_diff of successive temperatures and of the
        /// boundary pressure versus p_sat.
        /// </summary>
        private const double rel_diff_limit = 0.000000001;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Maximum number of Newton passes before T_B_p or T_D_p gives up.
        /// </summary>
        private const int iter_max_default = 100;
        /// <summary>
        /// The stab_default damping applies while the iteration index is at most 5.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 0.0000122;
        /// <summary>
        /// Temperature increment in K for the forward-difference slope, about 0.0043 K here.
        /// </summary>
        private const double dT_step = 0.00433792579529351;
        private const double dv_step = 0.000000025819344367767142;
        private const int mh_offset = 2;
        /// <summary>
        /// Subtracted from v to form b. With v below this value, b turns negative and the entropy
        /// logarithm has no real value.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;

        public override string Fluid
        {
            get
            {
                return "R442A";
            }
        }

        public override double get_const_pcr => pcr;
        public override double get_const_Tcr => Tcr;
        public override double get_const_vcr => vcr;
        public override double get_const_R => R;
        public override double get_const_pmin => pmin;
        public override double get_const_pmax => pmax;
        public override double get_const_Tmin => Tmin;
        public override double get_const_Tmax => Tmax;
        public override double get_const_vmax => vmax;

        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            // Computed once and reused in every C term. At T = 0.5·Tcr it is exp(−2.554) ≈ 0.0778.
            double exp5_108610128493509_Tr = exp(-5.108610128493509 * T / Tcr);
            double b = v - mh_b; p = R * T / b;
            double m; double pow_b = b;
            // Adds (A_i + B_i·T + C_i·exp(−K·T/Tcr))/b^(i+2) for i = 0 to 3, on top of the R·T/b
            // term.
            for (int i = 0; i < 4; i++) { pow_b *= b; p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp5_108610128493509_Tr) / pow_b; }

            // 0·v is zero for finite v, and mh_extended stays false, so nothing below is added.
            m = 0 * v;
            if (mh_extended && m < 50)
            {
                double p6; p6 = exp(m);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp5_108610128493509_Tr) / (p6 * (1 + 0 * p6));
            }
            return true;
        }

        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            // Enthalpy depends on p for its p·v term; a false return from p_Tv is passed on with
            // NaN.
            if (!p_Tv(ref T, ref v, out p)) { h = double.NaN; return false; }
            double h_residual;
            double b = v - mh_b; double l = 0.0, k = 0.0;
            double pow_b = b;
            {
                double inv_b_pow_b = 0.0;
                for (int i = 0; i < 4; i++)
                {
                    // For i = 0 to 3 the divisor runs b, 2b², 3b³, 4b⁴, because pow_b is stored
                    // before it is raised. mh_offset = 2 turns i − 1 into i + 1.
                    inv_b_pow_b = (i -1 +mh_offset)* pow_b; pow_b *= b;
                    l += mh_A[i] / inv_b_pow_b;
                    k += mh_C[i] / inv_b_pow_b;
                }
            }
            double m = 0 * v;
            if (mh_extended && m < 40)
            {
                double p6; p6 = exp(-m);
                double a = double.PositiveInfinity * (p6 - 0 * (1 + double.PositiveInfinity * p6));
                l += mh_A[4] * a;
                k += mh_C[4] * a;
            }
            // The C part is weighted by exp(−K·T/Tcr)·(1 + K·T/Tcr). At T = Tcr this is about
            // 0.00604·6.109 ≈ 0.0369.
            k = exp(-5.108610128493509 * T / Tcr) * (1 + mh_K * T / Tcr) * k;
            double q = 0, pow_T = T;
            // Integrates the cp polynomial: cp_i·T^(i+1)/(i+1) for i = 0 to 4 and cp5·ln T. Index
            // 6 to 8 terms use (5 − i)·T^(i−5) divisors; for example, i = 6 gives −cp6/T.
            for (int i = 0; i < 5; i++) { q += mh_cp[i] * pow_T / (1 + i); pow_T *= T; }
            q += mh_cp[5] * log(T); pow_T = T;
            for (int i = 6; i < 9; i++) { q += mh_cp[i] / ((5 - i) * pow_T); pow_T *= T; }
            // Departure of p·v from R·T.
            double n = p * v - R * T;
            // mh_cdot is 0, so h is the plain sum of the four parts.
            h_residual = l + k + q + n + mh_cdot;
            h = h_residual ; return true;
        }

        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            if (!p_Tv(ref T, ref v, out p)) { s = double.NaN; return false; }
            double s_residual;
            double b = v - mh_b; double l = 0.0, k = 0.0;
            double pow_b = b;
            {
                double inv_b_pow_b = 0.0;
                for (int i = 0; i < 4; i++)
                {
                    // The literal 2 gives the same (i+1)·b^(i+1) divisors as in h_Tv, here applied
                    // to mh_B and mh_C.
                    inv_b_pow_b = (i -1 +2)* pow_b; pow_b *= b;
                    l += mh_B[i] / inv_b_pow_b;
                    k += mh_C[i] / inv_b_pow_b;
                }
            }
            double m = 0 * v;
            if (mh_extended && m < 40)
            {
                double p6; p6 = exp(-m);
                double a = double.PositiveInfinity * (p6 - 0 * (1 + double.PositiveInfinity * p6));
                l += mh_A[4] * a;
                k += mh_C[4] * a;
            }
            // Sign flip so the B sum enters as −B_i/((i+1)b^(i+1)).
            l = -l;
            // C weight (K/Tcr)·exp(−K·T/Tcr), the magnitude of the temperature derivative of the
            // exponential factor.
            k = mh_K * exp(-5.108610128493509 * T / Tcr) / Tcr * k;
            double q = 0, pow_T = T;
            {
                // Integrates cp/T: cp0 gives cp0·ln T, and cp1 to cp4 give cp_i·T^i/i. From i = 5
                // the divisor is (4 − i)·T^(i−4); for example, i = 6 gives −cp6/(2T²).
                q = mh_cp[0] * log(T);
                for (int i = 1; i < 5; i++) { q += mh_cp[i] * pow_T / i; pow_T *= T; }
                pow_T = T;
                for (int i = 5; i < 9; i++) { q += mh_cp[i] / ((4 - i) * pow_T); pow_T *= T; }
            }
            // R·ln(b/T) requires b > 0.
            double n = R * log(b / T);
            s_residual = l + k + q + n + mh_sref;
            s = s_residual; return true;
        }
        /// <summary>
        /// Only the first four entries are read while mh_extended is false; the fifth entry is 0 in
        /// every list.
        /// </summary>
        private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.00000550411766003612, 0 };
        private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, -0.0000000118851699362356, 0 };
        private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
        private bool mh_extended = false;

        /// <summary>
        /// cp0 to cp4 multiply powers of T, and cp5 to cp8 multiply inverse powers.
        /// </summary>
        private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -0.00000000596575029017505, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1259830.06774387, 1759218.02736883, 629553.534903725, 109034.951864239, 6092.13694008582, 28.3588668267263, 155.868013959234, 3.46049107901824, -18.7617441845645, -15.6890645038411, -10.7444952824225, -5.87872306585055, -2.87709830810853, -1.42975666280737, -0.746081560160549, -0.383904773355956, -0.192414597629343, -0.098813349425807, -0.0508238912706087, -0.0238862045158368, -0.00996362306106742, -0.00361282645365455, -0.000614895930453493, 0.000971078411150165, 0.0012039188394909, 0.000736435002132057 };
        private List<double> bnd_p_T_D_coeffs = new List<double> { 1136016.24946522, 1630047.68725253, 625349.102699855, 125836.3066613, 12932.1355182127, 2071.77510605538, 941.188970296798, 338.237988300135, 133.087903649821, 57.2040431450558, 23.9443470381809, 10.3628313246719, 4.830893433497, 2.34766129867612, 1.1302699102628, 0.544901214663706, 0.27396559459428, 0.140561325926772, 0.0703885488348611, 0.035117644646077, 0.0180217560673273, 0.00929993473905211, 0.00462036413616913, 0.00236584933962805, 0.00110006198304903, 0.000603126820867533 };
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Hands Tmin and 70.0 with the B list to evaluate_cheb_1d and forwards its flag. The
            // ref argument is the method's own copy of T.
            bool ret = evaluate_cheb_1d(Tmin, 70.0, ref bnd_p_T_B_coeffs, ref T, out _out);
            return ret;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            // Same call shape as bnd_p_T_B, but with the D coefficients.
            bool ret = evaluate_cheb_1d(Tmin, 70.0, ref bnd_p_T_D_coeffs, ref T, out _out);
            return ret;
        }
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // Newton search for the T where bnd_p_T_B equals p_sat. It starts at (203.15 +
            // 355.568)/2 ≈ 279.36 K.
            double T1, T2, p1, p2, dpsat_dT;
            //initial guess
            T1 = 0.5 * (Tcr + Tmin);
            int i;
            for (i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_B(T1, out p1);
                T2 = T1 + dT_step;
                bnd_p_T_B(T2, out p2);
                // Slope from two boundary evaluations dT_step apart.
                dpsat_dT = (p2 - p1) / dT_step;
                double stab;
                if (i > nstab_default)
                {
                    stab = 1.0;
                }
                else
                {
                    stab = stab_default;
                }
                // Newton update, scaled by 0.25 for iterations 0 to 5 and by 1.0 afterwards.
                T2 = T1 - stab * (p1 - p_sat) / dpsat_dT;
                if (rel_diff(ref T1, ref T2) < rel_diff_limit)
                {
                    // Even when T has settled, the result is rejected unless p1 at T1 also matches
                    // p_sat within the tolerance.
                    double abs_pdiff = rel_diff(ref p1, ref p_sat);
                    if (abs_pdiff < rel_diff_limit)
                    {
                        T = T2;
                        return true;
                    }
                }
                T1 = T2;
            }
            // Reached only after 100 passes without convergence.
            T = double.NaN;
            return false;
        }
        public override bool T_D_p(ref double p_sat, out double T)
        {
            // Mirrors T_B_p on the D boundary. It uses the same 279.36 K start, damping and
            // tolerances.
            double T1, T2, p1, p2, dpsat_dT;
            //initial guess
            T1 = 0.5 * (Tcr + Tmin);
            int i;
            for (i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_D(T1, out p1);
                T2 = T1 + dT_step;
                bnd_p_T_D(T2, out p2);
                dpsat_dT = (p2 - p1) / dT_step;
                double stab;
                if (i > nstab_default)
                {
                    stab = 1.0;
                }
                else
                {
                    stab = stab_default;
                }
                T2 = T1 - stab * (p1 - p_sat) / dpsat_dT;
                if (rel_diff(ref T1, ref T2) < rel_diff_limit)
                {
                    double abs_pdiff = rel_diff(ref p1, ref p_sat);
                    if (abs_pdiff < rel_diff_limit)
                    {
                        T = T2;
                        return true;
                    }
                }
                T1 = T2;
            }
            T = double.NaN;
            return false;
        }
    }
}

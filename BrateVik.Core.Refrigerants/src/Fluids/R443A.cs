/*
 * Defines R443A's state equations for the Refrigerant base. Pressure comes from T and v through b
 * = v − mh_b. Enthalpy and entropy add volume integrals of the same coefficient lists to
 * temperature integrals of the mh_cp polynomial, and each calls p_Tv first. Two boundary curves
 * are evaluated through evaluate_cheb_1d with a lower argument of 193.15 K, above this fluid's
 * Tmin of 183.15 K. T_B_p and T_D_p invert those curves by a damped Newton loop starting at the
 * midpoint of Tmin and Tcr.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R443A")]
    public class R443A : Refrigerant
    {
        // -- Constants --
        public const double pcr = 4484614.078191519;
        public const double Tcr = 369.1600605450732;
        public const double vcr = 0.0044632879470397945;
        public const double R = 191.24816770418226;
        public const double pmin = 12326.081052021716;
        public const double pmax = 3302231.1371539;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 523.15;
        public const double vmin = 0.0015326763061243504;
        public const double vmax = 8.114656960595674;
        /// <summary>
        /// Tolerance shared by the temperature-step test and the pressure-match test.
        /// </summary>
        private const double rel_diff_limit = 0.000000001;
        private const double eps_limit = 5e-324;
        private const int iter_max_default = 100;
        /// <summary>
        /// Number of final damped iteration indices: 0 through 5 use stab_default.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 0.0000122;
        /// <summary>
        /// Step in K, about 0.0045, for the forward-difference slope of the boundary pressure.
        /// </summary>
        private const double dT_step = 0.004503752738649893;
        private const double dv_step = 0.00000005445211295388549;
        private const int mh_offset = 2;
        /// <summary>
        /// b = v − mh_b enters every term. At v = mh_b the R·T/b term divides by zero.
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
                return "R443A";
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
            // exp(−K·T/Tcr), shared by all C terms. At T = Tmin = 183.15 K it is exp(−2.534) ≈
            // 0.0793.
            double exp5_108610128493509_Tr = exp(-5.108610128493509 * T / Tcr);
            double b = v - mh_b; p = R * T / b;
            double m; double pow_b = b;
            // Term i divides by b^(i+2), since pow_b is raised first; with b = 0.01, the i = 3
            // term is divided by 1e−10.
            for (int i = 0; i < 4; i++) { pow_b *= b; p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp5_108610128493509_Tr) / pow_b; }

            // For finite v, m is 0, and with mh_extended false the block is skipped.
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
            // Without a valid pressure, the p·v term cannot be formed, so NaN and false are
            // returned.
            if (!p_Tv(ref T, ref v, out p)) { h = double.NaN; return false; }
            double h_residual;
            double b = v - mh_b; double l = 0.0, k = 0.0;
            double pow_b = b;
            {
                double inv_b_pow_b = 0.0;
                for (int i = 0; i < 4; i++)
                {
                    // Volume-integral divisors b, 2b², 3b³, 4b⁴ for i = 0 to 3. Only mh_A and mh_C
                    // are summed for enthalpy.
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
            // Weights the C sum by exp(−K·T/Tcr)·(1 + K·T/Tcr). At Tmin this is about 0.0793·(1 +
            // 2.534) ≈ 0.280.
            k = exp(-5.108610128493509 * T / Tcr) * (1 + mh_K * T / Tcr) * k;
            double q = 0, pow_T = T;
            // Power terms of the cp integral: cp_i·T^(i+1)/(i+1). For example, i = 1 gives
            // cp1·T²/2.
            for (int i = 0; i < 5; i++) { q += mh_cp[i] * pow_T / (1 + i); pow_T *= T; }
            // cp5/T integrates to cp5·ln T. The next loop handles cp6 to cp8 with (5 − i)·T^(i−5)
            // divisors, giving −cp6/T, −cp7/(2T²) and −cp8/(3T³).
            q += mh_cp[5] * log(T); pow_T = T;
            for (int i = 6; i < 9; i++) { q += mh_cp[i] / ((5 - i) * pow_T); pow_T *= T; }
            // Non-ideal flow-work part, p·v − R·T.
            double n = p * v - R * T;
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
                    // Same divisors as the enthalpy sums, written with the literal 2, here applied
                    // to the B coefficients.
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
            // Negating the B sum and scaling the C sum by (K/Tcr)·exp(−K·T/Tcr) gives the volume
            // integral of the pressure's temperature derivative.
            l = -l;
            k = mh_K * exp(-5.108610128493509 * T / Tcr) / Tcr * k;
            double q = 0, pow_T = T;
            {
                // cp/T integrated: cp0·ln T, then cp_i·T^i/i for i = 1 to 4. From i = 5 the terms
                // are cp_i/((4 − i)·T^(i−4)); for example, i = 7 gives −cp7/(3T³).
                q = mh_cp[0] * log(T);
                for (int i = 1; i < 5; i++) { q += mh_cp[i] * pow_T / i; pow_T *= T; }
                pow_T = T;
                for (int i = 5; i < 9; i++) { q += mh_cp[i] / ((4 - i) * pow_T); pow_T *= T; }
            }
            // This log term needs b > 0, so v has to exceed mh_b.
            double n = R * log(b / T);
            // mh_sref is added as a fixed offset.
            s_residual = l + k + q + n + mh_sref;
            s = s_residual; return true;
        }
        /// <summary>
        /// Entries 0 to 3 are the active coefficients. Entry 4 is 0 and is read only in the
        /// mh_extended blocks.
        /// </summary>
        private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.00000550411766003612, 0 };
        private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, -0.0000000118851699362356, 0 };
        private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
        private bool mh_extended = false;

        /// <summary>
        /// Nine coefficients. cp8 is 0, so the cp8 terms vanish in both h_Tv and s_Tv.
        /// </summary>
        private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -0.00000000596575029017505, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1109428.7936558, 1581234.05746618, 585275.585861295, 103573.072733492, 5616.52206058305, 323.905194345391, 342.061740263384, 62.5985775110974, 12.5026613947029, 4.03144641680447, 0.722838149336102, 0.197512639878934, 0.113687559899226, 0.0799155718724759, 0.0141241470987841, -0.0459753857906162, -0.0486376192815475, -0.0174857771641826, 0.00439524601260758, 0.00355206757126971, -0.00094281385637268, 0.00112261646110399, 0.0125379304500716, 0.0167153970965018, 0.0143967176843671, -0.00157343189713088 };
        private List<double> bnd_p_T_D_coeffs = new List<double> { 1064490.08334396, 1534108.25565982, 584416.237310951, 109785.822981202, 7734.23197995726, 871.161829888883, 574.099702849707, 160.515823989913, 53.0462678308482, 21.8971057629473, 8.6102346720128, 3.74390035859191, 1.73704439892427, 0.856982407177688, 0.461828244453991, 0.255018851319814, 0.110771640348397, 0.00821251780006871, -0.0312465027466329, -0.00576127557848558, 0.0266781528778521, 0.0247552052774888, -0.0104633612420832, -0.0175576679041389, 0.000445246928088135, 0.0253130862402043 };
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Passes 193.15 and 80.0 with the B list and returns evaluate_cheb_1d's flag. The ref
            // T is this method's local copy.
            bool ret = evaluate_cheb_1d(193.1499999999999773, 80.0, ref bnd_p_T_B_coeffs, ref T, out _out);
            return ret;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            // Same arguments as bnd_p_T_B, but over the D coefficients.
            bool ret = evaluate_cheb_1d(193.1499999999999773, 80.0, ref bnd_p_T_D_coeffs, ref T, out _out);
            return ret;
        }
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // Newton search on bnd_p_T_B starting at (183.15 + 369.160)/2 ≈ 276.16 K. This start
            // lies within the 193.15 K lower argument passed to evaluate_cheb_1d.
            double T1, T2, p1, p2, dpsat_dT;
            //initial guess
            T1 = 0.5 * (Tcr + Tmin);
            int i;
            for (i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_B(T1, out p1);
                T2 = T1 + dT_step;
                bnd_p_T_B(T2, out p2);
                // Forward-difference slope. A zero difference between p2 and p1 would make the
                // next step infinite.
                dpsat_dT = (p2 - p1) / dT_step;
                double stab;
                // Quarter steps for the first six iterations damp overshoot. From index 6 on, the
                // step is full.
                if (i > nstab_default)
                {
                    stab = 1.0;
                }
                else
                {
                    stab = stab_default;
                }
                T2 = T1 - stab * (p1 - p_sat) / dpsat_dT;
                // Both the step size and the pressure mismatch at T1 must fall below 1e−9, as
                // measured by rel_diff.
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
            // Non-convergence within 100 passes reports NaN and false.
            T = double.NaN;
            return false;
        }
        public override bool T_D_p(ref double p_sat, out double T)
        {
            // Same procedure as T_B_p, using bnd_p_T_D for the D boundary.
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
                // Damped Newton update toward the T at which bnd_p_T_D equals p_sat.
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

/*
 * Computes R441A properties for the Refrigerant base: pressure, enthalpy and entropy from
 * temperature T and specific volume v, plus two boundary pressures as functions of T and their
 * inverses. p_Tv adds R·T/b to four inverse-power terms in b = v − mh_b, each mixing a constant, a
 * linear-in-T part and an exp(−K·T/Tcr) part. h_Tv and s_Tv call p_Tv first, then integrate the
 * same mh_A, mh_B and mh_C lists over volume and the mh_cp heat-capacity polynomial over T.
 * bnd_p_T_B and bnd_p_T_D pass their coefficient lists to evaluate_cheb_1d, and T_B_p and T_D_p
 * invert them with a damped Newton search.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R441A")]
    public class R441A : Refrigerant
    {
        // -- Constants --
        public const double pcr = 4492840.775136697;
        public const double Tcr = 391.6172954763948;
        public const double vcr = 0.00450364028567155;
        public const double R = 172.12477197316176;
        public const double pmin = 2962.249105264681;
        public const double pmax = 3954870.9740816792;
        public const double Tmin = 193.14999999999998;
        public const double Tmax = 523.15;
        public const double vmin = 0.007960090206296733;
        public const double vmax = 30.395564994434853;
        /// <summary>
        /// Relative tolerance used by both stopping tests in T_B_p and T_D_p, on the temperature
        /// step and on the pressure mismatch.
        /// </summary>
        private const double rel_diff_limit = 0.000000001;
        private const double eps_limit = 5e-324;
        private const int iter_max_default = 100;
        /// <summary>
        /// Iterations numbered 0 through nstab_default (six in total) are damped by stab_default;
        /// later iterations take the full Newton step.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 0.0000122;
        /// <summary>
        /// Forward-difference step in K, used to estimate the boundary slope dp/dT in T_B_p and
        /// T_D_p.
        /// </summary>
        private const double dT_step = 0.004777731004812017;
        private const double dv_step = 0.000000054944411485192914;
        private const int mh_offset = 2;
        /// <summary>
        /// Volume offset subtracted from v in every property method. A v equal to mh_b divides by
        /// zero.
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
                return "R441A";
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
            // Temperature factor shared by the C terms. The literal equals mh_K; at T = Tcr it is
            // exp(−5.1086) ≈ 0.00604.
            double exp5_108610128493509_Tr = exp(-5.108610128493509 * T / Tcr);
            double b = v - mh_b; p = R * T / b;
            double m; double pow_b = b;
            // pow_b is multiplied before the division, so term i is divided by b^(i+2), that is
            // b², b³, b⁴ and b⁵ for i = 0 to 3.
            for (int i = 0; i < 4; i++) { pow_b *= b; p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp5_108610128493509_Tr) / pow_b; }

            // m is 0·v, which is zero for finite v. mh_extended is false, so the fifth-coefficient
            // block is skipped and only entries 0 to 3 of each list reach p.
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
            // The p·v − R·T term needs the pressure, so a failed p_Tv yields NaN and false.
            if (!p_Tv(ref T, ref v, out p)) { h = double.NaN; return false; }
            double h_residual;
            double b = v - mh_b; double l = 0.0, k = 0.0;
            double pow_b = b;
            {
                double inv_b_pow_b = 0.0;
                for (int i = 0; i < 4; i++)
                {
                    // Divisor (i+1)·b^(i+1), giving b, 2b², 3b³ and 4b⁴. These come from
                    // integrating the b^−(i+2) pressure terms over v; mh_offset = 2 supplies the
                    // +1. mh_B is not summed here.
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
            // Multiplies the C sum by exp(−K·T/Tcr)·(1 + K·T/Tcr). This combines the exponential
            // with T times its temperature derivative.
            k = exp(-5.108610128493509 * T / Tcr) * (1 + mh_K * T / Tcr) * k;
            double q = 0, pow_T = T;
            // Integrates cp = cp0 + cp1·T + … + cp4·T⁴ + cp5/T + cp6/T² + cp7/T³ + cp8/T⁴ term by
            // term. Each power term gives cp_i·T^(i+1)/(i+1), and cp5 gives cp5·ln T. The second
            // loop divides by (5 − i)·T^(i−5); for example, i = 7 gives cp7/(−2T²).
            for (int i = 0; i < 5; i++) { q += mh_cp[i] * pow_T / (1 + i); pow_T *= T; }
            q += mh_cp[5] * log(T); pow_T = T;
            for (int i = 6; i < 9; i++) { q += mh_cp[i] / ((5 - i) * pow_T); pow_T *= T; }
            // Difference between p·v and its ideal-gas value R·T.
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
                    // Uses the same (i+1)·b^(i+1) divisors as h_Tv, but sums mh_B in place of
                    // mh_A.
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
            // Together with k, this integrates the temperature derivative of the pressure terms
            // over volume. B contributes −B_i/((i+1)b^(i+1)), and C contributes
            // +(K/Tcr)·exp(−K·T/Tcr)·C_i/((i+1)b^(i+1)).
            l = -l;
            k = mh_K * exp(-5.108610128493509 * T / Tcr) / Tcr * k;
            double q = 0, pow_T = T;
            {
                // Integral of cp/T over T: cp0·ln T, then cp_i·T^i/i for i = 1 to 4, then cp_i/((4
                // − i)·T^(i−4)) from i = 5. For example, i = 5 gives −cp5/T.
                q = mh_cp[0] * log(T);
                for (int i = 1; i < 5; i++) { q += mh_cp[i] * pow_T / i; pow_T *= T; }
                pow_T = T;
                for (int i = 5; i < 9; i++) { q += mh_cp[i] / ((4 - i) * pow_T); pow_T *= T; }
            }
            // The logarithm needs b > 0, so v must exceed mh_b ≈ 0.000784.
            double n = R * log(b / T);
            s_residual = l + k + q + n + mh_sref;
            s = s_residual; return true;
        }
        /// <summary>
        /// Index-0 to index-3 entries feed the loops above. Index 4 is read only inside the
        /// mh_extended blocks.
        /// </summary>
        private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.00000550411766003612, 0 };
        private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, -0.0000000118851699362356, 0 };
        private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
        private bool mh_extended = false;

        /// <summary>
        /// Nine heat-capacity coefficients read by h_Tv and s_Tv. cp8 is 0, so its term adds
        /// nothing.
        /// </summary>
        private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -0.00000000596575029017505, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1413941.20537428, 2027601.15662943, 751091.671620349, 123055.608957341, -1701.1703933409, -4424.57678597138, -2426.7268442318, -1796.95779620025, -1203.42362217447, -789.329164619878, -520.563394260766, -343.663907469286, -227.917181858051, -151.839948537662, -101.556573817307, -68.1884376651831, -45.9506131220673, -31.1196637847631, -21.0854521743939, -14.3563405073594, -9.67429556491044, -6.6046820514208, -4.33347919538795, -2.97012989288799, -1.71383650860428, -1.17391528901893 };
        private List<double> bnd_p_T_D_coeffs = new List<double> { 1156007.45030503, 1766258.19293279, 785006.719215425, 196772.910222229, 30480.0615240424, 8947.30165592899, 5170.96956002196, 2623.19782549657, 1421.04226214191, 831.609809364065, 497.648656537516, 305.915314673416, 192.338592113131, 122.822808238877, 79.2294946527585, 51.4840795924177, 33.7864490302948, 22.502253629756, 15.1119244583525, 10.1911203154365, 6.76521529404731, 4.53631980810982, 2.94847396945897, 2.0227654936912, 1.17542796029817, 0.794719003477682 };
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Passes Tmin and 97.0 with the list and returns evaluate_cheb_1d's flag. T is a value
            // parameter, so the ref reaches only the local copy.
            bool ret = evaluate_cheb_1d(Tmin, 97.0, ref bnd_p_T_B_coeffs, ref T, out _out);
            return ret;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool ret = evaluate_cheb_1d(Tmin, 97.0, ref bnd_p_T_D_coeffs, ref T, out _out);
            return ret;
        }
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // Solves bnd_p_T_B(T) = p_sat by Newton steps on a finite-difference slope. The start
            // is midway between Tmin and Tcr: (193.15 + 391.617)/2 ≈ 292.38 K.
            double T1, T2, p1, p2, dpsat_dT;
            //initial guess
            T1 = 0.5 * (Tcr + Tmin);
            int i;
            for (i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_B(T1, out p1);
                T2 = T1 + dT_step;
                bnd_p_T_B(T2, out p2);
                // The slope is taken over dT_step ≈ 0.0048 K. A zero slope would make the step
                // infinite.
                dpsat_dT = (p2 - p1) / dT_step;
                double stab;
                // Iterations 0 to 5 move a quarter of the Newton step; from iteration 6 on the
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
                // Success needs a relatively tiny step and p1, the pressure at the old T1, within
                // rel_diff_limit of p_sat. If either test fails, the loop continues from T2.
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
            // After iter_max_default (100) passes without both tests holding, T is NaN and the
            // result is false.
            T = double.NaN;
            return false;
        }
        public override bool T_D_p(ref double p_sat, out double T)
        {
            // Same damped search as T_B_p, applied to the D boundary through bnd_p_T_D, with the
            // same start near 292.38 K.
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

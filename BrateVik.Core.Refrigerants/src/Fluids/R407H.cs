/*
 * Holds the fixed data for the fluid R407H and the equation-of-state calculations built on it.
 * p_Tv turns temperature and specific volume into pressure as R·T/vb plus a sum in inverse powers
 * of vb = v − mh_b. h_Tv and s_Tv call p_Tv first, then add volume sums over the same coefficient
 * rows and an ideal-gas part integrated from mh_cp. bnd_p_T_B and bnd_p_T_D give pressure on two
 * boundary curves through Refrigerant.evaluate_cheb_1d, and T_B_p and T_D_p invert those curves
 * with a damped Newton search. The methods share no state beyond the constants and coefficient
 * lists.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R407H")]
    public class R407H : Refrigerant, IRefrigerant
    {
        #region Parameters

        //Constant parameters  
        public const double pcr = 4856668.876713796;
        public const double Tcr = 359.6772610057596;
        public const double vcr = 0.0021590172739862803;
        public const double R = 105.11421505197362;
        public const double pmin = 7080.019878679849;
        public const double pmax = 3456822.425529217;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 433.15;
        public const double vmin = 0.0006727589650374209;
        public const double vmax = 6.429045648545211;
        /// <summary>
        /// Both tests in T_B_p and T_D_p must fall below this value before a root is accepted: one
        /// on the temperature step and one on pressure against the target.
        /// </summary>
        private const double rel_diff_limit = 1E-09;
        private const double eps_limit = 5E-324;
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22E-05;
        private const double dT_step = 0.0043880625842702674;
        private const double dv_step = 2.634001074263262E-08;
        private const int mh_offset = 2;
        /// <summary>
        /// Subtracted from v in every volume term of p, h and s, and each of those terms divides by
        /// a power of v − mh_b.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// The exponents exp(−5.108610128493509·T/Tcr) in p_Tv, h_Tv and s_Tv repeat this value as
        /// a literal, while their other factors read mh_K. A change here therefore alters those
        /// other factors but not the exponents.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;

        #region Property Overrides

        public override string Fluid { get { return "R407H"; } }
        public override double get_const_pcr { get { return pcr; } }
        public override double get_const_Tcr { get { return Tcr; } }
        public override double get_const_vcr { get { return vcr; } }
        public override double get_const_R { get { return R; } }
        public override double get_const_pmin { get { return pmin; } }
        public override double get_const_pmax { get { return pmax; } }
        public override double get_const_Tmin { get { return Tmin; } }
        public override double get_const_Tmax { get { return Tmax; } }
        public override double get_const_vmax { get { return vmax; } }

        #endregion

        //Modified Helmholtz parametes
        private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0 };
        /// <summary>
        /// Each row holds one coefficient per power of 1/vb. Entries 0 to 3, together with those in
        /// mh_A above, feed the loops in p_Tv, h_Tv and s_Tv. Entry 4 is read only inside the
        /// mh_extended branches, which are skipped while mh_extended is false.
        /// </summary>
        private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0 };
        private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
        private bool mh_extended = false;

        //MH Ideal gas parameters
        private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };

        //Saturation line paramters
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1179914.89013552, 1714804.03241879, 669599.927468855, 130916.243147373, 8521.32390528946, -147.411144103024, 222.417238355695, 34.801466312203, -7.74424900951345, -7.30606640461734, -6.05514102110741, -3.63990533881721, -1.89933943329894, -1.0456568874039, -0.593332473975726, -0.257852366227008, -0.0496544565974384, 0.0206497728079316, 0.0278196425987603, 0.0133814707738016, -0.0492600212717531, -0.102907708539558, -0.0698323001205785, 0.0688921870147622, 0.140475004545433, 0.111218400817018 };
        private List<double> bnd_p_T_D_coeffs = new List<double> { 1058438.4144369, 1575722.12876738, 656665.332979267, 146862.359721447, 15720.315085441, 1874.77646034973, 976.204299081705, 346.848424603442, 123.314436432424, 53.1238634849861, 22.1604337610438, 9.36570536420603, 4.24705770452718, 2.03249424260126, 0.947870678306056, 0.41124008926882, 0.198263594293864, 0.123574217369368, 0.0779278714295036, 0.0233431542320673, -0.0109605429980167, -0.0162899313323015, 0.0240961937021564, 0.0572297315662917, 0.063555050612556, 0.00251526043105107 };

        #endregion

        #region P-T-Functions

        //--------------P-T Functions-------------//

        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            // Shared factor of every C coefficient; at T = Tcr it equals exp(−5.1086) ≈ 0.00605.
            double texp = Refrigerant.exp(-5.108610128493509 * T / Tcr);

            // base pressure
            double vb = v - mh_b;
            p = R * T / vb;

            double mx;
            // vbExp is raised before use, so index j divides by vb^(j+2): vb² for j = 0 up to vb⁵
            // for j = 3.
            double vbExp = vb;

            for (int j = 0; j < 4; j++)
            {
                vbExp *= vb;
                p += (mh_A[j] + mh_B[j] * T + mh_C[j] * texp) / vbExp;
            }

            mx = 0.0 * v;
            if (mh_extended && mx < 50)
            {
                double exmx;
                exmx = Refrigerant.exp(mx);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * texp) / (exmx * (1 + 0.0 * exmx));
            }

            // Returns true for every input; T and v are not range-checked here.
            return true;
        }

        /// <summary>
        /// Specific enthalpy at (T, v) is built from the mh_A and mh_C volume sums, the mh_cp
        /// ideal-gas part and p·v − R·T, which is why pressure is computed first. A failing p_Tv
        /// gives NaN and false.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            // pressure
            double p = -1.0;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }

            // base enthalpy
            double vb = v - mh_b;

            // summation
            double sum1 = 0.0;
            double sum2 = 0.0;
            double vbExp = vb;
            double temp = 0.0;

            for (int j = 0; j < 4; j++)
            {
                // vbExp is read before it is raised, so the divisor is (j + 1)·vb^(j+1): 1·vb for
                // j = 0 up to 4·vb⁴ for j = 3.
                temp = (j - 1 + mh_offset) * vbExp;
                vbExp = vb * vbExp;

                sum1 += mh_A[j] / temp;
                sum2 += mh_C[j] / temp;
            }

            double mx;
            mx = 0.0 * v;

            if (mh_extended && mx < 40.0)
            {
                double exmx;
                double fex;
                exmx = Refrigerant.exp(-mx);
                fex = Double.PositiveInfinity * (exmx - 0.0 * (1 + Double.PositiveInfinity * exmx));

                sum1 += mh_A[4] * fex;
                sum2 += mh_C[4] * fex;
            }

            // Only the C sum is scaled, by exp(−K·T/Tcr)·(1 + K·T/Tcr). At T = Tcr that is about
            // 0.00605 × 6.109 ≈ 0.0369.
            sum2 = Refrigerant.exp(-5.108610128493509 * T / Tcr) * (1 + (mh_K * T / Tcr)) * sum2;

            // ideal gas summation
            double sumCP = 0.0;
            double TExp = T;

            // Entries 0 to 4 of mh_cp act as coefficients of T⁰ to T⁴ integrated over T, giving
            // mh_cp[j]·T^(j+1)/(j+1). Entry 5 is the 1/T term, hence the logarithm below.
            for (int j = 0; j < 5; j++)
            {
                sumCP += mh_cp[j] * TExp / (1 + j);
                TExp *= T;
            }
            sumCP += mh_cp[5] * Refrigerant.log(T);
            TExp = T;
            // Entries 6 to 8 are the T⁻² to T⁻⁴ terms; (5 − j)·TExp gives the divisors −T, −2T²
            // and −3T³.
            for (int j = 6; j < 9; j++)
            {
                sumCP += mh_cp[j] / ((5 - j) * TExp);
                TExp *= T;
            }

            // reference state for calorific values
            double ref_calorific = p * v - R * T;

            // combine terms
            h = sum1 + sum2 + sumCP + ref_calorific + mh_cdot * mh_alpha;

            return true;
        }

        /// <summary>
        /// Specific entropy at (T, v) uses the same denominators as h_Tv but with mh_B in place of
        /// mh_A. It adds an ideal-gas part integrated as cp/T, then R·ln(vb/T) and the offset
        /// mh_sref.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            // pressure
            double p = -1.0;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }

            // base entropy
            double vb = v - mh_b;

            // summation
            double sum1 = 0.0;
            double sum2 = 0.0;
            double vbExp = vb;
            double temp = 0.0;

            for (int j = 0; j < 4; j++)
            {

                temp = (j - 1 + mh_offset) * vbExp;

                vbExp = vb * vbExp;

                sum1 += mh_B[j] / temp;

                sum2 += mh_C[j] / temp;
            }

            double mx;
            mx = 0.0 * v;

            if (mh_extended && mx < 40.0)
            {
                double exmx;
                double fex;
                exmx = Refrigerant.exp(-mx);
                fex = Double.PositiveInfinity * (exmx - 0.0 * (1 + Double.PositiveInfinity * exmx));

                sum1 += mh_A[4] * fex;

                sum2 += mh_C[4] * fex;
            }

            sum1 = -sum1;

            // K·exp(−K·T/Tcr)/Tcr is the temperature derivative of the exponential factor with its
            // sign reversed.
            sum2 = mh_K * Refrigerant.exp(-5.108610128493509 * T / Tcr) / Tcr * sum2;

            // ideal gas summation
            double sumCP = 0.0;
            double TExp = T;

            sumCP += mh_cp[0] * Refrigerant.log(T);

            for (int j = 1; j < 5; j++)
            {

                sumCP += mh_cp[j] * TExp / j;

                TExp *= T;
            }
            TExp = T;

            // Entries 5 to 8 are divided by (4 − j)·T^(j−4), which gives −T, −2T², −3T³ and −4T⁴.
            // Entry 0 already went into the logarithm above.
            for (int j = 5; j < 9; j++)
            {

                sumCP += mh_cp[j] / ((4 - j) * TExp);

                TExp *= T;
            }

            // reference state for calorific values
            double ref_calorific = R * Refrigerant.log(vb / T);

            // combine terms
            s = sum1 + sum2 + sumCP + ref_calorific + mh_sref;

            return true;
        }

        #endregion

        #region Vapour & Liquid Densities & Temperature Functions

        //--------------Vapour & Liquid Satruation Curves-------------//
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Returns pressure on the B boundary curve at T, passing back the flag from
            // evaluate_cheb_1d unchanged. T is a value parameter here, so anything
            // evaluate_cheb_1d does to its ref argument stays inside this method.
            bool ret = Refrigerant.evaluate_cheb_1d(193.14999999999998, 76, ref bnd_p_T_B_coeffs, ref T, out _out);
            return (ret);
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool ret = Refrigerant.evaluate_cheb_1d(193.14999999999998, 76, ref bnd_p_T_D_coeffs, ref T, out _out);
            return (ret);
        }


        //--------------Liquid Temperature Calculation-------------//
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // The search starts midway between Tmin and Tcr: 183.15 + 0.5 × (359.677 − 183.15) ≈
            // 271.41.
            double TGuess = Tmin + 0.5 * (Tcr - Tmin);

            const int maxiter = iter_max_default;

            double pGuess, pDash, denDash, TNext, sf;

            for (int i = 0; i < maxiter; i++)
            {
                bnd_p_T_B(TGuess, out pGuess);

                TNext = TGuess + dT_step;

                bnd_p_T_B(TNext, out pDash);

                // Slope by forward difference over dT_step; the success flags of both bnd_p_T_B
                // calls are ignored.
                denDash = (pDash - pGuess) / dT_step;

                sf = (i > nstab_default) ? 1.0 : stab_default;

                // Damped Newton step, where sf is 0.25 for passes 0 to 5 and 1 afterwards. For
                // example, pGuess 10 000 above p_sat with a slope of 5 000 per unit T moves T down
                // 0.5 while damped and 2 once undamped.
                TNext = TGuess - sf * (pGuess - p_sat) / denDash;

                // Acceptance needs both a settled step and pGuess matching p_sat. The value
                // returned is TNext, one step past the temperature whose pressure was checked.
                if ((rel_diff(ref TGuess, ref TNext) < rel_diff_limit) && rel_diff(ref pGuess, ref p_sat) < rel_diff_limit)
                {
                    T = TNext;
                    return (true);
                }
                else
                {
                    TGuess = TNext;
                }
            }
            //no solution found
            T = double.NaN;
            return (false);
        }

        /// <summary>
        /// Same damped Newton search as T_B_p, run on the D curve from bnd_p_T_D with the same
        /// start, step and limits.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double TGuess = Tmin + 0.5 * (Tcr - Tmin);

            const int maxiter = iter_max_default;

            double pGuess, pDash, denDash, TNext, sf;

            for (int i = 0; i < maxiter; i++)
            {
                bnd_p_T_D(TGuess, out pGuess);

                TNext = TGuess + dT_step;

                bnd_p_T_D(TNext, out pDash);

                denDash = (pDash - pGuess) / dT_step;

                sf = (i > nstab_default) ? 1.0 : stab_default;

                TNext = TGuess - sf * (pGuess - p_sat) / denDash;

                if ((rel_diff(ref TGuess, ref TNext) < rel_diff_limit) && rel_diff(ref pGuess, ref p_sat) < rel_diff_limit)
                {
                    T = TNext;
                    return (true);
                }
                else
                {
                    TGuess = TNext;
                }
            }
            //no solution found
            T = double.NaN;
            return (false);
        }

        #endregion
    }
}

/*
 * Computes pressure, specific enthalpy and specific entropy of R227ea from temperature and
 * specific volume, and finds the boundary temperature for a given pressure. p_Tv evaluates the
 * equation of state from the coefficient lists mh_A, mh_B and mh_C. h_Tv and s_Tv each call p_Tv
 * first, then integrate the same lists over volume and add an integral of the heat-capacity list
 * mh_cp. T_B_p and T_D_p invert the fitted boundary curves bnd_p_T_B and bnd_p_T_D by a damped
 * Newton search with a finite-difference slope. The coefficient lists are instance fields that
 * none of these methods write to, so repeated calls with the same inputs give the same results.
 */
using System;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Registers the class under the fluid name "R227ea" through the describer attribute; the class
    /// supplies this fluid's constants and overrides the Refrigerant property methods.
    /// </summary>
    [BrateVik.Core.Refrigerants.RefrigerantDescriberAttribute(Fluid="R227ea")]
    public class R227ea : Refrigerant, IRefrigerant, System.IDisposable
    {
        public const double pcr = 2925000d; // Pa
        public const double Tcr = 374.9; // K
        public const double vcr = 0.0016827909856253153; // m3/kg
        public const double R = 48.90028579854032; // J/kg-K

        /// <summary>
        /// Lower pressure limit in Pa, returned by get_const_pmin.
        /// </summary>
        public const double pmin = 4642.180879557656;
        public const double pmax = 2298075.511080342; // Pa
        /// <summary>
        /// 203.15 K, that is −70 °C. Tmin is the bound returned by get_const_Tmin, the first
        /// argument to the boundary-curve evaluation, and half of the Newton start temperature.
        /// </summary>
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 463.15; // K
        public const double vmin = 0.0005811200513281331; // m³/kg                
        public const double vmax = 4.877551933613804; // m³/kg

        // Leave these alone unless you know what you're doing.
        private const double rel_diff_limit = 1e-9; // relative difference limit for Newton iteration
        private const double eps_limit = 5e-324;
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22E-05;
        /// <summary>
        /// Forward-difference width for the slope in T_B_p and T_D_p. It equals delta_default times
        /// Tcr: 1.22e-5 × 374.9 ≈ 0.004574 K.
        /// </summary>
        private const double dT_step = 0.0045737799999999995;
        private const double dv_step = 2.0530050024628848E-08;

        // Parameters for equation of state
        private const int mh_offset = 2;
        /// <summary>
        /// Volume offset subtracted from v in every equation-of-state term. p_Tv, h_Tv and s_Tv all
        /// work with v − mh_b.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Scale of the temperature factor exp(−mh_K·T/Tcr). At T = Tcr the factor is exp(−5.1086)
        /// ≈ 0.00605.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        /// <summary>
        /// Read only inside the extended-term branches, which run only when mh_extended is true.
        /// </summary>
        private const double mh_alpha = 0d;
        private const double mh_cdot = 0d;
        private const double mh_href = 0d;
        /// <summary>
        /// Reference offset added as the last term of s_Tv.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;

        /// <summary>
        /// Refrigerant string identifier.
        /// </summary>
        public override string Fluid
        {
            get
            {
                // Same identifier as the Fluid value in the class attribute.
                return "R227ea";
            }
        }
        /// <summary>
        /// Critical pressure for this refrigerant. Units [Pa]
        /// </summary>
        public override double get_const_pcr
        {
            get
            {
                return pcr;
            }
        }
        /// <summary>
        /// Critical temperature for this refrigerant. Units [K]
        /// </summary>
        public override double get_const_Tcr
        {
            get
            {
                return Tcr;
            }
        }
        /// <summary>
        /// Critical specific volume for this refrigerant. Units [m³/kg]
        /// </summary>
        public override double get_const_vcr
        {
            get
            {
                return vcr;
            }
        }
        /// <summary>
        /// Specific gas constant for this refrigerant. Units [J/kg-K]
        /// </summary>
        public override double get_const_R
        {
            get
            {
                return R;
            }
        }
        /// <summary>
        /// Minimum pressure for this refrigerant. Units [Pa]
        /// </summary>
        public override double get_const_pmin
        {
            get
            {
                return pmin;
            }
        }
        /// <summary>
        /// Maximum pressure for this refrigerant. Units [Pa]
        /// </summary>
        public override double get_const_pmax
        {
            get
            {
                return pmax;
            }
        }
        /// <summary>
        /// Minimum temperature for this refrigerant. Units [K]
        /// </summary>
        public override double get_const_Tmin
        {
            get
            {
                return Tmin;
            }
        }
        /// <summary>
        /// Maximum temperature for this refrigerant. Units [K]
        /// </summary>
        public override double get_const_Tmax
        {
            get
            {
                return Tmax;
            }
        }
        /// <summary>
        /// Maximum specific volume for this refrigerant. Units [m³/kg]
        /// </summary>
        public override double get_const_vmax
        {
            get
            {
                return vmax;
            }
        }
        /// <summary>
        /// Pressure of R227ea from temperature and specific volume
        /// </summary>
        public override bool p_Tv(ref double T,
                                  ref double v,
                                  out double p)
        {
            // Temperature factor for the C coefficients. It equals 1 at T = 0 and falls towards 0
            // as T rises.
            double e = exp(-mh_K * T / Tcr);
            double bmv = v - mh_b;
            // Leading term R·T/(v − b). At v = mh_b this term and every later term divide by zero.
            p = R * T / bmv;
            double sigma, a;
            double bmvn = bmv;
            // Covers every entry except the last; Count − 1 = 4 here. The last entry is kept for
            // the extended term.
            for (int n = 0; n < mh_A.Count - 1; ++n)
            {
                // The power is raised before use, so the first entry is divided by (v − b)² and
                // entry n by (v − b)^(n+2).
                bmvn *= bmv;
                p += (mh_A[n] + mh_B[n] * T + mh_C[n] * e) / bmvn;
            }
            // extended for final empirical term
            sigma = mh_alpha * v;
            // mh_extended is false, so this branch is skipped. The sigma < 50 test caps exp(sigma)
            // at about 5.2e21.
            if (mh_extended && sigma < 50)
            {
                a = exp(sigma);
                p += (mh_A[mh_A.Count - 1] + mh_B[mh_B.Count - 1] * T + mh_C[mh_C.Count - 1] * e) / (a * (1 + mh_alpha * a));
            }
            // This method has no failure path and reports success.
            return true;
        }
        /// <summary>
        /// Specific enthalpy of R227ea from temperature and specific volume
        /// </summary>
        public override bool h_Tv(ref double T,
                                  ref double v,
                                  out double h)
        {
            // Overwritten by p_Tv. The pressure feeds the p·v term at the end.
            double p_out = -1.0;
            if (!p_Tv(ref T, ref v, out p_out))
            {
                h = Double.NaN;
                return false;
            }


            double bmv = v - mh_b; // (v-b)
            double h1 = 0;
            double h2 = 0;
            double bmvn2 = bmv; // (v-b)^(n-2)
            double bmvn3 = 0;
            double delta_h, sigma, a;

            // Builds the volume integrals: h1 from the A entries and h2 from the C entries. Entry
            // n is divided by (n+1)·(v − b)^(n+1), the antiderivative of the 1/(v − b)^(n+2) terms
            // in p_Tv.
            for (int n = 0; n < mh_A.Count - 1; ++n)
            {
                // With mh_offset = 2 the factor is n+1. For example, n = 0 gives 1·(v − b), n = 1
                // gives 2·(v − b)², and n = 2 gives 3·(v − b)³.
                bmvn3 = (n-1+mh_offset) * bmvn2;
                bmvn2 = bmv * bmvn2; // (v-b)^(n-2)
                h1 += mh_A[n] / bmvn3;
                h2 += mh_C[n] / bmvn3;
            }
            // extended for final empirical term
            sigma = mh_alpha * v;
            // Same extended-term slot as in p_Tv, with a tighter sigma < 40 cutoff. It is skipped
            // while mh_extended is false.
            if (mh_extended && sigma < 40)
            {
                double inv_term = exp(-sigma);
                double term = (1 / mh_alpha) * (inv_term - mh_alpha * (1 + (1 / mh_alpha) * inv_term));
                h1 += mh_A[mh_A.Count - 1] * term;
                h2 += mh_C[mh_C.Count - 1] * term;
            }
            // Applies the C-term temperature factor e·(1 + K·T/Tcr) once, after the sum.
            h2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * h2;

            // integration of cp1, cp2, and cp3 
            delta_h = 0;
            a = T; // T^n
            // Integrates the polynomial part of the heat capacity. Entry k adds
            // mh_cp[k]·T^(k+1)/(k+1), and a gains one power of T on each pass.
            for (int k = 0; k < 5; ++k)
            {
                delta_h += mh_cp[k] * a / (1 + k);
                a = T * a;
            }
            // Integral of the mh_cp[5]/T term.
            delta_h += mh_cp[5] * log(T);
            a = T;
            // Integrates the inverse powers. For k = 6, 7, 8, a runs T, T², T³, which gives
            // −mh_cp[6]/T, −mh_cp[7]/(2T²) and −mh_cp[8]/(3T³).
            for (int k = 6; k < 9; ++k)
            {
                delta_h += mh_cp[k] / ((5-k)*a);
                a = T*a;
            }

            double p10 = p_out * v;
            sigma = R * T; // for calculation of h when alpha = 0
            // Adds the volume terms, the heat-capacity integral and p·v − R·T.
            h = h1 + h2 + delta_h + (p10 - sigma);
            return true;
        }
        /// <summary>
        /// Specific entropy of R227ea from temperature and specific volume
        /// </summary>
        public override bool s_Tv(ref double T,
                                  ref double v,
                                  out double s)
        {
            // p_Tv runs first with the same T and v. Only its success flag is used here.
            double p_out = -1.0;
            if (!p_Tv(ref T, ref v, out p_out))
            {
                s = System.Double.NaN;
                return false;
            }    

            double bmv = v - mh_b; // (v-b)
            double s1 = 0;
            double s2 = 0;
            double bmvn2 = bmv; // (v-b)^(n-2)
            double bmvn3 = 0;
            double delta_s, a, sigma;

            // Uses the same (n+1)·(v − b)^(n+1) divisors as h_Tv, but sums B into s1 and C into
            // s2.
            for (int n = 0; n < mh_B.Count - 1; ++n)
            {
                bmvn3 = (n-1+mh_offset) * bmvn2;
                bmvn2 = bmv * bmvn2; // (v-b)^(n-2)
                s1 += mh_B[n] / bmvn3;
                s2 += mh_C[n] / bmvn3;
            }
            // extended for final empirical term
            sigma = mh_alpha * v;
            // Extended-term branch, skipped while mh_extended is false.
            if (mh_extended && sigma < 40)
            {
                double inv_term = exp(-sigma);
                double term = (1 / mh_alpha) * (inv_term - mh_alpha * (1 + (1 / mh_alpha) * inv_term));
                s1 += mh_A[mh_A.Count - 1] * term;
                s2 += mh_C[mh_C.Count - 1] * term;
            }
            // s1 now holds −Σ B_n/((n+1)(v − b)^(n+1)).
            s1 = -s1;
            // Scales the C sum by K·exp(−K·T/Tcr)/Tcr, the size of that factor's temperature
            // derivative.
            s2 = (mh_K*exp(-mh_K * T / Tcr) / Tcr) * s2;

            // integration of cp1, cp2, and cp3 over dT/T
            delta_s = mh_cp[0] * log(T);
            // Together with the line above, integrates mh_cp over dT/T: mh_cp[0]·ln T plus
            // mh_cp[k]·T^k/k for k = 1 to 4.
            a = T;
            for (int k = 1; k < 5; ++k)
            {
                delta_s += mh_cp[k] * a / k;
                a = T * a;
            }
            a = T;
            // For k = 5 to 8, a runs T to T⁴, giving mh_cp[k]/((4−k)·T^(k−4)). For example, k = 5
            // gives −mh_cp[5]/T.
            for (int k = 5; k < 9; ++k)
            {
                delta_s += mh_cp[k]/((4-k)*a);
                a = T * a;
            }
            // Volume and temperature term R·ln((v − b)/T).
            double s3 = R * log( bmv / T);
            s = s1 + s2 + delta_s + s3 + mh_sref;
            return true;
        }
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Evaluates the boundary pressure at T from bnd_p_T_B_coeffs through the shared
            // evaluate_cheb_1d, passing Tmin and the fixed 80. The helper's flag is returned
            // unchanged.
            bool b = evaluate_cheb_1d(Tmin, 80, ref bnd_p_T_B_coeffs, ref T, out _out);
            return b;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            // Same as bnd_p_T_B, but uses the bnd_p_T_D_coeffs list.
            bool b = evaluate_cheb_1d(Tmin, 80, ref bnd_p_T_D_coeffs, ref T, out _out);
            return b;
        }
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // Starts midway between Tmin and Tcr: (203.15 + 374.9)/2 = 289.025 K.
            double T0 = (Tmin+Tcr)/2.0;
            double T1 = 0.0;
            double g0;
            double g1;
            double delta;
            double stab;
            // Takes at most iter_max_default (100) Newton steps.
            for (int i = 0; i < iter_max_default; ++i)
            {
                bnd_p_T_B(T0, out g0);
                T1 = T0 + dT_step;
                bnd_p_T_B(T1, out g1);
                // Forward-difference slope dp/dT in Pa/K.
                delta = (g1-g0) / dT_step;
                // Steps i = 0 to 5 are damped to a quarter; full steps start at i = 6. For
                // example, a mismatch of 1000 Pa with a slope of 400 Pa/K gives a full step of 2.5
                // K, which damping cuts to 0.625 K.
                if (i > nstab_default)
                    stab = 1;
                else stab = stab_default;
                // Newton update towards bnd_p_T_B(T) = p_sat.
                T1 = T0 - stab*(g0-p_sat)/delta;

                // Converges only when the step in T and the pressure mismatch at T0 are both below
                // 1e-9 relative, as measured by rel_diff.
                if (rel_diff(ref T0, ref T1) < rel_diff_limit && rel_diff(ref g0, ref p_sat) < rel_diff_limit)
                {
                    T = T1;
                    return true;
                }
                T0 = T1;
            }
            // Without convergence, T is set to NaN and the method returns false.
            T = Double.NaN;
            return false;
        }
        public override bool T_D_p(ref double p_sat, out double T)
        {
            // Same damped Newton search as T_B_p, applied to bnd_p_T_D, with the same start, step
            // width, damping and stopping rule.
            double T0 = (Tmin+Tcr)/2.0;
            double T1 = 0.0;
            double g0;
            double g1;
            double delta;
            double stab;
            for (int i = 0; i < iter_max_default; ++i)
            {
                bnd_p_T_D(T0, out g0);
                T1 = T0 + dT_step;
                bnd_p_T_D(T1, out g1);
                delta = (g1-g0) / dT_step;
                if (i > nstab_default)
                    stab = 1;
                else stab = stab_default;
                T1 = T0 - stab*(g0-p_sat)/delta;

                if (rel_diff(ref T0, ref T1) < rel_diff_limit && rel_diff(ref g0, ref p_sat) < rel_diff_limit)
                {
                    T = T1;
                    return true;
                }
                T0 = T1;
            }
            T = Double.NaN;
            return false;
        }
        /// <summary>
        /// A coefficients, which carry no temperature factor in p_Tv. The final 0.0 is the slot
        /// used only by the extended term.
        /// </summary>
        private System.Collections.Generic.List<double> mh_A = new System.Collections.Generic.List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0.0 };
        /// <summary>
        /// B coefficients, multiplied by T in p_Tv and summed into s1 in s_Tv.
        /// </summary>
        private System.Collections.Generic.List<double> mh_B = new System.Collections.Generic.List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0.0 };
        /// <summary>
        /// C coefficients, multiplied by exp(−mh_K·T/Tcr).
        /// </summary>
        private System.Collections.Generic.List<double> mh_C = new System.Collections.Generic.List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 };
        /// <summary>
        /// Controls the extended term in p_Tv, h_Tv and s_Tv. It is false here, so only the first
        /// four entries of each list are used.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Heat-capacity coefficients. Entries 0 to 4 multiply T^0 to T^4 and entries 5 to 8
        /// multiply T^−1 to T^−4, as the integration loops show.
        /// </summary>
        private System.Collections.Generic.List<double> mh_cp = new System.Collections.Generic.List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0 };
        /// <summary>
        /// Series coefficients read by bnd_p_T_B; the leading terms are largest and the later ones
        /// decay.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_B_coeffs = new System.Collections.Generic.List<double>() { 706791.183871297, 1051212.17933247, 435444.891389257, 94747.7422782382, 8632.49397440076, 594.407293660738, 443.618746705924, 145.122927034785, 40.9032526783223, 15.2322123235538, 4.9033859430046, 1.53341434162367, 0.593559592848678, 0.296442192780307, 0.167091045632389, 0.0973636060967717, 0.0602209201923507, 0.0369029768383292, 0.0211504423462113, 0.0118769891361055, 0.00667125866269992, 0.00364628772625029, 0.00191111112605628, 0.00102243181783995, 0.000490385450257291, 0.000257263900038655 };
        /// <summary>
        /// Coefficients for bnd_p_T_D. They agree with the B list to roughly ten significant
        /// digits.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_D_coeffs = new System.Collections.Generic.List<double>() { 706791.183871312, 1051212.17933245, 435444.891389251, 94747.7422782489, 8632.49397438522, 594.407293678926, 443.618746682052, 145.122927039105, 40.9032527133456, 15.2322122938694, 4.90338594735564, 1.53341435683671, 0.593559600368257, 0.296442176817322, 0.167091015826, 0.097363634031237, 0.0602209139771042, 0.0369029813445332, 0.0211504348051053, 0.011876974948404, 0.0066712828321202, 0.00364629079037525, 0.00191110337310101, 0.00102243942543233, 0.000490380831697409, 0.000257271238821621 };

    }
}

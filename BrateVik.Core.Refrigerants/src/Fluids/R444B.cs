/*
 * Describes the R444B refrigerant for the Refrigerant base class. It pairs fixed critical and
 * range constants, exposed through overriding getters, with an MH equation of state that gives
 * pressure, enthalpy and entropy from temperature and specific volume. It also holds two boundary
 * pressure curves and their inverses. h_Tv and s_Tv each call p_Tv first and return NaN with false
 * if it fails; h_Tv also uses the returned pressure in its p·v term. T_B_p and T_D_p find the
 * temperature on bnd_p_T_B and bnd_p_T_D for a given pressure by a damped Newton iteration whose
 * slope is a forward difference over dT_step. All coefficient lists are instance fields that the
 * methods only read.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    // pure_fluid_class_imports.mako
    // pure_fluid_imports.mako
    
    // pure_fluid_class_start.mako
    [RefrigerantDescriberAttribute(Fluid="R444B")]
    public class R444B : Refrigerant, IRefrigerant
    {
    // pure_fluid_class_defs.mako
    #region "pure_fluid_class_defs.mako"
            public const double pcr          = 5384670.72662351933494210243225097656;
            /// <summary>
            /// Critical temperature. It divides T inside exp(-mh_K·T/Tcr) in all three state
            /// functions, and dT_step below is derived from it.
            /// </summary>
            public const double Tcr          = 368.77080565921638484120486490428;
            public const double vcr          = 0.00230175294828308940280285864733034;
            /// <summary>
            /// Gas constant in the R·T/(v − mh_b) pressure term, the R·T part of h_Tv and the R·ln
            /// term of s_Tv.
            /// </summary>
            public const double R            = 114.27313107739022931815427122075;
            public const double pmin         = 6207.23241385420048934221267700195;
            public const double pmax         = 3761056.47905410360544919967651367188;
            public const double Tmin         = 183.14999999999998;
            public const double Tmax         = 413.15000000000000000000000000000;
            public const double vmin         = 0.00072176003566132872502370305254466;
            public const double vmax         = 7.60365459420274519556839831173419952;
            /// <summary>
            /// Shared tolerance for the two convergence tests in T_B_p and T_D_p: the temperature
            /// step and the pressure mismatch.
            /// </summary>
            private const double rel_diff_limit = 1e-9;
            private const double eps_limit = double.Epsilon;
            /// <summary>
            /// Maximum number of Newton steps in T_B_p and T_D_p; after that they return NaN and
            /// false.
            /// </summary>
            private const int iter_max_default = 100;
            /// <summary>
            /// Iteration indices 0 through 5 use the damped factor stab_default; because the test
            /// is iter &gt; 5, later iterations use a full step.
            /// </summary>
            private const int nstab_default = 5;
            private const double stab_default = 0.25;
            private const int iter_max_default_liq = 1000;
            private const int nstab_default_liq = 50;
            private const double stab_default_liq = 0.25;
            /// <summary>
            /// Relative step size: dT_step equals 0.0000122 × Tcr (0.0000122 × 368.771 ≈ 0.004499
            /// K), and dv_step equals 0.0000122 × vcr (≈ 2.808e-8).
            /// </summary>
            private const double delta_default = 0.0000122;
    
            private const double dT_step = 0.00449900382904244045650250155465852;
    
            private const double dv_step = 0.00000002808138596905369109432269390;

            /// <summary>
            /// mh_offset = 2 reduces the divisor (i − 1 + mh_offset) in h_Tv and s_Tv to i + 1,
            /// giving 1, 2, 3 and 4.
            /// </summary>
            private const int mh_offset = 2;
            /// <summary>
            /// Subtracted from v before every power in the state functions; at v equal to mh_b
            /// their denominators are zero.
            /// </summary>
            private const double mh_b = 0.0007836150174561825;
            /// <summary>
            /// Decay constant of the temperature factor exp(-mh_K·T/Tcr); at T = Tcr the factor is
            /// exp(−5.1086) ≈ 0.00605.
            /// </summary>
            private const double mh_K = 5.108610128493509;
            /// <summary>
            /// mh_alpha and mh_cdot are read only in the extended-term blocks, which require
            /// mh_extended to be true.
            /// </summary>
            private const double mh_alpha = 0.0;
            private const double mh_cdot = 0.0;
            /// <summary>
            /// Constant offsets added last in h_Tv and s_Tv; they fix the reference zero of
            /// enthalpy and entropy.
            /// </summary>
            private const double mh_href = 0.0;
            private const double mh_sref = -1306.7449553442102;

            public override string Fluid 
            {
                // Fluid name; it is the same string as the one in the class attribute.
                get { return "R444B"; }
            }

            /// <summary>
            /// The get_const_ properties hand the constants above to code that holds only the base
            /// type.
            /// </summary>
            public override double get_const_pcr
            {
                get { return pcr; }
            }

            public override double get_const_Tcr
            {
                get { return Tcr; }
            }

            public override double get_const_vcr
            {
                get { return vcr; }
            }

            public override double get_const_R
            {
                get { return R; }
            }

            public override double get_const_pmin
            {
                get { return pmin; }
            }

            public override double get_const_pmax
            {
                get { return pmax; }
            }

            public override double get_const_Tmin
            {
                get { return Tmin; }
            }

            public override double get_const_Tmax
            {
                get { return Tmax; }
            }

            public override double get_const_vmax
            {
                get { return vmax; }
            }
      #endregion
    
    
    
    // residual_cpp_MH.mako
    #region "residual_cpp_MH.mako"
     private List<double> mh_A = new List<double>(){-1.3352064026730911e2,3.8305524230687303e-1,-1.5624999467979388e-3,5.5041176600361193e-6,0.0000000000000000e0};    
     /// <summary>
     /// mh_A, mh_B and mh_C hold one coefficient per residual term. Indices 0 to 3 are used by the
     /// loops, and index 4 only by the extended blocks.
     /// </summary>
     private List<double> mh_B = new List<double>(){1.1160605722349776e-1,-4.8829126887277057e-4,2.9624353806501870e-6,-1.1885169936235574e-8,0.0000000000000000e0};    
     private List<double> mh_C = new List<double>(){-2.1446374772337003e3,2.5251590903185202e0,3.0215222060303658e-2,-1.4775915048811603e-4,0.0000000000000000e0};    
     /// <summary>
     /// While this is false, the extended blocks are skipped and index 4 of the A, B and C lists is
     /// not read.
     /// </summary>
     private bool mh_extended = false;
     /// <summary>
     /// Ideal-gas heat capacity coefficients. The integrals in h_Tv match cp(T) = cp0 + cp1·T + … +
     /// cp4·T⁴ + cp5/T + cp6/T² + cp7/T³ + cp8/T⁴, and s_Tv integrates cp/T.
     /// </summary>
     private List<double> mh_cp = new List<double>(){614.718740701857,1.02371246778146,-0.00148810756794919,6.34714671409685e-06,-5.96575029017505e-09,25142.8180630971,-2.02992857740616e+07,1.83358355729903e+09,0.0};
     
     // MH equation of state functions
     public override bool p_Tv(ref double T, ref double v, out double p)
     {
         // Temperature factor applied to each mh_C coefficient.
         double eT = exp(-mh_K * T / Tcr);
         // B begins as (v − mh_b) and gains one power before each residual term, so the four terms
         // divide by (v − mh_b)² up to (v − mh_b)⁵.
         double B = v - mh_b;
         p = (R * T / B);
         for (int i = 0; i < 4; i++)
         {
             B *= (v - mh_b);
             // For example, with v − mh_b = 0.02, term 0 is divided by 4e-4 and term 3 by 3.2e-9.
             p += (mh_A[i] + mh_B[i] * T + mh_C[i] * eT) / B;
         }
     
         // extended equation limits
         double arg = mh_cdot * v;
         // Guards exp(arg) against overflow when the extension is switched on.
         if (mh_extended && arg < 50.0)
         {
             // Handle overflow problems with exponential term
             double p_ext = exp(arg);
             p += (mh_A[4] + mh_B[4] * T + mh_C[4] * eT) / (p_ext * (1.0 + mh_cdot * p_ext));
         }
         // Nothing in this method can fail, so it always returns true.
         return true;
     }
     
     public override bool h_Tv(ref double T, ref double v, out double h)
     {
         double p;
         // h_Tv needs this pressure for p·v; if p_Tv fails, h is NaN and false is returned.
         if (!p_Tv(ref T, ref v, out p))
         {
             h = double.NaN;
             return false;
         }
     
         double B = v - mh_b;
         double dA = 0.0, dC = 0.0, Btot = B, denom = 0.0;
         for (int i = 0; i < 4; i++)
         {
             // denom = (i + 1)·(v − mh_b)^(i+1), the volume integral of the pressure term with
             // power i + 2. For example, i = 1 gives 2·(v − mh_b)².
             denom = (i - 1 + mh_offset) * Btot;
             // Btot advances after denom is set, so it always runs one power behind the value p_Tv
             // used for the same i.
             Btot *= (v - mh_b);
             dA += mh_A[i] / denom;
             dC += mh_C[i] / denom;
         }
     
         // extended equation limits
         double arg = mh_cdot * v;
         if (mh_extended && arg < 40.0)
         {
             // Handle overflow problems with exponential term
             double p_ext = exp(-arg);
             double ext_term = (1.0 / mh_cdot) * (p_ext - mh_alpha * (1.0 + (1.0 / mh_cdot) * p_ext));
             dA += mh_A[4] * ext_term;
             dC += mh_C[4] * ext_term;
         }
         // The C sum is scaled by exp(−K·T/Tcr)·(1 + K·T/Tcr). The mh_B coefficients never enter
         // the enthalpy.
         dC = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * dC;
         double idealpart = 0.0, Tmult = T;
         // ∫cp dT for the polynomial terms: cp_i·T^(i+1)/(i+1) for i = 0 to 4.
         for (int i = 0; i <= 4; i++) { idealpart += mh_cp[i] * Tmult / (i + 1); Tmult = T * Tmult; }
         // ln T requires T > 0.
         idealpart += mh_cp[5] * log(T);
         Tmult = T;
         // cp6 to cp8 divide by T² to T⁴ and integrate to cp_i/((5 − i)·T^(i−5)), for example
         // −cp7/(2T²).
         for (int i = 6; i < 9; i++) { idealpart += mh_cp[i] / ((5.0 - i) * Tmult); Tmult = T * Tmult; }
     
         double p_nounit = p;
         // Residual A and C parts, the ideal-gas integral, and the p·v − R·T departure, shifted by
         // mh_href.
         h = dA + dC + idealpart + (p_nounit * v - (R) * T) + mh_href;
     
         return true;
     }
     
     public override bool s_Tv(ref double T, ref double v, out double s)
     {
         double p;
         // Entropy needs only the success flag from p_Tv; on failure s is NaN.
         if (!p_Tv(ref T, ref v, out p))
         {
             s = double.NaN;
             return false;
         }
     
         double B = v - mh_b;
         double dB = 0.0, dC = 0.0, Btot = B, denom = 0.0;
         for (int i = 0; i < 4; i++)
         {
             // Same (i + 1)·(v − mh_b)^(i+1) divisors as h_Tv, applied here to mh_B and mh_C.
             denom = (i - 1 + mh_offset) * Btot;
             Btot *= (v - mh_b);
             dB += mh_B[i] / denom;
             dC += mh_C[i] / denom;
         }
     
         // extended equation limits to handle numerical overflow
         double arg = mh_cdot * v;
         if (mh_extended && arg < 40.0)
         {
             // Handle overflow problems with exponential term
             double p_ext = exp(-arg);
             double ext_term = (1.0 / mh_cdot) * (p_ext - mh_alpha * (1.0 + (1.0 / mh_cdot) * p_ext));
             dB += mh_A[4] * ext_term;
             dC += mh_C[4] * ext_term;
         }
         // The B sum enters with a minus sign, and the C sum with +K/Tcr·exp(−K·T/Tcr), matching
         // the sign of d/dT of the exponential. The mh_A coefficients do not enter s_Tv.
         dB = -dB;
         dC = mh_K * exp(-mh_K * T / Tcr) / Tcr * dC;
         double idealpart = 0, Tmult = T;
         // ∫cp/T dT: cp0·ln T, then cp_i·T^i/i for i = 1 to 4, then cp_i/((4 − i)·T^(i−4)) for i =
         // 5 to 8.
         idealpart = mh_cp[0] * log(T);
         for (int i = 1; i < 5; i++) { idealpart += mh_cp[i] * Tmult / i; Tmult *= T; };
         Tmult = T;
         for (int i = 5; i < 9; i++) { idealpart += mh_cp[i] / ((4 - i) * Tmult); Tmult *= T; }
         // B still holds (v − mh_b) from before the loop, so this log needs v above mh_b.
         double gaspart = R * log(B / T);
     
         // mh_sref shifts the entropy by a constant.
         s = dB + dC + idealpart + gaspart + mh_sref;
     
         return true;
     }
    #endregion
    // bound_values_MH.mako
    #region "bound_values_MH.mako"
     public override bool bnd_p_T_B(double T, out double _out)
     {
        bool success;
        // Passes 193.15 and 80.0 with the B coefficients to evaluate_cheb_1d and returns its flag.
        // Note that the first argument here is 193.15, whereas Tmin is 183.15.
        success = evaluate_cheb_1d(193.14999999999998, 80.0, ref bnd_p_T_B_coeffs, ref T, out _out);
        return success;
    }
     public override bool bnd_p_T_D(double T, out double _out)
     {
        bool success;
        // Same call for the D curve, with the same 193.15 and 80.0 arguments.
        success = evaluate_cheb_1d(193.14999999999998, 80.0, ref bnd_p_T_D_coeffs, ref T, out _out);
        return success;
    }
     /// <summary>
     /// Coefficients passed by reference to evaluate_cheb_1d; the leading entries dominate, and the
     /// tail shrinks to below 1e-4 in magnitude.
     /// </summary>
     private List<double> bnd_p_T_B_coeffs = new List<double>(){1336585.92342082108929753303527832031,1938715.81483624642714858055114746094,747386.21702208219654858112335205078,138093.26989910112810879945755004883,4958.51962362692495297454297542572,-1666.27405155377258095843717455864,-275.76543823878923179360572248697,-178.27284332885221814781613647938,-95.57048256516210201042983122170,-43.03703495239793865965739157051,-21.17335545545791859213859181479,-10.19251888077711377125755241001,-4.81521999218698745509880652465,-2.28140544544877546696810224400,-1.09566726349987677756168423416,-0.54067484120261719848987355451,-0.26970055316845267327397344148,-0.13242795707092469055074371504,-0.06482111768194710528305114496,-0.03299214645540134259138750249,-0.01734368910505634891295433044,-0.00873121480392335166329474473,-0.00389261053362392922217249125,-0.00141543358509397388419694826,-0.00040574137574897199077144639,-0.00006366978025410812399128031};
     private List<double> bnd_p_T_D_coeffs = new List<double>(){1141517.49269464099220931530000000000,1709811.01186003606394976005000000000,722433.03616631647013127803800000000,164787.65604321184591203928000000000,18312.26648604374870352446000000000,2314.32880146516008912213600000000,1173.96579341917124154116600000000,426.31113135897058925998400000000,158.35487981721000067585000000000,68.98307860140160089501400000000,29.16614221220670060254100000000,12.68934957061732254337700000000,5.74581404220248230997370000000,2.71120221104956803956122000000,1.42964104956236977888536000000,0.83188150603882229786160000000,0.41111025001662104623346000000,0.05846556751869944234525760000,-0.13300071794114999636386200000,-0.10365274970885399492651400000,0.03248710498965160308731340000,0.12539528622034399190979200000,0.11537922358883700642780100000,0.08527441944330670281502260000,0.06495950344712259590335950000,0.05643720033890960088233430000};

    #endregion
    
    // vectorized_functions.mako
    
    	#region "special"
        
        /// <summary>
        /// Get just the temperature on the phase boundary [K]
        /// </summary>
		/// <param name="p_sat">Pressure [Pa]</param>
		/// <param name="T">Temperature [K]</param>
        /// <returns>A boolean value for success of the algorithm</returns>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // The start value is the midpoint of Tmin and Tcr: (183.15 + 368.771)/2 ≈ 275.960 K.
            double T_guess = 275.96040282960818438650421006540;
            double T_new, p_bounding, p_bounding_dT, p_bounding_dT_offset, eta;
    
            // At most 100 Newton steps.
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_B(T_guess, out p_bounding);
                T_new = T_guess + dT_step;
                bnd_p_T_B(T_new, out p_bounding_dT_offset);
                // Forward-difference slope over dT_step ≈ 0.0045 K, using a second evaluation of
                // the curve.
                p_bounding_dT = (p_bounding_dT_offset - p_bounding) / dT_step;
                // Iterations 0 to 5 take a quarter of the Newton step; iteration 6 onward takes
                // all of it. For example, a 2000 Pa mismatch on a 50000 Pa/K slope moves T by 0.01
                // K while damped and by 0.04 K after that.
                eta = (iter > nstab_default) ? 1 : stab_default;
                // If the slope is zero, this division yields infinity or NaN.
                T_new = T_guess - eta * (p_bounding - p_sat) / p_bounding_dT;
                // Two tests must both pass: the relative T change is below 1e-9, and the pressure
                // evaluated at T_guess matches p_sat to within 1e-9 relative.
                if (rel_diff(ref T_guess, ref T_new) < rel_diff_limit && rel_diff(ref p_bounding, ref p_sat) < rel_diff_limit)
                {

                    // Returns the newest estimate, T_new, rather than the T_guess that was tested.
                    T = T_new;
                    return true;
                }
                T_guess = T_new;
            }
            
            // After 100 iterations without meeting both tests, T is NaN and the result is false.
            T = double.NaN;
            return false;
        }
        
        /// <summary>
        /// Get just the temperature on the phase boundary [K]
        /// </summary>
		/// <param name="p_sat">Pressure [Pa]</param>
		/// <param name="T">Temperature [K]</param>
        /// <returns>A boolean value for success of the algorithm</returns>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            // Same start temperature, ≈ 275.960 K, as T_B_p.
            double T_guess = 275.96040282960818438650421006540;
            double T_new, p_bounding, p_bounding_dT, p_bounding_dT_offset, eta;
    
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_D(T_guess, out p_bounding);
                T_new = T_guess + dT_step;
                bnd_p_T_D(T_new, out p_bounding_dT_offset);
                // Slope of the D curve by the same forward difference.
                p_bounding_dT = (p_bounding_dT_offset - p_bounding) / dT_step;
                // The same quarter-step damping for the first six iterations.
                eta = (iter > nstab_default) ? 1 : stab_default;
                T_new = T_guess - eta * (p_bounding - p_sat) / p_bounding_dT;
                // The same two-part convergence test, with the pressure taken at T_guess.
                if (rel_diff(ref T_guess, ref T_new) < rel_diff_limit && rel_diff(ref p_bounding, ref p_sat) < rel_diff_limit)
                {

                    T = T_new;
                    return true;
                }
                T_guess = T_new;
            }
            
            // Failure after 100 iterations gives NaN and false.
            T = double.NaN;
            return false;
        }
		#endregion

    // pure_fluid_class_end.mako
    }// public class R444B  : Refrigerant, IRefrigerant
    // pure_fluid_end.mako
} // namespace BrateVik.Core.Refrigerants.Fluids

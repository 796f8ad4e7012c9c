/*
 * Describes the R445A refrigerant for the Refrigerant base class. It holds critical and range
 * constants behind overriding getters, two hint values, an MH equation of state for pressure,
 * enthalpy and entropy in terms of temperature and specific volume, and two boundary pressure
 * curves with their inverses. h_Tv and s_Tv start by calling p_Tv and return NaN with false if it
 * fails; h_Tv reuses that pressure in its p·v term. T_B_p and T_D_p invert bnd_p_T_B and bnd_p_T_D
 * for temperature by a damped Newton iteration whose slope is a forward difference over dT_step.
 * The coefficient lists are instance fields that are only read.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    // pure_fluid_class_imports.mako
    // pure_fluid_imports.mako
    
    // pure_fluid_class_start.mako
    [RefrigerantDescriberAttribute(Fluid="R445A")]
    public class R445A : Refrigerant, IRefrigerant
    {
    // pure_fluid_class_defs.mako
    #region "pure_fluid_class_defs.mako"
            public const double pcr          = 4544393.08331111073493957519531250000;
            /// <summary>
            /// Critical temperature; it scales T in exp(-mh_K·T/Tcr), and dT_step below is derived
            /// from it.
            /// </summary>
            public const double Tcr          = 379.18636895476549405739829596668;
            public const double vcr          = 0.00212909500421578016411861230858164;
            /// <summary>
            /// Gas constant in the R·T/(v − mh_b) pressure term, the R·T part of h_Tv and R·ln((v −
            /// mh_b)/T) in s_Tv.
            /// </summary>
            public const double R            = 80.64052786705074947524979873002;
            public const double pmin         = 6720.70768326554387389144673943520;
            public const double pmax         = 3081117.48240079642087221145629882813;
            public const double Tmin         = 203.14999999999998;
            public const double Tmax         = 453.15000000000000000000000000000;
            public const double vmin         = 0.00069713905293339359236108881865284;
            public const double vmax         = 5.435665276539394;
            /// <summary>
            /// Tolerance shared by the temperature-step test and the pressure-mismatch test in
            /// T_B_p and T_D_p.
            /// </summary>
            private const double rel_diff_limit = 1e-9;
            private const double eps_limit = double.Epsilon;
            /// <summary>
            /// Iteration cap for the boundary inversions; when it is reached they return NaN and
            /// false.
            /// </summary>
            private const int iter_max_default = 100;
            /// <summary>
            /// Iterations 0 through 5 use the damped factor stab_default; because the test is iter
            /// &gt; 5, later ones take the full step.
            /// </summary>
            private const int nstab_default = 5;
            private const double stab_default = 0.25;
            private const int iter_max_default_liq = 1000;
            private const int nstab_default_liq = 50;
            private const double stab_default_liq = 0.25;
            /// <summary>
            /// Relative step size: dT_step equals 0.0000122 × Tcr (0.0000122 × 379.186 ≈ 0.004626
            /// K), and dv_step equals 0.0000122 × vcr (≈ 2.597e-8).
            /// </summary>
            private const double delta_default = 0.0000122;
    
            private const double dT_step = 0.00462607370124813853838853430364372;
    
            private const double dv_step = 0.00000002597495905143251790811574713;

            /// <summary>
            /// mh_offset = 2 makes the divisor (i − 1 + mh_offset) in h_Tv and s_Tv equal to i + 1.
            /// </summary>
            private const int mh_offset = 2;
            /// <summary>
            /// Subtracted from v before each power in the state functions; v equal to mh_b gives
            /// zero denominators.
            /// </summary>
            private const double mh_b = 0.0007836150174561825;
            /// <summary>
            /// Decay constant of exp(-mh_K·T/Tcr); at T = Tcr the factor is about 0.00605.
            /// </summary>
            private const double mh_K = 5.108610128493509;
            /// <summary>
            /// mh_alpha and mh_cdot appear only in the extended-term blocks, which need mh_extended
            /// to be true.
            /// </summary>
            private const double mh_alpha = 0.0;
            private const double mh_cdot = 0.0;
            /// <summary>
            /// Offsets added last in h_Tv and s_Tv to set the reference zero of enthalpy and
            /// entropy.
            /// </summary>
            private const double mh_href = 0.0;
            private const double mh_sref = -1306.7449553442102;

            public override string Fluid 
            {
                // Fluid name; it is the same string as the one in the class attribute.
                get { return "R445A"; }
            }

        /// <summary>
        /// Overrides the base-class minimum-pressure hint with 31300 Pa for this fluid.
        /// </summary>
        public override double HintMinPressureInPascal
        {
            get { return 31300.0; }
        }

        /// <summary>
        /// Overrides the base-class critical-temperature margin hint with 10.0.
        /// </summary>
        public override double HintCriticalTemperatureMargin
        {
            get { return 10.0; }
        }

            /// <summary>
            /// The get_const_ properties expose the constants above through the base type.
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
     /// mh_A, mh_B and mh_C hold one coefficient per residual term. Entries 0 to 3 feed the loops,
     /// and entry 4 feeds only the extended blocks.
     /// </summary>
     private List<double> mh_B = new List<double>(){1.1160605722349776e-1,-4.8829126887277057e-4,2.9624353806501870e-6,-1.1885169936235574e-8,0.0000000000000000e0};    
     private List<double> mh_C = new List<double>(){-2.1446374772337003e3,2.5251590903185202e0,3.0215222060303658e-2,-1.4775915048811603e-4,0.0000000000000000e0};    
     /// <summary>
     /// False here, so the extended blocks are skipped and entry 4 of the A, B and C lists is not
     /// read.
     /// </summary>
     private bool mh_extended = false;
     /// <summary>
     /// Ideal-gas heat capacity coefficients. h_Tv integrates cp(T) = cp0 + … + cp4·T⁴ + cp5/T +
     /// cp6/T² + cp7/T³ + cp8/T⁴, and s_Tv integrates cp/T.
     /// </summary>
     private List<double> mh_cp = new List<double>(){614.718740701857,1.02371246778146,-0.00148810756794919,6.34714671409685e-06,-5.96575029017505e-09,25142.8180630971,-2.02992857740616e+07,1.83358355729903e+09,0.0};
     
     // MH equation of state functions
     public override bool p_Tv(ref double T, ref double v, out double p)
     {
         // Temperature factor that multiplies every mh_C coefficient.
         double eT = exp(-mh_K * T / Tcr);
         // B is (v − mh_b) for the ideal-like term and gains a power before each residual term,
         // reaching (v − mh_b)⁵ on the last one.
         double B = v - mh_b;
         p = (R * T / B);
         for (int i = 0; i < 4; i++)
         {
             B *= (v - mh_b);
             // For example, with v − mh_b = 0.001, the four terms divide by 1e-6, 1e-9, 1e-12 and
             // 1e-15, so small volumes are dominated by the high powers.
             p += (mh_A[i] + mh_B[i] * T + mh_C[i] * eT) / B;
         }
     
         // extended equation limits
         double arg = mh_cdot * v;
         // Prevents exp(arg) from overflowing when the extension is enabled.
         if (mh_extended && arg < 50.0)
         {
             // Handle overflow problems with exponential term
             double p_ext = exp(arg);
             p += (mh_A[4] + mh_B[4] * T + mh_C[4] * eT) / (p_ext * (1.0 + mh_cdot * p_ext));
         }
         // The method has no failing branch and reports success in every case.
         return true;
     }
     
     public override bool h_Tv(ref double T, ref double v, out double h)
     {
         double p;
         // The pressure feeds the p·v term below; a failed p_Tv leaves h as NaN.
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
             // power i + 2. For example, i = 2 gives 3·(v − mh_b)³.
             denom = (i - 1 + mh_offset) * Btot;
             // Btot is advanced after use, keeping denom one power below the matching pressure
             // term.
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
         // The C sum is multiplied by exp(−K·T/Tcr)·(1 + K·T/Tcr). The B coefficients do not
         // appear in h_Tv.
         dC = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * dC;
         double idealpart = 0.0, Tmult = T;
         // Polynomial part of ∫cp dT, cp_i·T^(i+1)/(i+1) for i = 0 to 4, with Tmult holding
         // T^(i+1).
         for (int i = 0; i <= 4; i++) { idealpart += mh_cp[i] * Tmult / (i + 1); Tmult = T * Tmult; }
         // cp5/T integrates to a log, so T must be positive.
         idealpart += mh_cp[5] * log(T);
         Tmult = T;
         // The last three coefficients divide by T² to T⁴; (5 − i) gives −1, −2 and −3, for
         // example −cp8/(3T³).
         for (int i = 6; i < 9; i++) { idealpart += mh_cp[i] / ((5.0 - i) * Tmult); Tmult = T * Tmult; }
     
         double p_nounit = p;
         // Sum of the A and C residual parts, the ideal-gas integral, and p·v − R·T, plus the
         // constant mh_href.
         h = dA + dC + idealpart + (p_nounit * v - (R) * T) + mh_href;
     
         return true;
     }
     
     public override bool s_Tv(ref double T, ref double v, out double s)
     {
         double p;
         // Only the success flag of p_Tv matters for entropy; on failure s is NaN.
         if (!p_Tv(ref T, ref v, out p))
         {
             s = double.NaN;
             return false;
         }
     
         double B = v - mh_b;
         double dB = 0.0, dC = 0.0, Btot = B, denom = 0.0;
         for (int i = 0; i < 4; i++)
         {
             // The same (i + 1)·(v − mh_b)^(i+1) divisors as in h_Tv, applied to mh_B and mh_C.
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
         // The B sum is negated, and the C sum is scaled by +K/Tcr·exp(−K·T/Tcr), together
         // following the sign of d/dT of the exponential. The A coefficients are absent from s_Tv.
         dB = -dB;
         dC = mh_K * exp(-mh_K * T / Tcr) / Tcr * dC;
         double idealpart = 0, Tmult = T;
         // ∫cp/T dT: cp0·ln T, then cp_i·T^i/i for i = 1 to 4, then cp_i/((4 − i)·T^(i−4)) for i =
         // 5 to 8; for example, cp5 gives −cp5/T.
         idealpart = mh_cp[0] * log(T);
         for (int i = 1; i < 5; i++) { idealpart += mh_cp[i] * Tmult / i; Tmult *= T; };
         Tmult = T;
         for (int i = 5; i < 9; i++) { idealpart += mh_cp[i] / ((4 - i) * Tmult); Tmult *= T; }
         // B still equals (v − mh_b), so the log needs v above mh_b and T above zero.
         double gaspart = R * log(B / T);
     
         // The entropy is shifted by the constant mh_sref.
         s = dB + dC + idealpart + gaspart + mh_sref;
     
         return true;
     }
    #endregion
    // bound_values_MH.mako
    #region "bound_values_MH.mako"
     public override bool bnd_p_T_B(double T, out double _out)
     {
        bool success;
        // Gets the B-curve pressure at T from evaluate_cheb_1d with Tmin and 80.0, and passes its
        // success flag through.
        success = evaluate_cheb_1d(Tmin, 80.0, ref bnd_p_T_B_coeffs, ref T, out _out);
        return success;
    }
     public override bool bnd_p_T_D(double T, out double _out)
     {
        bool success;
        // The D curve uses the same call shape with its own coefficient list; T_D_p inverts it.
        success = evaluate_cheb_1d(Tmin, 80.0, ref bnd_p_T_D_coeffs, ref T, out _out);
        return success;
    }
     /// <summary>
     /// Coefficients passed by reference to evaluate_cheb_1d. The first four entries are far larger
     /// than the rest, and the tail entries stay on the order of 1.
     /// </summary>
     private List<double> bnd_p_T_B_coeffs = new List<double>(){1294688.39386276108026504516601562500,1750422.13228103425353765487670898438,572413.91907811500877141952514648438,79877.89408499570458568632602691650,-176.20775570975848279300353676081,-1263.01681701290309875514,-446.914480450728,-266.32304510542161931909690052271,-128.94415538748616273761075547710,-57.79432156363488959229924288219,-25.40597437340436638679631365514,-10.96922240059549714640521385614,-4.18585083603944558336181100933,-1.08105816032395900387901381499,-0.02268669809070374913385693169,0.19109678052460214421493081771,0.08326298860840135017329473063,-0.37908241120629803699293581033,-0.85638492177572943961075484379,-1.24095245595441021742472387875,-1.37090651740974114692020285293,-1.72787401954040709632826256714,-1.75288360545647898559500670712,-1.73527691597483109773819737120,-1.15548741873251518341209354003,-1.10110398085565361308339294391};
     private List<double> bnd_p_T_D_coeffs = new List<double>(){940681.95442267786152660846710205078,1399663.96963923052512109279632568359,585011.42232214347366243600845336914,134091.02277800339390523731708526611,16678.67714244093157795001193881035,2841.29351016612002097745495848358,1306.01813305570977375100366771221,496.76504409458440747499046847224,195.17105079973400294728481210768,84.97087618646319560168380276394,36.48695131515157048549465765245,15.90676136807055781462676634546,7.19095027288523121819261614978,3.41289120741676231993717088029,1.68345957899251181301842925757,0.80713940050571128559680596151,0.36325024996590988882985503559,0.17032280072303521815522705934,0.09592397941335966322729324466,0.05864709567496359931254833164,0.03294923150906051660795984170,0.01717474048765360314798105514,0.00975215220233354456284920262,0.00582397881340990025159245468,0.00297396016240602325387414190,0.00056446866048766790442807909};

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
            // The start value is the midpoint of Tmin and Tcr: (203.15 + 379.186)/2 ≈ 291.168 K.
            double T_guess = 291.16818447738274522316525690258;
            double T_new, p_bounding, p_bounding_dT, p_bounding_dT_offset, eta;
    
            // Up to 100 Newton iterations.
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_B(T_guess, out p_bounding);
                T_new = T_guess + dT_step;
                bnd_p_T_B(T_new, out p_bounding_dT_offset);
                // Forward-difference slope over dT_step ≈ 0.00463 K; each iteration evaluates the
                // curve twice.
                p_bounding_dT = (p_bounding_dT_offset - p_bounding) / dT_step;
                // The first six iterations (0 to 5) move a quarter of the Newton step, and the
                // rest a full step. For example, with a 500 Pa mismatch and a 25000 Pa/K slope, T
                // moves 0.005 K while damped and 0.02 K after.
                eta = (iter > nstab_default) ? 1 : stab_default;
                // A zero slope here produces infinity or NaN.
                T_new = T_guess - eta * (p_bounding - p_sat) / p_bounding_dT;
                // Convergence needs both a relative T step below 1e-9 and a relative mismatch
                // between p_sat and the pressure at T_guess below 1e-9.
                if (rel_diff(ref T_guess, ref T_new) < rel_diff_limit && rel_diff(ref p_bounding, ref p_sat) < rel_diff_limit)
                {

                    // The returned value is T_new, one update beyond the checked T_guess.
                    T = T_new;
                    return true;
                }
                T_guess = T_new;
            }
            
            // Reached when 100 iterations pass without both tests holding.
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
            // Same midpoint start, ≈ 291.168 K, as T_B_p.
            double T_guess = 291.16818447738274522316525690258;
            double T_new, p_bounding, p_bounding_dT, p_bounding_dT_offset, eta;
    
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_D(T_guess, out p_bounding);
                T_new = T_guess + dT_step;
                bnd_p_T_D(T_new, out p_bounding_dT_offset);
                // Slope of the D curve by forward difference over dT_step.
                p_bounding_dT = (p_bounding_dT_offset - p_bounding) / dT_step;
                // The same damping schedule: a quarter step up to iteration 5, then a full step.
                eta = (iter > nstab_default) ? 1 : stab_default;
                T_new = T_guess - eta * (p_bounding - p_sat) / p_bounding_dT;
                // The same two-part test, with the pressure measured at T_guess.
                if (rel_diff(ref T_guess, ref T_new) < rel_diff_limit && rel_diff(ref p_bounding, ref p_sat) < rel_diff_limit)
                {

                    T = T_new;
                    return true;
                }
                T_guess = T_new;
            }
            
            // No convergence within 100 iterations gives NaN and false.
            T = double.NaN;
            return false;
        }
		#endregion

    // pure_fluid_class_end.mako
    }// public class R445A  : Refrigerant, IRefrigerant
    // pure_fluid_end.mako
} // namespace BrateVik.Core.Refrigerants.Fluids

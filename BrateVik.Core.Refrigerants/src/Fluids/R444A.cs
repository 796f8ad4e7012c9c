/*
 * Describes the R444A refrigerant for the Refrigerant base class. It holds fixed critical and
 * range constants, exposed through overriding getters, and an MH equation of state that gives
 * pressure, enthalpy and entropy from temperature and specific volume. It also holds two boundary
 * pressure curves, each with an inverse. h_Tv and s_Tv both call p_Tv first and return NaN with
 * false if it fails; h_Tv also reuses that pressure in its p·v term. T_B_p and T_D_p solve
 * bnd_p_T_B and bnd_p_T_D for temperature with a damped Newton iteration whose slope is a forward
 * difference over dT_step. The coefficient lists are instance fields that every method here only
 * reads.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    // pure_fluid_class_imports.mako
    // pure_fluid_imports.mako
    
    // pure_fluid_class_start.mako
    [RefrigerantDescriberAttribute(Fluid="R444A")]
    public class R444A : Refrigerant, IRefrigerant
    {
    // pure_fluid_class_defs.mako
    #region "pure_fluid_class_defs.mako"
            public const double pcr          = 4472831.79854535293579101562500000000;
            /// <summary>
            /// Critical temperature. The equation of state scales temperature by it inside
            /// exp(-mh_K·T/Tcr), and dT_step below is 0.0000122 times this value.
            /// </summary>
            public const double Tcr          = 379.51077491886249156959259137511;
            public const double vcr          = 0.00220404767661825036421999900783226;
            /// <summary>
            /// Gas constant used in the leading R·T/(v − mh_b) pressure term, in the R·T correction
            /// of h_Tv and in the R·ln term of s_Tv.
            /// </summary>
            public const double R            = 85.98535295009416987679754430429;
            public const double pmin         = 7313.28014723896496272464841604233;
            public const double pmax         = 3131895.31948994845151901245117187500;
            public const double Tmin         = 203.14999999999998;
            public const double Tmax         = 413.15000000000000000000000000000;
            public const double vmin         = 0.00071591970271866292759624215700854;
            public const double vmax         = 4.85535091372012540265570068173110485;
            /// <summary>
            /// Both convergence tests in T_B_p and T_D_p compare a rel_diff against this bound: one
            /// for the temperature step and one for the pressure mismatch.
            /// </summary>
            private const double rel_diff_limit = 1e-9;
            private const double eps_limit = double.Epsilon;
            /// <summary>
            /// Step budget for T_B_p and T_D_p; if they have not converged after 100 steps they
            /// return NaN and false.
            /// </summary>
            private const int iter_max_default = 100;
            /// <summary>
            /// Iterations with index 0 through 5 take a step damped by stab_default. Because the
            /// test is iter &gt; 5, iteration 6 onward takes the full Newton step.
            /// </summary>
            private const int nstab_default = 5;
            private const double stab_default = 0.25;
            private const int iter_max_default_liq = 1000;
            private const int nstab_default_liq = 50;
            private const double stab_default_liq = 0.25;
            /// <summary>
            /// Relative step size. dT_step equals 0.0000122 × Tcr (0.0000122 × 379.511 ≈ 0.004630
            /// K), and dv_step equals 0.0000122 × vcr (≈ 2.689e-8).
            /// </summary>
            private const double delta_default = 0.0000122;
    
            private const double dT_step = 0.00463003145401012207031250000000000;
    
            private const double dv_step = 0.00000002688938165474265272042806068;

            /// <summary>
            /// With mh_offset = 2, the divisor (i − 1 + mh_offset) in h_Tv and s_Tv reduces to i +
            /// 1, giving 1, 2, 3 and 4 for the four residual terms.
            /// </summary>
            private const int mh_offset = 2;
            /// <summary>
            /// Subtracted from v before every power in p_Tv, h_Tv and s_Tv, so at v equal to mh_b
            /// all those denominators are zero.
            /// </summary>
            private const double mh_b = 0.0007836150174561825;
            /// <summary>
            /// Sets how fast the temperature factor exp(-mh_K·T/Tcr) decays; at T = Tcr that factor
            /// is exp(−5.1086) ≈ 0.00605.
            /// </summary>
            private const double mh_K = 5.108610128493509;
            /// <summary>
            /// mh_alpha and mh_cdot are read only inside the extended-term blocks, which run only
            /// when mh_extended is true.
            /// </summary>
            private const double mh_alpha = 0.0;
            private const double mh_cdot = 0.0;
            /// <summary>
            /// mh_href and mh_sref are added as constant offsets at the very end of h_Tv and s_Tv,
            /// fixing where enthalpy and entropy are zero.
            /// </summary>
            private const double mh_href = 0.0;
            private const double mh_sref = -1306.7449553442102;

            /// <summary>
            /// Fluid name; it is the same string as the one given in the class attribute.
            /// </summary>
            public override string Fluid 
            {
                get { return "R444A"; }
            }

            /// <summary>
            /// Each get_const_ property returns the matching constant above, so code holding only
            /// the base type can read this fluid's limits.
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
     /// mh_A, mh_B and mh_C hold one coefficient per residual term. Indices 0 to 3 feed the
     /// power-series loops, and index 4 feeds only the extended blocks.
     /// </summary>
     private List<double> mh_B = new List<double>(){1.1160605722349776e-1,-4.8829126887277057e-4,2.9624353806501870e-6,-1.1885169936235574e-8,0.0000000000000000e0};    
     private List<double> mh_C = new List<double>(){-2.1446374772337003e3,2.5251590903185202e0,3.0215222060303658e-2,-1.4775915048811603e-4,0.0000000000000000e0};    
     /// <summary>
     /// Because this is false, the exponential extension blocks in p_Tv, h_Tv and s_Tv are skipped,
     /// and index 4 of the A, B and C lists is not read.
     /// </summary>
     private bool mh_extended = false;
     /// <summary>
     /// Ideal-gas heat capacity coefficients. The integrals in h_Tv match cp(T) = cp0 + cp1·T + … +
     /// cp4·T⁴ + cp5/T + cp6/T² + cp7/T³ + cp8/T⁴, and s_Tv integrates the same cp divided by T.
     /// </summary>
     private List<double> mh_cp = new List<double>(){614.718740701857,1.02371246778146,-0.00148810756794919,6.34714671409685e-06,-5.96575029017505e-09,25142.8180630971,-2.02992857740616e+07,1.83358355729903e+09,0.0};
     
     // MH equation of state functions
     public override bool p_Tv(ref double T, ref double v, out double p)
     {
         // Temperature factor shared by every mh_C coefficient in the loop below.
         double eT = exp(-mh_K * T / Tcr);
         // B starts at (v − mh_b) for the R·T term. It is multiplied once more before each
         // residual term, so the loop divides by (v − mh_b)² through (v − mh_b)⁵.
         double B = v - mh_b;
         p = (R * T / B);
         for (int i = 0; i < 4; i++)
         {
             B *= (v - mh_b);
             // Term i is (A_i + B_i·T + C_i·eT)/(v − mh_b)^(i+2). For example, with v − mh_b =
             // 0.01, term 0 is divided by 1e-4 and term 3 by 1e-10.
             p += (mh_A[i] + mh_B[i] * T + mh_C[i] * eT) / B;
         }
     
         // extended equation limits
         double arg = mh_cdot * v;
         // The arg < 50 guard keeps exp(arg) finite when the extension is enabled.
         if (mh_extended && arg < 50.0)
         {
             // Handle overflow problems with exponential term
             double p_ext = exp(arg);
             p += (mh_A[4] + mh_B[4] * T + mh_C[4] * eT) / (p_ext * (1.0 + mh_cdot * p_ext));
         }
         // No step here can report failure, so the result is always true; h_Tv and s_Tv still test
         // the flag.
         return true;
     }
     
     public override bool h_Tv(ref double T, ref double v, out double h)
     {
         double p;
         // The pressure is needed for the p·v term at the end; if p_Tv fails, h is NaN.
         if (!p_Tv(ref T, ref v, out p))
         {
             h = double.NaN;
             return false;
         }
     
         double B = v - mh_b;
         double dA = 0.0, dC = 0.0, Btot = B, denom = 0.0;
         for (int i = 0; i < 4; i++)
         {
             // denom = (i + 1)·(v − mh_b)^(i+1), which is the volume integral of the matching 1/(v
             // − mh_b)^(i+2) pressure term. For example, i = 0 gives 1·(v − mh_b) and i = 3 gives
             // 4·(v − mh_b)⁴.
             denom = (i - 1 + mh_offset) * Btot;
             // Btot advances only after denom is formed, so each denom uses one power less than
             // p_Tv used for the same i.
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
         // Scales the C sum by exp(−K·T/Tcr)·(1 + K·T/Tcr), the factor's value plus its T·d/dT
         // part. The mh_B coefficients do not enter h_Tv.
         dC = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * dC;
         double idealpart = 0.0, Tmult = T;
         // Polynomial part of ∫cp dT: cp_i·T^(i+1)/(i+1) for i = 0 to 4, with Tmult holding
         // T^(i+1).
         for (int i = 0; i <= 4; i++) { idealpart += mh_cp[i] * Tmult / (i + 1); Tmult = T * Tmult; }
         // cp5/T integrates to cp5·ln T, so T must be positive.
         idealpart += mh_cp[5] * log(T);
         Tmult = T;
         // Negative powers: cp6/T² gives −cp6/T, cp7/T³ gives −cp7/(2T²) and cp8/T⁴ gives
         // −cp8/(3T³); (5 − i) supplies the −1, −2 and −3.
         for (int i = 6; i < 9; i++) { idealpart += mh_cp[i] / ((5.0 - i) * Tmult); Tmult = T * Tmult; }
     
         double p_nounit = p;
         // Adds the A and C residual parts, the ideal-gas integral, the departure of p·v from R·T,
         // and finally the mh_href offset.
         h = dA + dC + idealpart + (p_nounit * v - (R) * T) + mh_href;
     
         return true;
     }
     
     public override bool s_Tv(ref double T, ref double v, out double s)
     {
         double p;
         // As in h_Tv, a failed pressure makes the entropy NaN. Apart from that flag, p is not
         // used below.
         if (!p_Tv(ref T, ref v, out p))
         {
             s = double.NaN;
             return false;
         }
     
         double B = v - mh_b;
         double dB = 0.0, dC = 0.0, Btot = B, denom = 0.0;
         for (int i = 0; i < 4; i++)
         {
             // Same divisors as in h_Tv, (i + 1)·(v − mh_b)^(i+1), but here applied to mh_B and
             // mh_C.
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
         // The B sum is negated, while dC keeps its sign and is later multiplied by +K/Tcr.
         // Together these match the minus sign in d/dT of exp(−K·T/Tcr). The mh_A coefficients do
         // not enter s_Tv.
         dB = -dB;
         dC = mh_K * exp(-mh_K * T / Tcr) / Tcr * dC;
         double idealpart = 0, Tmult = T;
         // The ideal part integrates cp/T: cp0·ln T, then cp_i·T^i/i for i = 1 to 4, then cp_i/((4
         // − i)·T^(i−4)) for i = 5 to 8, so cp5 gives −cp5/T.
         idealpart = mh_cp[0] * log(T);
         for (int i = 1; i < 5; i++) { idealpart += mh_cp[i] * Tmult / i; Tmult *= T; };
         Tmult = T;
         for (int i = 5; i < 9; i++) { idealpart += mh_cp[i] / ((4 - i) * Tmult); Tmult *= T; }
         // Uses B as set before the loop, (v − mh_b), so the log is finite only for v above mh_b
         // and T above zero.
         double gaspart = R * log(B / T);
     
         // mh_sref shifts the whole entropy by a constant.
         s = dB + dC + idealpart + gaspart + mh_sref;
     
         return true;
     }
    #endregion
    // bound_values_MH.mako
    #region "bound_values_MH.mako"
     public override bool bnd_p_T_B(double T, out double _out)
     {
        bool success;
        // Evaluates the boundary pressure at T by passing Tmin, 80.0 and bnd_p_T_B_coeffs to
        // evaluate_cheb_1d, and returns its success flag unchanged.
        success = evaluate_cheb_1d(Tmin, 80.0, ref bnd_p_T_B_coeffs, ref T, out _out);
        return success;
    }
     public override bool bnd_p_T_D(double T, out double _out)
     {
        bool success;
        // Same evaluation using the D coefficient list; T_D_p inverts this curve.
        success = evaluate_cheb_1d(Tmin, 80.0, ref bnd_p_T_D_coeffs, ref T, out _out);
        return success;
    }
     /// <summary>
     /// Coefficients passed by reference to evaluate_cheb_1d; the first few entries are orders of
     /// magnitude larger than the tail.
     /// </summary>
     private List<double> bnd_p_T_B_coeffs = new List<double>(){1125174.08287746738642454147338867188,1603045.35340394312515854835510253906,594667.44716645893640816211700439453,104596.78325445580482482910156250000,3787.18397918005505854077078402042,-878.44474388810315143256681691855,-62.38635548215437322381668917508,-75.84870200086317742874650680064,-47.89956983243370026681483443826,-22.83343711646150466322705663345,-11.63099597702626524010153159732,-5.66308953561530432128604099645,-2.67314901931875566175541892134,-1.30112061378636246901103241710,-0.67922026634502495512986869784,-0.34154644357011339650536673688,-0.11487789356867608475396084863,-0.03993829577806549656273600856,-0.06445550960187429141374520126,-0.06572382815163669372649132305,-0.01114235280429146320760569258,0.04379489955057833998119239568,0.00714824059167684929090603674,-0.03890682093470676329680828437,-0.04750078855397849932027957757,0.02113504922558075349814926443};
     private List<double> bnd_p_T_D_coeffs = new List<double>(){966943.63149143765401095151901245117,1431674.83132253587245941162109375000,588421.21786048636864870786666870117,128712.85815806464329270459711551666,13299.48390761270254170756601821631,1560.45422790991005825401458889246,811.82013272205698209731746464968,288.04966580365560965473763646931,105.35409295308242683616431313008,45.11628673782870200708323537372,18.42961470536939541863796165213,7.63109012095537008013361632782,3.33436216092654179819364887651,1.59388019793083417915227268616,0.81993023950298333499764964939,0.39208819094030080081820404812,0.15847958395300501561090352920,0.06507594623989471677284853171,0.03802229633968317706893843617,0.02393591792848005047435970526,0.01012729050189416793695299874,0.00205467298995928854384910983,0.00005470059460003554663000775,0.00131008406463159618308738579,0.00163676423118863356301597336,0.00194588467052497448022153953};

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
            // The start value is the midpoint of Tmin and Tcr: (203.15 + 379.511)/2 ≈ 291.330 K.
            double T_guess = 291.33038745943118788186973985107;
            double T_new, p_bounding, p_bounding_dT, p_bounding_dT_offset, eta;
    
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_B(T_guess, out p_bounding);
                T_new = T_guess + dT_step;
                bnd_p_T_B(T_new, out p_bounding_dT_offset);
                // Forward-difference slope of the boundary pressure over dT_step ≈ 0.00463 K. It
                // costs a second curve evaluation per iteration.
                p_bounding_dT = (p_bounding_dT_offset - p_bounding) / dT_step;
                // Iterations 0 to 5 take a quarter step and later ones a full step. For example, a
                // 1000 Pa mismatch with a 40000 Pa/K slope moves T by 0.00625 K while damped and
                // by 0.025 K undamped.
                eta = (iter > nstab_default) ? 1 : stab_default;
                // Newton update toward p_bounding = p_sat. A zero slope makes this division give
                // infinity or NaN.
                T_new = T_guess - eta * (p_bounding - p_sat) / p_bounding_dT;
                // Both conditions must hold. The relative change from T_guess to T_new must be
                // below 1e-9, and the pressure at T_guess, not at T_new, must match p_sat within
                // the same bound.
                if (rel_diff(ref T_guess, ref T_new) < rel_diff_limit && rel_diff(ref p_bounding, ref p_sat) < rel_diff_limit)
                {

                    // The result is T_new, one step past the T_guess whose pressure was checked.
                    T = T_new;
                    return true;
                }
                T_guess = T_new;
            }
            
            // Reached only after 100 steps without meeting both conditions.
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
            // Same midpoint start, ≈ 291.330 K, as T_B_p; only the curve being solved differs.
            double T_guess = 291.33038745943118788186973985107;
            double T_new, p_bounding, p_bounding_dT, p_bounding_dT_offset, eta;
    
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_D(T_guess, out p_bounding);
                T_new = T_guess + dT_step;
                bnd_p_T_D(T_new, out p_bounding_dT_offset);
                // Forward-difference slope of the D curve, with the same step size and cost as in
                // T_B_p.
                p_bounding_dT = (p_bounding_dT_offset - p_bounding) / dT_step;
                // Same damping schedule: a quarter step for iterations 0 to 5, then the full step.
                eta = (iter > nstab_default) ? 1 : stab_default;
                T_new = T_guess - eta * (p_bounding - p_sat) / p_bounding_dT;
                // Convergence requires both a relative temperature change and a relative pressure
                // mismatch below 1e-9, the latter measured at T_guess.
                if (rel_diff(ref T_guess, ref T_new) < rel_diff_limit && rel_diff(ref p_bounding, ref p_sat) < rel_diff_limit)
                {

                    T = T_new;
                    return true;
                }
                T_guess = T_new;
            }
            
            // After 100 steps without convergence, the out value is NaN and the method returns
            // false.
            T = double.NaN;
            return false;
        }
		#endregion

    // pure_fluid_class_end.mako
    }// public class R444A  : Refrigerant, IRefrigerant
    // pure_fluid_end.mako
} // namespace BrateVik.Core.Refrigerants.Fluids

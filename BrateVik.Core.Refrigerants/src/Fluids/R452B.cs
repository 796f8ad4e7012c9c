/*
 * Represents R452B through its critical point, range limits, a shared coefficient set and a fixed
 * critical-temperature margin hint of 10. p_Tv turns temperature and specific volume into
 * pressure. h_Tv and s_Tv call p_Tv first and then combine residual terms with integrals of the
 * mh_cp heat-capacity polynomial. bnd_p_T_B and bnd_p_T_D evaluate two boundary-pressure
 * coefficient series through the inherited evaluate_cheb_1d, starting from Tmin with a second
 * setting of 75. T_B_p and T_D_p invert those series by damped Newton iteration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BrateVik.Core.Units;
using Newtonsoft.Json.Serialization;
using BrateVik.Core.Extensions;

namespace BrateVik.Core.Refrigerants.Fluids
{
    // This code was generated and then hand-tuned following https://github.com/CoolProp/CoolProp/wiki/HowTo:-Integrate-new-fluids#read-in-the-residual-part-of-the-equation-of-state-from-external-sources
    
    
    [RefrigerantDescriberAttribute(Fluid = "R452B")]
    public  class R452B : Refrigerant, IRefrigerant
    {
        

         /// <summary>
         /// R and Tcr from this group enter every property calculation, and Tcr also sets the
         /// Newton start.
         /// </summary>
         public const Double pcr = 5220129.81017945;
         public const Double Tcr = 350.24763407806665;
         public const Double vcr = 0.0022535458536572235;
         public const Double R = 130.8843200256288;
         public const Double pmin = 7987.931351775438;
         public const Double pmax = 3588293.3150444394;
         /// <summary>
         /// Tmin is also passed directly to evaluate_cheb_1d, and the Newton start is (183.15 +
         /// 350.25) / 2 ≈ 266.70.
         /// </summary>
         public const Double Tmin = 183.14999999999998;
         public const Double Tmax = 413.15;
         public const Double vmin = 0.0007340935127753978;
         public const Double vmax = 6.767359189081602;
		
		public override string Fluid
		{
			get { return "R452B"; }
		}

		/// <summary>
		/// Overrides the inherited hint with a fixed 10.
		/// </summary>
		public override double HintCriticalTemperatureMargin => 10;

		/// <summary>
		/// Expose the constants to the base class; as consts they are the same for every instance.
		/// </summary>
		public override double get_const_pcr => pcr;
        public override double get_const_Tcr => Tcr;
        public override double get_const_vcr => vcr;
        public override double get_const_R => R;
        public override double get_const_pmin => pmin;
        public override double get_const_pmax => pmax;
        public override double get_const_Tmin => Tmin;
        public override double get_const_Tmax => Tmax;
        public override double get_const_vmax => vmax;

        /// <summary>
        /// Convergence needs the relative T change and the relative pressure mismatch both below
        /// 1e-9 in the same iteration.
        /// </summary>
        private const Double rel_diff_limit = 0.000000001;
         private const Double eps_limit = 4.94066e-324;
         /// <summary>
         /// At most 100 Newton iterations before failing with NaN.
         /// </summary>
         private const Int32 iter_max_default = 100;
         /// <summary>
         /// The first six iterations (counter 0 to 5) are scaled by 0.25; after that, steps are
         /// undamped.
         /// </summary>
         private const Int32 nstab_default = 5;
         private const Double stab_default = 0.25;
         private const Int32 iter_max_default_liq = 1000;
         private const Int32 nstab_default_liq = 50;
         private const Double stab_default_liq = 0.25;
         private const Double delta_default = 0.0000122;
         /// <summary>
         /// Increment used to form the forward-difference slope in the Newton solvers.
         /// </summary>
         private const Double dT_step = 0.004273021135752413;
         private const Double dv_step = 0.000000027493259414618128;

         /// <summary>
         /// Gives the factor i + 1 in the integration divisors of h_Tv and s_Tv.
         /// </summary>
         private const Int32 mh_offset = 2;
         /// <summary>
         /// All methods use v - mh_b, which must stay positive: v equal to about 0.000784 divides
         /// by zero, and anything smaller gives a negative base.
         /// </summary>
         private const Double mh_b = 0.0007836150174561825;
         /// <summary>
         /// exp(-mh_K * T / Tcr) is about 0.00605 at T = Tcr.
         /// </summary>
         private const Double mh_K = 5.108610128493509;
         private const Double mh_alpha = 0;
         private const Double mh_cdot = 0;
         private const Double mh_href = 0;
         private const Double mh_sref = -1306.7449553442102;
         /// <summary>
         /// Indexes 0 to 3 pair with (v - mh_b)^2 to ^5 in p_Tv; index 4 is used only when
         /// mh_extended is true.
         /// </summary>
         private List<Double> mh_A = new List<Double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.00000550411766003612, 0 };
         private List<Double> mh_B = new List<Double>() { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, -0.0000000118851699362356, 0 };
         private List<Double> mh_C = new List<Double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
         private Boolean mh_extended = false;
         /// <summary>
         /// cp coefficients for T^0 to T^4 in entries 0 to 4, and T^-1 to T^-4 in entries 5 to 8.
         /// </summary>
         private List<Double> mh_cp = new List<Double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -0.00000000596575029017505, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };

        /// <summary>
        /// Sums the ideal part R*T/(v - mh_b) and four residual terms of form (A_i + B_i*T +
        /// C_i*exp(-mh_K*T/Tcr)) / (v - mh_b)^(i+2). Every path returns true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
        	double T_crit_K = Tcr;
        	
        	// Cache some values for reuse //
         	double exp_term = exp(-mh_K * T / T_crit_K);
         	double term = v - mh_b;
         	// Ideal gas term
         	p = R * T / term;
         	// Residual part
         	double powers_of_delta = term;
         	
            var a = p;
         	// The divisors run from term^2 to term^5; at v = vcr, term ≈ 0.0014699 and term^2 ≈
         	// 2.16e-6.
         	for (int i = 0; i < 4; i++) {
         		powers_of_delta *= term;
             	a = a + (mh_A[i] + mh_B[i] * T+ mh_C[i] * exp_term) / powers_of_delta;
         	}
        
         // Test for extended values
        	double d_term = 0 * v;
         	if (mh_extended && d_term < 50) {
         		double e_term = exp(d_term);
         		a = a + (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_term) / (e_term * (1 + 0 * e_term));
        	}
        	// a now holds the ideal part plus the residual sum.
        	p = a; 
        	return true;
        }

        /// <summary>
        /// Calls p_Tv first because p*v - R*T needs p; on failure it returns false with h = NaN.
        /// The residual energy comes from integrating T*dp/dT - p from infinite volume, and the
        /// ideal part from integrating cp over T.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out Double h)
        {
        	// Cache values to avoid recomputations //
         	double term = v - mh_b;
         	h = double.NaN;
         	double p;
         	if (!p_Tv(ref T, ref v, out p)) {
         		
         		return false; 
         	}
         	// Departure terms //
         	double A0_term = 0;
         	double C0_term = 0;

            double powers_of_delta = term;
         	double numerator;
         	double denominator;
         	
         	// Calculate and store over our first 4 loop iterations
         	for (int i = 0; i < 4; i++) {
         		// For i = 0 to 3 this gives term, 2*term^2, 3*term^3 and 4*term^4, read before the
         		// power advances.
         		numerator = (i + mh_offset - 1) * powers_of_delta;
         		powers_of_delta = term * powers_of_delta;
         		// B drops out here because its B_i*T contribution cancels in T*dp/dT - p.
         		A0_term += mh_A[i] / numerator;
         		C0_term += mh_C[i] / numerator;
         	}
         	// Test for extended values
        	double d_term = 0 * v;
        	if (mh_extended && d_term < 40) {
         		double f_term = exp(-d_term);
         		double Dalpha0_Ddelta = double.PositiveInfinity * (f_term - mh_cdot * (1 + double.PositiveInfinity * f_term));
         		A0_term += mh_A[4] * Dalpha0_Ddelta;
         		C0_term += mh_C[4] * Dalpha0_Ddelta;
         	}
         	// Ideal-gas star calcs //
         	C0_term = exp(-mh_K * T / Tcr)*(1 + mh_K * T / Tcr)*C0_term;

         	double I_gas_term = 0;
         	double powers_of_tau = T; // not including to (1+i)	
         	// Adds cp_i*T^(i+1)/(i+1), starting from power T.
         	for (int i = 0; i < 5; i++) {
         		I_gas_term += mh_cp[i] * powers_of_tau / (1 + i);
         		powers_of_tau = T * powers_of_tau; //Update powers of tau to next expected value
         	}
         	// cp_5 multiplies T^-1, whose integral is ln(T).
         	I_gas_term = I_gas_term + mh_cp[5] * log(T);
         	
         	powers_of_tau = T;
         	// Divisors -T, -2*T^2 and -3*T^3 for cp_6 to cp_8; cp_8 is zero.
         	for (int i = 6; i < 9; i++) {
         		I_gas_term = I_gas_term + mh_cp[i] / ((5 - i) * powers_of_tau);
         		powers_of_tau *= T;
         	}
         	// Relationship between h & u
         	denominator = p * v - R * T;
         	// Summing the parts to return //
            
         	// Testing 0 to not skew results
         	h = A0_term + C0_term + I_gas_term + denominator + 0;

            // h = residual energy + integrated cp + (p*v - R*T), without any reference enthalpy.
            return true;
        }

        /// <summary>
        /// Returns residual entropy from integrating the residual pressure's temperature
        /// derivative, plus the integral of cp/T, R*ln((v - mh_b)/T) and mh_sref. If p_Tv returns
        /// false, s remains NaN.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {

            // Cache values to avoid recomputations //
         	double term = v - mh_b;
         	
         	s = double.NaN;
         	if (!p_Tv(ref T, ref v, out var p)) {
         		
         		return false;
         	}

         	// Departure terms //
         	double B0_term = 0;
         	double C0_term = 0;
            double powers_of_delta = term;
         	double numerator;
         	// Calculate and store over our first 4 loop iterations
         	for (int i = 0; i < 4; i++) {
         		// Same factors as in h_Tv, term through 4*term^4.
         		numerator = (i + mh_offset - 1) * powers_of_delta;
         		powers_of_delta = (term * powers_of_delta);
         		B0_term = B0_term + mh_B[i] / numerator;
         		C0_term = C0_term + mh_C[i] / numerator;
         	}

         	// Test for extended values
         	double c_term = 0 * v;
         	if (mh_extended && c_term < 40) {
         		double d_term = exp(-c_term);
         		double Dalpha0_Ddelta = double.PositiveInfinity * (d_term - mh_cdot * (1 + double.PositiveInfinity * d_term));
         		B0_term = B0_term + mh_A[4] * Dalpha0_Ddelta;
         		C0_term = C0_term + mh_C[4] * Dalpha0_Ddelta;
         	}
            // Integrating (B_i - C_i*K/Tcr*exp(-K*T/Tcr)) / term^(i+2) from infinite volume flips
            // the sign of B and leaves C positive.
            B0_term = -B0_term;
            // At T = Tcr this scale is 5.109 * 0.00605 / 350.25 ≈ 8.8e-5.
            C0_term = (mh_K * exp(-mh_K * T / Tcr) / Tcr) * C0_term;

         	// Ideal-gas start calcs //
         	double forrho_term = mh_cp[0] * log(T);
         	double powers_of_tau = T;
         	// cp_i*T^i/i for i = 1 to 4; cp_0/T was integrated to ln(T) just above.
         	for (int i = 1; i < 5; i++) {
         		forrho_term = forrho_term + mh_cp[i] * powers_of_tau / i;
         		powers_of_tau = (T * powers_of_tau); //Update powers of tau to next expected value
         	}
         	powers_of_tau = T;
         	// cp_5 to cp_8 divided by T integrate with divisors -T, -2*T^2, -3*T^3 and -4*T^4.
         	for (int i = 5; i < 9; i++) {
         		forrho_term = forrho_term + mh_cp[i] / ((4 - i) * powers_of_tau);
         		powers_of_tau *= T;
         	}
         	// Get R from here
         	double dueto_vol = R * log(term / T);
        
        	// Summing the parts to return //
         	s = B0_term + C0_term + forrho_term + dueto_vol + mh_sref;
         	// R*ln((v - mh_b)/T) equals -R*ln(R*T/(v - mh_b)) + R*ln(R). It is minus infinity at v
         	// = mh_b and NaN below.
         	return true;
         }





        /// <summary>
        /// Default case where we won't read the coefficients
        /// </summary>
        private List<Double> bnd_p_T_B_coeffs = new List<Double>() { 1136204.35841461, 1680484.54389087, 685902.233304246, 144965.048549686, 11738.7344249469, 227.759153982653, 373.862695329219, 103.107277141249, 21.0094422007203, 8.73451974922511, 2.64075374483539, 0.848961259504563, 0.425323731806363, 0.231313531315477, 0.120162485701476, 0.0686221004562191, 0.0536294830788366, 0.0482728358262285, 0.0413513360656505, 0.0329277735971187, 0.0253972236661545, 0.0181378042102751, 0.0122172425610786, 0.00653708288136516, 0.0029467604128464, -0.000793999131222919 };
        /// <summary>
        /// Evaluates the B coefficient list with Tmin and 75 through evaluate_cheb_1d and returns
        /// the helper's status.
        /// </summary>
        public override bool bnd_p_T_B(Double T, out Double _out)
        {
            var status = evaluate_cheb_1d(Tmin, 75.000000000000000000000000000000000000000000, ref bnd_p_T_B_coeffs, ref T, out _out);
            return status;
        }
        
        /// <summary>
        /// Default case where we won't read the coefficients
        /// </summary>
        private List<Double> bnd_p_T_D_coeffs = new List<Double>() { 1107235.86076150, 1641763.86111961, 676218.530778682, 147143.803094684, 14019.5233819514, 1036.67980826079, 603.667019360297, 181.736212972274, 52.1863905071994, 21.959720495196, 8.70679716289018, 3.8905516135355, 2.09440402677781, 1.23491893321062, 0.788889517845242, 0.555094239239819, 0.417078596150079, 0.277538341520208, 0.155169547599528, 0.00567538012286514, -0.0908879797578316, -0.220318157323919, -0.255575261251607, -0.344333733895751, -0.275864978786598, -0.314197830903247 };
        /// <summary>
        /// Same call with the D coefficient list, so the two curves share their settings.
        /// </summary>
        public override bool bnd_p_T_D(Double T, out Double _out)
        {
            var status = evaluate_cheb_1d(Tmin, 75.000000000000000000000000000000000000000000, ref bnd_p_T_D_coeffs, ref T, out _out);
            return status;
        }

        /// <summary>
        /// Newton search for the T where the B curve equals p_sat; p_sat is not modified.
        /// </summary>
        public override bool T_B_p(ref Double p_sat, out Double T)
        {
            // Start is about 266.70, halfway between Tmin and Tcr.
            Double T_guess = (Tmin + Tcr) / 2;
            Int32 counter = 0;
            while (counter < iter_max_default)
            {
                
                bnd_p_T_B(T_guess, out var f);
                
                Double T_next = T_guess + dT_step;
                bnd_p_T_B(T_next, out var df_dT_num);
                // The slope uses samples about 0.0043 apart; a zero slope makes the next step
                // non-finite.
                Double df_dT = (df_dT_num - f) / dT_step;
                // For example, a raw step of 1.2 is cut to 0.3 while counter is at most 5.
                double stab = counter > nstab_default ? 1 : stab_default;
                T_next = T_guess - stab * (f - p_sat) / df_dT;
                // f belongs to T_guess, but T_next is what is returned.
                if ((rel_diff(ref T_guess, ref T_next) < rel_diff_limit) && (rel_diff(ref f, ref p_sat) < rel_diff_limit)) 
                {
                    T = T_next;
                    return true;
                }
                T_guess = T_next;
                counter += 1;
            }

            // Convergence failed to work within given constraints
            T = double.NaN;
            // Reached after 100 passes without meeting both tolerances.
            return false;
        }


        /// <summary>
        /// Same Newton loop as T_B_p, sampling bnd_p_T_D instead.
        /// </summary>
        public override bool T_D_p(ref Double p_sat, out Double T)
        {
            Double T_guess = (Tmin + Tcr) / 2;
            Int32 counter = 0;
            while (counter < iter_max_default)
            {
                
                bnd_p_T_D(T_guess, out var f);
                
                Double T_next = T_guess + dT_step;
                bnd_p_T_D(T_next, out var df_dT_num);
                Double df_dT = (df_dT_num - f) / dT_step;
                double stab = counter > nstab_default ? 1 : stab_default;
                // Undamped from counter 6 onward.
                T_next = T_guess - stab * (f - p_sat) / df_dT;
                if ((rel_diff(ref T_guess, ref T_next) < rel_diff_limit) && (rel_diff(ref f, ref p_sat) < rel_diff_limit)) 
                {
                    T = T_next;
                    return true;
                }
                T_guess = T_next;
                counter += 1;
            }

            // Convergence failed to work within given constraints
            T = double.NaN;
            // T is NaN when this returns false, so check the result before using T.
            return false;
        }
    }
}

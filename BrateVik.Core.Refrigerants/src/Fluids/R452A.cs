/*
 * Describes R452A by its critical point, range limits and a shared coefficient set. p_Tv gives
 * pressure from temperature and specific volume. h_Tv and s_Tv call it first and then add residual
 * and ideal-gas parts, with the ideal-gas parts built by integrating a heat-capacity polynomial
 * held in mh_cp. Boundary pressures come from two coefficient series evaluated by the inherited
 * evaluate_cheb_1d, and T_B_p and T_D_p recover a temperature from a pressure by damped Newton
 * iteration on those series. All three property methods read the same mh_ lists, so an edit there
 * changes p, h and s consistently.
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
    
    /// <summary>
    /// The R452A refrigerant container
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R452A")]
    public  class R452A : Refrigerant, IRefrigerant
    {
        /// <summary>
        /// Scaling refrigerant variables for R452A
        /// </summary>
         public const Double pcr = 4014446.9255248373;
         /// <summary>
         /// Tcr scales the exponent in every property method and also sets the Newton start point.
         /// </summary>
         public const Double Tcr = 348.1964853630956;
         public const Double vcr = 0.0019735415554044656;
         public const Double R = 80.32448269592261;
         public const Double pmin = 7788.289542435202;
         public const Double pmax = 2824716.7165976595;
         /// <summary>
         /// The Newton start is (183.15 + 348.20) / 2 ≈ 265.67, halfway between Tmin and Tcr.
         /// </summary>
         public const Double Tmin = 183.14999999999998;
         public const Double Tmax = 443.15;
         public const Double vmin = 0.0006493016510077053;
         public const Double vmax = 4.569093011847662;
		
		public override string Fluid
		{
			get { return "R452A"; }
		}

		/// <summary>
		/// Read-only views of the constants for the base class; being consts, they are identical
		/// for every instance.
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
        /// A Newton iteration succeeds only when the relative change in T and the relative pressure
        /// mismatch are both below 1e-9 in the same pass.
        /// </summary>
        private const Double rel_diff_limit = 0.000000001;
         private const Double eps_limit = 4.94066e-324;
         /// <summary>
         /// Cap on Newton iterations; reaching it yields NaN and false.
         /// </summary>
         private const Int32 iter_max_default = 100;
         /// <summary>
         /// For counter 0 to 5 each step is scaled by stab_default = 0.25; later steps are
         /// undamped.
         /// </summary>
         private const Int32 nstab_default = 5;
         private const Double stab_default = 0.25;
         private const Int32 iter_max_default_liq = 1000;
         private const Int32 nstab_default_liq = 50;
         private const Double stab_default_liq = 0.25;
         private const Double delta_default = 0.0000122;
         /// <summary>
         /// Finite-difference increment in T used to estimate the slope of a boundary curve.
         /// </summary>
         private const Double dT_step = 0.004247997121429766;
         private const Double dv_step = 0.00000002407720697593448;
         
         /// <summary>
         /// Makes the integration factor (i + mh_offset - 1) equal to i + 1 in h_Tv and s_Tv.
         /// </summary>
         private const Int32 mh_offset = 2;
         /// <summary>
         /// Every method works with v - mh_b, so v has to be larger than about 0.000784; equal
         /// gives division by zero and smaller gives a negative base.
         /// </summary>
         private const Double mh_b = 0.0007836150174561825;
         /// <summary>
         /// At T = Tcr, exp(-mh_K * T / Tcr) = exp(-5.109) ≈ 0.00605.
         /// </summary>
         private const Double mh_K = 5.108610128493509;
         private const Double mh_alpha = 0;
         private const Double mh_cdot = 0;
         private const Double mh_href = 0;
         private const Double mh_sref = -1306.7449553442102;
         /// <summary>
         /// Indexes 0 to 3 of mh_A, mh_B and mh_C go with (v - mh_b)^2 to (v - mh_b)^5; index 4 is
         /// touched only when mh_extended is true.
         /// </summary>
         private List<Double> mh_A = new List<Double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.00000550411766003612, 0 };
         private List<Double> mh_B = new List<Double>() { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, -0.0000000118851699362356, 0 };
         private List<Double> mh_C = new List<Double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
         private Boolean mh_extended = false;
         /// <summary>
         /// Entries 0 to 4 are coefficients of T^0 to T^4, and entries 5 to 8 of T^-1 to T^-4; h_Tv
         /// integrates cp and s_Tv integrates cp/T.
         /// </summary>
         private List<Double> mh_cp = new List<Double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -0.00000000596575029017505, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };

        /// <summary>
        /// Returns R*T/(v - mh_b) plus sum over i = 0 to 3 of (A_i + B_i*T + C_i*exp(-mh_K*T/Tcr))
        /// / (v - mh_b)^(i+2). No path returns false, and the ref arguments are left unchanged.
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
         	// Multiplying before dividing makes the divisors term^2 through term^5. At v = vcr,
         	// term ≈ 0.0011899, so the first divisor is about 1.42e-6.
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
        	// a holds the ideal-gas part plus the residual sum at this point.
        	p = a; 
        	return true;
        }

        /// <summary>
        /// Needs p from p_Tv for the p*v - R*T term, so it calls p_Tv before anything else and
        /// returns false with h = NaN if that fails. The rest integrates T*dp/dT - p from infinite
        /// volume for the residual energy and integrates cp over T for the ideal part.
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
         		// Captured before powers_of_delta is updated, giving term, 2*term^2, 3*term^3 and
         		// 4*term^4 for i = 0 to 3.
         		numerator = (i + mh_offset - 1) * powers_of_delta;
         		powers_of_delta = term * powers_of_delta;
         		// Only A and C appear because B_i*T cancels between T*dp/dT and p.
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
         	// Term i is cp_i*T^(i+1)/(i+1), so the running power starts at T.
         	for (int i = 0; i < 5; i++) {
         		I_gas_term += mh_cp[i] * powers_of_tau / (1 + i);
         		powers_of_tau = T * powers_of_tau; //Update powers of tau to next expected value
         	}
         	// cp_5 belongs to T^-1, whose integral is ln(T).
         	I_gas_term = I_gas_term + mh_cp[5] * log(T);
         	
         	powers_of_tau = T;
         	// cp_6 to cp_8 integrate to -cp_6/T, -cp_7/(2*T^2) and -cp_8/(3*T^3); cp_8 is zero.
         	for (int i = 6; i < 9; i++) {
         		I_gas_term = I_gas_term + mh_cp[i] / ((5 - i) * powers_of_tau);
         		powers_of_tau *= T;
         	}
         	// Relationship between h & u
         	denominator = p * v - R * T;
         	// Summing the parts to return //
            
         	// Testing 0 to not skew results
         	h = A0_term + C0_term + I_gas_term + denominator + 0;
            
            // At this point h = residual energy + integrated cp + (p*v - R*T), and no reference
            // enthalpy has been added.
            return true;
        }

        /// <summary>
        /// Adds residual entropy, the integral of cp/T, R*ln((v - mh_b)/T) and the offset mh_sref.
        /// The residual entropy is obtained by integrating the temperature derivative of the
        /// residual pressure terms from infinite volume. A false result from p_Tv leaves s as NaN.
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
         		// The same factors as in h_Tv, from term up to 4*term^4.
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
            // The temperature derivative of each residual term is (B_i - C_i*K/Tcr*exp(-K*T/Tcr))
            // / term^(i+2); integrating it from infinite volume negates B and keeps C positive.
            B0_term = -B0_term;
            // At T = Tcr this scale is 5.109 * 0.00605 / 348.20 ≈ 8.9e-5.
            C0_term = (mh_K * exp(-mh_K * T / Tcr) / Tcr) * C0_term;

         	// Ideal-gas start calcs //
         	double forrho_term = mh_cp[0] * log(T);
         	double powers_of_tau = T;
         	// cp_i*T^i/i for i = 1 to 4, after ln(T) has already taken cp_0/T.
         	for (int i = 1; i < 5; i++) {
         		forrho_term = forrho_term + mh_cp[i] * powers_of_tau / i;
         		powers_of_tau = (T * powers_of_tau); //Update powers of tau to next expected value
         	}
         	powers_of_tau = T;
         	// cp_5 to cp_8 over T integrate with divisors -T, -2*T^2, -3*T^3 and -4*T^4.
         	for (int i = 5; i < 9; i++) {
         		forrho_term = forrho_term + mh_cp[i] / ((4 - i) * powers_of_tau);
         		powers_of_tau *= T;
         	}
         	// Get R from here
         	double dueto_vol = R * log(term / T);
        
        	// Summing the parts to return //
         	s = B0_term + C0_term + forrho_term + dueto_vol + mh_sref;
         	// R*ln((v - mh_b)/T) is -R*ln(R*T/(v - mh_b)) shifted by R*ln(R). It becomes minus
         	// infinity at v = mh_b and NaN below that.
         	return true;
         }





        /// <summary>
        /// Default case where we won't read the coefficients
        /// </summary>
        private List<Double> bnd_p_T_B_coeffs = new List<Double>() { 952763.092843071, 1383805.93980455, 538389.305837524, 103850.295197952, 6250.99278259622, -190.157416595748, 180.604879203345, 29.9431639135611, 1.7062791585904, 1.54834863101765, -1.18398398085905, -1.46826985800415, -0.788486517692516, -0.394366801604273, -0.275768922624138, -0.181140918486062, -0.0767616369109393, -0.0171227979435852, -0.00691990918509722, -0.011535432683271, -0.00425418284331331, 0.00222966844940817, -0.000896005563561465, -0.00096466515595513, 0.00549315458238488, -0.00165939702227769 };
        /// <summary>
        /// Passes 188.15, 72.5 and the B coefficient list to evaluate_cheb_1d and returns its
        /// status as is.
        /// </summary>
        public override bool bnd_p_T_B(Double T, out Double _out)
        {
            // The long literal is the full decimal form of the double 188.15; bnd_p_T_D uses the
            // same two settings.
            var status = evaluate_cheb_1d(188.1499999999999772626324556767940521240234375, 72.5000000000000000000000000000000000000000, ref bnd_p_T_B_coeffs, ref T, out _out);
            return status;
        }
        
        

        /// <summary>
        /// Default case where we won't read the coefficients
        /// </summary>
        private List<Double> bnd_p_T_D_coeffs = new List<Double>() { 879635.856475226, 1294619.76673001, 524761.761801509, 112375.798986553, 11132.096642952, 1216.38630299756, 626.391481980658, 207.847784368011, 77.575569076399, 36.6821262247909, 15.4790685191366, 6.24449510968431, 2.72485867388971, 1.23913877737254, 0.510834547245575, 0.192307302075107, 0.0772542025139364, 0.0292169747224033, 0.0113919450171572, 0.0287715755708919, 0.0418600876676602, 0.0247039769393295, -0.0330088194476982, -0.0707778838842816, -0.0718875383722897, -0.012018516290239 };
        /// <summary>
        /// Identical call on the D coefficient list, so B and D differ only in their coefficients.
        /// </summary>
        public override bool bnd_p_T_D(Double T, out Double _out)
        {
            var status = evaluate_cheb_1d(188.1499999999999772626324556767940521240234375, 72.5000000000000000000000000000000000000000, ref bnd_p_T_D_coeffs, ref T, out _out);
            return status;
        }

        /// <summary>
        /// Newton search for the T at which the B curve reaches p_sat, using a forward-difference
        /// slope.
        /// </summary>
        public override bool T_B_p(ref Double p_sat, out Double T)
        {
            // Starts at about 265.67, midway between Tmin and Tcr.
            Double T_guess = (Tmin + Tcr) / 2;
            Int32 counter = 0;
            while (counter < iter_max_default)
            {
                
                bnd_p_T_B(T_guess, out var f);
                
                Double T_next = T_guess + dT_step;
                bnd_p_T_B(T_next, out var df_dT_num);
                // The two samples are about 0.0042 apart in T; equal samples make df_dT zero and
                // the next step infinite or NaN.
                Double df_dT = (df_dT_num - f) / dT_step;
                // For example, a raw step of 2.0 becomes 0.5 during the first six passes.
                var stab = counter > nstab_default ? 1 : stab_default;
                T_next = T_guess - stab * (f - p_sat) / df_dT;
                // f comes from T_guess, yet T_next is returned, so the result is one step beyond
                // the pressure that was checked.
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
            // Returned after 100 passes without convergence.
            return false;
        }
        


        /// <summary>
        /// Same Newton scheme as T_B_p but on bnd_p_T_D; the two loops differ only in which curve
        /// they sample.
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
                var stab = counter > nstab_default ? 1 : stab_default;
                // Full Newton step from the seventh pass onward.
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
            // T is NaN when false is returned, so the result must be checked first.
            return false;
        }
    }
}

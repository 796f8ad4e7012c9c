/*
 * Models the R450A refrigerant for the shared Refrigerant base. It holds fixed critical and range
 * constants and computes pressure from temperature and specific volume in p_Tv. h_Tv and s_Tv call
 * p_Tv first, then add residual terms to integrals of an ideal-gas heat-capacity polynomial. Two
 * fitted boundary curves, bnd_p_T_B and bnd_p_T_D, map temperature to pressure through the
 * inherited evaluate_cheb_1d. T_B_p and T_D_p invert those curves with a damped Newton search that
 * starts midway between Tmin and Tcr. The mh_ coefficient lists feed all three property methods,
 * so editing one entry shifts p, h and s together.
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
    
    
    [RefrigerantDescriberAttribute(Fluid = "R450A")]
    public  class R450A : Refrigerant, IRefrigerant
    {
        

         /// <summary>
         /// Critical pressure, temperature and volume plus the gas constant R; R and Tcr enter
         /// every property method directly.
         /// </summary>
         public const Double pcr = 3822416.8819955443;
         public const Double Tcr = 377.6231356587955;
         public const Double vcr = 0.0020307363911132473;
         public const Double R = 76.51148086491905;
         public const Double pmin = 6747.387703086849;
         public const Double pmax = 2847716.3574583842;
         /// <summary>
         /// Tmin also fixes the Newton start in T_B_p and T_D_p: (203.15 + 377.62) / 2 ≈ 290.39.
         /// </summary>
         public const Double Tmin = 203.14999999999998;
         public const Double Tmax = 413.15;
         public const Double vmin = 0.0006849077321022053;
         public const Double vmax = 4.682748366081092;
		
		public override string Fluid
		{
			get { return "R450A"; }
		}

		/// <summary>
		/// These overrides hand compile-time constants to the base class, so every instance reports
		/// the same values.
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
        /// Both the temperature change and the pressure mismatch must fall below this relative
        /// tolerance in the same iteration for T_B_p or T_D_p to succeed.
        /// </summary>
        private const Double rel_diff_limit = 0.000000001;
         private const Double eps_limit = 4.94066e-324;
         /// <summary>
         /// The Newton loops stop after this many iterations and then return NaN with false.
         /// </summary>
         private const Int32 iter_max_default = 100;
         /// <summary>
         /// Iterations with counter 0 through 5 take only stab_default, a quarter of the Newton
         /// step; from counter 6 on, the full step is used.
         /// </summary>
         private const Int32 nstab_default = 5;
         private const Double stab_default = 0.25;
         private const Int32 iter_max_default_liq = 1000;
         private const Int32 nstab_default_liq = 50;
         private const Double stab_default_liq = 0.25;
         private const Double delta_default = 0.0000122;
         /// <summary>
         /// Forward-difference step in T used by T_B_p and T_D_p to estimate dp/dT from two
         /// boundary-curve samples.
         /// </summary>
         private const Double dT_step = 0.004607002255037305;
         private const Double dv_step = 0.000000024774983971581618;
         
         /// <summary>
         /// With mh_offset = 2, the factor (i + mh_offset - 1) in h_Tv and s_Tv equals i + 1,
         /// giving divisors 1, 2, 3 and 4 across the four terms.
         /// </summary>
         private const Int32 mh_offset = 2;
         /// <summary>
         /// Volume offset used as v - mh_b everywhere, so v must exceed about 0.000784: at v = mh_b
         /// the ideal part of p divides by zero, and below it the base turns negative.
         /// </summary>
         private const Double mh_b = 0.0007836150174561825;
         /// <summary>
         /// Exponent coefficient in exp(-mh_K * T / Tcr); at T = Tcr that factor is exp(-5.109) ≈
         /// 0.00605.
         /// </summary>
         private const Double mh_K = 5.108610128493509;
         private const Double mh_alpha = 0;
         private const Double mh_cdot = 0;
         private const Double mh_href = 0;
         private const Double mh_sref = -1306.7449553442102;
         /// <summary>
         /// Entries 0 to 3 of mh_A, mh_B and mh_C pair with powers 2 to 5 of (v - mh_b) in p_Tv;
         /// entry 4 is read only inside the mh_extended branches.
         /// </summary>
         private List<Double> mh_A = new List<Double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.00000550411766003612, 0 };
         private List<Double> mh_B = new List<Double>() { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, -0.0000000118851699362356, 0 };
         private List<Double> mh_C = new List<Double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
         private Boolean mh_extended = false;
         /// <summary>
         /// Heat-capacity coefficients: entries 0 to 4 multiply T^0 to T^4 and entries 5 to 8
         /// multiply T^-1 to T^-4. h_Tv integrates this sum over T, and s_Tv integrates it divided
         /// by T.
         /// </summary>
         private List<Double> mh_cp = new List<Double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -0.00000000596575029017505, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };

        /// <summary>
        /// Computes p as R*T/(v - mh_b) plus four residual terms (A_i + B_i*T +
        /// C_i*exp(-mh_K*T/Tcr)) / (v - mh_b)^(i+2). Every path returns true, and T and v are not
        /// modified despite being passed by ref.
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
         	// powers_of_delta starts at term and is multiplied before it is used, so the divisors
         	// are term^2 to term^5. At v = vcr, term ≈ 0.0012471 and the first divisor is about
         	// 1.56e-6.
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
        	// a began as the ideal-gas pressure, so it now holds the ideal part plus all residual
        	// terms.
        	p = a; 
        	return true;
        }

        /// <summary>
        /// Builds enthalpy from residual internal energy, an integral of cp over T, and p*v - R*T.
        /// It calls p_Tv first because that last term needs p; if p_Tv returns false, h stays NaN
        /// and false is returned.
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
         		// numerator is read before powers_of_delta advances, so for i = 0 to 3 it is term,
         		// 2*term^2, 3*term^3 and 4*term^4. Each is the divisor left after integrating
         		// 1/term^(i+2) from infinite volume down to v.
         		numerator = (i + mh_offset - 1) * powers_of_delta;
         		powers_of_delta = term * powers_of_delta;
         		// B coefficients are absent because the B_i*T part of each residual term cancels
         		// in T*dp/dT - p, which leaves only A_i and the C_i factor.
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
         	// Integrates the polynomial part of cp: entry i adds cp_i*T^(i+1)/(i+1), which is why
         	// powers_of_tau starts at T and not at 1.
         	for (int i = 0; i < 5; i++) {
         		I_gas_term += mh_cp[i] * powers_of_tau / (1 + i);
         		powers_of_tau = T * powers_of_tau; //Update powers of tau to next expected value
         	}
         	// The T^-1 coefficient integrates to a logarithm, so index 5 is handled outside both
         	// loops.
         	I_gas_term = I_gas_term + mh_cp[5] * log(T);
         	
         	powers_of_tau = T;
         	// Entries 6 to 8 are the T^-2 to T^-4 terms, with divisors -T, -2*T^2 and -3*T^3;
         	// entry 8 is zero, so it adds nothing.
         	for (int i = 6; i < 9; i++) {
         		I_gas_term = I_gas_term + mh_cp[i] / ((5 - i) * powers_of_tau);
         		powers_of_tau *= T;
         	}
         	// Relationship between h & u
         	denominator = p * v - R * T;
         	// Summing the parts to return //
            
         	// Testing 0 to not skew results
         	h = A0_term + C0_term + I_gas_term + denominator + 0;
            
            // h sums the residual energy terms, the integrated cp and p*v - R*T. That last term
            // turns internal energy into enthalpy for the real part and the ideal part together.
            // No reference enthalpy is added.
            return true;
        }

        /// <summary>
        /// Builds entropy from four parts: the residual entropy, obtained by integrating the
        /// temperature derivative of the residual pressure; an integral of cp/T; R*ln((v -
        /// mh_b)/T); and the offset mh_sref. As in h_Tv, a false result from p_Tv stops the method
        /// with s = NaN.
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
         		// Same divisors as in h_Tv: term, 2*term^2, 3*term^3 and 4*term^4.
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
            // dp/dT of a residual term is (B_i - C_i*K/Tcr*exp(-K*T/Tcr)) / term^(i+2). Its
            // integral from infinite volume carries a minus sign on B and a plus sign on C, hence
            // this negation and the positive scale below.
            B0_term = -B0_term;
            // At T = Tcr the scale is 5.109 * 0.00605 / 377.62 ≈ 8.2e-5.
            C0_term = (mh_K * exp(-mh_K * T / Tcr) / Tcr) * C0_term;

         	// Ideal-gas start calcs //
         	double forrho_term = mh_cp[0] * log(T);
         	double powers_of_tau = T;
         	// cp_0/T integrates to ln(T), which is set just above; entries 1 to 4 add cp_i*T^i/i.
         	for (int i = 1; i < 5; i++) {
         		forrho_term = forrho_term + mh_cp[i] * powers_of_tau / i;
         		powers_of_tau = (T * powers_of_tau); //Update powers of tau to next expected value
         	}
         	// Entries 5 to 8 are the T^-1 to T^-4 terms divided by T, with divisors -T, -2*T^2,
         	// -3*T^3 and -4*T^4.
         	powers_of_tau = T;
         	for (int i = 5; i < 9; i++) {
         		forrho_term = forrho_term + mh_cp[i] / ((4 - i) * powers_of_tau);
         		powers_of_tau *= T;
         	}
         	// Get R from here
         	double dueto_vol = R * log(term / T);
        
        	// Summing the parts to return //
         	s = B0_term + C0_term + forrho_term + dueto_vol + mh_sref;
         	// R*ln((v - mh_b)/T) equals -R*ln(R*T/(v - mh_b)) + R*ln(R), the ideal-gas pressure
         	// term up to a constant. It is minus infinity at v = mh_b and NaN below that.
         	return true;
         }





        /// <summary>
        /// Default case where we won't read the coefficients
        /// </summary>
        private List<Double> bnd_p_T_B_coeffs = new List<Double>() { 893893.917952095, 1319039.95120953, 535468.474070911, 112565.554261144, 9429.68444616282, 486.927986519656, 425.40068177684, 130.196653226509, 35.7859123445839, 14.4346507758393, 5.00899350930422, 1.61080485911479, 0.534093266774761, 0.25243697902299, 0.188694087110365, 0.111902727860104, 0.0235093597964349, -0.0166412548268106, 0.00450506482785866, 0.0483557517595142, 0.0608845157986989, 0.0213793612407206, -0.0419127013979676, -0.0872089968328767, -0.0795722775701331, -0.0377493192620576 };
        /// <summary>
        /// Evaluates the B boundary pressure at T by passing its coefficient list, 203.15 and 80 to
        /// evaluate_cheb_1d, and returns that helper's status unchanged.
        /// </summary>
        public override bool bnd_p_T_B(Double T, out Double _out)
        {
            // The long first literal is the same double as Tmin written out in full, so bnd_p_T_D
            // uses identical settings.
            var status = evaluate_cheb_1d(203.1499999999999772626324556767940521240234375, 80.0000000000000000000000000000000000000000, ref bnd_p_T_B_coeffs, ref T, out _out);
            return status;
        }
        
        

        /// <summary>
        /// Default case where we won't read the coefficients
        /// </summary>
        private List<Double> bnd_p_T_D_coeffs = new List<Double>() { 883117.089998245, 1305639.19648016, 533289.889872982, 113922.456321122, 10257.9489330425, 731.728769030494, 505.208057147218, 165.485917574559, 51.612349857782, 21.5343300624655, 8.37419824420359, 3.31471424591413, 1.40668672307464, 0.650265626514415, 0.302839384820585, 0.0840300022820977, -0.0371089622023398, -0.0568683018615202, -0.00746933565144896, 0.0499753286691645, 0.0864335238514565, 0.0773234168779703, 0.0488003993709201, -0.000610254004760407, -0.0248335618012188, -0.0438589603524184 };
        /// <summary>
        /// Same evaluation as bnd_p_T_B with the D coefficient list, so the two curves differ only
        /// in their coefficients.
        /// </summary>
        public override bool bnd_p_T_D(Double T, out Double _out)
        {
            var status = evaluate_cheb_1d(203.1499999999999772626324556767940521240234375, 80.0000000000000000000000000000000000000000, ref bnd_p_T_D_coeffs, ref T, out _out);
            return status;
        }

        /// <summary>
        /// Finds the T at which bnd_p_T_B equals p_sat, using Newton steps with a
        /// forward-difference slope; p_sat is only read.
        /// </summary>
        public override bool T_B_p(ref Double p_sat, out Double T)
        {
            // Starts midway between Tmin and Tcr: (203.15 + 377.62) / 2 ≈ 290.39.
            Double T_guess = (Tmin + Tcr) / 2;
            Int32 counter = 0;
            while (counter < iter_max_default)
            {
                
                bnd_p_T_B(T_guess, out var f);
                
                Double T_next = T_guess + dT_step;
                bnd_p_T_B(T_next, out var df_dT_num);
                // Slope from two samples about 0.0046 apart; if both samples are equal, df_dT is
                // zero and the step below is not finite.
                Double df_dT = (df_dT_num - f) / dT_step;
                // Damping example: a full step of 0.4 shrinks to 0.1 while counter is 0 to 5.
                var stab = counter > nstab_default ? 1 : stab_default;
                T_next = T_guess - stab * (f - p_sat) / df_dT;
                // The pressure check uses f evaluated at T_guess, while the value returned is
                // T_next, one step past the point that was checked.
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
            // Reached once iter_max_default iterations pass without both tolerances being met in
            // the same iteration.
            return false;
        }
        


        /// <summary>
        /// Mirrors T_B_p on the D curve, with the same start, slope estimate, damping and
        /// tolerances; a change to one solver usually belongs in the other as well.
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
                // With stab = 1 this is a plain Newton step toward bnd_p_T_D(T) = p_sat.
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
            // T is NaN here, so callers must test the return value before using T.
            return false;
        }
    }
}

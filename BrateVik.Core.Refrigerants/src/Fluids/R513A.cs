/*
 * Supplies the fluid registered as R513A with fixed constants, a pressure equation p(T, v),
 * enthalpy and entropy at (T, v), and two boundary pressures p(T) with their inverses. p_Tv sums
 * R·T/(v − mh_b) and four terms in 1/(v − mh_b)^(i+2), whose numerators mix mh_A, mh_B·T and
 * mh_C·exp(−mh_K·T/Tcr). h_Tv and s_Tv call p_Tv first, then add the v-integrals of those terms
 * and an ideal-gas part built from mh_cp. T_B_p and T_D_p call bnd_p_T_B and bnd_p_T_D repeatedly,
 * and those two evaluate Chebyshev lists through the base-class evaluate_cheb_1d.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Describer Class for Refrigerant
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = @"R513A")]
    public class R513A : Refrigerant, IRefrigerant, IDisposable
    {
		/// <summary>
		/// Tcr = 368.0631 scales T in every exponential factor, and (Tmin + Tcr)/2 = 275.6066 is
		/// where both saturation solvers start.
		/// </summary>
		public const double pcr = 3647786.7821486956;
		public const double Tcr = 368.0631338712455;
		public const double vcr = 0.0020390258564908547;
		/// <summary>
		/// Used in p_Tv's R·T/d term, in the p·v − R·T term of h_Tv and in the R·ln(d/T) term of
		/// s_Tv.
		/// </summary>
		public const double R = 76.68311331408384;
		public const double pmin = 7315.094955601249;
		public const double pmax = 2984576.1811360335;
		public const double Tmin = 183.14999999999998;
		public const double Tmax = 413.15;
		public const double vmin = 0.0006756976759770503;
		public const double vmax = 4.328954315371445;
		
        /// <summary>
        /// Both convergence checks in T_B_p and T_D_p compare rel_diff results against this limit.
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 4.9406564584124654E-324;
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22E-5;
        /// <summary>
        /// delta_default × Tcr = 1.22e-5 × 368.0631 ≈ 0.0044904.
        /// </summary>
        private const double dT_step = 0.004490370233229195;
        /// <summary>
        /// delta_default × vcr = 1.22e-5 × 0.0020390 ≈ 2.4876e-8.
        /// </summary>
        private const double dv_step = 2.487611544918843e-08;

		/// <summary>
		/// With offset 2 the divisor (i + mh_offset − 1)·d^(i+1) is 1·d, 2·d², 3·d³ and 4·d⁴ for i
		/// = 0..3.
		/// </summary>
		private const int mh_offset = 2;
		/// <summary>
		/// At v = vcr, d = 0.0020390 − 0.0007836 = 0.0012554; a v at or below mh_b makes d
		/// non-positive.
		/// </summary>
		private const double mh_b = 0.0007836150174561825e0;
		/// <summary>
		/// The weight exp(−mh_K·T/Tcr) runs from about 0.079 at Tmin to 0.00605 at Tcr.
		/// </summary>
		private const double mh_K = 5.108610128493509e0;
		private const double mh_alpha = 0.0000000000000000e0;
		private const double mh_cdot = 0.0000000000000000e0;
		private const double mh_href = 0.0000000000000000e0;
		/// <summary>
		/// Added to every s_Tv result as the entropy reference.
		/// </summary>
		private const double mh_sref = -1306.7449553442102e0;
		/// <summary>
		/// Index i of mh_A, mh_B and mh_C belongs to the 1/d^(i+2) term of p_Tv, and index 4
		/// belongs to the mh_extended term.
		/// </summary>
		private List<double> mh_A = new List<double>(){-133.520640267309, 0.3830552423068726, -0.0015624999467979405, 5.50411766003612e-06, 0.0};

        private List<double> mh_B = new List<double>(){0.111606057223498, -0.0004882912688727714, 2.96243538065019e-06, -1.1885169936235579e-08, 0.0};

        private List<double> mh_C = new List<double>(){-2144.63747723370, 2.5251590903185203, 0.030215222060303683, -0.00014775915048811593, 0.0};

        /// <summary>
        /// Because this is false, each mh_extended branch is skipped.
        /// </summary>
        private bool mh_extended = false;

		/// <summary>
		/// h_Tv integrates these as cp(T) = Σ c_k·T^k (k = 0..4) + c5/T + c6/T² + c7/T³ + c8/T⁴,
		/// and s_Tv integrates cp/T.
		/// </summary>
		private List<double> mh_cp = new List<double>(){614.718740701857, 1.02371246778146, -0.0014881075679491933, 6.347146714096848e-06, -5.9657502901750534e-09, 25142.818063097112, -20299285.7740616, 1833583557.29903, 0.0};

        /// <summary>
        /// Chebyshev coefficients for bnd_p_T_B; the next list serves bnd_p_T_D.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>(){930514.152126672, 1371237.1312179, 555110.320245336, 116672.008215703, 10284.7581401193, 887.532674845018, 595.207910889876, 192.257872238614, 65.620318383622, 31.6442523998022, 14.8010538507342, 6.79264871854087, 2.89401147752977, 1.1094985623388, 0.465786889884398, 0.259297431076587, 0.161684714781848, 0.0954163643116361, 0.0417330112711218, 0.0138147718686678, 0.0142211646659682, 0.00803916605648905, -0.00120543693293077, 0.00307432055393292, 0.0034516520815028, -0.00478783987299464};
        private List<double> bnd_p_T_D_coeffs = new List<double>(){930086.494574139, 1371022.53649537, 554855.948755222, 116411.54506933, 10298.4299532204, 958.072017599961, 617.351961173464, 196.505888850088, 68.0679030714107, 33.1552169628666, 15.5639879144764, 7.14669598344631, 3.0471381867188, 1.17377618150304, 0.494036856730622, 0.277234906950563, 0.176125580211814, 0.102966019256917, 0.0451970990626863, 0.016701216080091, 0.0147686279787802, 0.00835675198810348, 0.000383939937818209, 0.00283434958785768, 0.00331397647140791, -0.00346606566659202};

        // Refrigerant Describer
        public override string Fluid => @"R513A";


        public override double get_const_pcr => pcr;

        public override double get_const_Tcr => Tcr;

        public override double get_const_vcr => vcr;

        public override double get_const_R => R;

        public override double get_const_pmin => pmin;

        public override double get_const_pmax => pmax;

        public override double get_const_Tmin => Tmin;

        public override double get_const_Tmax => Tmax;

        public override double get_const_vmax => vmax;


        // Hardcoded calculations 


        public override bool p_Tv(ref double T, ref double v, out double p)
		{
			// In p_Tv, T enters nonlinearly only through u, which multiplies each mh_C
			// coefficient.
			double u = exp(-mh_K*T/Tcr);
			double d = v - mh_b;
			p = R*T/d;
			double dn = d;
			// dn is raised before use, so the sum runs over d² to d⁵.
			for (int i = 0; i < 4; ++i){
		    	dn = dn*d;
				p = p + (mh_A[i] + mh_B[i]*T + mh_C[i]*u)/dn;
			}
			double beta = 0.0e0*v;
			if (mh_extended && beta < 5.00000000000000e+01){
				double g = exp(beta);
				p = p + (mh_A[4] + mh_B[4]*T + mh_C[4]*u)/((g)*(1.0e0 + 0.0e0*g));
			}
			// No input makes this return false; a bad d shows up in p itself.
			return true;
		}

		public override bool h_Tv(ref double T, ref double v, out double h)
		{
			double p;
			// p is needed for the final p·v − R·T term, and a false from p_Tv is passed on with h
			// = NaN.
			bool ok = p_Tv(ref T, ref v, out p);
			if (!ok) {
				h = double.NaN;
				return false;
			}
				
			double d = v - mh_b;
			double A = 0.0e0;
			double a = 0.0e0;
			double dn = d;
			double denom = 0.0e0;
			// Sums the v-to-infinity integrals of the mh_A and mh_C pressure terms; at d =
			// 0.0012554 the i = 3 divisor 4·d⁴ is about 9.9e-12.
			for (int i=0; i < 4; ++i) {
				denom = (i + mh_offset - 1)*dn;
	    		dn = d*dn;
				A += mh_A[i]/denom;
				a += mh_C[i]/denom;
			}
			double beta = 0.0e0*v;
			if (mh_extended && beta < 4.00000000000000e+01) {
				double z = exp(-(beta));
				double ext = double.PositiveInfinity*(z - 0.0e0*(1.0e0 + double.PositiveInfinity*(z)));
				A += mh_A[4]*ext;
				a += mh_C[4]*ext;
			}
			// Scales the mh_C sum by u·(1 + K·T/Tcr) = u − T·du/dT; mh_B terms are absent because
			// T·dp/dT cancels them.
			a = exp(-(mh_K*T/Tcr))*(1.0e0 + mh_K*T/Tcr)*a;
			double B = 0.0e0;
			double tn = T;
			// B is ∫cp dT: c_i·T^(i+1)/(i+1) for i = 0..4, then c5·ln T, then c_i/((5 −
			// i)·T^(i−5)) for i = 6..8.
			for (int i = 0; i < 5; ++i){
				B += mh_cp[i]*tn/(1 + i);
	    		tn = tn*T;
			}
			B += mh_cp[5]*log(T);
			tn = T;
			for (int i = 6; i < 9; ++i){
				B += mh_cp[i]/((5 - i)*tn);
	    		tn = tn*T;
			}
			// Subtracting R·T converts ideal-gas enthalpy B to internal energy, and adding p·v
			// yields enthalpy at the real pressure.
			double g = p*v - R*T;
			h = A + a + B + g + 0.0e0;
			return true;
		}

		public override bool s_Tv(ref double T, ref double v, out double s)
		{
			double p;
			bool ok = p_Tv(ref T, ref v, out p);
			if (!ok) {
				s = double.NaN;
				return false;
			}
				 
			double d = v - mh_b;
			double A = 0.0e0;
			double C = 0.0e0;
			double dn = d;
			double denom = 0.0e0;
			// A collects mh_B[i] and C collects mh_C[i], using the same (i+1)·d^(i+1) divisors as
			// h_Tv.
			for (int i=0; i < 4; ++i) {
				denom = (i + mh_offset - 1)*dn;
	    		dn = d*dn;
				A += mh_B[i]/denom;
				C += mh_C[i]/denom;
			}
			double beta = 0.0e0*v;
			if (mh_extended && beta < 4.00000000000000e+01) {
				double z = exp(-(beta));
				double ext = double.PositiveInfinity*(z - 0.0e0*(1.0e0 + double.PositiveInfinity*(z)));
				A += mh_A[4]*ext;
				C += mh_C[4]*ext;
			}
			// Integrating dp/dT = Σ(B_i − C_i·K·u/Tcr)/d^(i+2) from infinity to v negates the mh_B
			// part and leaves K·u/Tcr times the mh_C part.
			A = -(A);
			C = mh_K*exp(-(mh_K*T/Tcr))/(Tcr)*C;
			double tn = T;
			// ∫cp/T dT starts with c0·ln T; the loops add c_i·T^i/i for i = 1..4 and c_i/((4 −
			// i)·T^(i−4)) for i = 5..8.
			double B = mh_cp[0]*log(T);
			for (int i = 1; i < 5; ++i){
				B += mh_cp[i]*tn/i;
	    		tn = tn*T;
			}
			tn = T;
			for (int i = 5; i < 9; ++i){
				B += mh_cp[i]/((4 - i)*tn);
	    		tn = tn*T;
			}
			// A d ≤ 0 or T ≤ 0 gives a NaN or infinite log, and so a non-finite s.
			double g = R*log(d/T);
			s = A + C + B + g + mh_sref;
			return true;
		}

       
        // Evaluate cheb functions

        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Evaluates through the base-class evaluate_cheb_1d with 198.15 and 80 as its fixed
            // numbers; bnd_p_T_D uses the same pair.
            var _bool = evaluate_cheb_1d(198.14999999999998, 80, ref bnd_p_T_B_coeffs, ref T, out _out);
            return _bool;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            var _bool = evaluate_cheb_1d(198.14999999999998, 80, ref bnd_p_T_D_coeffs, ref T, out _out);
            return _bool;
        }

        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat for T by forward-difference Newton iteration, with at most
        /// 100 passes of two boundary evaluations each.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double x0 = 275.6065669356227, x1, y0, y1, dy_dx, eta;
            for (int i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_B(x0, out y0);
                x1 = x0 + dT_step;
                bnd_p_T_B(x1, out y1);
                dy_dx = (y1 - y0) / dT_step;
                // A damping of 0.25 on passes 0–5 makes early steps four times shorter; from pass
                // 6 on the full Newton step applies.
                if (i > 5) eta = 1;
                else eta = 0.25;
                x1 = x0 - eta * (y0 - p_sat) / dy_dx;
                // T is accepted only when the step and the residual at x0 are both below 1e-9
                // relative, and the returned value is the newer x1.
                if (rel_diff(ref x0, ref x1) < rel_diff_limit && rel_diff(ref y0, ref p_sat) < rel_diff_limit)
                {
                    T = x1;
                    return true;
                }
                x0 = x1;
            }
            // If there is no convergence within iter_max_default passes, the method returns NaN
            // and false.
            T = double.NaN;
            return false;
        }


        /// <summary>
        /// Mirrors T_B_p on the D boundary from the same start, 275.6066.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double x0 = 275.6065669356227, x1, y0, y1, dy_dx, eta;
            for (int i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_D(x0, out y0);
                x1 = x0 + dT_step;
                bnd_p_T_D(x1, out y1);
                dy_dx = (y1 - y0) / dT_step;
                if (i > 5) eta = 1;
                else eta = 0.25;
                x1 = x0 - eta * (y0 - p_sat) / dy_dx;
                if (rel_diff(ref x0, ref x1) < rel_diff_limit && rel_diff(ref y0, ref p_sat) < rel_diff_limit)
                {
                    T = x1;
                    return true;
                }
                x0 = x1;
            }
            T = double.NaN;
            return false;
        }
    }
}

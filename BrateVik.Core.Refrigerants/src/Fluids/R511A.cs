/*
 * Supplies the fluid registered as R511A with fixed constants, a pressure equation p(T, v),
 * enthalpy and entropy at (T, v), and two saturation boundaries p(T) with their inverses. p_Tv
 * adds R·T/(v − mh_b) to four terms of the form (mh_A[i] + mh_B[i]·T +
 * mh_C[i]·exp(−mh_K·T/Tcr))/(v − mh_b)^(i+2). h_Tv and s_Tv each call p_Tv first. They then add
 * the v-integrals of those same terms and an ideal-gas part integrated in T from mh_cp. bnd_p_T_B
 * and bnd_p_T_D evaluate Chebyshev coefficient lists through the base-class evaluate_cheb_1d, and
 * T_B_p and T_D_p invert them by damped Newton steps.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Describer Class for Refrigerant
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = @"R511A")]
    public class R511A : Refrigerant, IRefrigerant, IDisposable
    {
		/// <summary>
		/// Tcr scales T in every exponential factor below, and (Tmin + Tcr)/2 = 276.6385 is the
		/// start temperature of both saturation solvers.
		/// </summary>
		public const double pcr = 4287893.129935381;
		public const double Tcr = 370.1270733770052;
		public const double vcr = 0.004487950936171945;
		public const double R = 188.1515003259268;
		public const double pmin = 9121.112262631716;
		public const double pmax = 3143665.374859153;
		public const double Tmin = 183.14999999999998;
		public const double Tmax = 523.15;
		public const double vmin = 0.0015546498198995187;
		public const double vmax = 10.789170775127014;
		
        /// <summary>
        /// Relative limit that T_B_p and T_D_p apply to both the temperature step and the pressure
        /// residual.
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
        /// Equals delta_default × Tcr, 1.22e-5 × 370.127 ≈ 0.0045155; it is the forward-difference
        /// step for the boundary slopes.
        /// </summary>
        private const double dT_step = 0.004515550295199464;
        /// <summary>
        /// Equals delta_default × vcr, 1.22e-5 × 0.0044880 ≈ 5.4753e-8.
        /// </summary>
        private const double dv_step = 5.475300142129773e-08;

		/// <summary>
		/// Makes the divisor in h_Tv and s_Tv (i + 1)·d^(i+1), which comes from integrating
		/// 1/d^(i+2) from v to infinity.
		/// </summary>
		private const int mh_offset = 2;
		/// <summary>
		/// Subtracted from v in every property method, so v must stay above it: d = v − mh_b is
		/// divided by and, in s_Tv, passed to log.
		/// </summary>
		private const double mh_b = 0.0007836150174561825e0;
		/// <summary>
		/// At T = Tcr the factor exp(−mh_K·T/Tcr) is exp(−5.1086) ≈ 0.00605, and at Tmin it is
		/// about 0.080.
		/// </summary>
		private const double mh_K = 5.108610128493509e0;
		private const double mh_alpha = 0.0000000000000000e0;
		private const double mh_cdot = 0.0000000000000000e0;
		private const double mh_href = 0.0000000000000000e0;
		private const double mh_sref = -1306.7449553442102e0;
		/// <summary>
		/// Entries 0–3 feed the 1/d² to 1/d⁵ terms; entry 4 of mh_A, mh_B and mh_C is read only
		/// inside the mh_extended branches.
		/// </summary>
		private List<double> mh_A = new List<double>(){-133.520640267309, 0.3830552423068726, -0.0015624999467979405, 5.50411766003612e-06, 0.0};

        private List<double> mh_B = new List<double>(){0.111606057223498, -0.0004882912688727714, 2.96243538065019e-06, -1.1885169936235579e-08, 0.0};

        private List<double> mh_C = new List<double>(){-2144.63747723370, 2.5251590903185203, 0.030215222060303683, -0.00014775915048811593, 0.0};

        /// <summary>
        /// While this is false, the mh_extended branches are skipped and only the four-term sums
        /// count.
        /// </summary>
        private bool mh_extended = false;

		/// <summary>
		/// Coefficients of cp(T) = c0 + c1·T + c2·T² + c3·T³ + c4·T⁴ + c5/T + c6/T² + c7/T³ +
		/// c8/T⁴, the form h_Tv integrates in T and s_Tv integrates as cp/T.
		/// </summary>
		private List<double> mh_cp = new List<double>(){614.718740701857, 1.02371246778146, -0.0014881075679491933, 6.347146714096848e-06, -5.9657502901750534e-09, 25142.818063097112, -20299285.7740616, 1833583557.29903, 0.0};

        /// <summary>
        /// Chebyshev coefficients passed by ref to evaluate_cheb_1d in bnd_p_T_B; the next list
        /// plays the same part for bnd_p_T_D.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>(){1000616.473422, 1457441.39981898, 568337.563006579, 109378.547025051, 7080.63275642533, 408.796312915815, 456.067086668997, 115.575787135101, 30.1124517829057, 11.2111268771223, 3.22240026487172, 1.10632808691522, 0.588883834238568, 0.413068462879085, 0.288897226836295, 0.161446217889838, 0.0552351099440116, -0.00844113838770054, -0.0294549312286181, -0.0234691294321673, -0.00701813177173827, 0.00664964076825178, 0.0136264783958356, 0.012126333925111, 0.00745926527040058, 0.000351806112606487};
        private List<double> bnd_p_T_D_coeffs = new List<double>(){1000535.11970768, 1457399.82589604, 568286.114773784, 109325.051912252, 7079.05438556142, 418.260619068093, 458.360081341764, 115.982260407268, 30.4082243622235, 11.3229172121085, 3.27403738639872, 1.13950387870229, 0.602317814866637, 0.411006771103678, 0.278557913914466, 0.151245413740542, 0.0513683215638151, -0.00409676487098928, -0.020125156933089, -0.0145471513726516, -0.00393162658909578, 0.00273507758271024, 0.00426394435932957, 0.00258520372358357, 0.000773246681717677, -0.000385552177611404};

        // Refrigerant Describer
        public override string Fluid => @"R511A";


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
			double u = exp(-mh_K*T/Tcr);
			double d = v - mh_b;
			p = R*T/d;
			double dn = d;
			// dn is multiplied before use, so the four terms divide by d², d³, d⁴ and d⁵.
			for (int i = 0; i < 4; ++i){
		    	dn = dn*d;
				p = p + (mh_A[i] + mh_B[i]*T + mh_C[i]*u)/dn;
			}
			double beta = 0.0e0*v;
			if (mh_extended && beta < 5.00000000000000e+01){
				double g = exp(beta);
				p = p + (mh_A[4] + mh_B[4]*T + mh_C[4]*u)/((g)*(1.0e0 + 0.0e0*g));
			}
			// Always returns true; a d of zero or below shows up as an infinite or sign-flipped p,
			// not as false.
			return true;
		}

		public override bool h_Tv(ref double T, ref double v, out double h)
		{
			double p;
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
			// A becomes Σ mh_A[i]/((i+1)·d^(i+1)) and a the same sum over mh_C; mh_B drops out of
			// enthalpy because its T-linear term cancels in p − T·dp/dT.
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
			// (1 + K·T/Tcr)·exp(−K·T/Tcr) equals u − T·du/dT for u = exp(−K·T/Tcr), the weight the
			// mh_C terms carry in p − T·dp/dT.
			a = exp(-(mh_K*T/Tcr))*(1.0e0 + mh_K*T/Tcr)*a;
			double B = 0.0e0;
			double tn = T;
			// Integrates the polynomial part of cp as c_i·T^(i+1)/(i+1) for i = 0..4; c5/T then
			// becomes c5·ln T, so T must be positive.
			for (int i = 0; i < 5; ++i){
				B += mh_cp[i]*tn/(1 + i);
	    		tn = tn*T;
			}
			B += mh_cp[5]*log(T);
			tn = T;
			// For i = 6..8 the divisor (5 − i)·T^(i−5) is −T, −2T² and −3T³, giving the integrals
			// of c_i/T^(i−4).
			for (int i = 6; i < 9; ++i){
				B += mh_cp[i]/((5 - i)*tn);
	    		tn = tn*T;
			}
			// B is ideal-gas enthalpy; subtracting R·T turns it into internal energy, and adding
			// p·v turns the total back into enthalpy at the real pressure.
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
			// dp/dT of term i is (B_i − C_i·K·u/Tcr)/d^(i+2), so integrating from infinity down to
			// v negates the mh_B sum and leaves the mh_C sum positive, scaled by K·u/Tcr.
			A = -(A);
			C = mh_K*exp(-(mh_K*T/Tcr))/(Tcr)*C;
			double tn = T;
			// Builds ∫cp/T dT from c0·ln T, then c_i·T^i/i for i = 1..4; the next loop uses the
			// divisor (4 − i)·T^(i−4) to give −c5/T down to −c8/(4T⁴).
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
			// R·ln(d/T) is finite only for d > 0 and T > 0; mh_sref then sets the entropy zero.
			double g = R*log(d/T);
			s = A + C + B + g + mh_sref;
			return true;
		}


        // Evaluate cheb functions

        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Delegates to the base-class evaluate_cheb_1d with the fixed numbers 188.15 and 82.5
            // and returns its bool unchanged.
            var _bool = evaluate_cheb_1d(188.14999999999998, 82.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return _bool;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            var _bool = evaluate_cheb_1d(188.14999999999998, 82.5, ref bnd_p_T_D_coeffs, ref T, out _out);
            return _bool;
        }

        /// <summary>
        /// Finds T with bnd_p_T_B(T) = p_sat by Newton steps on a forward-difference slope,
        /// starting at (Tmin + Tcr)/2.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double x0 = 276.6385366885026, x1, y0, y1, dy_dx, eta;
            for (int i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_B(x0, out y0);
                x1 = x0 + dT_step;
                bnd_p_T_B(x1, out y1);
                dy_dx = (y1 - y0) / dT_step;
                // Passes 0–5 take a quarter step and later passes a full one; a residual of 1000
                // with slope 5000 moves T by 0.05 early and by 0.2 later.
                if (i > 5) eta = 1;
                else eta = 0.25;
                x1 = x0 - eta * (y0 - p_sat) / dy_dx;
                // y0 belongs to x0, so convergence needs both the step and the residual below 1e-9
                // relative in the same pass.
                if (rel_diff(ref x0, ref x1) < rel_diff_limit && rel_diff(ref y0, ref p_sat) < rel_diff_limit)
                {
                    T = x1;
                    return true;
                }
                x0 = x1;
            }
            // After 100 passes without both conditions holding, T is NaN and the result is false.
            T = double.NaN;
            return false;
        }


        /// <summary>
        /// Same solver as T_B_p, run on bnd_p_T_D with the same start, step and limits.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double x0 = 276.6385366885026, x1, y0, y1, dy_dx, eta;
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

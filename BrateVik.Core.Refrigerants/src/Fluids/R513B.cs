/*
 * Supplies the fluid registered as R513B with fixed constants, closed-form pressure, enthalpy and
 * entropy as functions of (T, v), and two Chebyshev boundary curves p(T) with Newton inverses.
 * Every property method works with d = v − mh_b and the weight exp(−mh_K·T/Tcr). h_Tv and s_Tv
 * first obtain p from p_Tv, then combine integrals of its terms over v with ideal-gas integrals of
 * mh_cp over T. T_B_p and T_D_p repeatedly call bnd_p_T_B and bnd_p_T_D, which defer to the
 * base-class evaluate_cheb_1d.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Describer Class for Refrigerant
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = @"R513B")]
    public class R513B : Refrigerant, IRefrigerant, IDisposable
    {
		/// <summary>
		/// Tcr = 367.9307 divides T in each exponential factor, and (Tmin + Tcr)/2 = 275.5404 is
		/// the start of both solvers.
		/// </summary>
		public const double pcr = 3631552.2988534737;
		public const double Tcr = 367.9307335568543;
		public const double vcr = 0.002044016610243337;
		/// <summary>
		/// Gas constant in the leading term R·T/d of p_Tv and in the R·T and R·ln(d/T) terms of
		/// h_Tv and s_Tv.
		/// </summary>
		public const double R = 76.46857608979505;
		public const double pmin = 7393.928134715113;
		public const double pmax = 2688499.29058757;
		public const double Tmin = 183.14999999999998;
		public const double Tmax = 413.15;
		public const double vmin = 0.0006774326374504113;
		public const double vmax = 4.270788080377964;
		
        /// <summary>
        /// A pass converges only when both the T step and the pressure residual fall below this
        /// relative limit.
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
        /// delta_default × Tcr = 1.22e-5 × 367.9307 ≈ 0.0044888, the step used for
        /// finite-difference slopes.
        /// </summary>
        private const double dT_step = 0.004488754949393623;
        /// <summary>
        /// delta_default × vcr = 1.22e-5 × 0.0020440 ≈ 2.4937e-8.
        /// </summary>
        private const double dv_step = 2.4937002644968714e-08;

		/// <summary>
		/// Sets the divisor (i + 1)·d^(i+1) used when integrating 1/d^(i+2) over v in h_Tv and
		/// s_Tv.
		/// </summary>
		private const int mh_offset = 2;
		/// <summary>
		/// At v = vcr, d = 0.0020440 − 0.0007836 = 0.0012604; d must stay positive for finite p, h
		/// and s.
		/// </summary>
		private const double mh_b = 0.0007836150174561825e0;
		/// <summary>
		/// The weight exp(−mh_K·T/Tcr) is about 0.079 at Tmin and 0.00605 at Tcr.
		/// </summary>
		private const double mh_K = 5.108610128493509e0;
		private const double mh_alpha = 0.0000000000000000e0;
		private const double mh_cdot = 0.0000000000000000e0;
		private const double mh_href = 0.0000000000000000e0;
		/// <summary>
		/// Constant offset added to every entropy from s_Tv.
		/// </summary>
		private const double mh_sref = -1306.7449553442102e0;
		/// <summary>
		/// mh_A, mh_B and mh_C are read in step; entries 0–3 go to the four-term sums and entry 4
		/// only to the mh_extended branches.
		/// </summary>
		private List<double> mh_A = new List<double>(){-133.520640267309, 0.3830552423068726, -0.0015624999467979405, 5.50411766003612e-06, 0.0};

        private List<double> mh_B = new List<double>(){0.111606057223498, -0.0004882912688727714, 2.96243538065019e-06, -1.1885169936235579e-08, 0.0};

        private List<double> mh_C = new List<double>(){-2144.63747723370, 2.5251590903185203, 0.030215222060303683, -0.00014775915048811593, 0.0};

        /// <summary>
        /// False, so only the four-term sums contribute.
        /// </summary>
        private bool mh_extended = false;

		/// <summary>
		/// cp(T) coefficients: c0..c4 on T⁰..T⁴, then c5..c8 on 1/T..1/T⁴.
		/// </summary>
		private List<double> mh_cp = new List<double>(){614.718740701857, 1.02371246778146, -0.0014881075679491933, 6.347146714096848e-06, -5.9657502901750534e-09, 25142.818063097112, -20299285.7740616, 1833583557.29903, 0.0};

        /// <summary>
        /// Chebyshev coefficients read by bnd_p_T_B; the D list below feeds bnd_p_T_D.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>(){843035.061139701, 1237590.72210759, 496718.037245824, 102891.00036219, 8526.14386240712, 487.220341925515, 390.060766162066, 111.790559690969, 30.1483144125993, 13.9478403823107, 6.29119814693561, 2.8780437342523, 1.19902146440059, 0.369596220592704, 0.07959233827995, 0.0296585858607304, 0.0310286392322226, 0.0243994877367446, 0.00881301323540276, -1.90946555662599E-06, 0.00184875229522554, 0.00134975912326237, -0.000960047080673227, 0.000327019436935906, 0.00136973505469059, -0.00147366018503764};
        private List<double> bnd_p_T_D_coeffs = new List<double>(){842589.604397351, 1237246.56518849, 496378.539274333, 102630.063247224, 8532.6494380676, 543.826799558812, 406.412401742778, 114.017890483523, 31.3381200629805, 14.707998632111, 6.66540847080984, 3.0532818999873, 1.26860142386237, 0.385895586709557, 0.0859347127104158, 0.0353018539316763, 0.0294908451088761, 0.0261423696317172, 0.0149796790964195, -0.00329944149086764, 0.00013903045711206, 0.00602861524609316, -0.00117769209880151, -0.00412086621835243, 0.00733588492644435, -0.00167934410669098};

        // Refrigerant Describer
        public override string Fluid => @"R513B";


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
			// u weights each mh_C numerator, so those terms shrink as T rises.
			double u = exp(-mh_K*T/Tcr);
			double d = v - mh_b;
			p = R*T/d;
			double dn = d;
			// Multiplying dn first makes the denominators d², d³, d⁴ and d⁵.
			for (int i = 0; i < 4; ++i){
		    	dn = dn*d;
				p = p + (mh_A[i] + mh_B[i]*T + mh_C[i]*u)/dn;
			}
			double beta = 0.0e0*v;
			if (mh_extended && beta < 5.00000000000000e+01){
				double g = exp(beta);
				p = p + (mh_A[4] + mh_B[4]*T + mh_C[4]*u)/((g)*(1.0e0 + 0.0e0*g));
			}
			// Returns true whatever the input; the quality of p depends on d > 0.
			return true;
		}

		public override bool h_Tv(ref double T, ref double v, out double h)
		{
			double p;
			// The p from p_Tv is kept for the p·v − R·T term; a false from p_Tv would yield h =
			// NaN.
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
			// A and a integrate the mh_A and mh_C pressure terms from v to infinity using divisors
			// (i+1)·d^(i+1).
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
			// u·(1 + K·T/Tcr) is u − T·du/dT, the factor the mh_C terms take in p − T·dp/dT;
			// mh_B·T cancels there.
			a = exp(-(mh_K*T/Tcr))*(1.0e0 + mh_K*T/Tcr)*a;
			double B = 0.0e0;
			double tn = T;
			// c_i·T^(i+1)/(i+1) for i = 0..4; for T = 300 and i = 1 this is c1·45000.
			for (int i = 0; i < 5; ++i){
				B += mh_cp[i]*tn/(1 + i);
	    		tn = tn*T;
			}
			// c5/T integrates to c5·ln T, so T must be positive.
			B += mh_cp[5]*log(T);
			tn = T;
			// For i = 6..8, (5 − i)·T^(i−5) is −T, −2T² and −3T³.
			for (int i = 6; i < 9; ++i){
				B += mh_cp[i]/((5 - i)*tn);
	    		tn = tn*T;
			}
			// Subtracting R·T gives internal energy from the ideal-gas enthalpy B, and adding p·v
			// restores enthalpy at the computed pressure.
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
			// A sums mh_B and C sums mh_C over the same divisors h_Tv uses.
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
			// The integral of dp/dT from infinity to v negates the mh_B part and gives the mh_C
			// part the factor K·u/Tcr.
			A = -(A);
			C = mh_K*exp(-(mh_K*T/Tcr))/(Tcr)*C;
			double tn = T;
			// ∫cp/T dT: c0·ln T, then c_i·T^i/i for i = 1..4.
			double B = mh_cp[0]*log(T);
			for (int i = 1; i < 5; ++i){
				B += mh_cp[i]*tn/i;
	    		tn = tn*T;
			}
			tn = T;
			// For i = 5..8, (4 − i)·T^(i−4) gives −c5/T down to −c8/(4T⁴).
			for (int i = 5; i < 9; ++i){
				B += mh_cp[i]/((4 - i)*tn);
	    		tn = tn*T;
			}
			// A d ≤ 0 or T ≤ 0 makes this log non-finite, and with it s.
			double g = R*log(d/T);
			s = A + C + B + g + mh_sref;
			return true;
		}

        // Evaluate cheb functions

        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Evaluates through evaluate_cheb_1d with the fixed numbers 198.15 and 77.5, which are
            // shared with bnd_p_T_D.
            var _bool = evaluate_cheb_1d(198.14999999999998, 77.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return _bool;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            var _bool = evaluate_cheb_1d(198.14999999999998, 77.5, ref bnd_p_T_D_coeffs, ref T, out _out);
            return _bool;
        }


        /// <summary>
        /// Inverts bnd_p_T_B by Newton steps, with the slope taken from values at x0 and x0 +
        /// dT_step.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double x0 = 275.54036677842714, x1, y0, y1, dy_dx, eta;
            for (int i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_B(x0, out y0);
                x1 = x0 + dT_step;
                bnd_p_T_B(x1, out y1);
                dy_dx = (y1 - y0) / dT_step;
                // Passes 0–5 move a quarter of the Newton step; with residual 2000 and slope 8000
                // that is 0.0625 instead of 0.25.
                if (i > 5) eta = 1;
                else eta = 0.25;
                x1 = x0 - eta * (y0 - p_sat) / dy_dx;
                // The residual is measured at x0 while x1 is returned, so both checks refer to the
                // same pass.
                if (rel_diff(ref x0, ref x1) < rel_diff_limit && rel_diff(ref y0, ref p_sat) < rel_diff_limit)
                {
                    T = x1;
                    return true;
                }
                x0 = x1;
            }
            // If 100 passes fail, T is NaN and false is returned.
            T = double.NaN;
            return false;
        }


        /// <summary>
        /// Same iteration as T_B_p applied to bnd_p_T_D, from 275.5404.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double x0 = 275.54036677842714, x1, y0, y1, dy_dx, eta;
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

/*
 * Models one fluid on top of the Refrigerant base class. It holds fixed critical values and
 * limits, and a pressure equation p(T, v): an ideal term plus a series in 1/(v − mh_b) whose
 * coefficients are weighted by T and by exp(−mh_K·T/Tcr). h_Tv and s_Tv call p_Tv first, then add
 * closed-form volume integrals of those terms and an integral of a heat-capacity fit. Two boundary
 * pressure curves are Chebyshev series of T, and T_B_p and T_D_p invert them by damped Newton
 * steps with a forward-difference slope. The methods only read the coefficient lists, so calls
 * need no set order.
 */
using System;
using System.Collections.Generic;
using BrateVik.Core;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R152a")]
	public class R152a : Refrigerant, IRefrigerant, IDisposable
	{
		/// <summary>
		/// Critical values, fitted limits and gas constant; the get_const_ overrides below return
		/// these directly, so editing one changes what every caller reads.
		/// </summary>
		public const double pcr = 4.51675e+006;
		public const double Tcr = 386.411;
		public const double vcr = 0.002717392456655144;
		public const double R = 125.87939392287778;
		public const double pmin = 7649.229927000499;
		public const double pmax = 3.5050077850123076e+006;
		public const double Tmin = 203.14999999999998;
		public const double Tmax = 483.15;
		public const double vmin = 0.0009037377242468213;
		public const double vmax = 7.94873989183518;
		private const double rel_diff_limit = 1e-09;
		private const double eps_limit = 5e-324;
		private const int iter_max_default =  100;
		/// <summary>
		/// Iterations 0 through 5 scale each Newton step by stab_default; because the test is iter
		/// &gt; nstab_default, full steps start at iteration 6.
		/// </summary>
		private const int nstab_default =  5;
		private const double stab_default = 0.25;
		private const int iter_max_default_liq = 1000;
		private const int nstab_default_liq =  50;
		private const double stab_default_liq = 0.25;
		private const double delta_default = 1.22e-05;
		/// <summary>
		/// Offset for the forward-difference slope (p(T + dT_step) − p(T)) / dT_step in both
		/// boundary solvers.
		/// </summary>
		private const double dT_step = 0.0047142142;
		private const double dv_step = 3.315218797119276e-08;
		private const int mh_offset = 2;
		/// <summary>
		/// Subtracted from v in every property method; v must exceed it, because p_Tv divides by
		/// powers of v − mh_b and s_Tv takes its logarithm.
		/// </summary>
		private const double mh_b = 0.0007836150174561825;
		private const double mh_K = 5.108610128493509;
		private const double mh_alpha = 0;
		private const double mh_cdot = 0;
		private const double mh_href = 0;
		private const double mh_sref = -1306.7449553442102;
		
		/// <summary>
		/// Entry i, for i from 0 to 3, multiplies 1/(v − mh_b)^(i+2) in p_Tv; the main loops read
		/// only indices 0 to 3.
		/// </summary>
		private List<double> mh_A = new List<double>()
		{
			-133.520640267309,
			0.383055242306873,
			-0.00156249994679794,
			5.50411766003612e-06,
			0,
		};
		private List<double> mh_B = new List<double>()
		{
			0.111606057223498,
			-0.000488291268872771,
			2.96243538065019e-06,
			-1.18851699362356e-08,
			0,
		};
		private List<double> mh_C = new List<double>()
		{
			-2144.6374772337,
			2.52515909031852,
			0.0302152220603037,
			-0.000147759150488116,
			0,
		};
		
		private bool mh_extended = false;
		/// <summary>
		/// Heat-capacity fit implied by the integrals in h_Tv and s_Tv: cp(T) = Σ c_m·T^m for m 0–4
		/// plus Σ c_m/T^(m−4) for m 5–8.
		/// </summary>
		private List<double> mh_cp = new List<double>()
		{
			614.718740701857,
			1.02371246778146,
			-0.00148810756794919,
			6.34714671409685e-06,
			-5.96575029017505e-09,
			25142.8180630971,
			-20299285.7740616,
			1833583557.29903,
			0,
		};

		public override string Fluid
		{
			get { return "R152a"; }
		}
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

		/// <summary>
		/// To the ideal term R·T/(v − b) it adds (A_i + B_i·T + C_i·e)/(v − b)^(i+2), with e =
		/// exp(−mh_K·T/Tcr). Because v_pow is multiplied before use, i = 0 divides by (v − b)^2 and
		/// i = 3 by (v − b)^5. It returns true on every path.
		/// </summary>
		public override bool p_Tv(ref double T, ref double v, out double p)
		{
			double exp_T = Refrigerant.exp(-mh_K*T/Tcr);
			double b_v = v - mh_b;
			p = R*T/b_v;
			double tmp;
			double v_pow = b_v;
			for (int i = 0; i < 4; i++) {
				v_pow *= b_v;
				p += (mh_A[i] + mh_B[i]*T + mh_C[i]*exp_T)/v_pow;
			}
			tmp = 0*v;
			if (mh_extended && tmp < 50)
			{
				double _exp_v = Refrigerant.exp(tmp);
				p += (mh_A[4] + mh_B[4]*T+ mh_C[4]*exp_T)/(_exp_v*(1 + 0*_exp_v));
			}
			return true;
		}
		
		public override bool h_Tv(ref double T, ref double v, out double h)
		{
			double p;
			if(!this.p_Tv(ref T, ref v, out p))
			{
			    h = double.NaN;
			    return false;
			}
			double b_v = v - mh_b;
			double sum_A = 0;
			double sum_C = 0;
			double v_pow = b_v;
			double tmp = 0;
			for (int i = 0; i < 4; i++) {
				// With mh_offset 2 this is (i + 1)·(v − b)^(i+1). For example, i = 0 gives (v − b)
				// and i = 3 gives 4·(v − b)^4, the divisors from integrating 1/(v − b)^(i+2) over
				// v.
				tmp = (i-1+mh_offset)*v_pow;
				v_pow *= b_v;
				sum_A += mh_A[i]/tmp;
				sum_C += mh_C[i]/tmp;
			}
			tmp = 0*v;
			if (mh_extended && tmp < 40)
			{
				double _exp_v = Refrigerant.exp(-tmp);
				double apow = double.PositiveInfinity*(_exp_v - 0*(1 + double.PositiveInfinity*_exp_v));
				sum_A += mh_A[4]*apow;
				sum_C += mh_C[4]*apow;
			}
			// With x = mh_K·T/Tcr, the C sum is scaled by e^(−x)·(1 + x); at x = 1 that factor is
			// 2/e ≈ 0.736.
			sum_C = Refrigerant.exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr)*sum_C;
			
			// Accumulates the integral of cp over T: c_m·T^(m+1)/(m+1) for m 0–4, then c_5·ln T,
			// read with m left at 5 by the first loop, then −c_m/((m−5)·T^(m−5)) for m 6–8.
			double I = 0;
			double T_pow = T;
			int m;
			for (m = 0; m < 5; m++) {
				I += mh_cp[m]*T_pow/(1+m);
				T_pow *= T;
			}
			I += mh_cp[m]*Refrigerant.log(T);
			T_pow = T;
			for (m = 6; m < 9; m++) {
				I += mh_cp[m]/((5-m)*T_pow);
				T_pow *= T;
			}
			double p_v = p*v - R*T;
			h = sum_A + sum_C + I + p_v + 0;
			return true;
		}

		
		/// <summary>
		/// Entropy at (T, v) is the sum of five parts: −Σ B_i/((i+1)(v − b)^(i+1)), the C sum times
		/// (mh_K/Tcr)·e^(−mh_K·T/Tcr), the integral of cp/T, R·ln((v − b)/T), and mh_sref. p_Tv is
		/// called only for its success flag.
		/// </summary>
		public override bool s_Tv(ref double T, ref double v, out double s)
		{
			double p;
			if(!this.p_Tv(ref T, ref v, out p))
			{
			    s = double.NaN;
			    return false;
			}
			double b_v = v - mh_b;
			double sum_B = 0;
			double sum_C = 0;
			double v_pow = b_v;
			double tmp = 0;
			for (int i = 0; i < 4; i++) {
				tmp = (i-1+mh_offset)*v_pow;
				v_pow *= b_v;
				sum_B += mh_B[i]/tmp;
				sum_C += mh_C[i]/tmp;
			}
			tmp = 0*v;
			if (mh_extended && tmp < 40)
			{
				double _exp_v = Refrigerant.exp(-tmp);
				double apow = double.PositiveInfinity*(_exp_v - 0*(1 + double.PositiveInfinity*_exp_v));
				sum_B += mh_A[4]*apow;
				sum_C += mh_C[4]*apow;
			}
			sum_B = -sum_B;
			sum_C = mh_K*Refrigerant.exp(-mh_K*T/Tcr)/Tcr*sum_C;
			
			double T_pow = T;
			// Integral of cp/T: c_0·ln T, c_m·T^m/m for m 1–4, then −c_m/((m−4)·T^(m−4)) for m
			// 5–8; T_pow is reset so that m = 5 divides by T.
			double I = mh_cp[0]*Refrigerant.log(T);
			for (int m = 1; m < 5; m++) {
				I += mh_cp[m]*T_pow/(m);
				T_pow *= T;
			}
			T_pow = T;
			for (int m = 5; m < 9; m++) {
				I += mh_cp[m]/((4-m)*T_pow);
				T_pow *= T;
			}
			
			double R_v = R*Refrigerant.log(b_v/T);
			s = sum_B + sum_C + I + R_v + mh_sref;
			return true;
		}

		/// <summary>
		/// Boundary pressure at T from the Chebyshev series in Refrigerant.evaluate_cheb_1d, given
		/// Tmin, 85 and the 26 coefficients below; the returned flag passes through unchanged.
		/// </summary>
		public override bool bnd_p_T_B(double T, out double _out)
		{
			var valid = Refrigerant.evaluate_cheb_1d(Tmin, 85, ref bnd_p_T_B_coeffs, ref T, out _out);
			return valid;
		}
		
		private List<double> bnd_p_T_B_coeffs = new List<double>()
		{
			1085120.43308789,
			1607289.42284816,
			658215.240478528,
			140302.288230227,
			12261.1958955249,
			832.121409330786,
			644.074425534382,
			216.959513985597,
			71.2757707329388,
			31.3804999729331,
			13.0439153900301,
			5.59972239331398,
			2.53145809421547,
			1.16258421437485,
			0.545604341234069,
			0.260605461697732,
			0.126098094555424,
			0.0617229261696466,
			0.0304981000818222,
			0.0152014956019227,
			0.00761918731630554,
			0.00385225012104225,
			0.00193255626949486,
			0.000988499630244604,
			0.000459288680881164,
			0.000236944536085327,
		};


		public override bool bnd_p_T_D(double T, out double _out)
		{
			var valid = Refrigerant.evaluate_cheb_1d(Tmin, 85, ref bnd_p_T_D_coeffs, ref T, out _out);
			return valid;
		}
		
		private List<double> bnd_p_T_D_coeffs = new List<double>()
		{
			1085120.43308724,
			1607289.42284941,
			658215.240477304,
			140302.288231566,
			12261.195893747,
			832.121411326824,
			644.07442348158,
			216.959515783558,
			71.2757692446573,
			31.3805013212194,
			13.0439141474439,
			5.59972346251582,
			2.5314571484402,
			1.16258493785526,
			0.545603859218172,
			0.2606058352239,
			0.12609779569448,
			0.0617232604994243,
			0.0304976673380527,
			0.0152020110109297,
			0.00761859246064508,
			0.00385281583565011,
			0.0019322549041002,
			0.000988673127511809,
			0.000459219739102204,
			0.000237094950313536,
		};


		/// <summary>
		/// Solves bnd_p_T_B(T) = p_sat from T1 = 294.7805 by T2 = T1 − stab·(y0 − p_sat)/slope. For
		/// example, a residual of 1000 with slope 4000 moves T by 0.0625 while damped and by 0.25
		/// afterwards.
		/// </summary>
		public override bool T_B_p(ref double p_sat, out double T)
		{
			double T1 = 294.78049999999996;
			
			for (int iter = 0; iter < iter_max_default; iter++)
			{
				double y0;
				this.bnd_p_T_B(T1, out y0);
				double T2 = T1 + dT_step;
				double y1;
				this.bnd_p_T_B(T2, out y1);
				double slope = (y1 - y0) / dT_step;
				double stab = iter > nstab_default ? 1.0 : stab_default;
				T2 = T1 - stab * (y0 - p_sat) / slope;
				// rel_diff of the step and of the pressure residual at T1 must both fall below
				// rel_diff_limit; a tiny step alone does not stop the loop.
				if (rel_diff(ref T1, ref T2) < rel_diff_limit && rel_diff(ref y0, ref p_sat) < rel_diff_limit)
				{
					T = T2;
					return true;
				}
				T1 = T2;
			}
			
			// No convergence within iter_max_default iterations gives NaN, so the caller must
			// check the false result.
			T = double.NaN;
			return false;
		}

		/// <summary>
		/// Mirror of T_B_p on the bnd_p_T_D curve, with the same start, damping and limits.
		/// </summary>
		public override bool T_D_p(ref double p_sat, out double T)
		{
			double T1 = 294.78049999999996;
			
			for (int iter = 0; iter < iter_max_default; iter++)
			{
				double y0;
				this.bnd_p_T_D(T1, out y0);
				double T2 = T1 + dT_step;
				double y1;
				this.bnd_p_T_D(T2, out y1);
				double slope = (y1 - y0) / dT_step;
				double stab = iter > nstab_default ? 1.0 : stab_default;
				T2 = T1 - stab * (y0 - p_sat) / slope;
				if (rel_diff(ref T1, ref T2) < rel_diff_limit && rel_diff(ref y0, ref p_sat) < rel_diff_limit)
				{
					T = T2;
					return true;
				}
				T1 = T2;
			}
			
			T = double.NaN;
			return false;
		}
		
		public R152a()
		{
		}
	}
}

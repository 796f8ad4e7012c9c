/*
 * Supplies one fluid's properties to the Refrigerant base class. A pressure equation p(T, v)
 * combines an ideal term with a series in 1/(v − mh_b), whose coefficients are weighted by T and
 * exp(−mh_K·T/Tcr). h_Tv and s_Tv call p_Tv first and then add closed-form volume integrals plus
 * integrals of a heat-capacity fit. Two boundary pressure curves are Chebyshev series of T,
 * inverted in T_B_p and T_D_p by damped Newton steps with a forward-difference slope. The
 * coefficient lists are only read, so the methods may be called in any order.
 */
using System;
using System.Collections.Generic;
using BrateVik.Core;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R22")]
	public class R22 : Refrigerant, IRefrigerant, IDisposable
	{
		/// <summary>
		/// Critical values, fitted limits and gas constant; the get_const_ properties hand these
		/// straight to callers, so a change here is seen everywhere.
		/// </summary>
		public const double pcr = 4.99e+006;
		public const double Tcr = 369.295;
		public const double vcr = 0.00190897194436117;
		public const double R = 96.15649544340103;
		public const double pmin = 4812.999227176063;
		public const double pmax = 4.037736400015593e+006;
		public const double Tmin = 183.14999999999998;
		public const double Tmax = 523.15;
		public const double vmin = 0.0015723381941425267;
		public const double vmax = 10.4507939364261;
		private const double rel_diff_limit = 1e-09;
		private const double eps_limit = 5e-324;
		private const int iter_max_default =  100;
		/// <summary>
		/// Because the test is iter &gt; nstab_default, iterations 0–5 use steps scaled by
		/// stab_default and later iterations use full steps.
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
		private const double dT_step = 0.004505399;
		private const double dv_step = 2.3289457721206273e-08;
		private const int mh_offset = 2;
		/// <summary>
		/// v − mh_b appears in every property method and must stay positive: p_Tv divides by its
		/// powers, and s_Tv takes its logarithm.
		/// </summary>
		private const double mh_b = 0.0007836150174561825;
		private const double mh_K = 5.108610128493509;
		private const double mh_alpha = 0;
		private const double mh_cdot = 0;
		private const double mh_href = 0;
		private const double mh_sref = -1306.7449553442102;
		
		/// <summary>
		/// Entry i, for i in 0..3, multiplies 1/(v − mh_b)^(i+2) in p_Tv; the main loops read no
		/// further than index 3.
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
			get { return "R22"; }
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
		/// Sums R·T/(v − b) and (A_i + B_i·T + C_i·e)/(v − b)^(i+2), with e = exp(−mh_K·T/Tcr).
		/// v_pow is raised before use, so i = 0 uses (v − b)^2 and i = 3 uses (v − b)^5. It returns
		/// true on every path.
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
				// Equals (i + 1)·(v − b)^(i+1) with mh_offset 2. For example, i = 0 gives (v − b)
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
			// For x = mh_K·T/Tcr, the C sum is multiplied by e^(−x)·(1 + x); x = 1 gives 2/e ≈
			// 0.736.
			sum_C = Refrigerant.exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr)*sum_C;
			
			// Integral of cp over T: c_m·T^(m+1)/(m+1) for m 0–4, then c_5·ln T, using the m = 5
			// left by the first loop, then −c_m/((m−5)·T^(m−5)) for m 6–8.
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
		/// Entropy at (T, v) is built from five parts: −Σ B_i/((i+1)(v − b)^(i+1)), the C sum times
		/// (mh_K/Tcr)·e^(−mh_K·T/Tcr), the integral of cp/T, R·ln((v − b)/T), and mh_sref. Only
		/// p_Tv's success flag is used.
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
			// 5–8, where resetting T_pow makes m = 5 divide by T.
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
		/// Tmin, 87.5 and the 26 coefficients below; the flag is passed back unchanged.
		/// </summary>
		public override bool bnd_p_T_B(double T, out double _out)
		{
			var valid = Refrigerant.evaluate_cheb_1d(Tmin, 87.5, ref bnd_p_T_B_coeffs, ref T, out _out);
			return valid;
		}
		
		private List<double> bnd_p_T_B_coeffs = new List<double>()
		{
			1225837.7902177,
			1844303.62313729,
			780412.417492062,
			171161.077503186,
			14079.9285178106,
			697.795461056543,
			862.345960081667,
			262.211984703042,
			66.1537438542806,
			29.8745338122233,
			12.8123518035141,
			5.64346261223326,
			2.55968141508958,
			1.13159220720426,
			0.510539247420672,
			0.240598515970716,
			0.121429137364675,
			0.0665068759571038,
			0.0387147852529093,
			0.0232798525071576,
			0.0139762084484203,
			0.00834579740949861,
			0.00477856289793231,
			0.00274983225559875,
			0.0013821726682177,
			0.000767497602473845,
		};


		public override bool bnd_p_T_D(double T, out double _out)
		{
			var valid = Refrigerant.evaluate_cheb_1d(Tmin, 87.5, ref bnd_p_T_D_coeffs, ref T, out _out);
			return valid;
		}
		
		private List<double> bnd_p_T_D_coeffs = new List<double>()
		{
			1225837.79021221,
			1844303.62314525,
			780412.417485273,
			171161.077511082,
			14079.9285088258,
			697.795470682341,
			862.345946549147,
			262.211995154626,
			66.153735337334,
			29.8745393105699,
			12.8123472122675,
			5.64346490603834,
			2.55968056297939,
			1.13159291224883,
			0.510539995849414,
			0.240594971880403,
			0.121433877169989,
			0.0665029781721122,
			0.0387197275839445,
			0.023272447672355,
			0.013985217302094,
			0.00834130436281724,
			0.00478397850278366,
			0.00274937729114195,
			0.00138215664224068,
			0.000772594348983314,
		};


		/// <summary>
		/// Solves bnd_p_T_B(T) = p_sat starting at T1 = 276.2225, with each step T2 = T1 − stab·(y0
		/// − p_sat)/slope. A residual of 1000 over slope 4000 moves T by 0.0625 while damped and by
		/// 0.25 afterwards.
		/// </summary>
		public override bool T_B_p(ref double p_sat, out double T)
		{
			double T1 = 276.22249999999997;
			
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
				// Both the step and the pressure residual at T1 need rel_diff below
				// rel_diff_limit; a small step alone does not end the loop.
				if (rel_diff(ref T1, ref T2) < rel_diff_limit && rel_diff(ref y0, ref p_sat) < rel_diff_limit)
				{
					T = T2;
					return true;
				}
				T1 = T2;
			}
			
			// If iter_max_default iterations pass without convergence, T becomes NaN and the false
			// result must be checked.
			T = double.NaN;
			return false;
		}

		/// <summary>
		/// Same damped iteration as T_B_p, run on the bnd_p_T_D curve from the same start and with
		/// the same limits.
		/// </summary>
		public override bool T_D_p(ref double p_sat, out double T)
		{
			double T1 = 276.22249999999997;
			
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
		
		public R22()
		{
		}
	}
}

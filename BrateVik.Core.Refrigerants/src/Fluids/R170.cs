/*
 * Describes one fluid through the Refrigerant base class. Its pressure equation p(T, v) is an
 * ideal term plus a series in 1/(v − mh_b) whose coefficients carry T and exp(−mh_K·T/Tcr)
 * weights. Enthalpy and entropy first call p_Tv, then add volume integrals of those terms and an
 * integral of a heat-capacity fit. Two Chebyshev boundary curves give pressure from temperature,
 * and T_B_p and T_D_p invert them with damped forward-difference Newton steps. The coefficient
 * lists are instance fields that the methods only read, so no call order is required.
 */
using System;
using System.Collections.Generic;
using BrateVik.Core;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R170")]
	public class R170 : Refrigerant, IRefrigerant, IDisposable
	{
		/// <summary>
		/// Critical values, fitted limits and gas constant; the get_const_ overrides return them as
		/// they are, so any edit reaches all callers.
		/// </summary>
		public const double pcr = 4.8722e+006;
		public const double Tcr = 305.322;
		public const double vcr = 0.004850130953377374;
		public const double R = 276.5123145933492;
		public const double pmin = 5187.91882608426;
		public const double pmax = 4.1023728844197267e+006;
		public const double Tmin = 143.14999999999998;
		public const double Tmax = 523.15;
		public const double vmin = 0.001679418940901376;
		public const double vmax = 27.88207573155482;
		private const double rel_diff_limit = 1e-09;
		private const double eps_limit = 5e-324;
		private const int iter_max_default =  100;
		/// <summary>
		/// The check iter &gt; nstab_default means iterations 0 to 5 take steps scaled by
		/// stab_default, and full steps begin at iteration 6.
		/// </summary>
		private const int nstab_default =  5;
		private const double stab_default = 0.25;
		private const int iter_max_default_liq = 1000;
		private const int nstab_default_liq =  50;
		private const double stab_default_liq = 0.25;
		private const double delta_default = 1.22e-05;
		/// <summary>
		/// Offset used for the one-sided slope (p(T + dT_step) − p(T)) / dT_step in T_B_p and
		/// T_D_p.
		/// </summary>
		private const double dT_step = 0.0037249284;
		private const double dv_step = 5.917159763120396e-08;
		private const int mh_offset = 2;
		/// <summary>
		/// Every property method works with v − mh_b, so v must be larger: p_Tv divides by its
		/// powers and s_Tv takes its logarithm.
		/// </summary>
		private const double mh_b = 0.0007836150174561825;
		private const double mh_K = 5.108610128493509;
		private const double mh_alpha = 0;
		private const double mh_cdot = 0;
		private const double mh_href = 0;
		private const double mh_sref = -1306.7449553442102;
		
		/// <summary>
		/// For i from 0 to 3, entry i multiplies 1/(v − mh_b)^(i+2) in p_Tv; the main loops stop at
		/// index 3.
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
			get { return "R170"; }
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
		/// The ideal term R·T/(v − b) plus (A_i + B_i·T + C_i·e)/(v − b)^(i+2), where e =
		/// exp(−mh_K·T/Tcr). v_pow is multiplied before it is used, so i = 0 divides by (v − b)^2
		/// and i = 3 by (v − b)^5. Every path returns true.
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
				// mh_offset 2 makes this (i + 1)·(v − b)^(i+1): i = 0 gives (v − b) and i = 3
				// gives 4·(v − b)^4, matching the integral of 1/(v − b)^(i+2) over v.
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
			// With x = mh_K·T/Tcr, the C sum is scaled by e^(−x)·(1 + x), which is 2/e ≈ 0.736
			// when x = 1.
			sum_C = Refrigerant.exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr)*sum_C;
			
			// Builds the integral of cp over T: c_m·T^(m+1)/(m+1) for m 0–4, then c_5·ln T, which
			// relies on m being 5 after the first loop, then −c_m/((m−5)·T^(m−5)) for m 6–8.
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
		/// Entropy at (T, v) adds five parts: −Σ B_i/((i+1)(v − b)^(i+1)), the C sum times
		/// (mh_K/Tcr)·e^(−mh_K·T/Tcr), the integral of cp/T, R·ln((v − b)/T), and mh_sref. p_Tv
		/// contributes only its success flag here.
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
			// 5–8, with T_pow reset so m = 5 divides by T.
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
		/// Boundary pressure at T, evaluated as a Chebyshev series by Refrigerant.evaluate_cheb_1d
		/// from Tmin, 77 and the 26 coefficients below; its flag is returned unchanged.
		/// </summary>
		public override bool bnd_p_T_B(double T, out double _out)
		{
			var valid = Refrigerant.evaluate_cheb_1d(Tmin, 77, ref bnd_p_T_B_coeffs, ref T, out _out);
			return valid;
		}
		
		private List<double> bnd_p_T_B_coeffs = new List<double>()
		{
			1262910.19581874,
			1886343.85301117,
			778529.462700867,
			161089.821690486,
			11268.6515249934,
			821.980399237027,
			951.088383704521,
			278.948529306295,
			96.5173402118525,
			46.8543225384334,
			19.2966030605893,
			8.62566852471976,
			4.04713826576848,
			1.80748691493386,
			0.803076182730497,
			0.38524059685041,
			0.216102420482108,
			0.139032778048918,
			0.0891171709204145,
			0.0504720240294054,
			0.0244360333854298,
			0.0111904833807973,
			0.00601700693199551,
			0.00413705952686917,
			0.00250598076161719,
			0.00125784313416725,
		};


		public override bool bnd_p_T_D(double T, out double _out)
		{
			var valid = Refrigerant.evaluate_cheb_1d(Tmin, 77, ref bnd_p_T_D_coeffs, ref T, out _out);
			return valid;
		}
		
		private List<double> bnd_p_T_D_coeffs = new List<double>()
		{
			1262910.19581874,
			1886343.85301117,
			778529.462700855,
			161089.821690489,
			11268.6515249853,
			821.980399245768,
			951.08838368815,
			278.94852932632,
			96.5173401841789,
			46.8543225424704,
			19.2966030695623,
			8.62566851858727,
			4.04713824338781,
			1.8074869261861,
			0.803076185217281,
			0.385240566827454,
			0.216102455271424,
			0.139032735784895,
			0.0891172113351581,
			0.0504719940312746,
			0.024436036753421,
			0.0111904786885132,
			0.00601701631737332,
			0.00413705671210876,
			0.00250598300324227,
			0.00125785383451047,
		};


		/// <summary>
		/// Newton iteration from T1 = 224.236 for bnd_p_T_B(T) = p_sat, stepping T2 = T1 − stab·(y0
		/// − p_sat)/slope. A residual of 1000 with slope 4000 shifts T by 0.0625 while damped and
		/// by 0.25 once damping ends.
		/// </summary>
		public override bool T_B_p(ref double p_sat, out double T)
		{
			double T1 = 224.236;
			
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
				// Stops only when rel_diff of both the temperature step and the residual at T1 is
				// below rel_diff_limit.
				if (rel_diff(ref T1, ref T2) < rel_diff_limit && rel_diff(ref y0, ref p_sat) < rel_diff_limit)
				{
					T = T2;
					return true;
				}
				T1 = T2;
			}
			
			// After iter_max_default iterations without convergence, T is NaN and false is
			// returned for the caller to check.
			T = double.NaN;
			return false;
		}

		/// <summary>
		/// Same scheme as T_B_p, applied to the bnd_p_T_D curve with identical start, damping and
		/// limits.
		/// </summary>
		public override bool T_D_p(ref double p_sat, out double T)
		{
			double T1 = 224.236;
			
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
		
		public R170()
		{
		}
	}
}

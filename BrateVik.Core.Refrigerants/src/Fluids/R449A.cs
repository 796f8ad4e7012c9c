/*
 * Evaluates R449A properties from temperature T and specific volume v, and solves two fitted
 * pressure curves for temperature. p_Tv sums an ideal term and four inverse-power terms in v -
 * mh_b. h_Tv and s_Tv obtain p from it before adding residual sums and integrals of the mh_cp
 * polynomial. T_B_p and T_D_p run a damped Newton iteration on bnd_p_T_B and bnd_p_T_D, which
 * delegate to the base evaluate_cheb_1d with fixed coefficient lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using static System.Math;
using Newtonsoft.Json;

using BrateVik.Core.Refrigerants;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriberAttribute(Fluid = "R449A")]
    public class R449A : Refrigerants.Refrigerant
	{
		public override string Fluid => "R449A";

		public const double pcr = 4.499651622140953E+06;
		public override double get_const_pcr => pcr;

		public const double Tcr = 355.2232920284114;
		public override double get_const_Tcr => Tcr;

		public const double vcr = 0.0020859795084497974;
		public override double get_const_vcr => vcr;

		public const double R = 95.33520879444848;
		public override double get_const_R => R;

		public const double pmin = 8701.047804438285;
		public override double get_const_pmin => pmin;

		public const double pmax = 3.7856810298847337E+06;
		public override double get_const_pmax => pmax;

		public const double Tmin = 183.14999999999998;
		public override double get_const_Tmin => Tmin;

		public const double Tmax = 423.15;
		public override double get_const_Tmax => Tmax;

		public const double vmin = 0.0006752486571147679;
		public const double vmax = 4.634581597422544;
		public override double get_const_vmax => vmax;

		/// <summary>
		/// The first four entries of each of mh_A, mh_B and mh_C drive the sums. The fifth entry
		/// appears only in the branches guarded by mh_extended, which do not run while it is false.
		/// </summary>
		List<Double> mh_A = new List<Double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0 };
		List<Double> mh_B = new List<Double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0 };
		List<Double> mh_C = new List<Double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
		Boolean mh_extended = false;
		/// <summary>
		/// The integrals in h_Tv show the layout: entries 0 to 4 are coefficients of T^0 to T^4,
		/// entry 5 of 1/T, and entries 6 to 8 of 1/T^2 to 1/T^4.
		/// </summary>
		List<Double> mh_cp = new List<Double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };
		/// <summary>
		/// v must exceed this for finite results. At v = mh_b, p_Tv divides by zero, and below it
		/// the logarithm in s_Tv is NaN.
		/// </summary>
		const Double mh_b = 0.00078361501745618248;
		/// <summary>
		/// The exponent in p_Tv is written as a literal of this same value, so editing mh_K does
		/// not reach p_Tv.
		/// </summary>
		const Double mh_K = 5.108610128493509;
		const Double mh_alpha = 0;
		const Double mh_cdot = 0;
		const Double mh_href = 0;
		const Double mh_sref = -1306.7449553442102;

		const Double rel_diff_limit = 1e-09;
		const Double eps_limit = 5e-324;
		const int iter_max_default = 100;
		/// <summary>
		/// While x is at most 5, each Newton step is scaled by stab_default (0.25); from x = 6 on,
		/// it is unscaled.
		/// </summary>
		const int nstab_default = 5;
		const Double stab_default = 0.25;
		const int iter_max_default_liq = 1000;
		const int nstab_default_liq = 50;
		const Double stab_default_liq = 0.25;
		const Double delta_default = 1.22e-05;
		/// <summary>
		/// Step used to estimate the slope of the boundary curves by forward difference.
		/// </summary>
		const Double dT_step = 0.004333724162746619;
		const Double dv_step = 2.544895000308753e-08;


		/// <summary>
		/// With this value, (i - 1 + mh_offset) in h_Tv and s_Tv becomes i + 1, giving 1, 2, 3 and
		/// 4.
		/// </summary>
		const int mh_offset = 2;
		/// <summary>
		/// Computes p = R*T/(v - mh_b) + Σ_{i=0..3} (A_i + B_i*T + C_i*exp(-K*T/Tcr))/(v -
		/// mh_b)^(i+2). The power is multiplied up before each use. The method reports success for
		/// any input, including non-finite results.
		/// </summary>
		public override Boolean p_Tv(ref Double T, ref Double v, out Double p)
		{
			Double expval = exp(-5.108610128493509 * T / Tcr);

			Double bd_v = v - mh_b;
			p = R * T / bd_v;
			Int32 i;
			Double bd_v_pow = bd_v;
			for (i = 0; i < 4; i++)
			{
				bd_v_pow *= bd_v;
				p += (mh_A[i] + mh_B[i] * T + mh_C[i] * expval) / bd_v_pow;
			}
			Double oTe = 0;
			if (mh_extended)
			{
				if (oTe < 50)
				{// exp() and inverse overflow limits
					Double oTe_exp = exp(oTe);
					p += (mh_A[4] + mh_B[4] * T + mh_C[4] * expval) / (oTe_exp * (1 + mh_alpha * oTe_exp));
				}
			}
			return true;
		}


		public override Boolean h_Tv(ref Double T, ref Double v, out Double h)
		{
			Double p;
			if (!p_Tv(ref T, ref v, out p))
			{
				h = Double.NaN;
				return false;
			}
			Double bd_v = v - mh_b;

			Double ao_sum = 0;
			Double ad_sum = 0;
			Double bd_v_pow = bd_v;
			Double denom;
			int i;

			for (i = 0; i < 4; i++)
			{
				// Each volume term of p_Tv, 1/(v - mh_b)^(i+2), integrates to 1/((i+1)(v -
				// mh_b)^(i+1)), so i = 0 gives 1*(v - mh_b) and i = 3 gives 4*(v - mh_b)^4.
				denom = ((i - 1 + mh_offset)) * bd_v_pow;
				bd_v_pow = bd_v_pow * bd_v;

				ao_sum += mh_A[i] / denom;
				ad_sum += mh_C[i] / denom;
			}
			Double oTe = 0;
			if (mh_extended)
			{
				if (oTe < 40)// exp limit
				{
					Double oTe_exp = exp(-oTe);
					Double te_divisor = (1 - mh_alpha * (1 - oTe_exp)) * (1 - mh_alpha * (1 - oTe_exp));
					Double te_ao = (mh_cdot - 1 / oTe) / te_divisor;
					ao_sum += mh_A[4] * te_ao;
					ad_sum += mh_C[4] * te_ao;
				}
			}

			// The C sum is scaled by exp(-K*T/Tcr)*(1 + K*T/Tcr); at T = Tcr this factor is
			// exp(-K)*(1 + K), about 0.037.
			ad_sum = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * ad_sum;

			{
				Double cpid_int = 0;
				Double z = T;

				// Integral of cp in T: cp_i*T^(i+1)/(i+1) for i = 0..4, plus cp_5*ln T, then
				// cp_i/((5-i)*T^(i-5)) for i = 6..8, so entry 6 gives -cp_6/T.
				for (i = 0; i < 5; ++i)
				{
					cpid_int = cpid_int + mh_cp[i] * z / (1 + i);
					z = z * T;
				}
				cpid_int = cpid_int + mh_cp[5] * log(T);
				z = T;
				for (i = 6; i < 9; ++i)
				{
					cpid_int = cpid_int + mh_cp[i] / ((5 - i) * z);
					z = z * T;
				}

				Double const_term = p * v - R * T;

				h = ao_sum + ad_sum + cpid_int + const_term + mh_href;
			}
			return true;
		}


		public override Boolean s_Tv(ref Double T, ref Double v, out Double s)
		{
			Double p;
			if (!p_Tv(ref T, ref v, out p))
			{
				s = Double.NaN;
				return false;
			}

			Double bd_v = v - mh_b;

			Double ao_sum = 0;
			Double ad_sum = 0;
			Double bd_v_pow = bd_v;

			int i;
			for (i = 0; i < 4; i++)
			{
				Double denom = ((i - 1 + mh_offset)) * bd_v_pow;
				bd_v_pow *= bd_v;

				ao_sum += (mh_B[i] / denom);
				ad_sum += (mh_C[i] / denom);
			}
			Double oTe = 0;
			if (mh_extended)
			{
				if (oTe < 40)// exp limit
				{
					Double oTe_exp = exp(-oTe);
					Double te_divisor = (1 - mh_alpha * (1 - oTe_exp)) * (1 - mh_alpha * (1 - oTe_exp));
					Double te_ao = (mh_cdot - 1 / oTe) / te_divisor;
					ao_sum += mh_A[4] * te_ao;
					ad_sum += mh_C[4] * te_ao;
				}
			}
			// Together these two lines give minus the T-derivative of the B and C terms in p_Tv:
			// B*T has slope B, and exp(-K*T/Tcr) has slope -(K/Tcr)*exp(-K*T/Tcr).
			ao_sum = -ao_sum;
			ad_sum = mh_K * exp(-mh_K * T / Tcr) / Tcr * ad_sum;

			Double cpid_int = 0;
			{
				double z = T;
				// Integral of cp/T: cp_0*ln T, then cp_i*T^i/i for i = 1..4, then
				// cp_i/((4-i)*T^(i-4)) for i = 5..8, so entry 5 gives -cp_5/T.
				cpid_int = mh_cp[0] * log(T);
				for (i = 1; i < 5; ++i)
				{
					cpid_int = cpid_int + mh_cp[i] * z / i;
					z = z * T;
				}
				z = T;
				for (i = 5; i < 9; ++i)
				{
					cpid_int = cpid_int + mh_cp[i] / ((4 - i) * z);
					z = z * T;
				}
			}
			// For v below mh_b the ratio is negative and Math.Log yields NaN, which becomes s.
			Double const_terms = R * log(bd_v / T);
			s = ao_sum + ad_sum + cpid_int + const_terms + mh_sref;
			return true;
		}

		/// <summary>
		/// Hands T and this curve's coefficient list to evaluate_cheb_1d and returns its flag.
		/// bnd_p_T_D differs only in the list.
		/// </summary>
		public override Boolean bnd_p_T_B(Double T, out Double _out)
		{
			Boolean is_within_bounds =
				evaluate_cheb_1d(193.14999999999998, 77.5, ref bnd_p_T_B_coeffs, ref T, out _out);
			return (is_within_bounds);
		}
		public override Boolean bnd_p_T_D(Double T, out Double _out)
		{
			Boolean is_within_bounds =
				evaluate_cheb_1d(193.14999999999998, 77.5, ref bnd_p_T_D_coeffs, ref T, out _out);
			return (is_within_bounds);
		}
		List<Double> bnd_p_T_B_coeffs = new List<Double>() { 1.26883521903053E+06, 1.8400215847163E+06, 712678.303697818, 136605.122064475, 8355.75144373985, -184.264919097676, 146.364256583249, -67.3534900780161, -82.8904391461379, -58.1568190623234, -39.4161415880898, -24.8641511130198, -15.2545749340802, -9.3554868784981, -5.68820280899915, -3.40234907649997, -2.04072605588795, -1.25949666342577, -0.794345918326377, -0.500808127268938, -0.311553129870792, -0.193449342363152, -0.116184760324995, -0.0685500942088835, -0.0346730860653821, -0.0180857317038102 };
		List<Double> bnd_p_T_D_coeffs = new List<Double>() { 1.16528054050537E+06, 1.72564741270285E+06, 710471.803659958, 158013.119541499, 19024.3681185063, 3757.56032813492, 1899.14989013291, 803.567868593241, 373.57501132293, 191.650400199876, 99.0547331400477, 52.6412796604221, 28.7623307078311, 15.9997349865955, 9.07803304457294, 5.26247405840202, 3.06827511068066, 1.77581741818389, 1.04553902803967, 0.665771674457343, 0.421413960250535, 0.236552728507905, 0.0877312756391103, 0.0349030679174057, 0.0223205977465424, 0.0626325378833971 };
		/// <summary>
		/// Finds the T where bnd_p_T_B equals p_sat, using Newton steps with a slope from two curve
		/// evaluations dT_step apart.
		/// </summary>
		public override Boolean T_B_p(ref Double p_sat, out Double T)
		{
			// Initial guess: 0.5*(183.15 + 355.22) ≈ 269.19.
			Double T_i_est = 0.5 * (Tmin + Tcr);
			for (int x = 0; x < iter_max_default; ++x)
			{
				Double p_est_0; bnd_p_T_B(T_i_est, out p_est_0);
				Double T_i_est_step = T_i_est + dT_step;
				Double p_i_est_step; bnd_p_T_B(T_i_est_step, out p_i_est_step);
				Double df;
				df = (p_i_est_step - p_est_0) / dT_step;

				Double nstab;
				if (x > nstab_default)
				{
					nstab = 1.0;
				}
				else
				{
					nstab = stab_default;
				}
				// Example: if the curve exceeds p_sat by 100000 and df = 20000, an early step is
				// 0.25*100000/20000 = 1.25, moving T from 269.19 to 267.94.
				T_i_est_step = T_i_est - nstab * (p_est_0 - p_sat) / df;
				// Convergence requires both a tiny temperature step and a pressure match at the
				// old estimate. The newer estimate is returned.
				if (rel_diff(ref T_i_est, ref T_i_est_step) < rel_diff_limit && rel_diff(ref p_est_0, ref p_sat) < rel_diff_limit)
				{
					T = T_i_est_step;
					return true;
				}
				T_i_est = T_i_est_step;
			}
			// Reached after 100 iterations without convergence; T is NaN and the result is false.
			T = Double.NaN;
			return false;
		}
		/// <summary>
		/// Identical iteration to T_B_p, applied to bnd_p_T_D.
		/// </summary>
		public override Boolean T_D_p(ref Double p_sat, out Double T)
		{
			Double T_i_est = 0.5 * (Tmin + Tcr);
			for (int x = 0; x < iter_max_default; ++x)
			{
				Double p_est_0; bnd_p_T_D(T_i_est, out p_est_0);
				Double T_i_est_step = T_i_est + dT_step;
				Double p_i_est_step; bnd_p_T_D(T_i_est_step, out p_i_est_step);
				Double df;
				df = (p_i_est_step - p_est_0) / dT_step;

				Double nstab;
				if (x > nstab_default)
				{
					nstab = 1.0;
				}
				else
				{
					nstab = stab_default;
				}
				T_i_est_step = T_i_est - nstab * (p_est_0 - p_sat) / df;
				if (rel_diff(ref T_i_est, ref T_i_est_step) < rel_diff_limit && rel_diff(ref p_est_0, ref p_sat) < rel_diff_limit)
				{
					T = T_i_est_step;
					return true;
				}
				T_i_est = T_i_est_step;
			}
			T = Double.NaN;
			return false;
		}


		public R449A() : base()
		{
		}
	}
}

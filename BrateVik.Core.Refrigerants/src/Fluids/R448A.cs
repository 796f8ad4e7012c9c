/*
 * Computes pressure, enthalpy and entropy of R448A from temperature T and specific volume v, and
 * finds the temperature at which either of two fitted pressure curves reaches a given pressure.
 * p_Tv builds pressure from inverse powers of v - mh_b. h_Tv and s_Tv call p_Tv first, then add
 * residual sums integrated over volume and closed-form integrals of the mh_cp heat-capacity
 * polynomial. T_B_p and T_D_p invert bnd_p_T_B and bnd_p_T_D, which pass fixed coefficient lists
 * to the base evaluate_cheb_1d.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using static System.Math;
using Newtonsoft.Json;

using BrateVik.Core.Refrigerants;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriberAttribute(Fluid = "R448A")]
    public class R448A : Refrigerants.Refrigerant
	{
		public override string Fluid => "R448A";

		public const double pcr = 4.594533615464961E+06;
		public override double get_const_pcr => pcr;

		public const double Tcr = 355.8342571192026;
		public override double get_const_Tcr => Tcr;

		public const double vcr = 0.002095336188238284;
		public override double get_const_vcr => vcr;

		public const double R = 96.36216812021549;
		public override double get_const_R => R;

		public const double pmin = 8578.511888409832;
		public override double get_const_pmin => pmin;

		public const double pmax = 3810893.40030216;
		public override double get_const_pmax => pmax;

		public const double Tmin = 183.14999999999998;
		public override double get_const_Tmin => Tmin;

		public const double Tmax = 433.15;
		public override double get_const_Tmax => Tmax;

		public const double vmin = 0.0006749728941766505;
		public const double vmax = 4.863901437207471;
		public override double get_const_vmax => vmax;

		/// <summary>
		/// Indices 0 to 3 of mh_A, mh_B and mh_C feed the main sums. Index 4 is read only inside
		/// branches gated by mh_extended, which are skipped while that flag is false.
		/// </summary>
		List<Double> mh_A = new List<Double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0 };
		List<Double> mh_B = new List<Double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0 };
		List<Double> mh_C = new List<Double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
		Boolean mh_extended = false;
		/// <summary>
		/// The integrals in h_Tv show the layout: entries 0 to 4 multiply T^0 to T^4, entry 5
		/// multiplies 1/T, and entries 6 to 8 multiply 1/T^2 to 1/T^4.
		/// </summary>
		List<Double> mh_cp = new List<Double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };
		/// <summary>
		/// Every property method subtracts this from v. At v equal to mh_b, p_Tv divides by zero
		/// and s_Tv takes the log of zero.
		/// </summary>
		const Double mh_b = 0.00078361501745618248;
		/// <summary>
		/// p_Tv repeats this value as a literal, so changing mh_K alone changes h_Tv and s_Tv but
		/// not p_Tv.
		/// </summary>
		const Double mh_K = 5.108610128493509;
		const Double mh_alpha = 0;
		const Double mh_cdot = 0;
		const Double mh_href = 0;
		/// <summary>
		/// mh_href and mh_sref are added unchanged at the end of h_Tv and s_Tv, so they only shift
		/// the zero of each property.
		/// </summary>
		const Double mh_sref = -1306.7449553442102;

		const Double rel_diff_limit = 1e-09;
		const Double eps_limit = 5e-324;
		const int iter_max_default = 100;
		/// <summary>
		/// Iterations 0 to 5 move by stab_default, a quarter of the Newton step; later iterations
		/// take the full step.
		/// </summary>
		const int nstab_default = 5;
		const Double stab_default = 0.25;
		const int iter_max_default_liq = 1000;
		const int nstab_default_liq = 50;
		const Double stab_default_liq = 0.25;
		const Double delta_default = 1.22e-05;
		/// <summary>
		/// Temperature increment for the forward-difference slope in T_B_p and T_D_p.
		/// </summary>
		const Double dT_step = 0.004341177936854272;
		const Double dv_step = 2.5563101496507067e-08;

		/// <summary>
		/// Makes the factor (i - 1 + mh_offset) in h_Tv and s_Tv equal to i + 1.
		/// </summary>
		const int mh_offset = 2;
		/// <summary>
		/// p = R*T/(v - mh_b) plus, for i = 0..3, (A_i + B_i*T + C_i*exp(-K*T/Tcr))/(v -
		/// mh_b)^(i+2), because the power is raised before each use. It returns true for every
		/// input, even when the result is not finite.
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
				// The denominator (i+1)*(v - mh_b)^(i+1) matches the antiderivative of the 1/(v -
				// mh_b)^(i+2) terms in p_Tv: it is 1*(v - mh_b) for i = 0 and 4*(v - mh_b)^4 for i
				// = 3.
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

			ad_sum = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * ad_sum;

			{
				Double cpid_int = 0;
				Double z = T;

				// Integrates cp over T: cp_i*T^(i+1)/(i+1) for i = 0..4, then cp_5*ln T, then
				// cp_i/((5-i)*T^(i-5)) for i = 6..8, for example -cp_6/T.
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
			// Negating the B sum and scaling the C sum by K*exp(-K*T/Tcr)/Tcr gives minus the
			// temperature slope of the B*T and C*exp(-K*T/Tcr) terms of p_Tv.
			ao_sum = -ao_sum;
			ad_sum = mh_K * exp(-mh_K * T / Tcr) / Tcr * ad_sum;

			Double cpid_int = 0;
			{
				double z = T;
				// Integrates cp/T: cp_0*ln T, then cp_i*T^i/i for i = 1..4, then
				// cp_i/((4-i)*T^(i-4)) for i = 5..8, for example -cp_5/T.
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
			// Math.Log returns NaN for v below mh_b, and that NaN carries into s.
			Double const_terms = R * log(bd_v / T);
			s = ao_sum + ad_sum + cpid_int + const_terms + mh_sref;
			return true;
		}

		/// <summary>
		/// Returns the flag from evaluate_cheb_1d. Both curves pass the same two leading arguments
		/// and differ only in their coefficient lists.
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
		List<Double> bnd_p_T_B_coeffs = new List<Double>() {1.28558397330192E+06, 1.86284776381272E+06, 719647.559348536, 136806.016826086, 7795.90834454284, -442.140437416586, 43.7070049816003, -112.545534235973, -103.945468364118, -68.3979074520696, -44.2359430458557, -26.854237971784, -15.8730061707354, -9.40952043769499, -5.56902506995911, -3.25988475420049, -1.91635670429396, -1.1599857885322, -0.71942933367171, -0.446376434506584, -0.273742697643113, -0.166678527186635, -0.0982174524500898, -0.0547291291324485, -0.0257233990492815, -0.0103629006198999};
		List<Double> bnd_p_T_D_coeffs = new List<Double>() {1.17211153390225E+06, 1.7370163714797E+06, 716257.741903448, 159473.626531153, 19044.0445070371, 3650.29780023032, 1842.61782858903, 771.778682039032, 353.23894280343, 177.989667968875, 89.9419360629394, 46.8100610075532, 25.1752933520395, 13.8254895475002, 7.75697134554654, 4.45702298280787, 2.56556167356875, 1.45569998188288, 0.852812946780747, 0.571919001960526, 0.384645891762058, 0.214931374467109, 0.0523648275917468, 0.0204416712052388, 0.0379301029871379, 0.100044902934314};


		/// <summary>
		/// Damped Newton search for the T where bnd_p_T_B equals p_sat, using a forward-difference
		/// slope over dT_step.
		/// </summary>
		public override Boolean T_B_p(ref Double p_sat, out Double T)
		{
			// Starts midway between Tmin and Tcr: 0.5*(183.15 + 355.83) ≈ 269.49.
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
				// Example: with p_est_0 - p_sat = 100000 and df = 20000 in a damped iteration, the
				// step is 0.25*100000/20000 = 1.25, taking T from 269.49 to 268.24.
				T_i_est_step = T_i_est - nstab * (p_est_0 - p_sat) / df;
				// Both the temperature change and the pressure mismatch at the old estimate must
				// pass. The newer estimate is the one returned.
				if (rel_diff(ref T_i_est, ref T_i_est_step) < rel_diff_limit && rel_diff(ref p_est_0, ref p_sat) < rel_diff_limit)
				{
					T = T_i_est_step;
					return true;
				}
				T_i_est = T_i_est_step;
			}
			// After 100 passes without both tests passing, T is NaN and the method returns false.
			T = Double.NaN;
			return false;
		}
		/// <summary>
		/// Same search as T_B_p, but run on bnd_p_T_D.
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


		public R448A() : base()
		{
		}
	}
}

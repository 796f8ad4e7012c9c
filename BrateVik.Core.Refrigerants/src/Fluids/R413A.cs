/*
 * Defines the R413A refrigerant with its critical and range constants, coefficient tables and
 * property routines. p_Tv evaluates a pressure-explicit equation of state: R·T/(v−b) plus four
 * terms (A+B·T+C·e^(−K·T/Tcr))/(v−b)^k for k = 2…5. h_Tv and s_Tv each call p_Tv first, then add
 * closed-form volume integrals of those same terms to temperature integrals of the mh_cp fit.
 * bnd_p_T_B and bnd_p_T_D evaluate Chebyshev series for the two two-phase boundary pressures.
 * T_B_p and T_D_p invert those series for temperature by damped Newton iteration. The shown
 * methods read the coefficient lists but never write them.
 */
using System.Collections.Generic;
using BrateVik.Core.Units;

namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>Represents the refrigerant Fluid-R413A.</summary>
	[RefrigerantDescriber(Fluid = "R413A")]
	public class R413A : Refrigerant
	{ 
		public override string Fluid => "R413A";

	#region Constants

	/// <summary>
	/// These are the critical point (pcr, Tcr, vcr), the specific gas constant R and the p, T and v
	/// limits. The get_const_ overrides below return these fields directly.
	/// </summary>
	public const double pcr  = 3.9197939840931776E+06 ;
	public const double Tcr  = 368.4847096161921 ;
	public const double vcr  = 0.0019507433905953141 ;
	public const double R    = 79.98155564022943 ;
	public const double pmin = 8830.7366770978 ;
	public const double pmax = 2.8260447404552917E+06 ;
	public const double Tmin = 203.14999999999998 ;
	public const double Tmax = 433.15 ;
	public const double vmin = 0.0006853090107091325 ;
	public const double vmax = 3.3142681964602065 ;

	#endregion
	#region Constant properties
	public override double get_const_pcr => pcr;
	public override double get_const_Tcr => Tcr;
	public override double get_const_vcr => vcr;
	public override double get_const_R => R;
	public override double get_const_pmin => pmin;
	public override double get_const_pmax => pmax;
	public override double get_const_Tmin => Tmin;
	public override double get_const_Tmax => Tmax;
	public override double get_const_vmax => vmax;
	#endregion

	#region Configuration parameters
	/// <summary>
	/// These settings control T_B_p and T_D_p. Both stop once the T and p comparisons fall below
	/// rel_diff_limit and give up after iter_max_default passes. The Newton step is scaled by
	/// stab_default while the counter is at most nstab_default, which covers passes 0 through 5.
	/// </summary>
	private const double rel_diff_limit =   1e-09 ;
	private const double eps_limit      =   5e-324 ;
	private const int    iter_max_default =   100 ;
	private const int    nstab_default    =     5 ;
	private const double stab_default     =  0.25 ;

	private const int    iter_max_default_liq =  1000 ;
	private const int    nstab_default_liq    =    50 ;
	private const double stab_default_liq     =  0.25 ;
	#endregion

	#region Numerical parameters
	private const double delta_default =     1.22e-5 ;
	/// <summary>
	/// This is the temperature increment for the forward difference that T_B_p and T_D_p use to
	/// estimate the slope of the boundary pressure.
	/// </summary>
	private const double dT_step = 0.004495513457317544 ;
	private const double dv_step = 2.3799069365262834E-08 ;
	#endregion

	#region Always unslashed declarations
	/// <summary>
	/// mh_offset makes the divisor (n − 1 + mh_offset) in h_Tv and s_Tv equal to n + 1. mh_b is
	/// subtracted from v in every routine, and mh_K scales T/Tcr inside the exponential factor.
	/// </summary>
	private const int mh_offset = 2;
	private const double mh_b = 0.0007836150174561825;
	private const double mh_K = 5.108610128493509;
	private const double mh_alpha = 0;
	private const double mh_cdot = 0;

	private const double mh_href = 0;
	/// <summary>
	/// These are added at the end of h_Tv and s_Tv, so they shift the zero of enthalpy and entropy
	/// without changing any difference between two states.
	/// </summary>
	private const double mh_sref = -1306.7449553442102;


	/// <summary>
	/// Entries 0–3 of mh_A, mh_B and mh_C multiply 1/(v−b)^2 … 1/(v−b)^5 in p_Tv. Entry 4 is read
	/// only inside the mh_extended branches.
	/// </summary>
	private List<double> mh_A = new List<double>
	{
		-133.520640267309,
		0.383055242306873,
		-0.00156249994679794,
		5.504117660036109E-06,
		0, 
	};
	private List<double> mh_B = new List<double>
	{
		0.111606057223498,
		-0.00048829126887277095,
		2.9624353806501904E-06,
		-1.1885169936235576E-08,
		0, 
	};
	private List<double> mh_C = new List<double>
	{
		-2144.63747723370,
		2.52515909031852,
		0.030215222060303696,
		-0.00014775915048811565,
		0, 
	};
	private bool mh_extended = false;
	/// <summary>
	/// h_Tv and s_Tv read these as c(T) = Σ cp[n]·T^n for n = 0…4, plus cp[5]/T + cp[6]/T² +
	/// cp[7]/T³ + cp[8]/T⁴. h_Tv integrates c over T, and s_Tv integrates c/T.
	/// </summary>
	private List<double> mh_cp = new List<double>
	{
		614.718740701857,
		1.0237124677814598,
		-0.0014881075679491862,
		6.347146714096849E-06,
		-5.96575029017505E-09,
		25142.8180630971,
		-20299285.7740616,
		1833583557.29033,
		0,
	};
	#endregion
	/// <summary>p(T,v)</summary>
	public override bool p_Tv(ref double T, ref double v, out double p)
	{
		// This is computed once because all four volume terms share the factor e^(−K·T/Tcr).
		var exp_term = exp(-mh_K*T/Tcr);
		var v_minus_b = v - mh_b;
		p = R*T/v_minus_b;

		var v_n_minus_b_n = v_minus_b;

		// v_n_minus_b_n is multiplied before use, so n = 0 divides by (v−b)^2 and n = 3 by
		// (v−b)^5. With v equal to mh_b the result is infinite or NaN, and the method still
		// returns true.
		for (int n = 0; n < 4; n++)
			{
				v_n_minus_b_n *= v_minus_b;
				p += (mh_A[n] + mh_B[n]*T + mh_C[n]*exp_term)/v_n_minus_b_n;
			}
		var barm_alpha_v = mh_alpha*v;
		if (mh_extended && (barm_alpha_v < 50))
			{
				var exp_term_ = exp(barm_alpha_v);
				p += (mh_A[4] + mh_B[4]*T + mh_C[4]*exp_term)/(exp_term_*(1 + mh_cdot*exp_term_));
			}

		return true;
	}

	/// <summary>h(T,v)</summary>
	public override bool h_Tv(ref double T, ref double v, out double h)
	{
		// The pressure at the same (T, v) is needed for the p·v term. A false result from p_Tv
		// makes this method return NaN and false.
		var p_T_v = -1.0;
		if (!p_Tv(ref T, ref v, out p_T_v)) { h = double.NaN; return false; };

		var v_minus_b = v - mh_b;
		var arg_1 = 0.0;
		var arg_2 = 0.0;
		var v_n_minus_b_n = v_minus_b;
		var mh_2n_minus_1 = 0.0;

		for (int n = 0; n < 4; n++)
			{
				// The divisor is (n+1)·(v−b)^(n+1), the antiderivative factor of 1/(v−b)^(n+2).
				// For example, n = 0 gives 1·(v−b) and n = 2 gives 3·(v−b)^3.
				mh_2n_minus_1 = (n - 1 + mh_offset)*v_n_minus_b_n;
				v_n_minus_b_n *= v_minus_b;
				arg_1 += mh_A[n]/mh_2n_minus_1;
				arg_2 += mh_C[n]/mh_2n_minus_1;
			}
		var barm_alpha_v = mh_alpha*v;
		if (mh_extended && (barm_alpha_v < 40))
			{
				var exp_barm_alpha_v = exp(-barm_alpha_v);
				var v_n_inv = double.PositiveInfinity*(exp_barm_alpha_v - mh_cdot*(1 + double.PositiveInfinity*exp_barm_alpha_v));
				arg_1 += mh_A[4]*v_n_inv;
				arg_2 += mh_C[4]*v_n_inv;
			}

		// For each volume term, T·∂p/∂T − p leaves −(A + C·e^(−KT/Tcr)·(1 + K·T/Tcr)). The B parts
		// cancel, the A sum stays bare, and the C sum takes this factor.
		arg_2 = exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr)*arg_2;

		var temp = 0.0;
		var T_n = T;

		// This integrates the polynomial part over T as cp[n]·T^(n+1)/(n+1); for example, n = 1
		// adds cp[1]·T²/2. The cp[5]/T term then integrates to cp[5]·ln T.
		for (int n = 0; n < 5; n++)
		{
			temp += mh_cp[n] * T_n/(n + 1);
			T_n *= T;
		}
		temp += mh_cp[5]*log(T);
		T_n = T;

		// T_n restarts at T for the inverse powers. n = 6 adds cp[6]/(−1·T), and n = 8 adds
		// cp[8]/(−3·T³).
		for (int n = 6; n < 9; n++)
		{
			temp += mh_cp[n]/((5 - n)*T_n);
			T_n *= T;
		}
		// Adding p·v − R·T converts the volume integrals plus the temperature integral into
		// enthalpy, h = u + p·v.
		var arg_3 = p_T_v*v - R*T;

		h = arg_1 + arg_2 + temp + arg_3 + mh_href;

		return true;
	}

	/// <summary>s(T,v)</summary>
	public override bool s_Tv(ref double T, ref double v, out double s)
	{
		var p_T_v = -1.0;
		if (!p_Tv(ref T, ref v, out p_T_v)) { s = double.NaN; return false; };

		var v_minus_b = v - mh_b;
		var arg_1 = 0.0;
		var arg_2 = 0.0;
		var v_n_minus_b_n = v_minus_b;
		var mh_2n_minus_1 = 0.0;

		for (int n = 0; n < 4; n++)
			{
				mh_2n_minus_1 = (n - 1 + mh_offset)*v_n_minus_b_n;
				v_n_minus_b_n *= v_minus_b;
				arg_1 += mh_B[n]/mh_2n_minus_1;
				arg_2 += mh_C[n]/mh_2n_minus_1;
			}
		var barm_alpha_v = mh_alpha*v;
		if (mh_extended && (barm_alpha_v < 40))
			{
				var exp_barm_alpha_v = exp(-barm_alpha_v);
				var v_n_inv = double.PositiveInfinity*(exp_barm_alpha_v - mh_cdot*(1 + double.PositiveInfinity*exp_barm_alpha_v));
				arg_1 += mh_A[4]*v_n_inv;
				arg_2 += mh_C[4]*v_n_inv;
			}

		// For entropy, each term integrates ∂p/∂T − R/(v−b) over v. That gives
		// −B/((n+1)(v−b)^(n+1)) plus (K/Tcr)·e^(−KT/Tcr)·C/(...), hence the sign flip and the
		// scaling of arg_2.
		arg_1 = -arg_1;
		arg_2 = mh_K*exp(-mh_K*T/Tcr)/Tcr*arg_2;

		var temp = 0.0;
		var T_n = T;

		// c/T integrates to cp[0]·ln T plus cp[n]·T^n/n for n = 1…4. The loop after it gives
		// cp[n]/((4−n)·T^(n−4)); for example, n = 5 adds −cp[5]/T.
		temp += mh_cp[0] * log(T);
		for (int n = 1; n < 5; n++)
		{
			temp += mh_cp[n] * T_n/n;
			T_n *= T;
		}
		T_n = T;

		for (int n = 5; n < 9; n++)
		{
			temp += mh_cp[n]/((4 - n)*T_n);
			T_n *= T;
		}
		// R·ln((v−b)/T) covers the R·T/(v−b) term of p_Tv and the shift from integrating c/T
		// instead of a constant-volume heat capacity. For v ≤ mh_b the logarithm is undefined.
		var arg_3 = R*log(v_minus_b/T);

		s = arg_1 + arg_2 + temp + arg_3 + mh_sref;

		return true;
	}

	/// <summary>f(x) = p_sat(T) for two phase boundary line</summary>
	public override bool bnd_p_T_B(double T, out double _out) => evaluate_cheb_1d(Tmin, 75.0, ref bnd_p_T_B_coeffs, ref T, out _out);

	/// <summary>f(x) = p_sat(T) for two phase boundary line</summary>
	public override bool bnd_p_T_D(double T, out double _out) => evaluate_cheb_1d(Tmin, 75.0, ref bnd_p_T_D_coeffs, ref T, out _out);

	#region Chebyshev coefficients
	/// <summary>Chebyshev expansion for boundary-curve two-phase p_B(T)</summary>
	private List<double> bnd_p_T_B_coeffs = new List<double>
		{933186.644349237, 1337238.13857803, 512015.92879047, 100901.314227387, 
		 8249.80421467657, 518.728622933809, 343.963915171046, 97.5953096235237, 
		 22.9403504380941, 7.42109982435012, 1.99809821454712, 0.548784067772844, 
		 0.0835614489627169, 0.0435160786035811, 0.0164076770180679, -0.045660051075546, 
		 0.0500742989300952, -0.033949453487509, 0.0014372057569279, 0.0410947185868174, 
		 -0.0765507658032301, 0.067969816767899, -0.0472986435095537, -0.00834294514317443, 
		 0.0296922548214636, -0.0595388117282398, 
		};

	/// <summary>Chebyshev expansion for boundary-curve two-phase p_D(T)</summary>
	private List<double> bnd_p_T_D_coeffs = new List<double>
		{889852.658729616, 1301369.52133832, 518100.777463268, 106386.680882175, 
		 8934.13591099613, 667.522572234503, 492.247459447476, 159.750484889536, 
		 48.5446343200587, 19.6822518494889, 7.70803604625958, 3.09631661062223, 
		 1.31949401838639, 0.585296225499102, 0.271159439216462, 0.127710530838974, 
		 0.0589544378192324, 0.0263535766922919, 0.0117356214729584, 0.00552390737608827, 
		 0.00294422784868771, 0.00197685038507133, 0.00169275788669837, 0.00150759763613687, 
		 0.00102689206601663, 0.000425957894388018, 
		};
	#endregion

	#region p_sat inversion
	/// <summary>Invert the saturation boundary to get temperature</summary>
	/// <remarks>Invert p_B(T) by solving p_B(T) - p_sat = 0</remarks>
	public override bool T_B_p(ref double p_sat, out double T)
	{
		// Every call starts from this fixed temperature, and no iteration state carries over
		// between calls.
		var T_n = 285.81735480809607;
		int n = 0;
		double p_B_n = 0, p_B_n1 = 0, dT_new = 0, T_n1 = 0;
		double dT_dp = 0;
		do
		{
			bnd_p_T_B(T_n, out p_B_n);
			T_n1 = T_n + dT_step;
			bnd_p_T_B(T_n1, out p_B_n1);

			// This is the forward-difference slope of p_B over dT_step, used as the Newton
			// derivative; despite the name it is Δp/ΔT.
			dT_dp = (p_B_n1 - p_B_n)/dT_step;
			// For n = 0…5 only a quarter of the Newton step is taken; from n = 6 on, the full step
			// is used. With p_B_n − p_sat = 2000 and a slope of 40000 per kelvin, the step is
			// 0.0125 early and 0.05 later.
			dT_new = n > nstab_default ? 1 : stab_default;
			T_n1 = T_n - dT_new * (p_B_n - p_sat) / dT_dp;

			// Both the last temperature change and the pressure residual must be small relative to
			// their values. The residual is measured at T_n, while T_n1 is what gets returned.
			if (rel_diff(ref T_n, ref T_n1) < rel_diff_limit && rel_diff(ref p_B_n, ref p_sat) < rel_diff_limit)
			{
				T = T_n1; return true;
			}
			T_n = T_n1;
		} while (++n < iter_max_default);

		// If there is no convergence within iter_max_default passes, T is NaN and the method
		// returns false.
		T = double.NaN; return false;
	}

	/// <summary>Invert the saturation boundary to get temperature</summary>
	/// <remarks>Invert p_D(T) by solving p_D(T) - p_sat = 0</remarks>
	public override bool T_D_p(ref double p_sat, out double T)
	{
		// This is the same damped Newton scheme as T_B_p, run on the p_D series from the same
		// starting temperature.
		var T_n = 285.81735480809607;
		int n = 0;
		double p_D_n = 0, p_D_n1 = 0, dT_new = 0, T_n1 = 0;
		double dT_dp = 0;
		do
		{
			bnd_p_T_D(T_n, out p_D_n);
			T_n1 = T_n + dT_step;
			bnd_p_T_D(T_n1, out p_D_n1);

			dT_dp = (p_D_n1 - p_D_n)/dT_step;
			dT_new = n > nstab_default ? 1 : stab_default;
			T_n1 = T_n - dT_new * (p_D_n - p_sat) / dT_dp;

			if (rel_diff(ref T_n, ref T_n1) < rel_diff_limit && rel_diff(ref p_D_n, ref p_sat) < rel_diff_limit)
			{
				T = T_n1; return true;
			}
			T_n = T_n1;
		} while (++n < iter_max_default);

		T = double.NaN; return false;
	}
	#endregion
	}
}

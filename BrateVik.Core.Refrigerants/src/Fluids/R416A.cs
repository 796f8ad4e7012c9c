/*
 * Defines the R416A refrigerant with its critical and range constants, coefficient tables and
 * property routines. p_Tv returns R·T/(v−b) plus four terms (A+B·T+C·e^(−K·T/Tcr))/(v−b)^k for k =
 * 2…5. h_Tv and s_Tv call p_Tv first, then add analytic volume integrals of those terms to
 * temperature integrals of the mh_cp fit. bnd_p_T_B and bnd_p_T_D evaluate Chebyshev series for
 * the two two-phase boundary pressures. T_B_p and T_D_p find the temperature belonging to a given
 * pressure on either curve by damped Newton iteration. None of the shown methods modifies the
 * coefficient lists.
 */
using System.Collections.Generic;
using BrateVik.Core.Units;

namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>Represents the refrigerant Fluid-R416A.</summary>
	[RefrigerantDescriber(Fluid = "R416A")]
	public class R416A : Refrigerant
	{ 
		public override string Fluid => "R416A";

	#region Constants

	/// <summary>
	/// These hold the critical point, the specific gas constant R and the validity limits. The
	/// get_const_ overrides hand back these fields as they are.
	/// </summary>
	public const double pcr  = 3.914663327835126E+06 ;
	public const double Tcr  = 379.440455889792 ;
	public const double vcr  = 0.0019441546035223174 ;
	public const double R    = 74.28869719937286 ;
	public const double pmin = 6468.955925763792 ;
	public const double pmax = 2.796153439418345E+06 ;
	public const double Tmin = 203.14999999999998 ;
	public const double Tmax = 443.15 ;
	public const double vmin = 0.0006574039986735092 ;
	public const double vmax = 5.087381113665803 ;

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
	/// The boundary inversions use these settings: a tolerance of 1e-09 on both relative checks, at
	/// most 100 passes, and a step scaled by 0.25 while the pass counter is 5 or less.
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
	/// T_B_p and T_D_p add this to T to form the forward difference that approximates the boundary
	/// slope.
	/// </summary>
	private const double dT_step = 0.004629173561855463 ;
	private const double dv_step = 2.3718686162972274E-08 ;
	#endregion

	#region Always unslashed declarations
	/// <summary>
	/// mh_offset = 2 turns (n − 1 + mh_offset) into n + 1 in h_Tv and s_Tv. mh_b is removed from v
	/// throughout, and mh_K sets the decay of e^(−K·T/Tcr).
	/// </summary>
	private const int mh_offset = 2;
	private const double mh_b = 0.0007836150174561825;
	private const double mh_K = 5.108610128493509;
	private const double mh_alpha = 0;
	private const double mh_cdot = 0;

	private const double mh_href = 0;
	/// <summary>
	/// These are added last in h_Tv and s_Tv, fixing the reference zero while leaving differences
	/// between states unaffected.
	/// </summary>
	private const double mh_sref = -1306.7449553442102;


	/// <summary>
	/// Entries 0–3 supply the numerators over (v−b)^2 through (v−b)^5 in p_Tv. Entry 4 is used only
	/// when mh_extended is set.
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
	/// These are read as c(T) = Σ cp[n]·T^n for n = 0…4, plus cp[5]/T + cp[6]/T² + cp[7]/T³ +
	/// cp[8]/T⁴. h_Tv integrates c(T), and s_Tv integrates c(T)/T.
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
		// The exponential factor is common to all four volume terms, so it is computed once.
		var exp_term = exp(-mh_K*T/Tcr);
		var v_minus_b = v - mh_b;
		p = R*T/v_minus_b;

		var v_n_minus_b_n = v_minus_b;

		// The multiplication happens before the division, so the exponents run 2, 3, 4, 5 as n
		// goes 0…3. With v = mh_b the result is infinite or NaN, and true is still returned.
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
		// The pressure is required for the p·v term. A failure here returns NaN and false.
		var p_T_v = -1.0;
		if (!p_Tv(ref T, ref v, out p_T_v)) { h = double.NaN; return false; };

		var v_minus_b = v - mh_b;
		var arg_1 = 0.0;
		var arg_2 = 0.0;
		var v_n_minus_b_n = v_minus_b;
		var mh_2n_minus_1 = 0.0;

		for (int n = 0; n < 4; n++)
			{
				// This is the integration factor (n+1)·(v−b)^(n+1); for example, n = 0 yields
				// (v−b) and n = 3 yields 4·(v−b)^4.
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

		// In T·∂p/∂T − p the B terms cancel and the C terms pick up (1 + K·T/Tcr)·e^(−KT/Tcr), so
		// arg_1 needs no factor.
		arg_2 = exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr)*arg_2;

		var temp = 0.0;
		var T_n = T;

		// This is the temperature integral of the polynomial part: cp[n]·T^(n+1)/(n+1), e.g.
		// cp[4]·T⁵/5 at n = 4. cp[5]/T adds cp[5]·ln T.
		for (int n = 0; n < 5; n++)
		{
			temp += mh_cp[n] * T_n/(n + 1);
			T_n *= T;
		}
		temp += mh_cp[5]*log(T);
		T_n = T;

		// T_n is reset so that n = 6 divides by −T and n = 8 by −3·T³.
		for (int n = 6; n < 9; n++)
		{
			temp += mh_cp[n]/((5 - n)*T_n);
			T_n *= T;
		}
		// p·v − R·T converts the summed internal-energy terms to enthalpy.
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

		// Integrating ∂p/∂T − R/(v−b) over v negates the B sum and scales the C sum by
		// K·e^(−KT/Tcr)/Tcr.
		arg_1 = -arg_1;
		arg_2 = mh_K*exp(-mh_K*T/Tcr)/Tcr*arg_2;

		var temp = 0.0;
		var T_n = T;

		// c/T integrates to cp[0]·ln T plus cp[n]·T^n/n, e.g. cp[3]·T³/3 at n = 3.
		temp += mh_cp[0] * log(T);
		for (int n = 1; n < 5; n++)
		{
			temp += mh_cp[n] * T_n/n;
			T_n *= T;
		}
		T_n = T;

		// For n = 5…8 the divisor is (4−n)·T^(n−4): −T at n = 5, −4·T⁴ at n = 8.
		for (int n = 5; n < 9; n++)
		{
			temp += mh_cp[n]/((4 - n)*T_n);
			T_n *= T;
		}
		// This gives R·ln(v−b) from the R·T/(v−b) term, minus R·ln T because c/T rather than the
		// constant-volume value was integrated. It requires v > mh_b.
		var arg_3 = R*log(v_minus_b/T);

		s = arg_1 + arg_2 + temp + arg_3 + mh_sref;

		return true;
	}

	/// <summary>f(x) = p_sat(T) for two phase boundary line</summary>
	public override bool bnd_p_T_B(double T, out double _out) => evaluate_cheb_1d(Tmin, 80.0, ref bnd_p_T_B_coeffs, ref T, out _out);

	/// <summary>f(x) = p_sat(T) for two phase boundary line</summary>
	public override bool bnd_p_T_D(double T, out double _out) => evaluate_cheb_1d(Tmin, 80.0, ref bnd_p_T_D_coeffs, ref T, out _out);

	#region Chebyshev coefficients
	/// <summary>Chebyshev expansion for boundary-curve two-phase p_B(T)</summary>
	private List<double> bnd_p_T_B_coeffs = new List<double>
		{895863.17337565, 1318294.68217369, 530919.45294753, 109483.570757873, 
		 8397.26065372576, 238.525667613947, 349.630466764937, 95.1644321417001, 
		 18.4483430733902, 6.61931897632525, 1.83358778440857, 0.434914161516432, 
		 0.100534850268554, 0.0114261515728959, -0.0052644591200345, -0.00775745499720487, 
		 -0.00725916493968112, -0.0043205761763178, -0.00149981247748628, -0.000594622222855109, 
		 -0.000390033271675208, 0.000242952883152745, 5.45450134821105E-05, -0.000628984760001964, 
		 -0.000592055678078727, 0.000312052700749235, 
		};

	/// <summary>Chebyshev expansion for boundary-curve two-phase p_D(T)</summary>
	private List<double> bnd_p_T_D_coeffs = new List<double>
		{865596.722103288, 1281099.04106216, 524729.030734747, 112696.011623812, 
		 10371.5474020147, 844.599654531801, 550.512533539855, 176.394974341825, 
		 52.7631562144064, 21.7632511944384, 8.67807853699338, 3.55986402343401, 
		 1.54344307654453, 0.684669148255421, 0.313285419232844, 0.146010845412794, 
		 0.0676578822582823, 0.0309643542848687, 0.0143894140767267, 0.0071825894128922, 
		 0.00363902505892266, 0.00167884124856624, 0.000351117208813408, -3.78109768512707E-05, 
		 -0.000173398390699538, 0.000430286439141709, 
		};
	#endregion

	#region p_sat inversion
	/// <summary>Invert the saturation boundary to get temperature</summary>
	/// <remarks>Invert p_B(T) by solving p_B(T) - p_sat = 0</remarks>
	public override bool T_B_p(ref double p_sat, out double T)
	{
		// This is the starting temperature used on every call.
		var T_n = 291.295227944896;
		int n = 0;
		double p_B_n = 0, p_B_n1 = 0, dT_new = 0, T_n1 = 0;
		double dT_dp = 0;
		do
		{
			bnd_p_T_B(T_n, out p_B_n);
			T_n1 = T_n + dT_step;
			bnd_p_T_B(T_n1, out p_B_n1);

			// This is the one-sided Δp_B/ΔT over dT_step; it serves as the Newton derivative
			// despite the name dT_dp.
			dT_dp = (p_B_n1 - p_B_n)/dT_step;
			// Damping applies for n ≤ 5. For example, a residual of 1000 against a slope of 20000
			// per kelvin gives a step of 0.0125, then 0.05 once n reaches 6.
			dT_new = n > nstab_default ? 1 : stab_default;
			T_n1 = T_n - dT_new * (p_B_n - p_sat) / dT_dp;

			// The method succeeds only if the temperature update and the residual at T_n are both
			// relatively below rel_diff_limit.
			if (rel_diff(ref T_n, ref T_n1) < rel_diff_limit && rel_diff(ref p_B_n, ref p_sat) < rel_diff_limit)
			{
				T = T_n1; return true;
			}
			T_n = T_n1;
		} while (++n < iter_max_default);

		// If 100 passes end without success, T is NaN and false is returned.
		T = double.NaN; return false;
	}

	/// <summary>Invert the saturation boundary to get temperature</summary>
	/// <remarks>Invert p_D(T) by solving p_D(T) - p_sat = 0</remarks>
	public override bool T_D_p(ref double p_sat, out double T)
	{
		// This is the same iteration as T_B_p, applied to the p_D series.
		var T_n = 291.295227944896;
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

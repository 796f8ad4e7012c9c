/*
 * Defines the R414B refrigerant with its critical and range constants, coefficient tables and
 * property routines. p_Tv computes pressure as R·T/(v−b) plus four terms
 * (A+B·T+C·e^(−K·T/Tcr))/(v−b)^k for k = 2…5. h_Tv and s_Tv obtain that pressure first, then
 * combine closed-form volume integrals of the same terms with temperature integrals of the mh_cp
 * fit. bnd_p_T_B and bnd_p_T_D evaluate Chebyshev series for the two two-phase boundary pressures.
 * T_B_p and T_D_p solve those series back for temperature by damped Newton iteration. The
 * coefficient lists are only read by the shown methods.
 */
using System.Collections.Generic;
using BrateVik.Core.Units;

namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>Represents the refrigerant Fluid-R414B.</summary>
	[RefrigerantDescriber(Fluid = "R414B")]
	public class R414B : Refrigerant
	{ 
		public override string Fluid => "R414B";

	#region Constants

	/// <summary>
	/// These are the critical values, the specific gas constant R and the range limits. The
	/// get_const_ overrides return them unchanged.
	/// </summary>
	public const double pcr  = 4.551129756372435E+06 ;
	public const double Tcr  = 383.22565979952316 ;
	public const double vcr  = 0.001983559961812737 ;
	public const double R    = 81.84379769785536 ;
	public const double pmin = 7649.699532036084 ;
	public const double pmax = 3.662661890882718E+06 ;
	public const double Tmin = 203.14999999999998 ;
	public const double Tmax = 503.15 ;
	public const double vmin = 0.0006676789619881346 ;
	public const double vmax = 5.381971919044066 ;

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
	/// T_B_p and T_D_p accept a result once both relative checks are below rel_diff_limit, and stop
	/// after iter_max_default passes. While the counter is at most nstab_default (passes 0–5), they
	/// scale their step by stab_default.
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
	/// This is the step in T for the one-sided difference that estimates the boundary-curve slope
	/// in T_B_p and T_D_p.
	/// </summary>
	private const double dT_step = 0.004675353049554183 ;
	private const double dv_step = 2.419943153411539E-08 ;
	#endregion

	#region Always unslashed declarations
	/// <summary>
	/// Because mh_offset is 2, the factor (n − 1 + mh_offset) in h_Tv and s_Tv equals n + 1. mh_b
	/// offsets v, and mh_K multiplies T/Tcr in the exponent.
	/// </summary>
	private const int mh_offset = 2;
	private const double mh_b = 0.0007836150174561825;
	private const double mh_K = 5.108610128493509;
	private const double mh_alpha = 0;
	private const double mh_cdot = 0;

	private const double mh_href = 0;
	/// <summary>
	/// These final additive terms in h_Tv and s_Tv set the zero points and leave property
	/// differences unchanged.
	/// </summary>
	private const double mh_sref = -1306.7449553442102;


	/// <summary>
	/// p_Tv uses entries 0–3 of mh_A, mh_B and mh_C as numerators over (v−b)^2 … (v−b)^5. Index 4
	/// appears only under mh_extended.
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
	/// These coefficients form c(T) = Σ cp[n]·T^n (n = 0…4) + cp[5]/T + cp[6]/T² + cp[7]/T³ +
	/// cp[8]/T⁴. h_Tv integrates c over T and s_Tv integrates c/T.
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
		// This factor is shared by every volume term, so it is evaluated once.
		var exp_term = exp(-mh_K*T/Tcr);
		var v_minus_b = v - mh_b;
		p = R*T/v_minus_b;

		var v_n_minus_b_n = v_minus_b;

		// The power is raised before each division, so n = 0 uses (v−b)^2 and n = 3 uses (v−b)^5.
		// When v equals mh_b the divisions yield infinity or NaN, but true is still returned.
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
		// p·v enters the enthalpy, so the pressure is evaluated first. If p_Tv fails, h becomes
		// NaN and false is returned.
		var p_T_v = -1.0;
		if (!p_Tv(ref T, ref v, out p_T_v)) { h = double.NaN; return false; };

		var v_minus_b = v - mh_b;
		var arg_1 = 0.0;
		var arg_2 = 0.0;
		var v_n_minus_b_n = v_minus_b;
		var mh_2n_minus_1 = 0.0;

		for (int n = 0; n < 4; n++)
			{
				// (n+1)·(v−b)^(n+1) integrates 1/(v−b)^(n+2) from infinite volume. For example, n
				// = 1 gives 2·(v−b)^2 and n = 3 gives 4·(v−b)^4.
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

		// T·∂p/∂T − p removes every B contribution and leaves A + C·e^(−KT/Tcr)·(1 + K·T/Tcr) per
		// term, which is why only the C sum carries this factor.
		arg_2 = exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr)*arg_2;

		var temp = 0.0;
		var T_n = T;

		// cp[n]·T^n integrates to cp[n]·T^(n+1)/(n+1); for example, n = 0 adds cp[0]·T. cp[5] then
		// contributes cp[5]·ln T.
		for (int n = 0; n < 5; n++)
		{
			temp += mh_cp[n] * T_n/(n + 1);
			T_n *= T;
		}
		temp += mh_cp[5]*log(T);
		T_n = T;

		// The loop starts from T again: n = 6 adds −cp[6]/T, n = 7 adds −cp[7]/(2·T²) and n = 8
		// adds −cp[8]/(3·T³).
		for (int n = 6; n < 9; n++)
		{
			temp += mh_cp[n]/((5 - n)*T_n);
			T_n *= T;
		}
		// The term p·v − R·T turns the internal-energy-type sum into enthalpy.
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

		// The entropy integrand per term is ∂p/∂T − R/(v−b). Its B part enters negated, and its C
		// part gains the factor (K/Tcr)·e^(−KT/Tcr).
		arg_1 = -arg_1;
		arg_2 = mh_K*exp(-mh_K*T/Tcr)/Tcr*arg_2;

		var temp = 0.0;
		var T_n = T;

		// ∫c/T dT gives cp[0]·ln T plus cp[n]·T^n/n for n = 1…4; for example, n = 2 adds
		// cp[2]·T²/2.
		temp += mh_cp[0] * log(T);
		for (int n = 1; n < 5; n++)
		{
			temp += mh_cp[n] * T_n/n;
			T_n *= T;
		}
		T_n = T;

		// The inverse powers give cp[n]/((4−n)·T^(n−4)): n = 5 adds −cp[5]/T, and n = 8 adds
		// −cp[8]/(4·T⁴).
		for (int n = 5; n < 9; n++)
		{
			temp += mh_cp[n]/((4 - n)*T_n);
			T_n *= T;
		}
		// This combines R·ln(v−b) from the R·T/(v−b) term with −R·ln T from integrating c/T rather
		// than a constant-volume heat capacity. It needs v > mh_b.
		var arg_3 = R*log(v_minus_b/T);

		s = arg_1 + arg_2 + temp + arg_3 + mh_sref;

		return true;
	}

	/// <summary>f(x) = p_sat(T) for two phase boundary line</summary>
	public override bool bnd_p_T_B(double T, out double _out) => evaluate_cheb_1d(Tmin, 85.0, ref bnd_p_T_B_coeffs, ref T, out _out);

	/// <summary>f(x) = p_sat(T) for two phase boundary line</summary>
	public override bool bnd_p_T_D(double T, out double _out) => evaluate_cheb_1d(Tmin, 85.0, ref bnd_p_T_D_coeffs, ref T, out _out);

	#region Chebyshev coefficients
	/// <summary>Chebyshev expansion for boundary-curve two-phase p_B(T)</summary>
	private List<double> bnd_p_T_B_coeffs = new List<double>
		{1251533.67374712, 1805500.10367868, 686895.584737264, 125625.620353117, 
		 6135.55498834189, -303.503062051349, 127.80275191216, -90.8488792849126, 
		 -83.8444564330926, -48.4255814805677, -28.9013784166846, -16.9320744307762, 
		 -9.78618254340351, -5.58588026448173, -3.14335469379069, -1.74838356448504, 
		 -0.962884017158051, -0.526533504075775, -0.287450868649511, -0.156984556650471, 
		 -0.085378372759074, -0.0450009227925672, -0.0224141155803691, -0.00950269989490099, 
		 -0.00322160680815536, 0.000310038264598308, 
		};

	/// <summary>Chebyshev expansion for boundary-curve two-phase p_D(T)</summary>
	private List<double> bnd_p_T_D_coeffs = new List<double>
		{1130079.35203093, 1674731.67848678, 687195.160847893, 149164.413201325, 
		 16015.8796322482, 2857.49880960792, 1536.85739846301, 590.567744349896, 
		 247.278125540044, 119.964496577046, 59.1021482306742, 30.0770938046014, 
		 15.6826606311332, 8.31775377638081, 4.48725951814264, 2.45331414702206, 
		 1.35697591248902, 0.759899623822802, 0.430124895892168, 0.245552765442946, 
		 0.140062749464673, 0.0804806729174481, 0.0454076863843857, 0.0263288757478527, 
		 0.0134815897104238, 0.0078335717187396, 
		};
	#endregion

	#region p_sat inversion
	/// <summary>Invert the saturation boundary to get temperature</summary>
	/// <remarks>Invert p_B(T) by solving p_B(T) - p_sat = 0</remarks>
	public override bool T_B_p(ref double p_sat, out double T)
	{
		// Each call begins at this fixed temperature, independent of p_sat.
		var T_n = 293.1878298997616;
		int n = 0;
		double p_B_n = 0, p_B_n1 = 0, dT_new = 0, T_n1 = 0;
		double dT_dp = 0;
		do
		{
			bnd_p_T_B(T_n, out p_B_n);
			T_n1 = T_n + dT_step;
			bnd_p_T_B(T_n1, out p_B_n1);

			// The difference quotient Δp_B/ΔT over dT_step serves as the Newton slope, despite its
			// name.
			dT_dp = (p_B_n1 - p_B_n)/dT_step;
			// Passes 0–5 take a quarter step, and later passes take the full step. For example, a
			// residual of 3000 with a slope of 60000 per kelvin moves T by 0.0125, then by 0.05.
			dT_new = n > nstab_default ? 1 : stab_default;
			T_n1 = T_n - dT_new * (p_B_n - p_sat) / dT_dp;

			// Convergence requires both a small relative temperature change and a small relative
			// pressure residual; the residual is taken at T_n.
			if (rel_diff(ref T_n, ref T_n1) < rel_diff_limit && rel_diff(ref p_B_n, ref p_sat) < rel_diff_limit)
			{
				T = T_n1; return true;
			}
			T_n = T_n1;
		} while (++n < iter_max_default);

		// After 100 unconverged passes, T is NaN and false is returned.
		T = double.NaN; return false;
	}

	/// <summary>Invert the saturation boundary to get temperature</summary>
	/// <remarks>Invert p_D(T) by solving p_D(T) - p_sat = 0</remarks>
	public override bool T_D_p(ref double p_sat, out double T)
	{
		// This mirrors T_B_p, using the p_D series and the same start.
		var T_n = 293.1878298997616;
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

/* 
Thermophysical property tables describing the equation of state of R454B

The MH equation of state for R454B is valid in the range
183.15 K ≤ T ≤ 413.15 K.

*/

using System;
using System.Collections.Generic;


namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>
	/// Fluid in the attribute and the Fluid property return the same text, so any rename must touch
	/// both.
	/// </summary>
	[RefrigerantDescriber(Fluid="R454B")]
	public class R454B : Refrigerant, IRefrigerant, IDisposable
	{
		public override string Fluid
		{
			get
			{
				return "R454B";
			}
		}
	
		/// <summary>
		/// Critical constants. Tcr scales T into Trel for exp(-mh_K*Trel), and R is the ideal-gas
		/// factor in R*T/v_b and R*log(v_b/T).
		/// </summary>
		public const double pcr = 5266938.468522863;
		public const double Tcr = 351.2537406768218;
		public const double vcr = 0.002257169144843984;
		public const double R = 132.78992761258712;

		/// <summary>
		/// Limits behind the getters. Tmin also sets the solvers' start guess with Tcr, (183.15 +
		/// 351.25)/2 ≈ 267.20 K.
		/// </summary>
		public const double pmin = 16621.461349403173;
		public const double pmax = 3951517.9375922773;
		public const double Tmin = 183.14999999999998;
		public const double Tmax = 413.15;
		public const double vmin = 0.0007419533469040575;
		public const double vmax = 3.298418036705416;

		public override double get_const_pcr {
			get {
				return pcr;
			}
		}

		public override double get_const_Tcr {
			get {
				return Tcr;
			}
		}

		public override double get_const_vcr {
			get {
				return vcr;
			}
		}

		public override double get_const_R {
			get {
				return R;
			}
		}

		public override double get_const_pmin {
			get {
				return pmin;
			}
		}

		public override double get_const_pmax {
			get {
				return pmax;
			}
		}

		public override double get_const_Tmin {
			get {
				return Tmin;
			}
		}

		public override double get_const_Tmax {
			get {
				return Tmax;
			}
		}

		public override double get_const_vmax {
			get {
				return vmax;
			}
		}
	
	
	/// <summary>
	/// Coefficients for the four pressure terms j = 0..3. The fifth entry of mh_A, mh_B and mh_C is
	/// reached only through the mh_extended branches, which are off here.
	/// </summary>
	private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0.000000000000000e+00 };
  	private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0.000000000000000e+00 };
  	private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.000000000000000e+00 };
  	private bool mh_extended = false;
  	/// <summary>
  	/// Heat-capacity coefficients, inferred from the integrals below. Entries 0..4 belong to
  	/// T^0..T^4, and entries 5..8 to 1/T..1/T^4.
  	/// </summary>
  	private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0.000000000000000e+00 };
		/// <summary>
		/// Sets the divisor factor (j - 1 + mh_offset) to j + 1, which is 1, 2, 3 and 4.
		/// </summary>
		private const int mh_offset = 2;
		/// <summary>
		/// Subtracted from v everywhere as v_b. If v equals mh_b, the divisions by v_b give
		/// infinite or NaN output.
		/// </summary>
		private const double mh_b = 0.0007836150174561825;
		private const double mh_K =  5.108610128493509;
		private const double mh_alpha = 0.0;
		private const double mh_cdot = 0.0;
		private const double mh_href = 0.0;
		/// <summary>
		/// Constant added at the end of s_Tv. mh_href is the matching zero for h_Tv.
		/// </summary>
		private const double mh_sref = -1306.7449553442102;
		
		
		//Constructor
		public R454B()
		{
		}
		
		/// <summary>
		/// Sums R*T/v_b and the four terms (A_j + B_j*T + C_j*exp(-K*Trel)) / v_b^(j+2). T and v
		/// are left unchanged, and the result flag is always true.
		/// </summary>
		public override bool p_Tv(ref double T, ref double v, out double p)
		{
			double Trel, v_b;
			p = 0.0;
			Trel = T / Tcr;
			v_b = v - mh_b;
			p = R * T / v_b;

			double prod;
			for (var j = 0; j <  4; j++)
			{
			  // Starting from v_b and multiplying j + 1 more times yields v_b^(j+2). For example,
			  // j = 1 gives v_b^3.
			  prod = v_b;
			  
			  for (var i = 0; i <= j; i++)
			  {		  
			    prod = prod * v_b;
			  }
	       
			  p = p + (mh_A[j] + mh_B[j] * T + mh_C[j] * exp(-mh_K * Trel)) / prod;
			}

			double beta, tau_exp, f_ext;
			
			
			beta = mh_alpha * v;
			// The fifth term is used only when mh_extended is true and mh_alpha*v < 50, so with
			// the flag false it is skipped.
			if (mh_extended && beta < 50.0)
			{
			  tau_exp = exp(beta);
			  f_ext = (tau_exp * (1.0 + mh_cdot * tau_exp));
			  p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * exp(-mh_K * Trel)) / f_ext;
			}
			
			return true;
		}
		
		/// <summary>
		/// Adds the residual sums from the pressure coefficients, the integrated ideal-gas cp, and
		/// p*v - R*T using p from p_Tv. NaN and false are returned only when p_Tv fails.
		/// </summary>
		public override bool h_Tv(ref double T, ref double v, out double h)
		{
			double delta, summ, cpval;
			double p, Bsum_sh, Csum_sh, term;
			double v_b, invexppart;
			double Trel;
			h = 0.0;
			
			// p_Tv may return false, making it necessary to check for this
			if (!p_Tv(ref T, ref v, out p))
			{
				h = double.NaN;
				return false;
			}

			Trel = T/Tcr;
	
			v_b = v - mh_b;
			Bsum_sh = 0.0;
			Csum_sh = 0.0;
			// Each pass gives v_b_i = (j+1)*v_b^(j+1), so a term A_j/v_b^(j+2) integrates from v
			// to infinity into A_j/((j+1)*v_b^(j+1)). For example, j = 3 gives A_3/(4*v_b^4). B_j
			// is left out because B_j*T has no part left after subtracting T times its derivative.
			term = v_b;
			double v_b_i=0;
			double addFactor = 0;
			for (var j = 0; j < 4; j++)
			{
			  v_b_i = (j - 1 + mh_offset) * term;
			  term = v_b * term;
			  Bsum_sh = Bsum_sh + mh_A[j] / v_b_i;
			  
			  Csum_sh = Csum_sh + mh_C[j] / v_b_i;
			}
			addFactor = mh_alpha * v;
			if (mh_extended && addFactor < 40.0)
			{
			  invexppart = exp(-addFactor);
			  Bsum_sh = Bsum_sh + mh_A[4] * ((1.0 / mh_alpha) * (invexppart - mh_cdot * (1.0 + (1.0 / mh_cdot) * invexppart)));
			  Csum_sh = Csum_sh + mh_C[4] * ((1.0 / mh_alpha) * (invexppart - mh_cdot * (1.0 + (1.0 / mh_cdot) * invexppart)));
			}
	
			// exp(-K*Trel)*(1 + K*Trel) equals f - T*df/dT for f = exp(-K*Trel), applied once to
			// the whole C sum.
			Csum_sh = exp(-mh_K * Trel) * (1.0 + mh_K * Trel) * Csum_sh;
			
			//! ----- ideal gas part -----
			summ = 0.0;
			// Integrates the polynomial part of cp term by term as cp_j*T^(j+1)/(j+1), then adds
			// cp_5*log(T).
			cpval = T;
			for (var j = 0; j < 5; j++)
			{
			  summ = summ + mh_cp[j] * cpval / (j + 1);
			  cpval = cpval * T;
			}
			summ = summ + mh_cp[5] * log(T);
			cpval = T;
			
			// The divisors -1, -2 and -3 give -cp_6/T, -cp_7/(2*T^2) and -cp_8/(3*T^3) from the
			// 1/T^2..1/T^4 terms.
			for (var j = 6; j <= 8; j++)
			{
			  summ = summ + mh_cp[j] / ((6 - (j+1)) * cpval);
			  cpval = cpval * T;
			}
			
			// Only p*v - R*T is added, because the cp integral already accounts for R*T.
			delta = p * v - R * T;
			h = Bsum_sh + Csum_sh + summ + delta + mh_href;
	
			return true;
		}
		
		/// <summary>
		/// Residual sums over the same v_b powers as h_Tv, the integral of cp/T, R*log(v_b/T) and
		/// mh_sref are added together. Failure, with NaN, comes only from p_Tv.
		/// </summary>
		public override bool s_Tv(ref double T, ref double v, out double s)
		{
			  double summ, summ2, cpval;
			  double v_b, sigma_einv, Bsum_sh, Csum_sh;
			  double p;
			  double Trel;
			  s = 0.0;

			  // p_Tv may return false, making it necessary to check for this
			  if (!p_Tv(ref T, ref v, out p))
			  {
			    s = double.NaN;
			    return false;
			  }

			  Trel = T / Tcr;
		  
			  v_b = v - mh_b;
			  Csum_sh = 0.0;
			  Bsum_sh = 0.0;
			  double v_b_i = 0.0;
			  double term = v_b;
			  
			  for (var j = 0; j < 4; j++)
			  {
			    v_b_i = (j - 1 + mh_offset) * term;
			    term = v_b * term;
			    // Entropy integrates dp/dT, so mh_B replaces mh_A, and the C part gains the
			    // derivative factor -K/Tcr*exp(-K*Trel).
			    Bsum_sh = Bsum_sh + mh_B[j] / v_b_i;
			    Csum_sh = Csum_sh + mh_C[j] / v_b_i;
			  }
			  double factor = mh_alpha * v;
			  if (mh_extended && factor < 40.0)
			  {
			    sigma_einv = exp(-factor);
			    Bsum_sh = Bsum_sh + mh_A[4] * ((1.0 / mh_alpha) * (sigma_einv - mh_cdot * (1.0 + (1.0 / mh_cdot) * sigma_einv)));
			    Csum_sh = Csum_sh + mh_C[4] * ((1.0 / mh_alpha) * (sigma_einv - mh_cdot * (1.0 + (1.0 / mh_cdot) * sigma_einv)));
			  }
		  
			  // Integrating from infinity to v negates the B sum. For the C sum, that sign and the
			  // derivative's sign cancel.
			  Bsum_sh = -Bsum_sh;
			  Csum_sh = mh_K * exp(-mh_K * Trel) / Tcr * Csum_sh;
			  
			  //! ----- ideal gas part -----
			  summ = mh_cp[0] * log(T);
			  cpval = T;

			  for (var j = 1; j < 5; j++)
			  {
			    summ = summ + mh_cp[j] * cpval / j;
			    cpval = cpval * T;
			  }

			  cpval = T;

			  // Divisors -1 to -4 turn the inverse-power terms into -cp_5/T ... -cp_8/(4*T^4).
			  for (var j = 5; j < 9; j++)
			  {
			    summ = summ + mh_cp[j] / ((5 - (j+1)) * cpval);
			    cpval = cpval * T;
			  }
		  
			  // T and v_b must be positive for log to stay finite.
			  summ2 = R * log(v_b / T);
			  s = Bsum_sh + Csum_sh + summ + summ2 + mh_sref;
			  return true;
		}
		
		
		/// <summary>
		/// Forwards 193.15, 72.5 and bnd_p_T_B_coeffs to evaluate_cheb_1d and returns its boolean
		/// as is. T_B_p inverts this pressure.
		/// </summary>
		public override bool bnd_p_T_B(double T, out double _out)
		{
			return evaluate_cheb_1d(193.14999999999998, 72.5, ref bnd_p_T_B_coeffs, ref T, out _out);
		}
		/// <summary>
		/// Read on every bnd_p_T_B call, so changing it moves all boundary pressures and the T_B_p
		/// results with them.
		/// </summary>
		List<double> bnd_p_T_B_coeffs = new List<double> { 1298903.2947938, 1867951.37972736, 714618.591994258, 138012.097825235, 10319.8272029747, 550.349195254038, 411.113621377851, 102.480695928116, 25.2189009976312, 9.63221266276378, 3.30215266904403, 1.3075943778488, 0.520724012580432, 0.149603423857797, 0.0203074583440292, 0.00661736725719437, 0.0263468719206492, 0.0422601706471794, 0.0504320663105091, 0.0465416846067954, 0.0384080543679759, 0.020298839560387, 0.00657970139364438, -0.0127921356996764, -0.0162656818595475, -0.0259023142064763 };

		public override bool bnd_p_T_D(double T, out double _out)
		{
			return evaluate_cheb_1d(193.14999999999998, 72.5, ref bnd_p_T_D_coeffs, ref T, out _out);
		}
		List<double> bnd_p_T_D_coeffs = new List<double> { 1263286.500692, 1823214.06927764, 706479.11507862, 142322.125817712, 13446.0508181145, 1632.43226255564, 756.766409867301, 236.083241976573, 82.5253914212903, 35.2352013485771, 14.9676289201363, 6.54325336241022, 2.74958429041506, 1.07832306844415, 0.507399594229719, 0.427742164564712, 0.485228671093232, 0.501130873947138, 0.449572645678145, 0.277263701274025, 0.0686408018589081, -0.185699114376236, -0.338509458098136, -0.463500170368254, -0.380902984057891, -0.318728182522759 };

		/// <summary>
		/// Temperature increment for the forward-difference slope in both saturation solvers.
		/// </summary>
		const double dT_step = 0.004285295636257226;
		const double dv_step = 2.7537463567096604e-08;

		/// <summary>
		/// Finds the T where bnd_p_T_B equals p_sat by damped Newton steps from about 267.20 K. It
		/// returns false and NaN if iter_max_default passes do not converge.
		/// </summary>
		public override bool T_B_p(ref double p_sat, out double T)
		{
			double T_guess = (Tmin + Tcr) / 2.0;

			int nstab = nstab_default;
			double stab = stab_default;
			
			double p_guess;
			double dpdT;
			double T_new;
			double stabfactor;
			int iteration = 0;
			
			while (iteration < iter_max_default)
			{
			  bnd_p_T_B(T_guess, out p_guess);
			  
			  T_new = T_guess + dT_step;
			  
			  double _out;
			  bnd_p_T_B(T_new, out _out);
			  
			  // If the two pressures coincide, dpdT is zero and the update divides by zero, giving
			  // infinity or NaN.
			  dpdT = (_out - p_guess) / dT_step;
			  // Steps are quartered for iteration <= 5 and full afterwards. For example, a
			  // residual of 2000 over a slope of 40000 moves T by 0.0125 on an early pass.
			  if (iteration > nstab)
			  {
			    stabfactor = 1.0;
			  }
			  else
			  {
			    stabfactor = stab;
			  }
			  
			  T_new = T_guess - stabfactor * (p_guess - p_sat) / dpdT;
			  
			  // Stops only when both T and the pressure at the previous T_guess agree within a
			  // relative 1e-9.
			  if ((rel_diff(ref T_guess, ref T_new) < rel_diff_limit) && (rel_diff(ref p_guess, ref p_sat) < rel_diff_limit))
			  {
			    T = T_new;
			    return true;
			  }

			  T_guess = T_new;
			  iteration = iteration + 1;
			}

			T = double.NaN;
			return false;
		}
		/// <summary>
		/// Same procedure as T_B_p, applied to bnd_p_T_D.
		/// </summary>
		public override bool T_D_p(ref double p_sat, out double T)
		{
			double T_guess = (Tmin + Tcr) / 2.0;

			int nstab = nstab_default;
			double stab = stab_default;
			
			double p_guess;
			double dpdT;
			double T_new;
			double stabfactor;
			int iteration = 0;
			
			while (iteration < iter_max_default)
			{
			  bnd_p_T_D(T_guess, out p_guess);
			  
			  T_new = T_guess + dT_step;
			  
			  double _out;
			  bnd_p_T_D(T_new, out _out);
			  
			  dpdT = (_out - p_guess) / dT_step;
			  if (iteration > nstab)
			  {
			    stabfactor = 1;
			  }
			  else
			  {
			    stabfactor = stab;
			  }
			  
			  T_new = T_guess - stabfactor * (p_guess - p_sat) / dpdT;
			  
			  if ((rel_diff(ref T_guess, ref T_new) < rel_diff_limit) && (rel_diff(ref p_guess, ref p_sat) < rel_diff_limit))
			  {
			    T = T_new;
			    return true;
			  }

			  T_guess = T_new;
			  iteration = iteration + 1;
			}

			T = double.NaN;
			return false;
		}
		
		/// <summary>
		/// Relative tolerance for both convergence checks.
		/// </summary>
		private const double rel_diff_limit = 1.0000000000000000e-09;
		private const double eps_limit = 5E-324;
		/// <summary>
		/// After this many passes without convergence, the solvers return false with NaN.
		/// </summary>
		private const int iter_max_default = 100;
		/// <summary>
		/// Damping with stab_default = 0.25 covers iterations 0 through this value, six passes.
		/// </summary>
		private const int nstab_default = 5; 
		private const double stab_default = 0.25; 
		private const int iter_max_default_liq = 1000; 
		private const int nstab_default_liq = 50; 
		private const double stab_default_liq = 0.25; 
		private const double delta_default = 1.22E-05;
		
		
	}
}

/* 
Thermophysical property tables describing the equation of state of R453A

The MH equation of state for R453A is valid in the range
183.15 K ≤ T ≤ 443.15 K.

*/

using System;
using System.Collections.Generic;


namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>
	/// The Fluid value passed to the attribute is the same string that the Fluid property returns,
	/// so the two must be changed together.
	/// </summary>
	[RefrigerantDescriber(Fluid="R453A")]
	public class R453A : Refrigerant, IRefrigerant, IDisposable
	{
		public override string Fluid
		{
			get
			{
				return "R453A";
			}
		}
	
		/// <summary>
		/// Critical constants. Tcr divides T into the reduced temperature Trel used in
		/// exp(-mh_K*Trel) in every property method, and R multiplies the ideal-gas terms R*T/v_b
		/// and R*log(v_b/T).
		/// </summary>
		public const double pcr = 4641930.112715799;
		public const double Tcr = 362.3128768965;
		public const double vcr = 0.002007249696650638;
		public const double R = 93.65460973106951;

		/// <summary>
		/// Limits reported through the getters. Tmin is also averaged with Tcr to give the start
		/// guess of both saturation solvers, here (183.15 + 362.31)/2 ≈ 272.73 K.
		/// </summary>
		public const double pmin = 8990.276662248642;
		public const double pmax = 2977175.749141265;
		public const double Tmin = 183.14999999999998;
		public const double Tmax = 443.15;
		public const double vmin = 0.0006612688762153996;
		public const double vmax = 4.614854967929515;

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
	/// Coefficients of the four pressure terms, indexed j = 0..3. The fifth entry of mh_A, mh_B and
	/// mh_C is read only inside the branches guarded by mh_extended. That flag is false, so those
	/// branches are skipped.
	/// </summary>
	private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0.000000000000000e+00 };
  	private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0.000000000000000e+00 };
  	private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.000000000000000e+00 };
  	private bool mh_extended = false;
  	/// <summary>
  	/// Heat-capacity coefficients, as the integrals in h_Tv and s_Tv show. Entries 0..4 multiply
  	/// T^0..T^4, and entries 5..8 multiply 1/T..1/T^4.
  	/// </summary>
  	private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0.000000000000000e+00 };
		/// <summary>
		/// With mh_offset = 2, the factor (j - 1 + mh_offset) in h_Tv and s_Tv equals j + 1, so it
		/// is 1, 2, 3 and 4 for j = 0..3.
		/// </summary>
		private const int mh_offset = 2;
		/// <summary>
		/// Subtracted from every specific volume as v_b = v - mh_b. A v equal to mh_b makes v_b
		/// zero, and the divisions that follow give infinite or NaN values.
		/// </summary>
		private const double mh_b = 0.0007836150174561825;
		private const double mh_K =  5.108610128493509;
		private const double mh_alpha = 0.0;
		private const double mh_cdot = 0.0;
		private const double mh_href = 0.0;
		/// <summary>
		/// Added to every entropy from s_Tv. mh_href plays the same role for h_Tv, but at zero it
		/// adds nothing.
		/// </summary>
		private const double mh_sref = -1306.7449553442102;
		
		
		//Constructor
		public R453A()
		{
		}
		
		/// <summary>
		/// Gets p as R*T/v_b plus, for j = 0..3, (A_j + B_j*T + C_j*exp(-K*T/Tcr)) / v_b^(j+2). T
		/// and v are passed by reference but are not changed, and the method returns true for every
		/// input.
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
			  // prod starts at v_b, and the inner loop multiplies it by v_b another j + 1 times.
			  // So prod = v_b^(j+2), which runs from v_b^2 for j = 0 to v_b^5 for j = 3.
			  prod = v_b;
			  
			  for (var i = 0; i <= j; i++)
			  {		  
			    prod = prod * v_b;
			  }
	       
			  p = p + (mh_A[j] + mh_B[j] * T + mh_C[j] * exp(-mh_K * Trel)) / prod;
			}

			double beta, tau_exp, f_ext;
			
			
			beta = mh_alpha * v;
			// The extra term is added only when mh_extended is true and beta = mh_alpha*v is below
			// 50. With the current flag it never runs.
			if (mh_extended && beta < 50.0)
			{
			  tau_exp = exp(beta);
			  f_ext = (tau_exp * (1.0 + mh_cdot * tau_exp));
			  p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * exp(-mh_K * Trel)) / f_ext;
			}
			
			return true;
		}
		
		/// <summary>
		/// Combines three parts: residual sums over the same coefficients as p_Tv, the ideal-gas
		/// integral of cp, and a flow term that needs p from p_Tv. If p_Tv reports false, h becomes
		/// NaN and false is returned.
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
			// term walks v_b, v_b^2, v_b^3, so v_b_i = (j+1)*v_b^(j+1). Each pressure term
			// A_j/v_b^(j+2) therefore enters as its integral in v from v to infinity, for example
			// A_1/(2*v_b^2) for j = 1. mh_B is absent because B_j*T minus T times its temperature
			// derivative is zero.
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
	
			// Applied once after the loop. exp(-K*Trel)*(1 + K*Trel) is f - T*df/dT for f =
			// exp(-K*T/Tcr), the temperature factor shared by every C term.
			Csum_sh = exp(-mh_K * Trel) * (1.0 + mh_K * Trel) * Csum_sh;
			
			//! ----- ideal gas part -----
			summ = 0.0;
			// Integrates cp over T. For j = 0..4 it adds cp_j*T^(j+1)/(j+1), for example
			// cp_1*T^2/2 at j = 1, and then adds cp_5*log(T) for the 1/T term.
			cpval = T;
			for (var j = 0; j < 5; j++)
			{
			  summ = summ + mh_cp[j] * cpval / (j + 1);
			  cpval = cpval * T;
			}
			summ = summ + mh_cp[5] * log(T);
			cpval = T;
			
			// The divisor (6 - (j+1)) is -1, -2 and -3 for j = 6, 7 and 8. These steps add
			// -cp_6/T, -cp_7/(2*T^2) and -cp_8/(3*T^3), the integrals of the 1/T^2..1/T^4 terms.
			for (var j = 6; j <= 8; j++)
			{
			  summ = summ + mh_cp[j] / ((6 - (j+1)) * cpval);
			  cpval = cpval * T;
			}
			
			// The cp integral already contains R*T of the ideal-gas enthalpy, so the flow work p*v
			// enters reduced by R*T.
			delta = p * v - R * T;
			h = Bsum_sh + Csum_sh + summ + delta + mh_href;
	
			return true;
		}
		
		/// <summary>
		/// Adds four parts: residual sums over the same powers of v_b as h_Tv, the integral of
		/// cp/T, R*log(v_b/T) and mh_sref. As in h_Tv, the only false/NaN path is a false result
		/// from p_Tv.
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
			    // These are integrals of dp/dT rather than p. A_j drops out of the derivative,
			    // B_j*T leaves B_j, and the C term gains -K/Tcr times exp(-K*Trel).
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
		  
			  // Integrating from infinity down to v makes the B sum negative. The C sum also
			  // carries the minus sign of its derivative, and the two signs cancel to
			  // +K*exp(-K*Trel)/Tcr.
			  Bsum_sh = -Bsum_sh;
			  Csum_sh = mh_K * exp(-mh_K * Trel) / Tcr * Csum_sh;
			  
			  //! ----- ideal gas part -----
			  summ = mh_cp[0] * log(T);
			  // Integrates cp/T over T. It starts with cp_0*log(T), then for j = 1..4 adds
			  // cp_j*T^j/j, for example cp_2*T^2/2.
			  cpval = T;

			  for (var j = 1; j < 5; j++)
			  {
			    summ = summ + mh_cp[j] * cpval / j;
			    cpval = cpval * T;
			  }

			  cpval = T;

			  // The divisor (5 - (j+1)) runs from -1 to -4 for j = 5..8. These steps give -cp_5/T,
			  // -cp_6/(2*T^2), -cp_7/(3*T^3) and -cp_8/(4*T^4).
			  for (var j = 5; j < 9; j++)
			  {
			    summ = summ + mh_cp[j] / ((5 - (j+1)) * cpval);
			    cpval = cpval * T;
			  }
		  
			  // v_b and T must both be positive, or log yields NaN or negative infinity and s
			  // follows it.
			  summ2 = R * log(v_b / T);
			  s = Bsum_sh + Csum_sh + summ + summ2 + mh_sref;
			  return true;
		}
		
		
		/// <summary>
		/// Passes the fixed numbers 198.15 and 72.5, with bnd_p_T_B_coeffs, to evaluate_cheb_1d and
		/// returns that call's boolean unchanged. T_B_p inverts this function.
		/// </summary>
		public override bool bnd_p_T_B(double T, out double _out)
		{
			return evaluate_cheb_1d(198.14999999999998, 72.5, ref bnd_p_T_B_coeffs, ref T, out _out);
		}
		/// <summary>
		/// An instance list read on every bnd_p_T_B call, so any change to it shifts all later
		/// boundary pressures and the temperatures T_B_p finds.
		/// </summary>
		List<double> bnd_p_T_B_coeffs = new List<double> { 1050057.13909493, 1500681.39997489, 564523.293352276, 104526.923771598, 6094.6606356182, -168.322895336375, 153.037598124242, 24.0789344160769, -2.85893030619786, -3.04598308346809, -2.91041009317321, -1.7439698095496, -0.792527033040775, -0.337375632184134, -0.161126104645532, -0.0798898047478638, -0.0349134747310751, -0.0151135031374646, -0.00789639427432266, -0.00386950830819124, -0.00129147307775625, -0.000525082309075803, -0.000407092346618633, -0.000264160287936323, -4.15884580233819e-05, -0.000230826862110724 };

		public override bool bnd_p_T_D(double T, out double _out)
		{
			return evaluate_cheb_1d(198.14999999999998, 72.5, ref bnd_p_T_D_coeffs, ref T, out _out);
		}
		List<double> bnd_p_T_D_coeffs = new List<double> { 930446.813573801, 1365307.36502587, 550284.372194084, 117306.855852517, 11642.9400180255, 1241.08748732269, 629.448084607725, 205.394367845378, 66.9610739538361, 27.1631909195905, 10.4644583785515, 3.98691832329291, 1.6196761592142, 0.712357699293199, 0.318381495475624, 0.135964029374325, 0.0594746673635786, 0.0290702832475208, 0.014544292953601, 0.00666017774093071, 0.00304152572191467, 0.00143833037040763, 0.000633041528678384, -7.27696607780383e-05, -0.000318564441440479, -0.000569451934602737 };

		/// <summary>
		/// Forward-difference step in T that T_B_p and T_D_p use for the slope dp/dT.
		/// </summary>
		const double dT_step = 0.0044202170981373;
		const double dv_step = 2.4488446299137782e-08;

		/// <summary>
		/// Solves bnd_p_T_B(T) = p_sat by damped Newton iteration from (Tmin + Tcr)/2 ≈ 272.73 K.
		/// On convergence it returns true with T. After iter_max_default passes without convergence
		/// it returns false with T = NaN.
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
			  
			  // Slope is (p(T + dT_step) - p(T)) / dT_step. If both pressures are equal, dpdT is
			  // zero and the next T is infinite or NaN.
			  dpdT = (_out - p_guess) / dT_step;
			  // Iterations 0..5 (iteration <= nstab) take a quarter step, and later ones take a
			  // full step. For example, p_guess - p_sat = 1000 and dpdT = 20000 move T by
			  // 0.25*0.05 = 0.0125 on an early pass.
			  if (iteration > nstab)
			  {
			    stabfactor = 1.0;
			  }
			  else
			  {
			    stabfactor = stab;
			  }
			  
			  T_new = T_guess - stabfactor * (p_guess - p_sat) / dpdT;
			  
			  // Both tests must pass. T must stop moving, and the pressure at T_guess, evaluated
			  // before this update, must match p_sat, each within a relative 1e-9.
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
		/// Uses the same damped Newton scheme, start, step and limits as T_B_p, but inverts
		/// bnd_p_T_D instead.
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
		/// Relative tolerance used by both convergence tests in T_B_p and T_D_p.
		/// </summary>
		private const double rel_diff_limit = 1.0000000000000000e-09;
		private const double eps_limit = 5E-324;
		/// <summary>
		/// Pass limit for the two solvers before they return false with NaN.
		/// </summary>
		private const int iter_max_default = 100;
		/// <summary>
		/// The solvers damp every iteration up to and including this index, six passes in all, by
		/// stab_default = 0.25.
		/// </summary>
		private const int nstab_default = 5; 
		private const double stab_default = 0.25; 
		private const int iter_max_default_liq = 1000; 
		private const int nstab_default_liq = 50; 
		private const double stab_default_liq = 0.25; 
		private const double delta_default = 1.22E-05;
	}
}

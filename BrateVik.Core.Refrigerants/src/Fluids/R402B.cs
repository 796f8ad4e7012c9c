using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>
	/// R402B Class.
	/// </summary>
	[RefrigerantDescriber(Fluid = "R402B")]
	public class R402B : Refrigerant, IRefrigerant
	{
		public override string Fluid
		{
			get
			{
				return "R402B";
			}
		}
		
		/// <summary>
		/// Indicates the critical pressure for R402B in Pascal.
		/// </summary>
		public const double pcr = 4468673.235505793;
		public override double get_const_pcr
		{
			get
			{
				return pcr;
			}
		}

		/// <summary>
		/// Indicates the critical temperature for R402B in Kelvin.
		/// </summary>
		public const double Tcr = 355.53109685759034;
		public override double get_const_Tcr
		{
			get
			{
				return Tcr;
			}
		}

		/// <summary>
		/// Indicates the critical specific volume for R402B in m³/kg.
		/// </summary>
		public const double vcr = 0.0018549144551136421;
		public override double get_const_vcr
		{
			get
			{
				return vcr;
			}
		}

		/// <summary>
		/// Indicates the specific gas constant for R402B in J/kgK.
		/// </summary>
		public const double R = 87.78943022987066;
		public override double get_const_R
		{
			get
			{
				return R;
			}
		}

		/// <summary>
		/// Indicates the minimum pressure for R402B in Pascal.
		/// </summary>
		public const double pmin = 25321.561210486056;
		public override double get_const_pmin
		{
			get
			{
				return pmin;
			}
		}

		/// <summary>
		/// Indicates the maximum pressure for R402B in Pascal.
		/// </summary>
		public const double pmax = 3455806.7395931673;
		public override double get_const_pmax
		{
			get
			{
				return pmax;
			}
		}

		/// <summary>
		/// Indicates the minimum temperature for R402B in Kelvin.
		/// </summary>
		public const double Tmin = 203.14999999999998;
		public override double get_const_Tmin
		{
			get
			{
				return Tmin;
			}
		}

		/// <summary>
		/// Indicates the maximum temperature for R402B in Kelvin.
		/// </summary>
		public const double Tmax = 513.15;
		public override double get_const_Tmax
		{
			get
			{
				return Tmax;
			}
		}

		/// <summary>
		/// Indicates the minimum specific volume for R402B in m³/kg.
		/// </summary>
		public const double vmin = 0.0006733558790923585;

		/// <summary>
		/// Indicates the maximum specific volume for R402B in m³/kg.
		/// </summary>
		public const double vmax = 1.778186325381799;
		public override double get_const_vmax
		{
			get
			{
				return vmax;
			}
		}

		/// Constants for numerical differentiation.
		private const double rel_diff_limit = 1e-9;
		private const double eps_limit = 5e-324;
		private const int iter_max_default = 100;
		private const int nstab_default = 5;
		private const double stab_default = 0.25;

		/// Additional constants for liquid state.
		private const int iter_max_default_liq = 1000;
		private const int nstab_default_liq = 50;
		private const double stab_default_liq = 0.25;
		private const double delta_default = 1.22e-05;
		
		private List<double> mh_A = new List<double>() 
			{ -133.520640267309, 
			  0.383055242306873, 
			  -0.00156249994679794, 
			  5.50411766003612E-06, 
			  0 };
		
		private List<double> mh_B = new List<double>() 
			{ 0.111606057223498, 
			  -0.000488291268872771, 
			  2.96243538065019E-06, 
			  -1.18851699362356E-08, 
			  0 };
		
		private List<double> mh_C = new List<double>() 
			{ -2144.6374772337, 
			  2.52515909031852, 
			  0.0302152220603037, 
			  -0.000147759150488116, 
			  0 };
		
		private bool mh_extended = false;
		private const int mh_offset = 2;
		private const double mh_b = 0.0007836150174561825;
		private const double mh_K = 5.108610128493509;
		private const double mh_alpha = 0;
		private const double mh_cdot = 0;
		private const double mh_href = 0;
		private const double mh_sref = -1306.7449553442102;
		
		private List<double> mh_cp = new List<double>() 
			{ 614.718740701857, 
			  1.02371246778146, 
			  -0.00148810756794919, 
			  6.34714671409685E-06, 
			  -5.96575029017505E-09, 
			  25142.8180630971, 
			  -20299285.7740616, 
			  1833358355.72903, 
			  0 };

		private const double dT_step = 0.0043374793816626026;
		private const double dv_step = 2.2629956352386433E-08;
		
		private List<double> bnd_p_T_B_coeffs =
			new List<double> { 1186925.84080869,
				1640620.77849912,
				575050.0839135270,
				97602.0858433192,
				6194.54813841476,
				594.744739886411,
				341.247594097864,
				84.6513032903665,
				25.4490514421541,
				8.35624317500892,
				2.18179034033490,
				0.825255890256990,
				0.363681480671146,
				0.0518271929008707,
				-0.0516575178890686,
				-0.0502104569414163,
				-0.0504296570238273,
				-0.0541508706026500,
				-0.0497314703481463,
				-0.0345572047381911,
				-0.0201981649267510,
				0.000567784535772025,
				0.0133391509415807,
				0.0296338041041192,
				0.0272778779563434,
				0.0316832792891194 };

		private List<double> bnd_p_T_D_coeffs =
			new List<double>() { 1156132.67646487,
				1612969.98525353,
				576676.974524338,
				101169.130739478,
				7185.96884044626,
				924.504974080563,
				501.787898957972,
				150.430541475269,
				54.9534413995930,
				23.3168285964362,
				9.28918697092215,
				4.05281994688994,
				1.98319885465493,
				0.925801435632792,
				0.391164206207510,
				0.178142982090887,
				0.0944202972891880,
				0.0477392536699557,
				0.0223110092425827,
				0.0117260270691836,
				0.00670694934487803,
				0.00350677966816872,
				0.00163793736885610,
				0.000768594458133888,
				0.000261633033875295,
				0.000228631680484968 };

		/// <summary>
		/// Initializes a new instance of BrateVik.Core.Refrigerants.Fluids.R402B.
		/// </summary>
		public R402B() : base()
		{
		}

		/// <summary>
		/// Pressure as a function of temperature and specific volume.
		/// </summary>
		public override bool p_Tv (ref double T, ref double v, out double p)
		{
			double z1, z2;

			// Temperature damping factor exp(-K*T/Tcr), shared by all C coefficients in the loop.
			z1 = exp(-mh_K*T/Tcr);
			// Every volume term divides by a power of v - mh_b; v equal to mh_b makes p infinite.
			z2 = v - mh_b;
			// No failure path exists, so this always returns true even when p is infinite or NaN.
			p = R*T/z2;

			double z3 = z2;
			// z3 runs from z2^2 to z2^5, so coefficient i divides by (v - mh_b)^(i+2).
			for(int i=0; i < 4; i++)
			{
				z3 *= z2;
				p += (mh_A[i]+mh_B[i]*T+mh_C[i]*z1)/z3;
			}

			double z4, z5;
			z4  = mh_alpha*v;
			// mh_extended is false, so this branch never runs for R402B; the bound on z4 keeps exp
			// finite if it is enabled.
			if (mh_extended  && (z4 < 50))
			{
				z5 = exp(z4);
				p += (mh_A[4]+mh_B[4]*T+mh_C[4]*z1)/(z5*(1 + mh_cdot*z5));
			}
			return true;
		}

		/// <summary>
		/// Enthalpy as a function of temperature and specific volume.
		/// </summary>
		public override bool h_Tv (ref double T, ref double v, out double h)
		{
			// Numerical calculations
			double p;

			// Calculate pressure
			if (!p_Tv(ref T, ref v, out p))
			{
				h = double.NaN;
				return false;
			}

			// These sums integrate the p_Tv volume terms and must keep the same mh_b and
			// coefficient order.
			double z2 = v - mh_b;
			double z1 = 0;
			double z6 = 0;
			double z5 = z2;

			double z4 = 0;
			for (int i=0; i < 4; i++) 
			{
				// With mh_offset 2 the divisor is (i+1)*(v - mh_b)^(i+1), for example 2*(v -
				// mh_b)^2 at i = 1.
				z4 = (i -1 + mh_offset) * z5;
				z5 = z2*z5;
				z1 = z1 + mh_A[i]/z4;
				z6 = z6 + mh_C[i]/z4;
			}

			// Extended EOS terms
			double z7 = mh_alpha*v;
			if (mh_extended && (z7 < 40))
			{
				double z8 = exp(-z7);
				double z3 = 1/mh_alpha*(z8 - mh_cdot*(1 + 1/mh_alpha*z8));
				z1 = z1 + mh_A[4]*z3;
				z6 = z6 + mh_C[4]*z3;
			}
			// The factor exp(-K*T/Tcr)*(1 + K*T/Tcr) is common to all C terms, so it is applied
			// once after summing.
			z6 = exp(-mh_K*T/Tcr)*(1+mh_K*T/Tcr)*z6;

			// Ideal Gas
			double z11;
			double z12 = T;
			z11 = 0;
			// Adds cp[i]*T^(i+1)/(i+1), the integral of the cp polynomial in T.
			for (int i=0; i < 5; i++) 
			{
				z11 = z11 + mh_cp[i]*z12/(1+i);
				z12 = z12*T;
			}
			// The cp[5] term integrates to ln(T), so T must be positive.
			z11 += mh_cp[5]*log(T);
			z12 = T;
			for (int i=6; i < 9; i++) 
			{
				// For i = 6 the divisor is -T, for i = 7 it is -2*T^2.
				z11 = z11 + mh_cp[i]/((5-i)*z12);
				z12 = z12*T;
			}

			// Homogeneous EOS
			double z13;
			// Enthalpy adds p*v - R*T to the summed terms, so h relies on p from p_Tv.
			z13 = p*v - R*T;
			h = z1+z6+z11+z13+mh_href;
			return true;
		}

		/// <summary>
		/// Entropy as a function of temperature and specific volume.
		/// </summary>
		public override bool s_Tv (ref double T, ref double v, out double s)
		{
			// Numerical calculations
			double p;
			// Calculate pressure
			if (!p_Tv(ref T, ref v, out p))
			{
				s = double.NaN;
				return false;
			}

			double z2 = v - mh_b;
			double z1 = 0; 
			double z6 = 0;
			double z5 = z2;

			double z4 = 0;
			for (int i=0; i < 4; i++)
			{
				z4 = (i - 1 + mh_offset) * z5;
				z5 = z2*z5;
				z1 += mh_B[i]/z4;
				z6 += mh_C[i]/z4;
			}

			// Extended EOS terms
			double z7 = mh_alpha*v;
			if (mh_extended && (z7 < 40))
			{
				double z8 = exp(-z7);
				double z3 = 1/mh_alpha*(z8 - mh_cdot*(1 + 1/mh_alpha*z8));
				z1 = z1 + mh_A[4]*z3;
				z6 = z6 + mh_C[4]*z3;
			}
			// B terms enter entropy with a negative sign.
			z1 = -z1;
			// Temperature derivative of the damping factor, applied to the summed C terms.
			z6 = mh_K*exp(-mh_K*T/Tcr)/Tcr*z6;

			// Ideal Gas
			double z11;
			double z12 = T;
			// cp[0]*ln(T) plus cp[i]*T^i/i for i = 1 to 4 integrates cp/T.
			z11 = mh_cp[0]*log(T);
			for (int i=1; i < 5; i++)
			{
				z11 += mh_cp[i]*z12/i;
				z12 *= T;
			}
			z12 = T;
			for (int i=5; i < 9; i++)
			{
				// 4 - i is -1 at i = 5 and -2 at i = 6, so the divisors are -T and -2*T^2 and
				// never zero.
				z11 = z11 + mh_cp[i]/((4-i)*z12);
				z12 = z12*T;
			}

			// Homogeneous EOS
			double z13 = R * log(z2/T);
			s = z1+z6+z11+z13+mh_sref;
			return true;
		}
		
		/// <summary>
		/// Break pressure as a function of temperature.
		/// </summary>
		/// <param name="T">Temperature in K.</param>
		/// <param name="_out">Break pressure in Pa.</param>
		public override bool bnd_p_T_B (double T, out double _out)
		{
			bool success;
			// Only the fit's success flag is returned; the pressure goes out through _out.
			success = evaluate_cheb_1d(Tmin, 70.0, ref bnd_p_T_B_coeffs, ref T, out _out);
			return success;
		}
		
		/// <summary>
		/// Dew pressure as a function of temperature.
		/// </summary>
		/// <param name="T">Temperature in K.</param>
		/// <param name="_out">Dew pressure in Pa.</param>
		public override bool bnd_p_T_D (double T, out double _out)
		{
			bool success;
			success = evaluate_cheb_1d(Tmin, 70.0, ref bnd_p_T_D_coeffs, ref T, out _out);
			return success;
		}

		/// <summary>
		/// Break temperature as a function of pressure.
		/// </summary>
		/// <param name="p_sat">Break pressure in Pa.</param>
		/// <param name="T">Temperature in K.</param>
		public override bool T_B_p (ref double p_sat, out double T)
		{
			// Numerical calculations
			double T_guess = 0.5 * (Tmin + Tcr);
			double T_new, p, dpdT, pplus;

			double relstep;
			int iter = 0;
			while (iter < iter_max_default)
			{
				T_new = T_guess + dT_step;
				
				// Derivative
				bnd_p_T_B(T_guess, out p);
				bnd_p_T_B(T_new, out pplus);
				// Forward difference over dT_step; a zero slope would make the next Newton step
				// infinite.
				dpdT = (pplus-p)/dT_step;
				
				// Iterations 0 to 5 take a quarter step to damp early overshoot; later ones take
				// the full Newton step.
				if (iter > nstab_default)
				{
					relstep = 1.0;
				}
				else
				{
					relstep = stab_default;
				}
				
				T_new = T_guess - relstep*(p-p_sat)/dpdT;
				// Converged only when both the T step and the pressure residual are below 1e-9
				// relative.
				if (rel_diff(ref T_guess, ref T_new) < rel_diff_limit &&
				    rel_diff(ref p, ref p_sat) < rel_diff_limit)
				{
					T = T_new;
					return true;
				}
				T_guess = T_new;
				iter += 1;
			}
			// After 100 passes without convergence T is NaN and the method returns false.
			T = double.NaN;
			return false;
		}
		
		/// <summary>
		/// Dew temperature as a function of pressure.
		/// </summary>
		/// <param name="p_sat">Dew pressure in Pa.</param>
		/// <param name="T">Temperature in K.</param>
		public override bool T_D_p (ref double p_sat, out double T)
		{
			// Numerical calculations
			double T_guess = 0.5 * (Tmin + Tcr);
			double T_new, p, dpdT, pplus;

			double relstep;
			int iter = 0;
			while (iter < iter_max_default)
			{
				T_new = T_guess + dT_step;
				
				// Derivative
				bnd_p_T_D(T_guess, out p);
				bnd_p_T_D(T_new, out pplus);
				dpdT = (pplus-p)/dT_step;
				
				// Quarter steps for the first six passes, then full steps.
				if (iter > nstab_default)
				{
					relstep = 1.0;
				}
				else
				{
					relstep = stab_default;
				}
				
				T_new = T_guess - relstep*(p-p_sat)/dpdT;
				// Requires a settled T and a matching dew pressure, both within 1e-9 relative.
				if (rel_diff(ref T_guess, ref T_new) < rel_diff_limit &&
				    rel_diff(ref p, ref p_sat) < rel_diff_limit)
				{
					T = T_new;
					return true;
				}
				T_guess = T_new;
				iter += 1;
			}
			T = double.NaN;
			return false;
		}
	}
}

using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>
	///R402A Class.
	/// </summary>
	[RefrigerantDescriber(Fluid = "R402A")]
	public class R402A : Refrigerant, IRefrigerant
	{
		public override string Fluid
		{
			get
			{
				return "R402A";
			}
		}
		
		/// <summary>
		/// Indicates the critical pressure for R402A in Pascal.
		/// </summary>
		public const double pcr = 4153638.6420754427;
		public override double get_const_pcr
		{
			get
			{
				return pcr;
			}
		}

		/// <summary>
		/// Indicates the critical temperature for R402A in Kelvin.
		/// </summary>
		public const double Tcr = 348.2226419092701;
		public override double get_const_Tcr
		{
			get
			{
				return Tcr;
			}
		}

		/// <summary>
		/// Indicates the critical specific volume for R402A in m³/kg.
		/// </summary>
		public const double vcr = 0.0018232957668010371;
		public override double get_const_vcr
		{
			get
			{
				return vcr;
			}
		}

		/// <summary>
		/// Indicates the specific gas constant for R402A in J/kgK.
		/// </summary>
		public const double R = 81.8754597385556;
		public override double get_const_R
		{
			get
			{
				return R;
			}
		}

		/// <summary>
		/// Indicates the minimum pressure for R402A in Pascal.
		/// </summary>
		public const double pmin = 28516.32391431898;
		public override double get_const_pmin
		{
			get
			{
				return pmin;
			}
		}

		/// <summary>
		/// Indicates the maximum pressure for R402A in Pascal.
		/// </summary>
		public const double pmax = 3010411.944642257;
		public override double get_const_pmax
		{
			get
			{
				return pmax;
			}
		}

		/// <summary>
		/// Indicates the minimum temperature for R402A in Kelvin.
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
		/// Indicates the maximum temperature for R402A in Kelvin.
		/// </summary>
		public const double Tmax = 503.15;
		public override double get_const_Tmax
		{
			get
			{
				return Tmax;
			}
		}

		/// <summary>
		/// Indicates the minimum specific volume for R402A in m³/kg.
		/// </summary>
		public const double vmin = 0.0006650483628418296;

		/// <summary>
		/// Indicates the maximum specific volume for R402A in m³/kg.
		/// </summary>
		public const double vmax = 1.4437550441990268;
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
			  5.50411766003612e-06, 
			  0 };
		
		private List<double> mh_B = new List<double>() 
			{ 0.111606057223498, 
			  -0.000488291268872771, 
			  2.96243538065019e-06, 
			  -1.18851699362356e-08, 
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
			  6.34714671409685e-06, 
			  -5.96575029017505e-09, 
			  25142.8180630971, 
			  -20299285.7740616, 
			  1833358355.72903, 
			  0 };

		private const double dT_step = 0.004248316231293095;
		private const double dv_step = 2.2244208354972652e-08;
		
		private List<double> bnd_p_T_B_coeffs =
		    new List<double>() { 1050194.01685292, 
		        1428712.07236172, 
		        486587.546203983, 
		        79948.4271046326, 
		        4897.77692513687, 
		        415.769404323749, 
		        235.180226044977, 
		        60.0544907192068, 
		        19.7729591074023, 
		        6.52835849436727, 
		        1.60499681429569, 
		        0.645416962547772, 
		        0.346721570511005, 
		        0.0974977559095791, 
		        0.00643169377052682, 
		        0.00651068017456638, 
		        0.00624425976189470, 
		        -0.00121509467904218, 
		        -0.00393841761806802, 
		        -0.00234230124307979, 
		        -7.37288969582303e-06, 
		        0.00216761085219211, 
		        0.00248424968188120, 
		        0.00217383462559413, 
		        0.000989262565707921, 
		        0.00141382314341822 };

		private List<double> bnd_p_T_D_coeffs =
			new List<double>() { 1025827.69900056,
				1408061.10950961,
				487866.295864727,
				82209.4663204572,
				5425.40308596998,
				576.631290697413,
				308.647087387289,
				86.3869242532041,
				31.1144677252502,
				12.2226383701973,
				4.01115326899725,
				1.57567967662272,
				0.815156577516329,
				0.357079435420387,
				0.115511152535536,
				0.0460568961584339,
				0.0276898569354955,
				0.0123968703552449,
				0.00390271427265312,
				0.00218282942863405,
				0.00174745803550152,
				0.000948542462896303,
				0.000242234830030714,
				-0.000145549444097354,
				-0.000238472294555419,
				-7.60296612135229e-05 };

		/// <summary>
		/// Initializes a new instance of BrateVik.Core.Refrigerants.Fluids.R402A.
		/// </summary>
		public R402A() : base()
		{
		}

		/// <summary>
		/// Pressure as a function of temperature and specific volume.
		/// </summary>
		public override bool p_Tv (ref double T, ref double v, out double p)
		{
			double z1, z2;

			// Temperature damping term shared by every C coefficient; it is computed once so each
			// term in the loop reuses it.
			z1 = exp(-mh_K*T/Tcr);
			// Distance from the covolume mh_b; every volume term below divides by a power of this,
			// so v equal to mh_b gives an infinite pressure.
			z2 = v - mh_b;
			// Ideal-gas-like leading term; this method has no failure path and always returns
			// true, so a bad v shows up only as an infinite or NaN p.
			p = R*T/z2;

			double z3 = z2;
			// z3 runs from z2^2 up to z2^5, so coefficient i is divided by (v - mh_b)^(i+2).
			for(int i=0; i < 4; i++)
			{
				z3 *= z2;
				p += (mh_A[i]+mh_B[i]*T+mh_C[i]*z1)/z3;
			}

			double z4, z5;
			z4  = mh_alpha*v;
			// mh_extended is false here, so the fifth coefficients (all zero) are never used; the
			// bound on z4 keeps exp from overflowing if the term is switched on.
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

			// Terms below are the volume integrals of the pressure terms, so they must use the
			// same mh_b and coefficient order as p_Tv.
			double z2 = v - mh_b;
			double z1 = 0;
			double z6 = 0;
			double z5 = z2;

			double z4 = 0;
			for (int i=0; i < 4; i++)
			{
				// With mh_offset 2 the divisor is (i+1)*(v - mh_b)^(i+1); for i = 0 it is 1*(v -
				// mh_b), for i = 1 it is 2*(v - mh_b)^2.
				z4 = (i -1 + mh_offset) * z5;
				z5 = z2*z5;
				z1 += mh_A[i]/z4;
				z6 += mh_C[i]/z4;
			}

			// Extended EOS terms
			double z7 = mh_alpha*v;
			if (mh_extended && (z7 < 40))
			{
				double z8 = exp(-z7);
				double z3 = 1/mh_alpha*(z8 - mh_cdot*(1 + 1/mh_alpha*z8));
				z1 += mh_A[4]*z3;
				z6 += mh_C[4]*z3;
			}
			// Applies the temperature factor exp(-K*T/Tcr)*(1 + K*T/Tcr) after the sum, because it
			// is the same for every C term.
			z6 = exp(-mh_K*T/Tcr)*(1+mh_K*T/Tcr)*z6;

			// Ideal Gas
			double z11 = 0;
			double z12 = T;
			// Integrates the cp polynomial: cp[i]*T^(i+1)/(i+1), so cp[1] adds cp[1]*T^2/2.
			for (int i=0; i < 5; i++)
			{
				z11 += mh_cp[i]*z12/(1+i);
				z12 *= T;
			}
			// The cp[5] term integrates to a logarithm, so T must be positive.
			z11 += mh_cp[5]*log(T);
			z12 = T;
			for (int i=6; i < 9; i++)
			{
				// For i = 6 the divisor is -T, for i = 7 it is -2*T^2; i never reaches 5, so the
				// divisor is never zero.
				z11 += mh_cp[i]/((5-i)*z12);
				z12 *= T;
			}

			// Homogeneous EOS
			double z13;
			// Converts the internal-energy sum to enthalpy through p*v - R*T, so h depends on the
			// pressure from p_Tv.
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
				z4 = (i -1 + mh_offset) * z5;
				z5 = z2*z5;
				z1 = z1 + mh_B[i]/z4;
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
			// The B terms enter entropy with a negative sign, unlike the A terms in enthalpy.
			z1 = -z1;
			// Temperature derivative of exp(-K*T/Tcr), applied once to the summed C terms.
			z6 = mh_K*exp(-mh_K*T/Tcr)/Tcr*z6;

			// Ideal Gas
			double z11;
			double z12 = T;
			// cp[0] contributes cp[0]*ln(T) and the loop adds cp[i]*T^i/i for i = 1 to 4, the
			// integral of cp/T.
			z11 = mh_cp[0]*log(T);
			for (int i=1; i < 5; i++)
			{
				z11 = z11 + mh_cp[i]*z12/i;
				z12 = z12*T;
			}
			z12 = T;
			for (int i=5; i < 9; i++)
			{
				// For i = 5 the divisor is -T and for i = 6 it is -2*T^2; 4 - i is never zero for
				// i = 5 to 8.
				z11 = z11 + mh_cp[i]/((4-i)*z12);
				z12 = z12*T;
			}

			// Homogeneous EOS
			double z13 = R * log(z2/T);
			s = z1 + z6 + z11 + z13 + mh_sref;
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
			// The success flag of the fit is the only status passed back; the pressure itself
			// comes through _out.
			success = evaluate_cheb_1d(Tmin, 65.0, ref bnd_p_T_B_coeffs, ref T, out _out);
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
			success = evaluate_cheb_1d(Tmin, 65.0, ref bnd_p_T_D_coeffs, ref T, out _out);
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
				// Forward difference over dT_step; a flat fit here would make dpdT zero and the
				// next step infinite.
				dpdT = (pplus-p)/dT_step;
				
				// The first six passes (iter 0 to 5) move only a quarter of the Newton step so an
				// early overshoot does not leave the fitted range; later passes take the full
				// step.
				if (iter > nstab_default)
				{
					relstep = 1.0;
				}
				else
				{
					relstep = stab_default;
				}
				
				T_new = T_guess - relstep*(p-p_sat)/dpdT;
				// Both the temperature step and the pressure residual must fall below 1e-9
				// relative, so a small step alone is not taken as convergence.
				if (rel_diff(ref T_guess, ref T_new) < rel_diff_limit &&
				    rel_diff(ref p, ref p_sat) < rel_diff_limit)
				{
					T = T_new;
					return true;
				}
				T_guess = T_new;
				iter += 1;
			}
			// After 100 passes without convergence T is NaN and false is returned; callers must
			// check the flag.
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
				
				// Quarter steps for iter 0 to 5, full Newton steps afterwards.
				if (iter > nstab_default)
				{
					relstep = 1.0;
				}
				else
				{
					relstep = stab_default;
				}
				
				T_new = T_guess - relstep*(p-p_sat)/dpdT;
				// Convergence needs both a settled T and a matching dew pressure within 1e-9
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
			T = double.NaN;
			return false;
		}
	}
}

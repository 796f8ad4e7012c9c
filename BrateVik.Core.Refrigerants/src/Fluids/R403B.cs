using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>
	/// R403B Class.
	/// </summary>
	[RefrigerantDescriber(Fluid = "R403B")]
	public class R403B : Refrigerant, IRefrigerant
	{
		public override string Fluid
		{
			get
			{
				return "R403B";
			}
		}
		
		/// <summary>
		/// Indicates the critical pressure for R403B in Pascal.
		/// </summary>
		public const double pcr = 3998419.217199543;
		public override double get_const_pcr
		{
			get
			{
				return pcr;
			}
		}

		/// <summary>
		/// Indicates the critical temperature for R403B in Kelvin.
		/// </summary>
		public const double Tcr = 349.42195693459155;
		public override double get_const_Tcr
		{
			get
			{
				return Tcr;
			}
		}

		/// <summary>
		/// Indicates the critical specific volume for R403B in m³/kg.
		/// </summary>
		public const double vcr = 0.0018522105601072;
		public override double get_const_vcr
		{
			get
			{
				return vcr;
			}
		}

		/// <summary>
		/// Indicates the specific gas constant for R403B in J/kgK.
		/// </summary>
		public const double R = 80.52170738433757;
		public override double get_const_R
		{
			get
			{
				return R;
			}
		}

		/// <summary>
		/// Indicates the minimum pressure for R403B in Pascal.
		/// </summary>
		public const double pmin = 6808.070408757768;
		public override double get_const_pmin
		{
			get
			{
				return pmin;
			}
		}

		/// <summary>
		/// Indicates the maximum pressure for R403B in Pascal.
		/// </summary>
		public const double pmax = 3166706.5045785964;
		public override double get_const_pmax
		{
			get
			{
				return pmax;
			}
		}

		/// <summary>
		/// Indicates the minimum temperature for R403B in Kelvin.
		/// </summary>
		public const double Tmin = 183.14999999999998;
		public override double get_const_Tmin
		{
			get
			{
				return Tmin;
			}
		}

		/// <summary>
		/// Indicates the maximum temperature for R403B in Kelvin.
		/// </summary>
		public const double Tmax = 493.15;
		public override double get_const_Tmax
		{
			get
			{
				return Tmax;
			}
		}

		/// <summary>
		/// Indicates the minimum specific volume for R403B in m³/kg.
		/// </summary>
		public const double vmin = 0.0006622280926597438;

		/// <summary>
		/// Indicates the maximum specific volume for R403B in m³/kg.
		/// </summary>
		public const double vmax = 5.831725321047211;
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

		private const double dT_step = 0.004262947874602017;
		private const double dv_step = 2.259696883330784E-08;
		
		private List<double> bnd_p_T_B_coeffs =
			new List<double>() { 1003398.09985293,
				1470226.80597586,
				584360.083786984,
				117837.995737877,
				9254.42120859943,
				812.179608729249,
				603.734363333620,
				171.528170609584,
				46.8646718016857,
				18.1854708680585,
				6.65863232301789,
				2.46858033701984,
				0.832576606241036,
				0.255327878415935,
				0.115164770484602,
				0.0325219924419118,
				-0.0412609434562623,
				0.00338090432049908,
				0.0960134527882296,
				0.0946104657636274,
				0.0364408624442106,
				0.0298096223606751,
				0.0618821295526483,
				0.0239372623090092,
				-0.0277226537978413,
				-0.0444350043639745 };

		private List<double> bnd_p_T_D_coeffs =
			new List<double>() { 989939.630966974,
				1459845.17677240,
				587014.472683653,
				118978.911072066,
				9019.82436269252,
				885.902702145889,
				702.975637396737,
				203.453050722703,
				65.3477943902721,
				28.9475579126261,
				11.8189569405170,
				5.31222110932849,
				2.48630861171454,
				1.15637710629874,
				0.554761009532027,
				0.267814385347228,
				0.127922434496833,
				0.0620845999043506,
				0.0319913593149217,
				0.0181016814413164,
				0.0109274448686784,
				0.00652771404983335,
				0.00350575297637116,
				0.00161983252421904,
				0.000592952337726286,
				0.000218446702094873 };

		/// <summary>
		/// Initializes a new instance of BrateVik.Core.Refrigerants.Fluids.R403B.
		/// </summary>
		public R403B() : base()
		{
		}

		/// <summary>
		/// Pressure as a function of temperature and specific volume.
		/// </summary>
		public override bool p_Tv (ref double T, ref double v, out double p)
		{
			double z1, z2;

			// Temperature damping factor exp(-K*T/Tcr), used by every C coefficient.
			z1 = exp(-mh_K*T/Tcr);
			// Each volume term divides by a power of v - mh_b, so v equal to mh_b gives an
			// infinite p.
			z2 = v - mh_b;
			// The method always returns true; an infinite or NaN p is not reported through the
			// flag.
			p = R*T/z2;

			double z3 = z2;
			// z3 grows from z2^2 to z2^5, so coefficient i divides by (v - mh_b)^(i+2).
			for(int i=0; i < 4; i++)
			{
				z3 *= z2;
				p += (mh_A[i]+mh_B[i]*T+mh_C[i]*z1)/z3;
			}

			double z4, z5;
			z4  = mh_alpha*v;
			// mh_extended is false, so the zero fifth coefficients are never applied; the bound on
			// z4 keeps exp from overflowing.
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

			// Volume integrals of the p_Tv terms; mh_b and coefficient order must match p_Tv.
			double z2 = v - mh_b;
			double z1 = 0;
			double z6 = 0;
			double z5 = z2;

			double z4 = 0;
			for (int i=0; i < 4; i++) 
			{
				// With mh_offset 2 the divisor is (i+1)*(v - mh_b)^(i+1), which is 1*(v - mh_b) at
				// i = 0.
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
			// The temperature factor exp(-K*T/Tcr)*(1 + K*T/Tcr) is common to all C terms and
			// applied after the sum.
			z6 = exp(-mh_K*T/Tcr)*(1+mh_K*T/Tcr)*z6;

			// Ideal Gas
			double z11 = 0;
			double z12 = T;
			// Adds cp[i]*T^(i+1)/(i+1); for example cp[2] contributes cp[2]*T^3/3.
			for (int i=0; i < 5; i++) 
			{
				z11 += mh_cp[i]*z12/(1+i);
				z12 *= T;
			}
			// The cp[5] term integrates to ln(T), so T must be positive.
			z11 += mh_cp[5]*log(T);
			z12 = T;
			for (int i=6; i < 9; i++) 
			{
				// Divisors are -T at i = 6 and -2*T^2 at i = 7.
				z11 += mh_cp[i]/((5-i)*z12);
				z12 *= T;
			}

			// Homogeneous EOS
			double z13;
			// p*v - R*T turns the summed terms into enthalpy and ties h to p_Tv.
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
				z1 += mh_A[4]*z3;
				z6 += mh_C[4]*z3;
			}
			// B terms enter entropy negated.
			z1 = -z1;
			// Temperature derivative of exp(-K*T/Tcr), applied once to the summed C terms.
			z6 = mh_K*exp(-mh_K*T/Tcr)/Tcr*z6;

			// Ideal Gas
			double z11;
			double z12 = T;
			// cp[0]*ln(T) plus cp[i]*T^i/i for i = 1 to 4 is the integral of cp/T.
			z11 = mh_cp[0]*log(T);
			for (int i=1; i < 5; i++)
			{
				z11 += mh_cp[i]*z12/i;
				z12 *= T;
			}
			z12 = T;
			for (int i=5; i < 9; i++)
			{
				// 4 - i gives -1 and -2 at i = 5 and 6, so the terms are -cp[5]/T and
				// -cp[6]/(2*T^2).
				z11 += mh_cp[i]/((4-i)*z12);
				z12 *= T;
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
			// Only the fit's flag is returned; the pressure goes out through _out.
			success = evaluate_cheb_1d(Tmin, 77.5, ref bnd_p_T_B_coeffs, ref T, out _out);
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
			success = evaluate_cheb_1d(Tmin, 77.5, ref bnd_p_T_D_coeffs, ref T, out _out);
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
				// Forward difference over dT_step; a flat fit gives zero slope and an infinite
				// next step.
				dpdT = (pplus-p)/dT_step;
				
				// Passes 0 to 5 take a quarter of the Newton step, later passes the full step.
				if (iter > nstab_default)
				{
					relstep = 1.0;
				}
				else
				{
					relstep = stab_default;
				}
				
				T_new = T_guess - relstep*(p-p_sat)/dpdT;
				// Both the T change and the pressure residual must be within 1e-9 relative.
				if (rel_diff(ref T_guess, ref T_new) < rel_diff_limit &&
				    rel_diff(ref p, ref p_sat) < rel_diff_limit)
				{
					T = T_new;
					return true;
				}
				T_guess = T_new;
				iter += 1;
			}
			// No convergence within 100 passes leaves T as NaN and returns false.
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
				
				// Damped quarter steps for the first six passes, full steps after.
				if (iter > nstab_default)
				{
					relstep = 1.0;
				}
				else
				{
					relstep = stab_default;
				}
				
				T_new = T_guess - relstep*(p-p_sat)/dpdT;
				// Converged only when T has settled and the dew pressure matches p_sat, both
				// within 1e-9 relative.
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

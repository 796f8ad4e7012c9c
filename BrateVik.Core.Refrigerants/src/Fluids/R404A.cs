/*
 * Models the fluid R404A for the Refrigerant base class. Fixed critical, range and gas constants
 * are exposed through the get_const_ overrides, and instance coefficient lists drive every
 * property method. p_Tv gives pressure from temperature and specific volume as a gas term plus
 * four inverse powers of v − mh_b. h_Tv and s_Tv each call p_Tv first, then add residual sums
 * built from the same coefficients to integrals of an ideal-gas heat-capacity fit. bnd_p_T_B and
 * bnd_p_T_D give the pressure of two boundary curves from temperature through evaluate_cheb_1d,
 * and T_B_p and T_D_p invert them by calling those methods repeatedly.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
	[RefrigerantDescriber(Fluid = "R404A")]
	public class R404A : Refrigerant
	{
		public override string Fluid { get => "R404A"; }

		/// <summary>
		/// Each get_const_ override hands the base class this fluid's static constants, so code
		/// holding a Refrigerant reference reads the same values as R404A.pcr and the rest.
		/// </summary>
		public override double get_const_pcr { get => R404A.pcr; }
		public override double get_const_Tcr { get => R404A.Tcr; }
		public override double get_const_vcr { get => R404A.vcr; }
		public override double get_const_R { get => R404A.R; }

		public override double get_const_pmin { get => R404A.pmin; }
		public override double get_const_pmax { get => R404A.pmax; }
		public override double get_const_Tmin { get => R404A.Tmin; }
		public override double get_const_Tmax { get => R404A.Tmax; }

		public override double get_const_vmax { get => R404A.vmax; }


		public const double pcr = 3.7348e+03 * 1000; //kPa
		public const double Tcr = 345.27; //K
		public const double vcr = 2.0739884082133157e-3; //m³/kg
		public const double R = 85.18582112581682;

		public const double pmin = 39.941025537515794 * 1000; //kPa
		public const double pmax = 3.2000126853530235e+03 * 1000; //kPa
		public const double Tmin = 210.14999999999998; //K
		public const double Tmax = 483.15; //K
		public const double vmin = 7.330110215589171e-4; //m³/kg
		public const double vmax = 1.029304783407348; //m³/kg


		/// <summary>
		/// T_B_p and T_D_p accept a result only when both the temperature step and the pressure
		/// mismatch fall below this relative limit.
		/// </summary>
		private const double rel_diff_limit = 1e-9;
		private const double eps_limit = 5e-324;
		/// <summary>
		/// Iteration cap for T_B_p and T_D_p; without convergence in this many steps they return
		/// NaN and false.
		/// </summary>
		private const int iter_max_default = 100;
		private const int nstab_default = 5;
		private const double stab_default = 0.25;
		private const int iter_max_default_liq = 1000;
		private const int nstab_default_liq = 50;
		private const double stab_default_liq = 0.25;
		private const double delta_default = 1.22e-5;
		/// <summary>
		/// Forward-difference step in kelvin for the boundary-curve slope; it equals
		/// delta_default·Tcr, 1.22e-5 × 345.27 ≈ 0.0042123.
		/// </summary>
		private const double dT_step = 0.004212294;
		private const double dv_step = 2.5302658580202453e-8;

		/// <summary>
		/// With value 2, (i − 1 + mh_offset) in h_Tv and s_Tv is i + 1, giving divisors 1·a, 2·a²,
		/// 3·a³, 4·a⁴.
		/// </summary>
		private const int mh_offset = 2;

		//Standard EoS
		private readonly List<double> mh_A = new List<double> { -1.3352064026730900E+02, 3.8305524230687300E-01, -1.5624999467979400E-03, 5.5041176600361200E-06, 0d };
		/// <summary>
		/// Term i of p_Tv is (mh_A[i] + mh_B[i]·T + mh_C[i]·exp(−mh_K·T/Tcr)) / (v − mh_b)^(i+2);
		/// mh_B also feeds sRes1 in s_Tv, while mh_A and mh_C feed h_Tv.
		/// </summary>
		private readonly List<double> mh_B = new List<double> { 1.1160605722349800E-01, -4.8829126887277100E-04, 2.9624353806501900E-06, -1.1885169936235600E-08, 0d };
		private readonly List<double> mh_C = new List<double> { -2.1446374772337000E+03, 2.5251590903185200E+00, 3.0215222060303700E-02, -1.4775915048811600E-04, 0d };
		/// <summary>
		/// Every property term divides by a power of v − mh_b, so specific volumes must stay above
		/// this value.
		/// </summary>
		private const double mh_b = 7.836150174561825e-4;
		private const double mh_K = 5.108610128493509d;
		private const double mh_alpha = 0;
		private const double mh_cdot = 0;

		/// <summary>
		/// While false, p_Tv, h_Tv and s_Tv use only the first four entries of mh_A, mh_B and mh_C.
		/// </summary>
		private bool mh_extended = false;
		//Ideal gas limit
		private readonly List<double> mh_cp = new List<double> { 6.147187407018570E+02, 1.0237124677814600E+00, -1.4881075679491900E-03, 6.3471467140968500E-06, -5.9657502901750500E-09, 2.5142818063097100E+04, -2.0299285774061600E+07, 1.8335835572990300E+09, 0 };
		/// <summary>
		/// Additive constants fixing the zero points: h_Tv adds mh_href last, s_Tv adds mh_sref
		/// last.
		/// </summary>
		private const double mh_href = 0;
		private const double mh_sref = -1.3067449553442102E+03;

		private List<double> bnd_p_T_B_coeffs = new List<double> { 1.1220990180368900E+06, 1.5028051718035800E+06, 4.9832831379980200E+05, 8.1199867084478700E+04, 6.2907253912077700E+03, 1.0140663803982800E+03, 4.2122672757663600E+02, 1.4370951274686400E+02, 6.1295929735960000E+01, 2.7840773754754500E+01, 1.2698482597361900E+01, 6.0108717870776200E+00, 2.9172995276135100E+00, 1.4420866237914900E+00, 7.2440103730671600E-01, 3.6868557565309800E-01, 1.8968807379417400E-01, 9.8496786965068200E-02, 5.1516889914227900E-02, 2.7131415854922100E-02, 1.4324993088740400E-02, 7.6187395515900400E-03, 3.9980960751672500E-03, 2.1399193314723400E-03, 1.0287253231162200E-03, 5.5239914375658000E-04 };
		private List<double> bnd_p_T_D_coeffs = new List<double> { 1.1131048431042000E+06, 1.4963079524889500E+06, 4.9966873663944100E+05, 8.2371596639803300E+04, 6.6119425801697100E+03, 1.1226852226736800E+03, 4.8299677671402900E+02, 1.8107130252512400E+02, 8.2508420345862200E+01, 3.9424354317195900E+01, 1.9036569333557200E+01, 9.5187444618944900E+00, 4.8757052448635400E+00, 2.5436918889708900E+00, 1.3483599904100000E+00, 7.2429576122314800E-01, 3.9345343951481400E-01, 2.1585038106150000E-01, 1.1934273597265800E-01, 6.6526470969889000E-02, 3.7177638849965300E-02, 2.0984066371397800E-02, 1.1650485337197400E-02, 6.6402191432844800E-03, 3.3558771674845000E-03, 1.9265482722442800E-03 };

		//override functions
		public override bool p_Tv(ref double T, ref double v, out double p)
		{
			// a is the temperature factor shared by every mh_C term.
			double a = Refrigerant.exp(-mh_K * T / Tcr);
			double b = v - mh_b;
			p = R * T / b;

			double aR;
			double tArg;
			double bPow = b;

			// bPow starts at v − mh_b and is multiplied before use, so the four terms divide by (v
			// − mh_b)² through (v − mh_b)⁵.
			for (int i = 0; i < 4; i++)
			{
				bPow *= b;
				p += (mh_A[i] + mh_B[i] * T + mh_C[i] * a) / bPow;
			}

			tArg = mh_alpha * v;

			if (mh_extended && tArg < 50)
			{
				aR = exp(tArg);
				p += (mh_A[4] + mh_B[4] * T + mh_C[4] * a) / (aR * (1 + mh_alpha * aR));
			}

			return true;
		}

		public override bool h_Tv(ref double T, ref double v, out double h)
		{
			double p = -1;
			// h_Tv needs p for the p·v term in hn2; p_Tv in this class always returns true.
			if (!p_Tv(ref T, ref v, out p))
			{
				h = double.NaN;
				return false;
			}
			double a = v - mh_b;

			double hRes1 = 0;
			double hRes2 = 0;
			double rhoPow = a;
			double tmp2 = 0;

			// tmp2 = (i+1)·a^(i+1); for example i = 2 gives 3·a³, the volume antiderivative, up to
			// sign, of the matching p_Tv term.
			for (int i = 0; i < 4; i++)
			{
				tmp2 = (i - 1 + mh_offset) * rhoPow;
				rhoPow *= a;
				hRes1 += mh_A[i] / tmp2;
				hRes2 += mh_C[i] / tmp2;
			}

			double tArg = mh_alpha * v;

			if (mh_extended && tArg < 40)
			{
				double tmp = exp(-tArg);
				double add = double.PositiveInfinity * (tmp - mh_alpha * (1 + double.PositiveInfinity * tmp));
				hRes1 += mh_A[4] * add;
				hRes2 += mh_C[4] * add;
			}

			// The C sum is scaled once by exp(−K·T/Tcr)·(1 + K·T/Tcr), which is a − T·da/dT for a
			// = exp(−K·T/Tcr).
			hRes2 = Refrigerant.exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * hRes2;

			//ideal gas part
			double hn1 = 0;
			rhoPow = T;

			// Polynomial part of the cp integral: c_i·T^(i+1)/(i+1), so i = 0 yields c0·T.
			for (int i = 0; i < 5; i++)
			{
				hn1 += mh_cp[i] * rhoPow / (1 + i);
				rhoPow *= T;
			}

			hn1 += mh_cp[5] * Refrigerant.log(T);
			rhoPow = T;

			// For i = 6, 7, 8 the divisor (5 − i)·T^(i−5) is −T, −2T², −3T³, integrating c6/T²
			// through c8/T⁴.
			for (int i = 6; i < 9; i++)
			{
				hn1 += (mh_cp[i]) / (((5) - i) * rhoPow);
				rhoPow *= T;
			}

			// Adds p·v minus its ideal-gas value R·T.
			double hn2 = p * v - R * T;

			h = hRes1 + hRes2 + hn1 + hn2 + mh_href;

			return true;
		}

		public override bool s_Tv(ref double T, ref double v, out double s)
		{
			double p = -1;
			if (!p_Tv(ref T, ref v, out p))
			{
				s = double.NaN;
				return false;
			}
			double a = v - mh_b;
			//residual part
			double sRes1 = 0;
			double sRes2 = 0;
			double rhoPow = a;
			double tmp2 = 0;

			// Same divisors as in h_Tv, but with mh_B for the temperature-linear part; the sum is
			// negated after the loop.
			for (int i = 0; i < 4; i++)
			{
				tmp2 = (i - 1 + mh_offset) * rhoPow;
				rhoPow *= a;
				sRes1 += mh_B[i] / tmp2;
				sRes2 += mh_C[i] / tmp2;
			}

			double tArg = mh_alpha * v;

			if (mh_extended && tArg < 40)
			{
				double tmp = Refrigerant.exp(-tArg);
				double add = double.PositiveInfinity * (tmp - mh_alpha * (1 + double.PositiveInfinity * tmp));
				sRes1 += mh_A[4] * add;
				sRes2 += mh_C[4] * add;
			}

			sRes1 = -sRes1;
			// The C sum is scaled by (K/Tcr)·exp(−K·T/Tcr), which is −da/dT for a = exp(−K·T/Tcr).
			sRes2 = mh_K * Refrigerant.exp(-mh_K * T / Tcr) / Tcr * sRes2;

			//ideal gas part
			double hn1 = 0;
			rhoPow = T;

			// Integral of cp/T: c0 gives c0·ln T, and each c_i·T^(i−1) for i = 1..4 gives
			// c_i·T^i/i.
			hn1 += mh_cp[0] * Refrigerant.log(T);

			for (int i = 1; i < 5; i++)
			{
				hn1 += mh_cp[i] * rhoPow / (i);
				rhoPow *= T;
			}

			rhoPow = T;

			// For i = 5..8 the divisor (4 − i)·T^(i−4) is −T, −2T², −3T³, −4T⁴.
			for (int i = 5; i < 9; i++)
			{
				hn1 += mh_cp[i] / (((4) - i) * rhoPow);
				rhoPow *= T;
			}

			// The log argument (v − mh_b)/T is positive only while v exceeds mh_b.
			double sn2 = R * Refrigerant.log(a / T);

			s = sRes1 + sRes2 + hn1 + sn2 + mh_sref;

			return true;
		}

		public override bool bnd_p_T_B(double T, out double _out)
		{
			// T is a by-value parameter, so passing it by ref exposes only this local copy; the
			// flag from evaluate_cheb_1d is returned unchanged.
			bool validity = Refrigerant.evaluate_cheb_1d(R404A.Tmin, 64, ref bnd_p_T_B_coeffs, ref T, out _out);
			return validity;
		}

		public override bool bnd_p_T_D(double T, out double _out)
		{

			// Same call as bnd_p_T_B, reading the second coefficient list.
			bool validity = Refrigerant.evaluate_cheb_1d(R404A.Tmin, 64, ref bnd_p_T_D_coeffs, ref T, out _out);
			return validity;
		}

		public override bool T_B_p(ref double p_sat, out double T)
		{
			// Start value is the midpoint of Tmin and Tcr: (210.15 + 345.27)/2 = 277.71.
			double T1 = 277.71;
			double df;
			double T2;
			double T3;
			double p2;
			double p3;
			for (int i = 0; i < R404A.iter_max_default; ++i)
			{
				bnd_p_T_B(T1, out p2);

				T2 = T1 + dT_step;

				bnd_p_T_B(T2, out p3);

				// Slope from the curve pressures at T1 and T1 + dT_step.
				df = (p3 - p2) / dT_step;
				double stab;
				// Iterations 0 to 5 take a quarter step, later ones a full step; with p2 − p_sat =
				// 1000 and df = 4000, T moves 0.0625 K damped and 0.25 K undamped.
				if (i > 5) stab = 1;
				else stab = 0.25;
				T3 = T1 - stab * (p2 - p_sat) / df;

				// The pressure test uses p2 from T1, so the returned T3 is one step past the
				// checked point.
				if (rel_diff(ref T1, ref T3) < R404A.rel_diff_limit && rel_diff(ref p2, ref p_sat) < R404A.rel_diff_limit)
				{
					T = T3;
					return true;
				}

				T1 = T3;
			}

			T = double.NaN;
			return false;
		}

		public override bool T_D_p(ref double p_sat, out double T)
		{
			// Same damped Newton scheme and start value as T_B_p, applied to bnd_p_T_D.
			double T1 = 277.71;
			double df;
			double T2;
			double T3;
			double p2; double p3;

			for (int i = 0; i < R404A.iter_max_default; ++i)
			{
				bnd_p_T_D(T1, out p2);

				T2 = T1 + dT_step;

				bnd_p_T_D(T2, out p3);

				df = (p3 - p2) / dT_step;
				double stab;
				if (i > 5) stab = 1;
				else stab = 0.25;
				T3 = T1 - stab * (p2 - p_sat) / df;

				if (rel_diff(ref T1, ref T3) < R404A.rel_diff_limit && rel_diff(ref p2, ref p_sat) < R404A.rel_diff_limit)
				{
					T = T3;
					return true;
				}

				T1 = T3;
			}

			T = double.NaN;
			return false;
		}
	}
}

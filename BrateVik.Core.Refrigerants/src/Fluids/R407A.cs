/*
 * Models the fluid R407A for the Refrigerant base class; its critical, range and gas constants
 * reach callers through the get_const_ overrides. p_Tv turns temperature and specific volume into
 * pressure as R·T/(v − mh_b) plus four terms in inverse powers of v − mh_b. h_Tv and s_Tv call
 * p_Tv first, then add residual sums over the same coefficients to integrals of an ideal-gas
 * heat-capacity fit. bnd_p_T_B and bnd_p_T_D compute two boundary pressure curves from temperature
 * through evaluate_cheb_1d. T_B_p and T_D_p iterate on those curves to find the temperature
 * matching a given pressure.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
	[RefrigerantDescriber(Fluid = "R407A")]
	public class R407A : Refrigerant
	{
		public override string Fluid { get => "R407A"; }

		/// <summary>
		/// Expose R407A's static constants to code that only holds a Refrigerant reference.
		/// </summary>
		public override double get_const_pcr { get => R407A.pcr; }
		public override double get_const_Tcr { get => R407A.Tcr; }
		public override double get_const_vcr { get => R407A.vcr; }
		public override double get_const_R { get => R407A.R; }

		public override double get_const_pmin { get => R407A.pmin; }
		public override double get_const_pmax { get => R407A.pmax; }
		public override double get_const_Tmin { get => R407A.Tmin; }
		public override double get_const_Tmax { get => R407A.Tmax; }

		public override double get_const_vmax { get => R407A.vmax; }


		public const double pcr = 4.513950699922983e+03 * 1000; //kPa
		public const double Tcr = 355.39763942094527; //K
		public const double vcr = 2.0097395978685706e-3; //m³/kg
		public const double R = 92.26936254783186;

		public const double pmin = 7.565946577943332 * 1000; //kPa
		public const double pmax = 3.7806232989339298e+03 * 1000; //kPa
		public const double Tmin = 183.14999999999998; //K
		public const double Tmax = 453.15; //K
		public const double vmin = 6.469503494024154e-4; //m³/kg
		public const double vmax = 5.52495254454744; //m³/kg


		/// <summary>
		/// T_B_p and T_D_p stop successfully only when the temperature change and the pressure
		/// mismatch are both below this relative bound.
		/// </summary>
		private const double rel_diff_limit = 1e-9;
		private const double eps_limit = 5e-324;
		/// <summary>
		/// Upper bound on iterations in T_B_p and T_D_p, after which NaN and false are returned.
		/// </summary>
		private const int iter_max_default = 100;
		private const int nstab_default = 5;
		private const double stab_default = 0.25;
		private const int iter_max_default_liq = 1000;
		private const int nstab_default_liq = 50;
		private const double stab_default_liq = 0.25;
		private const double delta_default = 1.22e-5;
		/// <summary>
		/// Slope step in kelvin, delta_default·Tcr: 1.22e-5 × 355.40 ≈ 0.0043359.
		/// </summary>
		private const double dT_step = 0.004335851200935532;
		private const double dv_step = 2.4518823093996562e-8;

		/// <summary>
		/// Turns (i − 1 + mh_offset) into i + 1 in h_Tv and s_Tv, giving divisors 1·a through 4·a⁴.
		/// </summary>
		private const int mh_offset = 2;

		//Standard EoS
		private readonly List<double> mh_A = new List<double> { -1.3352064026730900E+02, 3.8305524230687300E-01, -1.5624999467979400E-03, 5.5041176600361200E-06, 0d };
		/// <summary>
		/// Pressure term i is (mh_A[i] + mh_B[i]·T + mh_C[i]·exp(−mh_K·T/Tcr)) / (v − mh_b)^(i+2);
		/// h_Tv uses mh_A and mh_C, while s_Tv uses mh_B and mh_C.
		/// </summary>
		private readonly List<double> mh_B = new List<double> { 1.1160605722349800E-01, -4.8829126887277100E-04, 2.9624353806501900E-06, -1.1885169936235600E-08, 0d };
		private readonly List<double> mh_C = new List<double> { -2.1446374772337000E+03, 2.5251590903185200E+00, 3.0215222060303700E-02, -1.4775915048811600E-04, 0d };
		/// <summary>
		/// Powers of v − mh_b appear in every divisor, so v must remain above this value.
		/// </summary>
		private const double mh_b = 7.836150174561825e-4;
		private const double mh_K = 5.108610128493509d;
		private const double mh_alpha = 0;
		private const double mh_cdot = 0;

		/// <summary>
		/// Left false, it restricts p_Tv, h_Tv and s_Tv to indices 0 to 3 of the three coefficient
		/// lists.
		/// </summary>
		private bool mh_extended = false;
		//Ideal gas limit
		private readonly List<double> mh_cp = new List<double> { 6.147187407018570E+02, 1.0237124677814600E+00, -1.4881075679491900E-03, 6.3471467140968500E-06, -5.9657502901750500E-09, 2.5142818063097100E+04, -2.0299285774061600E+07, 1.8335835572990300E+09, 0 };
		/// <summary>
		/// Offsets added at the very end of h_Tv and s_Tv to set their zero points.
		/// </summary>
		private const double mh_href = 0;
		private const double mh_sref = -1.3067449553442102E+03;

		private List<double> bnd_p_T_B_coeffs = new List<double> { 1.2605875347793985E+06, 1.8334610511300816E+06, 7.1598016521257126E+05, 1.3969758308291344E+05, 9.2671169418421720E+03, 1.8353118508865563E+01, 2.2616970743367875E+02, -3.7156388130842802E+01, -7.6689192547971528E+01, -6.0250410758476572E+01, -4.2603145478332927E+01, -2.6433038650515149E+01, -1.5337820232534645E+01, -8.9904211155020916E+00, -5.4599485172586565E+00, -3.3157831857923058E+00, -1.9778285846473781E+00, -1.2068430210022418E+00, -7.5729242122752001E-01, -4.6064902043224927E-01, -2.6949575347427770E-01, -1.7650531596505394E-01, -1.1220541939432285E-01, -5.8433565594440421E-02, -2.2191077689738097E-02, -2.8334770378647913E-02 };
		private List<double> bnd_p_T_D_coeffs = new List<double> { 1.1560406094458102E+06, 1.7207932930171143E+06, 7.1681011124888492E+05, 1.6127858091375337E+05, 1.8945576305015586E+04, 3.4401262542319495E+03, 1.8205969143574399E+03, 7.7224370654937648E+02, 3.5129742278765990E+02, 1.7681810621196638E+02, 8.8750300869826072E+01, 4.6087300445131085E+01, 2.5316868725430629E+01, 1.4391710762005661E+01, 8.1827417217651382E+00, 4.6288321164922007E+00, 2.6789650605688816E+00, 1.6111442146855920E+00, 9.8589070324363309E-01, 5.9452221270522761E-01, 3.3496922560087097E-01, 1.7211610719816425E-01, 9.6851480583036738E-02, 9.3355499584434209E-02, 9.3768110111888178E-02, 5.7239095272801383E-02 };

		//override functions

		public override bool p_Tv(ref double T, ref double v, out double p)
		{
			// Shared exponential factor for all mh_C terms.
			double a = Refrigerant.exp(-mh_K * T / Tcr);
			double b = v - mh_b;
			p = R * T / b;

			double aR;
			double tArg;
			double bPow = b;

			// Multiplying bPow before use makes the four divisors (v − mh_b)² through (v − mh_b)⁵.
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
			// The p·v term needs p; p_Tv in this class always returns true.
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

			// tmp2 = (i+1)·a^(i+1), e.g. 4·a⁴ at i = 3, which is the volume antiderivative, up to
			// sign, of the corresponding pressure term.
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

			// Applies exp(−K·T/Tcr)·(1 + K·T/Tcr) once to the C sum; this is a − T·da/dT for a =
			// exp(−K·T/Tcr).
			hRes2 = Refrigerant.exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * hRes2;

			//ideal gas part
			double hn1 = 0;
			rhoPow = T;

			// Integrates the cp polynomial as c_i·T^(i+1)/(i+1); i = 1 yields c1·T²/2.
			for (int i = 0; i < 5; i++)
			{
				hn1 += mh_cp[i] * rhoPow / (1 + i);
				rhoPow *= T;
			}

			hn1 += mh_cp[5] * Refrigerant.log(T);
			rhoPow = T;

			// With i = 6, 7, 8 the divisor is −T, −2T², −3T³, the integrals of c6/T² through
			// c8/T⁴.
			for (int i = 6; i < 9; i++)
			{
				hn1 += (mh_cp[i]) / (((5) - i) * rhoPow);
				rhoPow *= T;
			}

			// p·v minus the ideal-gas R·T.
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

			// Same divisors as in h_Tv with mh_B for the linear-in-T part; the sum is negated
			// afterwards.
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
			// Multiplies the C sum by (K/Tcr)·exp(−K·T/Tcr), equal to −da/dT for a =
			// exp(−K·T/Tcr).
			sRes2 = mh_K * Refrigerant.exp(-mh_K * T / Tcr) / Tcr * sRes2;

			//ideal gas part
			double hn1 = 0;
			rhoPow = T;

			// cp/T integral: c0·ln T here, then c_i·T^i/i for i = 1..4 below.
			hn1 += mh_cp[0] * Refrigerant.log(T);

			for (int i = 1; i < 5; i++)
			{
				hn1 += mh_cp[i] * rhoPow / (i);
				rhoPow *= T;
			}

			rhoPow = T;

			// (4 − i)·T^(i−4) equals −T, −2T², −3T³, −4T⁴ for i = 5..8.
			for (int i = 5; i < 9; i++)
			{
				hn1 += mh_cp[i] / (((4) - i) * rhoPow);
				rhoPow *= T;
			}

			// The argument (v − mh_b)/T stays positive only for v above mh_b.
			double sn2 = R * Refrigerant.log(a / T);

			s = sRes1 + sRes2 + hn1 + sn2 + mh_sref;

			return true;
		}

		public override bool bnd_p_T_B(double T, out double _out)
		{
			// T arrives by value, so the ref argument lets evaluate_cheb_1d touch only this local
			// copy; its flag is returned directly.
			bool validity = Refrigerant.evaluate_cheb_1d(193.14999999999998, 77.5, ref bnd_p_T_B_coeffs, ref T, out _out);
			return validity;
		}

		public override bool bnd_p_T_D(double T, out double _out)
		{

			// Mirrors bnd_p_T_B with the second coefficient list.
			bool validity = Refrigerant.evaluate_cheb_1d(193.14999999999998, 77.5, ref bnd_p_T_D_coeffs, ref T, out _out);
			return validity;
		}

		public override bool T_B_p(ref double p_sat, out double T)
		{
			// Start value halfway between Tmin and Tcr: (183.15 + 355.40)/2 ≈ 269.27.
			double T1 = 269.2738197104726;
			double df;
			double T2;
			double T3;
			double p2;
			double p3;
			for (int i = 0; i < R407A.iter_max_default; ++i)
			{
				bnd_p_T_B(T1, out p2);

				T2 = T1 + dT_step;

				bnd_p_T_B(T2, out p3);

				// Slope estimated from the curve at T1 and T1 + dT_step.
				df = (p3 - p2) / dT_step;
				double stab;
				// Quarter steps for i = 0..5, full steps after; e.g. mismatch 2000 and slope 8000
				// shift T by 0.0625 K damped and 0.25 K undamped.
				if (i > 5) stab = 1;
				else stab = 0.25;
				T3 = T1 - stab * (p2 - p_sat) / df;

				// The checked pressure p2 comes from T1, so the returned T3 sits one step beyond
				// it.
				if (rel_diff(ref T1, ref T3) < R407A.rel_diff_limit && rel_diff(ref p2, ref p_sat) < R407A.rel_diff_limit)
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
			// Same start and damped iteration as T_B_p, using bnd_p_T_D.
			double T1 = 269.2738197104726;
			double df;
			double T2;
			double T3;
			double p2;
			double p3;
			for (int i = 0; i < R407A.iter_max_default; ++i)
			{
				bnd_p_T_D(T1, out p2);

				T2 = T1 + dT_step;

				bnd_p_T_D(T2, out p3);

				df = (p3 - p2) / dT_step;
				double stab;
				if (i > 5) stab = 1;
				else stab = 0.25;
				T3 = T1 - stab * (p2 - p_sat) / df;

				if (rel_diff(ref T1, ref T3) < R407A.rel_diff_limit && rel_diff(ref p2, ref p_sat) < R407A.rel_diff_limit)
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

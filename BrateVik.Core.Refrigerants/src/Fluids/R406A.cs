/*
 * Models the fluid R406A for the Refrigerant base class, publishing its critical, range and gas
 * constants through the get_const_ overrides. p_Tv computes pressure from temperature and specific
 * volume as R·T/(v − mh_b) plus four correction terms with inverse powers of v − mh_b. h_Tv and
 * s_Tv call p_Tv first and combine residual sums from the same coefficient lists with integrals of
 * an ideal-gas heat-capacity fit. bnd_p_T_B and bnd_p_T_D evaluate two boundary pressure curves
 * over temperature with evaluate_cheb_1d. T_B_p and T_D_p recover the temperature for a given
 * pressure by repeatedly calling those curve methods.
 */
using System.Collections.Generic;



namespace BrateVik.Core.Refrigerants.Fluids
{
	[RefrigerantDescriber(Fluid = "R406A")]
	public class R406A : Refrigerant
	{
		public override string Fluid { get => "R406A"; }

		/// <summary>
		/// These overrides let code working through a Refrigerant reference read R406A's static
		/// constants.
		/// </summary>
		public override double get_const_pcr { get => R406A.pcr; }
		public override double get_const_Tcr { get => R406A.Tcr; }
		public override double get_const_vcr { get => R406A.vcr; }
		public override double get_const_R { get => R406A.R; }

		public override double get_const_pmin { get => R406A.pmin; }
		public override double get_const_pmax { get => R406A.pmax; }
		public override double get_const_Tmin { get => R406A.Tmin; }
		public override double get_const_Tmax { get => R406A.Tmax; }

		public override double get_const_vmax { get => R406A.vmax; }

		public const double pcr = 4.720417984781261e+03 * 1000; //kPa
		public const double Tcr = 387.40282581226785; //K
		public const double vcr = 2.1844669411841236e-3; //m³/kg
		public const double R = 92.52949140343442;

		public const double pmin = 3.4294145650393602 * 1000; //kPa
		public const double pmax = 3.4814804867448737e+03 * 1000; //kPa
		public const double Tmin = 183.14999999999998; //K
		public const double Tmax = 503.15; //K
		public const double vmin = 7.161423210042886e-4; //m³/kg
		public const double vmax = 13.574174091161956; //m³/kg


		/// <summary>
		/// Relative tolerance that both the temperature step and the pressure mismatch must meet in
		/// T_B_p and T_D_p.
		/// </summary>
		private const double rel_diff_limit = 1e-9;
		private const double eps_limit = 5e-324;
		/// <summary>
		/// After this many iterations without convergence, T_B_p and T_D_p give NaN and false.
		/// </summary>
		private const int iter_max_default = 100;
		private const int nstab_default = 5;
		private const double stab_default = 0.25;
		private const int iter_max_default_liq = 1000;
		private const int nstab_default_liq = 50;
		private const double stab_default_liq = 0.25;
		private const double delta_default = 1.22e-5;
		/// <summary>
		/// Finite-difference step in kelvin, equal to delta_default·Tcr: 1.22e-5 × 387.40 ≈
		/// 0.0047263.
		/// </summary>
		private const double dT_step = 0.004726314474909668;
		private const double dv_step = 2.665049668244631e-8;

		/// <summary>
		/// Makes (i − 1 + mh_offset) equal i + 1 in h_Tv and s_Tv, so the divisors run 1·a, 2·a²,
		/// 3·a³, 4·a⁴.
		/// </summary>
		private const int mh_offset = 2;

		//Standard EoS
		private readonly List<double> mh_A = new List<double> { -1.3352064026730900E+02, 3.8305524230687300E-01, -1.5624999467979400E-03, 5.5041176600361200E-06, 0d };
		/// <summary>
		/// In p_Tv, term i is (mh_A[i] + mh_B[i]·T + mh_C[i]·exp(−mh_K·T/Tcr)) / (v − mh_b)^(i+2);
		/// s_Tv reads mh_B and mh_C, and h_Tv reads mh_A and mh_C.
		/// </summary>
		private readonly List<double> mh_B = new List<double> { 1.1160605722349800E-01, -4.8829126887277100E-04, 2.9624353806501900E-06, -1.1885169936235600E-08, 0d };
		private readonly List<double> mh_C = new List<double> { -2.1446374772337000E+03, 2.5251590903185200E+00, 3.0215222060303700E-02, -1.4775915048811600E-04, 0d };
		/// <summary>
		/// All property terms divide by powers of v − mh_b, so v has to stay above this value.
		/// </summary>
		private const double mh_b = 7.836150174561825e-4;
		private const double mh_K = 5.108610128493509d;
		private const double mh_alpha = 0;
		private const double mh_cdot = 0;

		/// <summary>
		/// While false, only entries 0 to 3 of mh_A, mh_B and mh_C enter the property methods.
		/// </summary>
		private bool mh_extended = false;
		//Ideal gas limit
		private readonly List<double> mh_cp = new List<double> { 6.147187407018570E+02, 1.0237124677814600E+00, -1.4881075679491900E-03, 6.3471467140968500E-06, -5.9657502901750500E-09, 2.5142818063097100E+04, -2.0299285774061600E+07, 1.8335835572990300E+09, 0 };
		/// <summary>
		/// Zero-point offsets, added last in h_Tv (mh_href) and s_Tv (mh_sref).
		/// </summary>
		private const double mh_href = 0;
		private const double mh_sref = -1.3067449553442102E+03;

		private List<double> bnd_p_T_B_coeffs = new List<double> { 1.1836374962873992E+06, 1.7489201381939084E+06, 7.0237664537821027E+05, 1.3747884945439625E+05, 6.5074541268654216E+03, -7.9319921222801194E+02, 1.7936395053104017E+02, -4.9103022322075786E+01, -6.4661688986641716E+01, -3.3105905799570075E+01, -1.8917706413316346E+01, -1.0613994778950744E+01, -5.8512933411854454E+00, -3.2053116472386385E+00, -1.7317943284718477E+00, -9.2867957258400742E-01, -4.9317306176494567E-01, -2.5789212468616556E-01, -1.3345701251301582E-01, -7.0013686145475189E-02, -3.7646000787754297E-02, -2.0791758889550108E-02, -1.1188098930283290E-02, -6.4870116784981513E-03, -3.4989112761690489E-03, -2.5146361006565725E-03 };
		private List<double> bnd_p_T_D_coeffs = new List<double> { 1.0382764487899106E+06, 1.5752044279030552E+06, 6.8467032252559885E+05, 1.6072332689323998E+05, 1.7785522744652472E+04, 2.4283898832278811E+03, 1.4648833616911114E+03, 5.5114658755657304E+02, 2.0341479152739016E+02, 9.2576600735627605E+01, 4.1859702015232305E+01, 1.9484995971889417E+01, 9.3804773603332808E+00, 4.5873001275850634E+00, 2.3052282663745332E+00, 1.1837003860404322E+00, 6.1120750335854565E-01, 3.1319923068226516E-01, 1.5427609004020940E-01, 6.9171778097114603E-02, 2.2229490729254062E-02, 3.6786301921353449E-03, -9.1730264369099273E-04, 6.9748231338343123E-03, 9.4406611596188183E-03, 1.4464239495577286E-02 };

		//override functions
		public override bool p_Tv(ref double T, ref double v, out double p)
		{
			// Exponential temperature factor applied to each mh_C coefficient.
			double a = Refrigerant.exp(-mh_K * T / Tcr);
			double b = v - mh_b;
			p = R * T / b;

			double aR;
			double tArg;
			double bPow = b;

			// Because bPow is multiplied before each use, the divisors run from (v − mh_b)² up to
			// (v − mh_b)⁵.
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
			// p is needed for the p·v term; this class's p_Tv always returns true.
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

			// tmp2 = (i+1)·a^(i+1), e.g. 2·a² at i = 1, which is the volume antiderivative, up to
			// sign, of the matching pressure term.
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

			// Multiplies the C sum by exp(−K·T/Tcr)·(1 + K·T/Tcr), i.e. a − T·da/dT for a =
			// exp(−K·T/Tcr).
			hRes2 = Refrigerant.exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * hRes2;

			//ideal gas part
			double hn1 = 0;
			rhoPow = T;

			// Integrates the polynomial part of cp term by term as c_i·T^(i+1)/(i+1).
			for (int i = 0; i < 5; i++)
			{
				hn1 += mh_cp[i] * rhoPow / (1 + i);
				rhoPow *= T;
			}

			hn1 += mh_cp[5] * Refrigerant.log(T);
			rhoPow = T;

			// Divisors −T, −2T², −3T³ for i = 6, 7, 8 integrate c6/T², c7/T³ and c8/T⁴.
			for (int i = 6; i < 9; i++)
			{
				hn1 += (mh_cp[i]) / (((5) - i) * rhoPow);
				rhoPow *= T;
			}

			// Difference between the real p·v and its ideal-gas value R·T.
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

			// Same divisors as in h_Tv with mh_B in place of mh_A; the result is negated after the
			// loop.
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
			// Multiplies the C sum by (K/Tcr)·exp(−K·T/Tcr), which is −da/dT for a =
			// exp(−K·T/Tcr).
			sRes2 = mh_K * Refrigerant.exp(-mh_K * T / Tcr) / Tcr * sRes2;

			//ideal gas part
			double hn1 = 0;
			rhoPow = T;

			// cp/T integrated: c0·ln T here, then c_i·T^i/i for i = 1..4 in the loop.
			hn1 += mh_cp[0] * Refrigerant.log(T);

			for (int i = 1; i < 5; i++)
			{
				hn1 += mh_cp[i] * rhoPow / (i);
				rhoPow *= T;
			}

			rhoPow = T;

			// For i = 5..8, (4 − i)·T^(i−4) gives −T, −2T², −3T³, −4T⁴.
			for (int i = 5; i < 9; i++)
			{
				hn1 += mh_cp[i] / (((4) - i) * rhoPow);
				rhoPow *= T;
			}

			// (v − mh_b)/T is positive only while v exceeds mh_b.
			double sn2 = R * Refrigerant.log(a / T);

			s = sRes1 + sRes2 + hn1 + sn2 + mh_sref;

			return true;
		}

		public override bool bnd_p_T_B(double T, out double _out)
		{
			// The by-value T is passed by ref, so evaluate_cheb_1d sees only this local copy; its
			// validity flag is returned as is.
			bool validity = Refrigerant.evaluate_cheb_1d(193.14999999999998, 90, ref bnd_p_T_B_coeffs, ref T, out _out);
			return validity;
		}

		public override bool bnd_p_T_D(double T, out double _out)
		{

			// Identical call to bnd_p_T_B except for the coefficient list.
			bool validity = Refrigerant.evaluate_cheb_1d(193.14999999999998, 90, ref bnd_p_T_D_coeffs, ref T, out _out);
			return validity;
		}

		public override bool T_B_p(ref double p_sat, out double T)
		{
			// Starting temperature, the midpoint of Tmin and Tcr: (183.15 + 387.40)/2 ≈ 285.28.
			double T1 = 285.27641290613394;
			double df;
			double T2;
			double T3;
			double p2;
			double p3;
			for (int i = 0; i < R406A.iter_max_default; ++i)
			{
				bnd_p_T_B(T1, out p2);

				T2 = T1 + dT_step;

				bnd_p_T_B(T2, out p3);

				// Forward-difference slope between T1 and T1 + dT_step.
				df = (p3 - p2) / dT_step;
				double stab;
				// Steps are damped to a quarter for i = 0..5 and undamped afterwards; e.g.
				// mismatch 500 and slope 2000 move T by 0.0625 K, then 0.25 K.
				if (i > 5) stab = 1;
				else stab = 0.25;
				T3 = T1 - stab * (p2 - p_sat) / df;

				// p2 belongs to T1, so success returns T3, which lies one step beyond the point
				// whose pressure passed the test.
				if (rel_diff(ref T1, ref T3) < R406A.rel_diff_limit && rel_diff(ref p2, ref p_sat) < R406A.rel_diff_limit)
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
			// Runs the same damped iteration from the same start, against bnd_p_T_D.
			double T1 = 285.27641290613394;
			double df;
			double T2;
			double T3;
			double p2;
			double p3;
			for (int i = 0; i < R406A.iter_max_default; ++i)
			{
				bnd_p_T_D(T1, out p2);

				T2 = T1 + dT_step;

				bnd_p_T_D(T2, out p3);

				df = (p3 - p2) / dT_step;
				double stab;
				if (i > 5) stab = 1;
				else stab = 0.25;
				T3 = T1 - stab * (p2 - p_sat) / df;

				if (rel_diff(ref T1, ref T3) < R406A.rel_diff_limit && rel_diff(ref p2, ref p_sat) < R406A.rel_diff_limit)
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

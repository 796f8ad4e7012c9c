/*
 * Describes one fluid, R50, to the Refrigerant base class. It supplies critical and range
 * constants, and an equation of state that turns temperature T and specific volume v into
 * pressure, enthalpy and entropy. It also supplies bubble and dew pressure curves of temperature.
 * p_Tv adds a term R * T / (v - mh_b) to four inverse powers of (v - mh_b) built from mh_A, mh_B
 * and mh_C. h_Tv and s_Tv each call p_Tv first, then reuse those coefficients together with
 * temperature integrals over mh_cp. bnd_p_T_B and bnd_p_T_D pass fixed coefficient lists to the
 * inherited evaluate_cheb_1d, and T_B_p and T_D_p invert those curves by a damped Newton
 * iteration.
 */
using System.Collections.Generic;
namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>
	/// Equations and algorithms for the R50 Refrigerant.
	/// </summary>
	[RefrigerantDescriber(Fluid="R50")]
	public class R50 : Refrigerant, IRefrigerant
	{
		/// <summary>
		/// Critical point, gas constant and valid ranges; the get_const_ properties return them,
		/// while the equation of state reads R and Tcr directly.
		/// </summary>
		public const double pcr = 4.5992e+06;
		public const double Tcr = 190.564;
		public const double vcr = 0.006147792841102617;
		public const double R = 518.2673752711497;
		public const double pmin = 11696.064114962215;
		public const double pmax = 4.13928e+06;
		public const double Tmin = 95.282;
		public const double Tmax = 523.15;
		public const double vmin = 0.0022313408028793356;
		public const double vmax = 23.181671175123103;
		/// <summary>
		/// Used as both the temperature and the pressure tolerance in T_B_p and T_D_p.
		/// </summary>
		private const double rel_diff_limit = 1e-09;
		private const double eps_limit = double.Epsilon;
		/// <summary>
		/// Because the damping test is i &lt;= nstab, the factor 0.25 applies to six steps (i = 0
		/// to 5) out of at most 100.
		/// </summary>
		private const int iter_max_default = 100;
		private const int nstab_default = 5;
		private const double stab_default = 0.25;
		private const int iter_max_default_liq = 1000;
		private const int nstab_default_liq = 50;
		private const double stab_default_liq = 0.25;
		private const double delta_default = 1.22e-05;
		/// <summary>
		/// Forward-difference step in T used to estimate the slope of a saturation curve.
		/// </summary>
		private const double dT_step = 0.0023248808;
		private const double dv_step = 7.500307266145193e-08;
		private const int mh_offset = 2;
		/// <summary>
		/// Subtracted from v before every equation-of-state term; v equal to mh_b makes the double
		/// divisions give infinities or NaN instead of throwing.
		/// </summary>
		private const double mh_b = 0.0007836150174561825;
		/// <summary>
		/// Sets exp(-mh_K * T / Tcr), the factor on every C term; at T = Tcr it is exp(-5.1086),
		/// about 0.006.
		/// </summary>
		private const double mh_K = 5.108610128493509;
		/// <summary>
		/// mh_alpha and mh_cdot are read only in the extended branches, which mh_extended = false
		/// keeps from running.
		/// </summary>
		private const double mh_alpha = 0;
		private const double mh_cdot = 0;
		private const double mh_href = 0;
		private const double mh_sref = -1306.7449553442102;

		#region Implementation of abstract methods...
		/// <summary>
		/// Returns the Refrigerant fluid type.
		/// </summary>
        public override string Fluid { get { return "R50"; } }
		public override double get_const_pcr { get { return pcr; } }
		public override double get_const_Tcr { get { return Tcr; } }
		public override double get_const_vcr { get { return vcr; } }
		public override double get_const_R { get { return R; } }
		public override double get_const_pmin { get { return pmin; } }
		public override double get_const_pmax { get { return pmax; } }
		public override double get_const_Tmin { get { return Tmin; } }
		public override double get_const_Tmax { get { return Tmax; } }
		public override double get_const_vmax { get { return vmax; } }
		/// <summary>
		/// Equation of state model pressure = p(T,v).
		/// </summary>
		public override bool p_Tv(ref double T, ref double v, out double p)
		{

			// Constant terms.
			var expTTc = exp(-mh_K * T / Tcr);
			// Each density term below divides by a power of this shifted volume.
			var vm_b = v - mh_b;

			// Ideal gas contribution.
			p = R * T / vm_b;

			// Reduced density terms.
			double vv;
			double revv = vm_b; // Only for efficiency.
			// revv is multiplied before first use, so i = 0 to 3 divide by (v - b)^2 up to (v -
			// b)^5.
			for (var i = 0; i < 4; i++)
			{
				revv = revv * vm_b;
				p = p + (mh_A[i] + mh_B[i] * T + mh_C[i] * expTTc) / revv;
			}
			// Extended reduced density contribution.
			vv = mh_alpha * v;
			// Skipped while mh_extended is false; the vv < 50 test keeps exp(vv) finite when it
			// does run.
			if (mh_extended && vv < 50)
			{
				var ex = exp(vv);
				p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * expTTc) / (ex * (1 + mh_cdot * ex));
			}
			// No input returns false; a bad volume shows up as an infinite or NaN p instead.
			return true;
		}
        /// <summary>
        /// Equation of state model enthalpy = h(T,v)
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
		{
			// For time of development reasons, calculate pressure.
			double p = -1;
			// The pressure feeds the p * v - R * T term at the end; a failed call leaves h as NaN.
			if (!this.p_Tv(ref T, ref v, out p))
			{
				h = double.NaN;
				return false;
			}

			// Residual part of enthalpy... 
			var vm_b = v - mh_b;
			double h1 = 0;
			double h2 = 0;
			double revv = vm_b; // Only for efficiency.
			for (var i = 0; i < 4; i++)
			{
				// With mh_offset = 2 the divisor is (i + 1) * (v - b)^(i + 1), e.g. 3 * (v - b)^3
				// for i = 2; revv advances afterwards, so powers run one lower than in p_Tv.
				var _ = (i - 1 + mh_offset) * revv;
				revv = vm_b * revv;
				h1 = h1 + mh_A[i] / _;
				h2 = h2 + mh_C[i] / _;
			}
			// Extended reduced density contribution.
			var vv = mh_alpha * v;
			if (mh_extended && vv < 40)
			{
				var emx = exp(-vv);
				var h3 = 1 / mh_alpha * (emx - mh_cdot * (1 + 1 / mh_alpha * emx));
				h1 = h1 + mh_A[4] * h3;
				h2 = h2 + mh_C[4] * h3;
			}
			// mh_B appears in neither h1 nor h2 and reaches h only through p * v.
			h2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * h2;
			
			// Ideal gas part of enthalpy...
			var h3_ = 0.0;
			var TT = T;
			// Adds mh_cp[i] * T^(i + 1) / (i + 1) for i = 0 to 4.
			for (var i = 0; i < 5; i++)
			{
				h3_ = h3_ + mh_cp[i] * TT / (1 + i); // Exponent counter starts at 0 ... so: i + 1 for exponent
				TT = TT * T; // Could be done better... but not same loop end criteria
			}
			h3_ = h3_ + mh_cp[5] * log(T); // Special treatment for logarithm
			TT = T;
			// Divisors for i = 6, 7, 8 are -T, -2T^2 and -3T^3; mh_cp[8] is 0, so the last term
			// adds nothing.
			for (var i = 6; i < 9; i++)
			{
				h3_ = h3_ + mh_cp[i] / ((5 - i) * TT); // Writing exponents backwards to avoid negatives, logic continues as above
				TT = TT * T;
			}

			// ***************************************************
			// The necessary reference enthalpy contribution...
			// ***************************************************
			var partTcoeff = p * v - R * T;

			// mh_href is 0, so h is the residual, ideal-gas and p * v - R * T parts alone.
			h = h1 + h2 + h3_ + partTcoeff + mh_href;

			return true;
		}
        /// <summary>
        /// Equation of state model entropy = s(T,v)
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
		{
			// Needs pressure...
			var p = -1.0;
			// A failed pressure evaluation returns NaN and false before any entropy term is
			// formed.
			if (!this.p_Tv(ref T, ref v, out p))
			{
				s = double.NaN;
				return false;
			}

			// Residual part of entropy...
			var vm_b = v - mh_b;
			var topvf = 0.0;
			var offv = 0.0;
			var revv = vm_b;
			var tmpoffv = 0.0;
			for (var i = 0; i < 4; i++)
			{
				// Same divisors as in h_Tv; mh_B feeds topvf and mh_C feeds offv.
				tmpoffv = (i - 1 + mh_offset) * revv;
				revv = vm_b * revv;
				topvf = topvf + mh_B[i] / tmpoffv;
				offv = offv + mh_C[i] / tmpoffv;
			}
			// Extended reduced density contribution
			var vv = mh_alpha * v;
			if (mh_extended && vv < 40)
			{
				var emx = exp(-vv);
				var offf = 1 / mh_alpha * (emx - mh_cdot * (1 + 1 / mh_alpha * emx));
				topvf = topvf + mh_A[4] * offf;
				offv = offv + mh_C[4] * offf;
			}
			topvf = -topvf;
			// The C sum takes mh_K / Tcr * exp(-mh_K * T / Tcr).
			offv = mh_K * exp(-mh_K * T / Tcr) / Tcr * offv;
			
			// Ideal gas part of entropy...
			var offt = 0.0;
			var TT = T;
			// Here mh_cp[0] multiplies log(T), and i = 1 to 4 add mh_cp[i] * T^i / i, e.g.
			// mh_cp[2] * T^2 / 2.
			offt = mh_cp[0] * log(T);
			for (var i = 1; i < 5; i++)
			{
				offt = offt + mh_cp[i] * TT / i;
				TT = TT * T;
			}
			TT = T;
			for (var i = 5; i < 9; i++)
			{
				// Divisors run from -T for i = 5 to -4T^4 for i = 8.
				offt = offt + mh_cp[i] / ((4 - i) * TT);
				TT = TT * T;
			}
			// Finite only for T > 0 and v > mh_b.
			var offr = R * log(vm_b / T);
			
			// Reconstitute...
			s = topvf + offv + offt + offr + mh_sref;

			return true;
		}
        /// <summary>
        /// Bubble line pressure p = F(T)
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Passes Tmin, a fixed second value and the bubble list to the inherited
            // evaluate_cheb_1d, returning its flag unchanged.
            var successful = evaluate_cheb_1d(Tmin, 45.71544574290484, ref bnd_p_T_B_coeffs, ref T, out _out);
            return successful;
        }
        /// <summary>
        /// Dew line pressure p = F(T)
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
		{
			// The dew list matches the bubble list except in trailing digits, so both curves give
			// nearly equal pressures.
			var successful = evaluate_cheb_1d(Tmin, 45.71544574290484, ref bnd_p_T_D_coeffs, ref T, out _out);
			return successful;
		}
        /// <summary>
        /// Bubble line temperature T = F(p)
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
		{
			const int iter_max = (int)iter_max_default;
			const double dx = dT_step;
			const double eps_x = rel_diff_limit;
			const double eps_f = rel_diff_limit;
			const int nstab = (int)nstab_default;
			const double stab = stab_default;

			// Initial values...
			var T_ = 142.923;
			// Every call starts from 142.923, whatever p_sat is.
			var p_sat_ = 0.0;
			var dpsatdT = 0.0;
			var dT = 0.0;
			var alpha = double.NaN;
			var cs = double.NaN;

			// Iterate to convergence
			for (var i = 0; i < iter_max; i++)
			{
				bnd_p_T_B(T_, out p_sat_); 
				var psatpar = T_ + dx;
				var p_sat_p = 0.0; 
				bnd_p_T_B(psatpar, out p_sat_p); 
				// Slope from the curve at T_ and at T_ + dx.
				dpsatdT = (p_sat_p - p_sat_) / dx;
				alpha = stab;
				// Stabilise the iteration by limiting the first few steps.
				cs = i <= nstab ? alpha : 1.0;
				// dT is the next temperature, not a difference; with a mismatch of 1000 and slope
				// 2000, early steps move 0.125 and later ones 0.5.
				dT = T_ - cs * (p_sat_ - p_sat) / dpsatdT;
				// The pressure mismatch is measured at the old guess T_, not at the returned dT.
				if (rel_diff(ref T_,ref dT) < eps_x && rel_diff(ref p_sat_,ref p_sat) < eps_f)
				{
					// Done!!!
					T = dT;
					return true;
				}
				else
				{
					T_ = dT; // Updating before iterating.
				}
			}

			// After 100 steps without meeting both tolerances T is NaN.
			T = double.NaN;
			return false;
		}
		/// <summary>
		/// Dew line temperature T = F(p)
		/// </summary>
		public override bool T_D_p(ref double p_sat, out double T)
		{
			// Same procedure as T_B_p, driven by bnd_p_T_D.
			const int iter_max = (int)iter_max_default;
			const double dx = dT_step;
			const double eps_x = rel_diff_limit;
			const double eps_f = rel_diff_limit;
			const int nstab = (int)nstab_default;
			const double stab = stab_default;

			// Initial values...
			var T_ = 142.923;
			var p_sat_ = 0.0;
			var dpsatdT = 0.0;
			var dT = 0.0;
			var alpha = double.NaN;
			var cs = double.NaN;

			// Iterate to convergence
			for (var i = 0; i < iter_max; i++)
			{
				bnd_p_T_D(T_,out p_sat_); 
				var psatpar = T_ + dx;
				var p_sat_p = 0.0; 
				bnd_p_T_D(psatpar,out p_sat_p);
				dpsatdT = (p_sat_p - p_sat_) / dx;
				alpha = stab;
				// Stabilise the iteration by limiting the first few steps.
				cs = i <= nstab ? alpha : 1.0;
				dT = T_ - cs * (p_sat_ - p_sat) / dpsatdT;
				if (rel_diff(ref T_,ref dT) < eps_x && rel_diff(ref p_sat_,ref p_sat) < eps_f)
				{
					// Done!!!
					T = dT;
					return true;
				}
				else
				{
					T_ = dT; // Updating before iterating.
				}
			}

			T = double.NaN;
			return false;
		}
		#endregion

		/// <summary>
		/// Index 0 to 3 feed the density loops; index 4, zero in all three lists, is read only by
		/// the extended branches.
		/// </summary>
		private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0 };
		private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0 };
		private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
		private bool mh_extended = false;
		/// <summary>
		/// h_Tv and s_Tv map these nine entries to powers of T differently, as traced in each
		/// method.
		/// </summary>
		private List<double> mh_cp = new List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0 };
		private List<double> bnd_p_T_B_coeffs = new List<double>() { 1.35536933476041e+06, 1.91222805294324e+06, 686088.536886424, 114375.041408932, 6270.99201276343, 1227.72962179242, 732.991813081177, 218.4673656511, 89.6066885172391, 40.0581287910561, 18.0421556167754, 8.7716490598363, 4.35991280668992, 2.20653017238806, 1.13711074804972, 0.597386606778603, 0.321950720257392, 0.178329951800942, 0.101202800452538, 0.0585708736456575, 0.0341390746901413, 0.0201344077310133, 0.0115903714075955, 0.00685501256674955, 0.0035143650442271, 0.00206652159039642 };
		private List<double> bnd_p_T_D_coeffs = new List<double>() { 1.3553693347604e+06, 1.91222805294328e+06, 686088.536886395, 114375.04140894, 6270.99201276467, 1227.72962177375, 732.991813097362, 218.467365647337, 89.6066884814394, 40.0581288213308, 18.042155611179, 8.77164904587775, 4.35991283119305, 2.20653012768435, 1.13711077719386, 0.597386635739823, 0.32195067005648, 0.178329983811208, 0.101202760328569, 0.0585709235913981, 0.0341390472791646, 0.0201344090404699, 0.0115903618286155, 0.00685502487055193, 0.00351435450687848, 0.00206651919002316 };
	}
}

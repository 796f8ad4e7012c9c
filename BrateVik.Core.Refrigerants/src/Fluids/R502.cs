/*
 * Describes the fluid R502 to the Refrigerant base class. Its constants bound the fluid's range.
 * An equation of state in T and v yields pressure, enthalpy and entropy, and two saturation curves
 * give pressure from temperature. p_Tv adds R * T / (v - mh_b) to four inverse-power terms whose
 * numerators combine mh_A, mh_B * T and mh_C * exp(-mh_K * T / Tcr). h_Tv and s_Tv each evaluate
 * p_Tv first, then integrate those coefficients and the mh_cp series. bnd_p_T_B and bnd_p_T_D
 * evaluate their lists through evaluate_cheb_1d, and T_B_p and T_D_p solve those curves for T with
 * a damped Newton loop.
 */
using System.Collections.Generic;
namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>
	/// Equations and algorithms for the R502 Refrigerant.
	/// </summary>
	[RefrigerantDescriber(Fluid="R502")]
	public class R502 : Refrigerant, IRefrigerant
	{
		/// <summary>
		/// Critical values, gas constant and range limits; the get_const_ properties expose them,
		/// and R and Tcr enter the equation of state.
		/// </summary>
		public const double pcr = 4.0167543186768917e+06;
		public const double Tcr = 354.65708546620124;
		public const double vcr = 0.0017581814887459078;
		public const double R = 74.48378076301127;
		public const double pmin = 9668.147730534876;
		public const double pmax = 3.18909573081833e+06;
		public const double Tmin = 183.14999999999998;
		public const double Tmax = 523.15;
		public const double vmin = 0.0006179551051032915;
		public const double vmax = 4.0295999538842375;
		/// <summary>
		/// Single tolerance applied to both convergence tests in T_B_p and T_D_p.
		/// </summary>
		private const double rel_diff_limit = 1e-09;
		private const double eps_limit = double.Epsilon;
		private const int iter_max_default = 100;
		/// <summary>
		/// The first six steps (i = 0 to 5, from i &lt;= nstab) are scaled by 0.25.
		/// </summary>
		private const int nstab_default = 5;
		private const double stab_default = 0.25;
		private const int iter_max_default_liq = 1000;
		private const int nstab_default_liq = 50;
		private const double stab_default_liq = 0.25;
		private const double delta_default = 1.22e-05;
		/// <summary>
		/// Step used to approximate the slope of the saturation pressure in T.
		/// </summary>
		private const double dT_step = 0.0043268164426876555;
		private const double dv_step = 2.1449814162700074e-08;
		private const int mh_offset = 2;
		/// <summary>
		/// Taken from v in every term; v equal to mh_b produces infinities or NaN rather than an
		/// exception.
		/// </summary>
		private const double mh_b = 0.0007836150174561825;
		/// <summary>
		/// Rate in exp(-mh_K * T / Tcr); at T = Tcr it is about 0.006.
		/// </summary>
		private const double mh_K = 5.108610128493509;
		/// <summary>
		/// Read only in branches that mh_extended = false disables.
		/// </summary>
		private const double mh_alpha = 0;
		private const double mh_cdot = 0;
		private const double mh_href = 0;
		private const double mh_sref = -1306.7449553442102;

		#region Implementation of abstract methods...
		/// <summary>
		/// Returns the Refrigerant fluid type.
		/// </summary>
        public override string Fluid { get { return "R502"; } }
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
			// All density terms divide by powers of this value.
			var vm_b = v - mh_b;

			// Ideal gas contribution.
			p = R * T / vm_b;

			// Reduced density terms.
			double vv;
			double revv = vm_b; // Only for efficiency.
			// Because revv is multiplied first, i = 0 divides by (v - b)^2 and i = 3 by (v - b)^5.
			for (var i = 0; i < 4; i++)
			{
				revv = revv * vm_b;
				p = p + (mh_A[i] + mh_B[i] * T + mh_C[i] * expTTc) / revv;
			}
			// Extended reduced density contribution.
			vv = mh_alpha * v;
			// Never runs while mh_extended is false; vv < 50 would keep exp(vv) finite.
			if (mh_extended && vv < 50)
			{
				var ex = exp(vv);
				p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * expTTc) / (ex * (1 + mh_cdot * ex));
			}
			// Always true; invalid volumes appear as infinite or NaN p.
			return true;
		}
        /// <summary>
        /// Equation of state model enthalpy = h(T,v)
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
		{
			// For time of development reasons, calculate pressure.
			double p = -1;
			// p is needed for p * v - R * T; on failure h becomes NaN.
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
				// Divisor (i + 1) * (v - b)^(i + 1); e.g. i = 1 gives 2 * (v - b)^2.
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
			// C terms get exp(-K T / Tcr) * (1 + K T / Tcr); no mh_B term enters here.
			h2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * h2;
			
			// Ideal gas part of enthalpy...
			var h3_ = 0.0;
			var TT = T;
			// Adds mh_cp[i] * T^(i + 1) / (i + 1), e.g. mh_cp[1] * T^2 / 2 at i = 1.
			for (var i = 0; i < 5; i++)
			{
				h3_ = h3_ + mh_cp[i] * TT / (1 + i); // Exponent counter starts at 0 ... so: i + 1 for exponent
				TT = TT * T; // Could be done better... but not same loop end criteria
			}
			h3_ = h3_ + mh_cp[5] * log(T); // Special treatment for logarithm
			TT = T;
			for (var i = 6; i < 9; i++)
			{
				// Divisors (5 - i) * T^(i - 5): -T, -2T^2 and -3T^3.
				h3_ = h3_ + mh_cp[i] / ((5 - i) * TT); // Writing exponents backwards to avoid negatives, logic continues as above
				TT = TT * T;
			}

			// ***************************************************
			// The necessary reference enthalpy contribution...
			// ***************************************************
			var partTcoeff = p * v - R * T;

			// mh_href = 0, so nothing is added beyond the computed parts.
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
			// The entropy is only formed after a successful pressure call.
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
				// Divisors as in h_Tv; mh_B goes into topvf, mh_C into offv.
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
			// The B part is negated; the next line gives the C part the factor mh_K / Tcr *
			// exp(-mh_K * T / Tcr).
			topvf = -topvf;
			offv = mh_K * exp(-mh_K * T / Tcr) / Tcr * offv;
			
			// Ideal gas part of entropy...
			var offt = 0.0;
			var TT = T;
			// Entropy uses mh_cp[0] with log(T), unlike h_Tv, then mh_cp[i] * T^i / i for i = 1 to
			// 4.
			offt = mh_cp[0] * log(T);
			for (var i = 1; i < 5; i++)
			{
				offt = offt + mh_cp[i] * TT / i;
				TT = TT * T;
			}
			TT = T;
			for (var i = 5; i < 9; i++)
			{
				// i = 5 to 8 give divisors -T, -2T^2, -3T^3 and -4T^4.
				offt = offt + mh_cp[i] / ((4 - i) * TT);
				TT = TT * T;
			}
			// Needs v > mh_b and T > 0 to stay finite.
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
            // Passes 188.14999999999998 (5 above Tmin) rather than Tmin, then 77.5 and the bubble
            // list; returns evaluate_cheb_1d's flag.
            var successful = evaluate_cheb_1d(188.14999999999998, 77.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return successful;
        }
        /// <summary>
        /// Dew line pressure p = F(T)
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
		{
			// The dew list differs from the bubble list, so T_D_p and T_B_p may give different
			// temperatures for one pressure.
			var successful = evaluate_cheb_1d(188.14999999999998, 77.5, ref bnd_p_T_D_coeffs, ref T, out _out);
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
			var T_ = 268.9035427331006;
			// Every solve starts from 268.9035427331006.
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
				// Forward-difference slope between T_ and T_ + dx.
				dpsatdT = (p_sat_p - p_sat_) / dx;
				alpha = stab;
				// Stabilise the iteration by limiting the first few steps.
				cs = i <= nstab ? alpha : 1.0;
				// dT is the new temperature; e.g. mismatch 2000 with slope 4000 moves T by 0.125
				// while i <= 5, then by 0.5.
				dT = T_ - cs * (p_sat_ - p_sat) / dpsatdT;
				// The mismatch uses p_sat_ at the old T_, so the returned dT is never evaluated
				// itself.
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

			// Reaching iter_max leaves T as NaN with false.
			T = double.NaN;
			return false;
		}
		/// <summary>
		/// Dew line temperature T = F(p)
		/// </summary>
		public override bool T_D_p(ref double p_sat, out double T)
		{
			// Same loop as T_B_p on bnd_p_T_D.
			const int iter_max = (int)iter_max_default;
			const double dx = dT_step;
			const double eps_x = rel_diff_limit;
			const double eps_f = rel_diff_limit;
			const int nstab = (int)nstab_default;
			const double stab = stab_default;

			// Initial values...
			var T_ = 268.9035427331006;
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
		/// Index 4 in each list is zero and read only by the disabled extended branches.
		/// </summary>
		private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0 };
		private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0 };
		private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
		private bool mh_extended = false;
		/// <summary>
		/// Nine temperature coefficients read by both h_Tv and s_Tv with differing index-to-power
		/// maps.
		/// </summary>
		private List<double> mh_cp = new List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0 };
		private List<double> bnd_p_T_B_coeffs = new List<double>() { 1.01362813749193e+06, 1.47487314411085e+06, 576652.202117298, 113486.712576185, 8663.60689137456, 882.914444414965, 647.298391178603, 202.120999899849, 65.1048786517416, 27.1065209131497, 10.945374840179, 4.58655430717243, 1.98863926198992, 0.880574364439911, 0.40525983215275, 0.194465329949304, 0.0973669956883251, 0.0509458350691389, 0.0277654416550018, 0.0160909195995368, 0.00979124519735313, 0.00671967091792331, 0.00464217589090611, 0.00385457811009779, 0.00255604145927741, 0.00234358752426837 };
		private List<double> bnd_p_T_D_coeffs = new List<double>() { 1.01307455691812e+06, 1.47534204400385e+06, 576958.562969591, 113188.342570603, 8604.01810315321, 949.972117218088, 667.397496932761, 201.071707283005, 64.2463575008017, 26.7946147371669, 10.7043846679181, 4.45675898595039, 1.93186976142706, 0.855464663462765, 0.39092275857707, 0.18741442337127, 0.0955211426183099, 0.0474216807363453, 0.0227845790036972, 0.0141629563060167, 0.00872551241099771, 0.00193485201902792, 0.000991427353438135, 0.00298826102501944, 0.000741631848640065, -0.00245213396652936 };
	}
}

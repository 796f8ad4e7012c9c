/*
 * Describes the fluid R500 to the Refrigerant base class through constants, an equation of state
 * in T and v, and saturation curves. p_Tv gives pressure as R * T / (v - mh_b) plus four inverse
 * powers of (v - mh_b), whose numerators mix mh_A, mh_B * T and mh_C * exp(-mh_K * T / Tcr). h_Tv
 * and s_Tv first call p_Tv and then integrate the same coefficients, plus the mh_cp temperature
 * series, into enthalpy and entropy. The bubble and dew pressures come from evaluate_cheb_1d over
 * separate coefficient lists. T_B_p and T_D_p invert those pressures by Newton steps that are
 * damped at first.
 */
using System.Collections.Generic;
namespace BrateVik.Core.Refrigerants.Fluids
{
	/// <summary>
	/// Equations and algorithms for the R500 Refrigerant.
	/// </summary>
	[RefrigerantDescriber(Fluid="R500")]
	public class R500 : Refrigerant, IRefrigerant
	{
		/// <summary>
		/// Critical point, gas constant and limits; returned by the get_const_ overrides, with R
		/// and Tcr also read inside the equation of state.
		/// </summary>
		public const double pcr = 4.1681472229164285e+06;
		public const double Tcr = 375.2350762898193;
		public const double vcr = 0.0020197691519173904;
		public const double R = 83.72822292939547;
		public const double pmin = 14425.814364440126;
		public const double pmax = 3.311795696765275e+06;
		public const double Tmin = 203.14999999999998;
		public const double Tmax = 483.15;
		public const double vmin = 0.000704358520946976;
		public const double vmax = 2.80282341976474;
		/// <summary>
		/// Tolerance shared by the temperature change and the pressure mismatch in the saturation
		/// solvers.
		/// </summary>
		private const double rel_diff_limit = 1e-09;
		private const double eps_limit = double.Epsilon;
		private const int iter_max_default = 100;
		/// <summary>
		/// With the test i &lt;= nstab, steps 0 through 5 are scaled by stab_default = 0.25.
		/// </summary>
		private const int nstab_default = 5;
		private const double stab_default = 0.25;
		private const int iter_max_default_liq = 1000;
		private const int nstab_default_liq = 50;
		private const double stab_default_liq = 0.25;
		private const double delta_default = 1.22e-05;
		/// <summary>
		/// Forward-difference step for the saturation-curve slope in T_B_p and T_D_p.
		/// </summary>
		private const double dT_step = 0.004577867930735795;
		private const double dv_step = 2.4641183653392164e-08;
		private const int mh_offset = 2;
		/// <summary>
		/// Every term uses v - mh_b; v at mh_b yields infinite or NaN results, and below it
		/// log(vm_b / T) in s_Tv is NaN.
		/// </summary>
		private const double mh_b = 0.0007836150174561825;
		/// <summary>
		/// In exp(-mh_K * T / Tcr), e.g. T = Tcr gives about 0.006.
		/// </summary>
		private const double mh_K = 5.108610128493509;
		private const double mh_alpha = 0;
		private const double mh_cdot = 0;
		/// <summary>
		/// mh_href and mh_sref are the last additive constants in h_Tv and s_Tv; mh_href is 0.
		/// </summary>
		private const double mh_href = 0;
		private const double mh_sref = -1306.7449553442102;

		#region Implementation of abstract methods...
		/// <summary>
		/// Returns the Refrigerant fluid type.
		/// </summary>
        public override string Fluid { get { return "R500"; } }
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
			// Shifted volume that all density terms divide by.
			var vm_b = v - mh_b;

			// Ideal gas contribution.
			p = R * T / vm_b;

			// Reduced density terms.
			double vv;
			double revv = vm_b; // Only for efficiency.
			// Powers grow from (v - b)^2 at i = 0 to (v - b)^5 at i = 3.
			for (var i = 0; i < 4; i++)
			{
				revv = revv * vm_b;
				p = p + (mh_A[i] + mh_B[i] * T + mh_C[i] * expTTc) / revv;
			}
			// Extended reduced density contribution.
			vv = mh_alpha * v;
			// mh_extended is false, so this never runs; vv < 50 bounds exp(vv) if it did.
			if (mh_extended && vv < 50)
			{
				var ex = exp(vv);
				p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * expTTc) / (ex * (1 + mh_cdot * ex));
			}
			// The result is always true; a volume at mh_b shows up as an infinite or NaN pressure.
			return true;
		}
        /// <summary>
        /// Equation of state model enthalpy = h(T,v)
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
		{
			// For time of development reasons, calculate pressure.
			double p = -1;
			// p supplies the p * v - R * T term.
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
				// Divisor (i + 1) * (v - b)^(i + 1), e.g. 1 * (v - b) at i = 0 and 4 * (v - b)^4
				// at i = 3.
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
			// The C sum is scaled by exp(-K T / Tcr) * (1 + K T / Tcr); mh_B enters h only via p *
			// v.
			h2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * h2;
			
			// Ideal gas part of enthalpy...
			var h3_ = 0.0;
			var TT = T;
			// Integrates the polynomial part: mh_cp[i] * T^(i + 1) / (i + 1).
			for (var i = 0; i < 5; i++)
			{
				h3_ = h3_ + mh_cp[i] * TT / (1 + i); // Exponent counter starts at 0 ... so: i + 1 for exponent
				TT = TT * T; // Could be done better... but not same loop end criteria
			}
			h3_ = h3_ + mh_cp[5] * log(T); // Special treatment for logarithm
			TT = T;
			// Gives -mh_cp[6] / T, -mh_cp[7] / (2T^2) and -mh_cp[8] / (3T^3), the last being zero.
			for (var i = 6; i < 9; i++)
			{
				h3_ = h3_ + mh_cp[i] / ((5 - i) * TT); // Writing exponents backwards to avoid negatives, logic continues as above
				TT = TT * T;
			}

			// ***************************************************
			// The necessary reference enthalpy contribution...
			// ***************************************************
			var partTcoeff = p * v - R * T;

			// Residual, ideal-gas and p * v - R * T parts plus mh_href.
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
			// A pressure failure makes s NaN and returns false.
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
				// Divisors match h_Tv's; B terms go to topvf, C terms to offv.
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
			// The B sum is negated; the C sum gets mh_K / Tcr * exp(-mh_K * T / Tcr).
			topvf = -topvf;
			offv = mh_K * exp(-mh_K * T / Tcr) / Tcr * offv;
			
			// Ideal gas part of entropy...
			var offt = 0.0;
			var TT = T;
			// mh_cp[0] multiplies log(T) here, while mh_cp[1] to mh_cp[4] give mh_cp[i] * T^i / i.
			offt = mh_cp[0] * log(T);
			for (var i = 1; i < 5; i++)
			{
				offt = offt + mh_cp[i] * TT / i;
				TT = TT * T;
			}
			TT = T;
			for (var i = 5; i < 9; i++)
			{
				// (4 - i) * T^(i - 4) runs from -T at i = 5 to -4T^4 at i = 8.
				offt = offt + mh_cp[i] / ((4 - i) * TT);
				TT = TT * T;
			}
			// Requires T > 0 and v > mh_b for a finite value.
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
            // Hands Tmin, the fixed 80 and the bubble list to evaluate_cheb_1d; its flag is the
            // result.
            var successful = evaluate_cheb_1d(Tmin, 80, ref bnd_p_T_B_coeffs, ref T, out _out);
            return successful;
        }
        /// <summary>
        /// Dew line pressure p = F(T)
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
		{
			// The dew list differs from the bubble list beyond rounding, so T_D_p and T_B_p can
			// return different temperatures for one p_sat.
			var successful = evaluate_cheb_1d(Tmin, 80, ref bnd_p_T_D_coeffs, ref T, out _out);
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
			var T_ = 289.19253814490963;
			// Iteration always starts at 289.19253814490963.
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
				// Forward-difference slope over dx.
				dpsatdT = (p_sat_p - p_sat_) / dx;
				alpha = stab;
				// Stabilise the iteration by limiting the first few steps.
				cs = i <= nstab ? alpha : 1.0;
				// Damped Newton update; e.g. mismatch 500 and slope 1000 move T by 0.125 for i <=
				// 5, then 0.5.
				dT = T_ - cs * (p_sat_ - p_sat) / dpsatdT;
				// Both the change in T and the pressure mismatch at T_ must fall below 1e-9 in
				// rel_diff.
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

			// No convergence within iter_max leaves T as NaN.
			T = double.NaN;
			return false;
		}
		/// <summary>
		/// Dew line temperature T = F(p)
		/// </summary>
		public override bool T_D_p(ref double p_sat, out double T)
		{
			// Mirrors T_B_p on the dew curve.
			const int iter_max = (int)iter_max_default;
			const double dx = dT_step;
			const double eps_x = rel_diff_limit;
			const double eps_f = rel_diff_limit;
			const int nstab = (int)nstab_default;
			const double stab = stab_default;

			// Initial values...
			var T_ = 289.19253814490963;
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
		/// Index 4 of each list is zero and only the disabled extended branch reads it.
		/// </summary>
		private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0 };
		private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0 };
		private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
		private bool mh_extended = false;
		/// <summary>
		/// The two methods map these entries to powers of T differently.
		/// </summary>
		private List<double> mh_cp = new List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0 };
		private List<double> bnd_p_T_B_coeffs = new List<double>() { 1.07694879545082e+06, 1.54442746762582e+06, 584244.068338448, 109718.939281085, 7844.39985379788, 760.639434538595, 531.670538588433, 163.86299966735, 57.1747298655073, 24.7176318558075, 10.4424296874634, 4.667184829503, 2.1346459474005, 0.967126899806731, 0.433938440151815, 0.207143575000185, 0.132876874764057, 0.117224791206244, 0.126343538779778, 0.124126890274522, 0.103889425061742, 0.0682927369882104, 0.0366955104806406, -0.00743955524446875, -0.0129652188407414, -0.0356808633523952 };
		private List<double> bnd_p_T_D_coeffs = new List<double>() { 1.0726492644172e+06, 1.5378093145744e+06, 581392.129949117, 109606.150078352, 8358.54297617138, 1031.11884039539, 619.870117317975, 197.851315912102, 72.9641663264735, 32.1778503602432, 14.0887066618208, 6.50466554957794, 3.05382434988018, 1.40615204513642, 0.614249332562712, 0.238497083412865, 0.0677935080479579, 0.00293094627754679, -0.015797406275766, -0.00391830503916536, 0.0106025704539312, 0.0390856787007951, 0.0511298387727616, 0.07393761085357, 0.0616295488813749, 0.0677297748747452 };
	}
}

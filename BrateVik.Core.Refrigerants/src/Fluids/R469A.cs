/*
 * Supplies the R469A fluid model: critical-point and range constants behind the get_const_*
 * overrides, pressure from T and v, and enthalpy and entropy derived from that pressure, plus two
 * boundary pressure curves and their Newton inverses. h_Tv and s_Tv start by calling p_Tv and fall
 * back to NaN and false if it fails. After that they reuse the mh_A, mh_B, mh_C and mh_cp lists
 * that p_Tv reads, so edits to those lists must keep the three methods consistent. T_B_p and T_D_p
 * only invert bnd_p_T_B and bnd_p_T_D, so any change to the boundary coefficients changes their
 * results as well.
 */
using BrateVik.Core.Refrigerants;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriberAttribute(Fluid = "R469A")]
    public class R469A : Refrigerant, IRefrigerant
    {
        #region public constant definitions

        /// <summary>
        /// These values are returned by the get_const_* overrides, so changes reach every caller of
        /// those properties.
        /// </summary>
        public const double pcr = 6598422.1018230505;
        public const double Tcr = 330.197517102773;
        public const double vcr = 0.002146140412967098;
        public const double R = 140.57873618872813;
        public const double pmin = 19294.719098499958;
        public const double pmax = 4637617.033380574;
        public const double Tmin = 186.14999999999998;
        public const double Tmax = 523.15;
        public const double vmin = 0.0007162124408769752;
        public const double vmax = 3.810889750609424;

        #endregion

        #region internal constant definitions

        /// <summary>
        /// Tolerance for both the temperature correction and the pressure mismatch in T_B_p and
        /// T_D_p; both must pass in one iteration.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5.0e-324;
        /// <summary>
        /// Iteration cap for T_B_p and T_D_p; exceeding it returns NaN and false.
        /// </summary>
        private readonly int iter_max_default = 100;
        /// <summary>
        /// Because the test is i &gt; nstab_default, iterations 0 to 5 take stab_default (a
        /// quarter) of the Newton step, and later iterations take the whole step.
        /// </summary>
        private readonly int nstab_default = 5;
        private readonly double stab_default = 0.25;
        private readonly int iter_max_default_liq = 1000;
        private readonly int nstab_default_liq = 50;
        private readonly double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-5;
        /// <summary>
        /// Forward-difference step for the boundary-curve slope. Shrinking it risks cancellation
        /// between two nearly equal pressures; enlarging it biases the slope.
        /// </summary>
        private const double dT_step = 0.004028409708653831;
        private const double dv_step = 2.6182913038198594e-08;
        private readonly int mh_offset = 2;
        /// <summary>
        /// Every property method divides by powers of v - mh_b, so v equal to mh_b produces an
        /// infinite or NaN double rather than an exception.
        /// </summary>
        private readonly double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Controls exp(-mh_K*T/Tcr) on the mh_C terms; the factor is about 0.00604 at T = Tcr.
        /// </summary>
        private readonly double mh_K = 5.108610128493509;
        /// <summary>
        /// mh_alpha and mh_cdot appear only in the mh_extended blocks, which stay skipped while
        /// that flag is false.
        /// </summary>
        private readonly double mh_alpha = 0;
        private readonly double mh_cdot = 0.0;
        /// <summary>
        /// mh_href and mh_sref are added at the end of h_Tv and s_Tv, fixing the zero of h and s
        /// without changing differences.
        /// </summary>
        private readonly double mh_href = 0.0;
        private readonly double mh_sref = -1306.7449553442102;

        #endregion

        #region properties

        public override string Fluid { get { return "R469A"; } }

        public override double get_const_pcr => pcr;

        public override double get_const_Tcr => Tcr;

        public override double get_const_vcr => vcr;

        public override double get_const_R => R;

        public override double get_const_pmin => pmin;

        public override double get_const_pmax => pmax;

        public override double get_const_Tmin => Tmin;

        public override double get_const_Tmax => Tmax;

        public override double get_const_vmax => vmax;

        #endregion

        #region functions

		/// <summary>
		/// Pressure is R*T/(v - mh_b) plus four terms (A_i + B_i*T + C_i*exp(-mh_K*T/Tcr)) / (v -
		/// mh_b)^(i+2) for i = 0..3. The method always returns true.
		/// </summary>
		public override bool p_Tv(ref double T, ref double v, out double p)
		{
		    var mh_e1Tc = exp(-mh_K * T / Tcr);
		    var mh_bv = v - mh_b;
            p = R * T / mh_bv;
			double mh_pf, mh_ef; 
			var mh_vi = mh_bv;
		    for (var mh_i = 0; mh_i < 4; mh_i++)
		    {
		        // Raising mh_vi first makes i = 0 divide by bv^2 and i = 3 by bv^5. At v = vcr, bv
		        // ≈ 0.0013625 and bv^5 ≈ 4.70e-15.
		        mh_vi = mh_vi * mh_bv;
				p = p + (mh_A[mh_i] + mh_B[mh_i] * T + mh_C[mh_i] * mh_e1Tc) / mh_vi;
			}
		    mh_pf = mh_alpha * v;
            if (mh_extended && mh_pf < 50.0)
		    {
		        mh_ef = exp(mh_pf);
		        p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * mh_e1Tc) / (mh_ef * (1.0 + mh_cdot * mh_ef));
			};
		    return true;
		}

		/// <summary>
		/// p from p_Tv is needed for p*v - R*T. h is that term plus a residual part from mh_A and
		/// mh_C, a temperature-only part from mh_cp, and mh_href.
		/// </summary>
		public override bool h_Tv(ref double T, ref double v, out double h)
		{
		    double p;
            if (!p_Tv(ref T, ref v, out p)) {
                h = double.NaN;
                return false;
            }
	        double mh_hR, mh_hC, mh_hT, mh_hX, mh_hres;
	        var mh_bv = v - mh_b;
			mh_hR = 0.0;
			mh_hC = 0.0;
			var mh_vi = mh_bv;
		    var mh_di = 0.0;
		    for (var mh_i = 0; mh_i < 4; mh_i++)
		    {
				// mh_di uses mh_vi before it is raised, giving (i+1)*bv^(i+1), for example 3bv^3
				// at i = 2, which is one power below p_Tv.
				mh_di = (mh_i - 1 + 2) * mh_vi; 
				mh_vi = mh_bv * mh_vi;
				mh_hR = mh_hR + mh_A[mh_i] / mh_di;
				mh_hC = mh_hC + mh_C[mh_i] / mh_di;
			}
			var mh_pf = mh_alpha * v; 
			if (mh_extended && mh_pf < 40.0)
			{
				var mh_ef = exp(-mh_pf);
                var mh_epsi = 1.0 / mh_alpha * (mh_ef - mh_cdot * (1.0 + 1.0 / mh_alpha * mh_ef));
				mh_hR = mh_hR + mh_A[4] * mh_epsi;
				mh_hC = mh_hC + mh_C[4] * mh_epsi;
			};
			// Factor exp(-x)*(1 + x) with x = mh_K*T/Tcr; at T = Tcr it is about 0.0369.
			mh_hC = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * mh_hC;
            mh_hT = 0.0;
			var mh_TT = T; 
			for (var mh_i = 0; mh_i < 5; mh_i++)
			{
				// Terms cp_i*T^(i+1)/(i+1) for i = 0..4, so cp_1 gives cp_1*T^2/2.
				mh_hT = mh_hT + mh_cp[mh_i] * mh_TT / (1 + mh_i); 
				mh_TT = mh_TT * T;
			}
			mh_hX = log(T);
			mh_hT = mh_hT + mh_cp[5] * mh_hX;
			mh_TT = T; 
			// Gives -cp_6/T, -cp_7/(2T^2) and -cp_8/(3T^3); cp_8 is 0.
			for (var mh_i = 6; mh_i < 9; mh_i++)
			{
				mh_hT = mh_hT + mh_cp[mh_i] / ((5 - mh_i) * mh_TT);
				mh_TT = mh_TT * T;
			}
			// Uses the p that p_Tv returned for this same T and v.
			mh_hres = p * v - R * T;
			h = mh_hR + mh_hC + mh_hT + mh_hres + mh_href;
            return true;
		}

		/// <summary>
		/// Follows h_Tv with three changes. mh_B replaces mh_A in the residual sum, which is then
		/// negated. The mh_C sum is scaled by mh_K/Tcr*exp(-mh_K*T/Tcr), about 9.35e-5 at T = Tcr.
		/// The mh_cp powers drop by one.
		/// </summary>
		public override bool s_Tv(ref double T, ref double v, out double s)
		{
			double p;
            if (!p_Tv(ref T, ref v, out p)) {
				s = double.NaN;
                return false;
            }
            var mh_bv = v - mh_b;
			double mh_hR, mh_hC, mh_hX;
            mh_hR = 0.0;
            mh_hC = 0.0;
            var mh_vi = mh_bv;
            var mh_di = 0.0;
            for (var mh_i = 0; mh_i < 4; mh_i++)
		    {
                mh_di = (mh_i - 1 + 2) * mh_vi;
                mh_vi = mh_bv * mh_vi;
                mh_hR = mh_hR + mh_B[mh_i] / mh_di;
                mh_hC = mh_hC + mh_C[mh_i] / mh_di;
            }
            var mh_pf = mh_alpha * v;
            if (mh_extended && mh_pf < 40.0)
            {
                var mh_ef = exp(-mh_pf);
                var mh_epsi = 1.0 / mh_alpha * (mh_ef - mh_cdot * (1.0 + 1.0 / mh_alpha * mh_ef));
                mh_hR = mh_hR + mh_A[4] * mh_epsi;
                mh_hC = mh_hC + mh_C[4] * mh_epsi;
            };
            mh_hR = -mh_hR;
            mh_hC = mh_K*exp(-mh_K * T / Tcr) / Tcr * mh_hC;
			var mh_TT = T; 
			// Begins with cp_0*ln T; i = 1..4 then add cp_i*T^i/i.
			mh_hX = mh_cp[0] * log(T);
			for (var mh_i = 1; mh_i < 5; mh_i++)
			{
				mh_hX = mh_hX + mh_cp[mh_i] * mh_TT / mh_i;
				mh_TT = mh_TT * T;
			}
			mh_TT = T; 
			// Terms cp_i/((4 - i)*T^(i-4)) for i = 5..8, from -cp_5/T down to -cp_8/(4T^4).
			for (var mh_i = 5; mh_i < 9; mh_i++)
			{
				mh_hX = mh_hX + mh_cp[mh_i] / ((4 - mh_i) * mh_TT);
				mh_TT = mh_TT * T;
			}
			// For v = 0.05 and T = 250, (v - mh_b)/T ≈ 1.97e-4.
			var mh_bR = R*log(mh_bv / T);
			s = mh_hR + mh_hC + mh_hX + mh_bR + mh_sref;
			return true;
		}

		/// <summary>
		/// Passes Tmin, 66.0, the coefficient field by ref, and T to evaluate_cheb_1d, and returns
		/// its flag; bnd_p_T_D uses the same first two arguments.
		/// </summary>
		public override bool bnd_p_T_B(double T, out double _out)
		{
		    var ret = evaluate_cheb_1d(Tmin, 66.0, ref bnd_p_T_B_coeffs, ref T, out _out);
		    return ret;
		}

		public override bool bnd_p_T_D(double T, out double _out)
		{
		    var ret = evaluate_cheb_1d(Tmin, 66.0, ref bnd_p_T_D_coeffs, ref T, out _out);
		    return ret;
        }

		/// <summary>
		/// Newton search for the T at which bnd_p_T_B equals p_sat, starting at (Tmin + Tcr)/2 ≈
		/// 258.174.
		/// </summary>
		public override bool T_B_p(ref double p_sat, out double T)
		{
            var T1 = 0.5 * (Tmin + Tcr);
            for (var i = 0; i < iter_max_default; i++)
		    {
		        double pspl1;
                bnd_p_T_B(T1, out pspl1);
                var T2 = T1 + dT_step;
		        double pspl2;
                bnd_p_T_B(T2, out pspl2);
                // The slope comes from a forward difference; near zero it throws the next T far
                // off.
                var dpsatdT = (pspl2 - pspl1) / dT_step;
		        double stabilize;
                // With a mismatch of 2000 and a slope of 400, the first six steps move 1.25
                // instead of 5.
                if (i > nstab_default) stabilize = 1.0; else stabilize = stab_default;
                T2 = T1 - stabilize * (pspl1 - p_sat) / dpsatdT;
                // pspl1 was evaluated at T1, yet T2 is returned, one correction further on.
                if (rel_diff(ref T1, ref T2) < rel_diff_limit && rel_diff(ref pspl1, ref p_sat) < rel_diff_limit)
                {
                    T = T2;
                    return true;
                }

                T1 = T2;
            }
            // Reached once iter_max_default iterations pass without both tests holding.
            T = double.NaN;
            return false;
		}
		
		/// <summary>
		/// Same start, damping and stop rule as T_B_p, applied to bnd_p_T_D.
		/// </summary>
		public override bool T_D_p(ref double p_sat, out double T)
		{
		    var T1 = (Tmin + Tcr)*0.5;
            for (var i = 0; i < iter_max_default; i++)
		    {
		        double pspl1;
                bnd_p_T_D(T1, out pspl1);
                var T2 = T1 + dT_step;
		        double pspl2;
                bnd_p_T_D(T2, out pspl2);
                var dpsatdT = (pspl2 - pspl1)/dT_step;
		        double stabilize;
                if (i > nstab_default) stabilize = 1.0; else stabilize = stab_default;
                T2 = T1 - stabilize * (pspl1 - p_sat) / dpsatdT;
                if (rel_diff(ref T1, ref T2) < rel_diff_limit && rel_diff(ref pspl1, ref p_sat) < rel_diff_limit)
                {
                    T = T2;
                    return true;
                }
                T1 = T2;
            }
            T = double.NaN;
            return false;
		}
        #endregion

        #region coefficients

		/// <summary>
		/// Indices 0..3 are summed in p_Tv and h_Tv; index 4 is read only in the mh_extended
		/// blocks.
		/// </summary>
		private System.Collections.Generic.List<double> mh_A = new System.Collections.Generic.List<double>{		    -133.520640267309, 
		        0.383055242306873, 
                -0.00156249994679794, 
                5.50411766003612E-06, 
                0 };
        
        /// <summary>
        /// Coefficients linear in T within p_Tv; s_Tv sums only these for its residual.
        /// </summary>
        private System.Collections.Generic.List<double> mh_B = new System.Collections.Generic.List<double>{ 
                0.111606057223498, 
                -0.000488291268872771, 
                2.96243538065019E-06, 
                -1.18851699362356E-08, 
                0 };

		/// <summary>
		/// Paired with exp(-mh_K*T/Tcr) in p_Tv and with its related factors in h_Tv and s_Tv.
		/// </summary>
		private System.Collections.Generic.List<double> mh_C = new System.Collections.Generic.List<double>{ 
		    -2144.6374772337, 
            2.52515909031852, 
            0.0302152220603037, 
            -0.000147759150488116, 
            0 };

        /// <summary>
        /// Switches the fifth-term blocks in the three property methods.
        /// </summary>
        private bool mh_extended = false;

		/// <summary>
		/// h_Tv and s_Tv read all nine entries with different power mappings, so order matters to
		/// both.
		/// </summary>
		private System.Collections.Generic.List<double> mh_cp = new System.Collections.Generic.List<double>{ 
            614.718740701857, 
		    1.02371246778146, 
		    -0.00148810756794919, 
		    6.34714671409685E-06, 
		    -5.96575029017505E-09, 
		    25142.8180630971, 
		    -2.02992857740616E+07, 
		    1.83358355729903E+09, 
		    0 };

        /// <summary>
        /// Twenty-six coefficients consumed in list order by evaluate_cheb_1d.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_B_coeffs = new System.Collections.Generic.List<double>
		{
		    1945191.87836724, 
            2608432.50865028, 
            834559.745361265, 
            109315.900902697, 
            -2371.93714881547, 
            -2210.40835148801, 
            -817.799108804482, 
            -484.928823475868, 
		    -242.801214437753, 
            -119.428617944219, 
		    -58.0107835010010, 
		    -27.3903351741125, 
            -12.7403333592355999999999999999996, 
		    -5.82819679748887, 
		    -2.65129875528389, 
		    -1.29508276253251, 
	        -0.76632248058049, 
	        -0.545113728346082, 
            -0.400789345212856, 
		    -0.268122201166849, 
            -0.154538066767845, 
		    -0.075351464186054300000000000000006, 
		    -0.030965210973550900000000000000003, 
            -0.009696990180983920, 
            -0.0019398145231793, 
            0.000923425627682492
        };

        /// <summary>
        /// Uses the same fixed arguments as the bnd_p_T_B list; only these values differ.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_D_coeffs = new System.Collections.Generic.List<double>
        {
            1463178.15686472, 
            2121834.72390749, 
            839529.871968062, 
            181537.490606619, 
            23246.499141037, 
            4785.24759027594, 
            2078.96342494539, 
            817.142855008039, 
		    339.46155447097, 
            148.190237330826, 
		    64.4080075393395, 
		    29.1608692670074, 
            13.9861037548963, 
		    6.93155822231469, 
		    3.54734093239441, 
		    1.90090796892381, 
	        0.979446462992967, 
	        0.383291798594563, 
            -0.0423398678845218, 
		    -0.25150323992833900, 
            -0.297313122028646, 
		    -0.139216436790571, 
		    0.0214213959639372, 
		    0.259611621302817, 
            0.296068664802746, 
            0.339932102501102
        };
        #endregion
    }
}

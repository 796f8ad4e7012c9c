/*
 * Supplies the R466A fluid model: critical-point and range constants exposed through the
 * get_const_* overrides, a pressure equation in T and v, enthalpy and entropy built on that
 * pressure, and two boundary pressure curves with their inverses. h_Tv and s_Tv each call p_Tv
 * first and return NaN with false if it fails. They then read the same mh_A, mh_B, mh_C and mh_cp
 * lists as p_Tv, so the three methods only agree while those lists stay consistent. T_B_p and
 * T_D_p invert bnd_p_T_B and bnd_p_T_D by a damped Newton search, so changing a curve's
 * coefficients also moves its inverse. No code in this class writes any field after
 * initialisation.
 */
using BrateVik.Core.Refrigerants;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriberAttribute(Fluid = "R466A")]
    public class R466A : Refrigerant, IRefrigerant
    {
        #region public constant definitions

        /// <summary>
        /// Callers read these through the get_const_* overrides below, so a change here reaches
        /// every consumer of those properties.
        /// </summary>
        public const double pcr = 5282500.12398722;
        public const double Tcr = 346.280681425844;
        public const double vcr = 0.001776667067830856;
        public const double R = 103.04209950141754;
        public const double pmin = 22752.708754352745;
        public const double pmax = 4259794.318912431;
        public const double Tmin = 192.14999999999998;
        public const double Tmax = 413.15;
        public const double vmin = 0.0005736791696317607;
        public const double vmax = 1.8694665673047435;

        #endregion

        #region internal constant definitions

        /// <summary>
        /// T_B_p and T_D_p accept a result only when both the temperature correction and the
        /// pressure mismatch fall below this limit in the same iteration.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5.0e-324;
        /// <summary>
        /// Caps the Newton loops in T_B_p and T_D_p; reaching the cap yields NaN and false.
        /// </summary>
        private readonly int iter_max_default = 100;
        /// <summary>
        /// The test is i &gt; nstab_default, so iterations 0 through 5 (six in all) take only
        /// stab_default of the Newton step, and later ones take the full step.
        /// </summary>
        private readonly int nstab_default = 5;
        private readonly double stab_default = 0.25;
        private readonly int iter_max_default_liq = 1000;
        private readonly int nstab_default_liq = 50;
        private readonly double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-5;
        /// <summary>
        /// Forward-difference step for the slope of the boundary curves. Too small a step loses
        /// digits when two nearly equal pressures are subtracted; too large a step skews the slope.
        /// </summary>
        private const double dT_step = 0.004224624313395297;
        private const double dv_step = 2.167533822753644E-08;
        private readonly int mh_offset = 2;
        /// <summary>
        /// Subtracted from v in every property method, and p_Tv and the residual sums divide by
        /// powers of v - mh_b. A v equal to mh_b therefore gives an infinite or NaN double, not an
        /// exception.
        /// </summary>
        private readonly double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Sets the decay exp(-mh_K*T/Tcr) on the mh_C terms; at T = Tcr this factor is
        /// exp(-5.1086) ≈ 0.00604.
        /// </summary>
        private readonly double mh_K = 5.108610128493509;
        /// <summary>
        /// mh_alpha and mh_cdot enter only the blocks guarded by mh_extended, which is false, so
        /// those blocks do not run.
        /// </summary>
        private readonly double mh_alpha = 0;
        private readonly double mh_cdot = 0.0;
        /// <summary>
        /// mh_href and mh_sref are added last in h_Tv and s_Tv; they shift the zero of h and s but
        /// leave differences between states unchanged.
        /// </summary>
        private readonly double mh_href = 0.0;
        private readonly double mh_sref = -1306.7449553442102;

        #endregion

        #region properties

        public override string Fluid { get { return "R466A"; } }

        public override double HintCriticalTemperatureMargin => 10.0;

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
		/// mh_b)^(i+2) for i = 0..3. The method returns true in every case.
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
		        // mh_vi is raised before use, so i = 0 divides by bv^2 and i = 3 by bv^5. At v =
		        // vcr, bv ≈ 0.000993 and the i = 3 denominator is about 9.66e-16.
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
		/// Needs p from p_Tv for the p*v - R*T term. The result sums a volume-dependent residual
		/// part from mh_A and mh_C, a temperature-only part from mh_cp, that p*v - R*T term and
		/// mh_href.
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
				// mh_di is taken before mh_vi is raised, giving (i+1)*bv^(i+1): bv, 2bv^2, 3bv^3,
				// 4bv^4 for i = 0..3. That is one power lower than in p_Tv.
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
			// Scales the mh_C sum by exp(-x)*(1 + x) with x = mh_K*T/Tcr; at T = Tcr, x ≈ 5.109
			// and the factor is about 0.0369.
			mh_hC = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * mh_hC;
            mh_hT = 0.0;
			var mh_TT = T; 
			for (var mh_i = 0; mh_i < 5; mh_i++)
			{
				// Adds cp_i*T^(i+1)/(i+1) for i = 0..4, so cp_0 gives cp_0*T and cp_4 gives
				// cp_4*T^5/5.
				mh_hT = mh_hT + mh_cp[mh_i] * mh_TT / (1 + mh_i); 
				mh_TT = mh_TT * T;
			}
			mh_hX = log(T);
			mh_hT = mh_hT + mh_cp[5] * mh_hX;
			mh_TT = T; 
			// Terms for i = 6..8 are cp_i/((5 - i)*T^(i-5)), that is -cp_6/T, -cp_7/(2T^2) and
			// -cp_8/(3T^3); cp_8 is 0, so the last adds nothing.
			for (var mh_i = 6; mh_i < 9; mh_i++)
			{
				mh_hT = mh_hT + mh_cp[mh_i] / ((5 - mh_i) * mh_TT);
				mh_TT = mh_TT * T;
			}
			mh_hres = p * v - R * T;
			h = mh_hR + mh_hC + mh_hT + mh_hres + mh_href;
            return true;
		}

		/// <summary>
		/// Follows the same steps as h_Tv with three changes. The residual sum takes mh_B in place
		/// of mh_A and is then negated. The mh_C sum is scaled by mh_K/Tcr*exp(-mh_K*T/Tcr), which
		/// is about 8.92e-5 at T = Tcr. The mh_cp terms sit one power of T lower.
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
			// Starts with cp_0*ln T, then i = 1..4 add cp_i*T^i/i, for example cp_2*T^2/2.
			mh_hX = mh_cp[0] * log(T);
			for (var mh_i = 1; mh_i < 5; mh_i++)
			{
				mh_hX = mh_hX + mh_cp[mh_i] * mh_TT / mh_i;
				mh_TT = mh_TT * T;
			}
			mh_TT = T; 
			// Terms for i = 5..8 are cp_i/((4 - i)*T^(i-4)), that is -cp_5/T through -cp_8/(4T^4).
			// mh_cp therefore maps to different powers here than in h_Tv.
			for (var mh_i = 5; mh_i < 9; mh_i++)
			{
				mh_hX = mh_hX + mh_cp[mh_i] / ((4 - mh_i) * mh_TT);
				mh_TT = mh_TT * T;
			}
			// Carries the volume dependence at fixed T; for v = 0.01 and T = 300, (v - mh_b)/T ≈
			// 3.07e-5.
			var mh_bR = R*log(mh_bv / T);
			s = mh_hR + mh_hC + mh_hX + mh_bR + mh_sref;
			return true;
		}

		/// <summary>
		/// Hands T, two fixed numbers shared with bnd_p_T_D, and the coefficient field (by ref) to
		/// evaluate_cheb_1d, and passes on its flag.
		/// </summary>
		public override bool bnd_p_T_B(double T, out double _out)
		{
		    var ret = evaluate_cheb_1d(193.40633533290395, 71.37183233354801, ref bnd_p_T_B_coeffs, ref T, out _out);
		    return ret;
		}

		public override bool bnd_p_T_D(double T, out double _out)
		{
		    var ret = evaluate_cheb_1d(193.40633533290395, 71.37183233354801, ref bnd_p_T_D_coeffs, ref T, out _out);
		    return ret;
        }

		/// <summary>
		/// Newton search for the T at which bnd_p_T_B equals p_sat, starting midway between Tmin
		/// and Tcr at about 269.215. It needs two curve evaluations per iteration.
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
                // Slope by forward difference; a flat stretch of the curve makes this near zero
                // and the next step very large.
                var dpsatdT = (pspl2 - pspl1) / dT_step;
		        double stabilize;
                // For example, a mismatch of 2000 on a slope of 400 gives a full step of 5, but
                // during the first six iterations it moves only 1.25.
                if (i > nstab_default) stabilize = 1.0; else stabilize = stab_default;
                T2 = T1 - stabilize * (pspl1 - p_sat) / dpsatdT;
                // pspl1 belongs to T1, not T2, so the returned T2 is one step past the last
                // checked pressure.
                if (rel_diff(ref T1, ref T2) < rel_diff_limit && rel_diff(ref pspl1, ref p_sat) < rel_diff_limit)
                {
                    T = T2;
                    return true;
                }

                T1 = T2;
            }
            // Reached after iter_max_default iterations that fail one or both tests.
            T = double.NaN;
            return false;
		}
		
		/// <summary>
		/// Works like T_B_p but uses bnd_p_T_D, with the same start, damping and stop rule.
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
		/// Indices 0..3 feed the loops in p_Tv and h_Tv; index 4 is read only inside the
		/// mh_extended blocks.
		/// </summary>
		private System.Collections.Generic.List<double> mh_A = new System.Collections.Generic.List<double>{		    -133.520640267309, 
		        0.383055242306873, 
                -0.00156249994679794, 
                5.50411766003612E-06, 
                0 };
        
        /// <summary>
        /// Coefficients linear in T within p_Tv; s_Tv sums them alone for its residual part.
        /// </summary>
        private System.Collections.Generic.List<double> mh_B = new System.Collections.Generic.List<double>{ 
                0.111606057223498, 
                -0.000488291268872771, 
                2.96243538065019E-06, 
                -1.18851699362356E-08, 
                0 };

		/// <summary>
		/// Used with exp(-mh_K*T/Tcr) in p_Tv and with the matching factors in h_Tv and s_Tv.
		/// </summary>
		private System.Collections.Generic.List<double> mh_C = new System.Collections.Generic.List<double>{ 
		    -2144.6374772337, 
            2.52515909031852, 
            0.0302152220603037, 
            -0.000147759150488116, 
            0 };

        /// <summary>
        /// Gates the fifth-term blocks in p_Tv, h_Tv and s_Tv.
        /// </summary>
        private bool mh_extended = false;

		/// <summary>
		/// h_Tv and s_Tv read all nine entries but assign them different powers of T, so reordering
		/// the list changes both methods.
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
        /// Twenty-six coefficients read by evaluate_cheb_1d in list order.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_B_coeffs = new System.Collections.Generic.List<double>
		{
		    1390842.01751295, 
            1982121.82295765, 
            745259.932905751, 
            141990.317377329, 
            11350.727362677, 
            1037.9403659257, 
            589.996004621488, 
            185.243954627272, 
            64.0124312900978, 
            25.5665485660878, 
            9.55117085485199, 
            3.87429025649245, 
            1.783054545233930, 
            0.86668536235566299999999999999998, 
            0.430983715723261, 
            0.22900623043258800, 
            0.12926521192169, 
            0.08165806511298360, 
            0.0486768006014753, 
            0.034917372715084799999999999999999, 
            0.02349762885114280, 
            0.0169154402311425, 
            0.0129707232417159, 
            0.00698957758618309, 
            0.00589072434387313, 
            0.00159946783934775
        };

        /// <summary>
        /// Shares bnd_p_T_B's fixed arguments; only these entries separate the two curves.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_D_coeffs = new System.Collections.Generic.List<double>
        {
            1386640.11041404, 
            1974578.21124062, 
            743100.665183877, 
            140654.048100833, 
            12277.1339749853, 
            1600.15002696655, 
            334.225463099992, 
            719.362768397295, 
		    -343.24639364888, 
            307.246722566046, 
		    -42.0313369516145, 
		    -125.308145339513, 
            261.066253525216, 
		    -279.294339897578, 
            218.672716577762, 
		    -92.0540885810458, 
		    -47.6896120456241, 
            154.810713911595, 
		    -207.093028324004, 
            178.792743168523, 
		    -107.770601113523, 
		    -9.78484788067175, 
            94.1220603015743, 
            -172.192495274975, 
            154.26701684357, 
            -141.201388419284
        };
        #endregion
    }
}

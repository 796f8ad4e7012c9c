/*
 * Supplies the R470A fluid model: range and critical-point constants exposed through the
 * get_const_* overrides, a pressure equation in T and v, and enthalpy and entropy computed from
 * it, plus two boundary pressure curves and damped Newton inverses for them. h_Tv and s_Tv first
 * call p_Tv and return NaN with false if that fails. They then use the same mh_A, mh_B, mh_C and
 * mh_cp lists as p_Tv, so edits to the lists must keep all three in agreement. T_B_p and T_D_p
 * depend entirely on bnd_p_T_B and bnd_p_T_D.
 */
using BrateVik.Core.Refrigerants;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriberAttribute(Fluid = "R470A")]
    public class R470A : Refrigerant, IRefrigerant
    {
        #region public constant definitions

        /// <summary>
        /// These are what the get_const_* overrides hand to callers.
        /// </summary>
        public const double pcr = 5590736.564591226;
        public const double Tcr = 361.8471006041114;
        public const double vcr = 0.002079095414010997;
        public const double R = 98.47426669741768;
        public const double pmin = 5936.990209614398;
        public const double pmax = 4239434.002904971;
        public const double Tmin = 193.14999999999998;
        public const double Tmax = 493.15;
        public const double vmin = 0.000683665713385943;
        public const double vmax = 8.178598598538013;

        #endregion

        #region internal constant definitions

        /// <summary>
        /// Both the temperature correction and the pressure mismatch must fall below this in the
        /// same iteration of T_B_p or T_D_p.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5.0e-324;
        /// <summary>
        /// Limits the Newton loops; hitting it gives NaN and false.
        /// </summary>
        private readonly int iter_max_default = 100;
        /// <summary>
        /// Since the test is i &gt; nstab_default, six iterations (0 to 5) move by stab_default of
        /// the Newton step before full steps begin.
        /// </summary>
        private readonly int nstab_default = 5;
        private readonly double stab_default = 0.25;
        private readonly int iter_max_default_liq = 1000;
        private readonly int nstab_default_liq = 50;
        private readonly double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-5;
        /// <summary>
        /// Forward-difference step for the boundary slope, chosen between cancellation when the
        /// step is small and slope bias when it is large.
        /// </summary>
        private const double dT_step = 0.004414534627370159;
        private const double dv_step = 2.5364964050934163E-08;
        private readonly int mh_offset = 2;
        /// <summary>
        /// Every property method divides by powers of v - mh_b; v equal to mh_b gives an infinite
        /// or NaN double, not an exception.
        /// </summary>
        private readonly double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Decay rate in exp(-mh_K*T/Tcr) on the mh_C terms; the factor is about 0.00604 at T =
        /// Tcr.
        /// </summary>
        private readonly double mh_K = 5.108610128493509;
        /// <summary>
        /// Read only inside the mh_extended blocks, which are skipped while that flag is false.
        /// </summary>
        private readonly double mh_alpha = 0;
        private readonly double mh_cdot = 0.0;
        /// <summary>
        /// Fixed offsets added last in h_Tv and s_Tv; they move the zero of h and s only.
        /// </summary>
        private readonly double mh_href = 0.0;
        private readonly double mh_sref = -1306.7449553442102;

        #endregion

        #region properties

        public override string Fluid { get { return "R470A"; } }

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
		/// mh_b)^(i+2) for i = 0..3. It returns true in all cases.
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
		        // Because mh_vi is raised first, i = 0 uses bv^2 and i = 3 uses bv^5. At v = vcr,
		        // bv ≈ 0.0012955 and bv^5 ≈ 3.65e-15.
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
		/// Calls p_Tv for the p*v - R*T term, then adds a residual part from mh_A and mh_C, a
		/// temperature-only mh_cp part, and mh_href.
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
				// mh_di is (i+1)*bv^(i+1), taken before mh_vi is raised; at i = 3 it is 4bv^4, one
				// power lower than in p_Tv.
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
			// Factor exp(-x)*(1 + x) with x = mh_K*T/Tcr, about 0.0369 at T = Tcr.
			mh_hC = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * mh_hC;
            mh_hT = 0.0;
			var mh_TT = T; 
			for (var mh_i = 0; mh_i < 5; mh_i++)
			{
				// Terms cp_i*T^(i+1)/(i+1) for i = 0..4; cp_3 gives cp_3*T^4/4.
				mh_hT = mh_hT + mh_cp[mh_i] * mh_TT / (1 + mh_i); 
				mh_TT = mh_TT * T;
			}
			mh_hX = log(T);
			mh_hT = mh_hT + mh_cp[5] * mh_hX;
			mh_TT = T; 
			// Gives -cp_6/T, -cp_7/(2T^2) and -cp_8/(3T^3), the last being zero since cp_8 is 0.
			for (var mh_i = 6; mh_i < 9; mh_i++)
			{
				mh_hT = mh_hT + mh_cp[mh_i] / ((5 - mh_i) * mh_TT);
				mh_TT = mh_TT * T;
			}
			// p comes from p_Tv at the same T and v.
			mh_hres = p * v - R * T;
			h = mh_hR + mh_hC + mh_hT + mh_hres + mh_href;
            return true;
		}

		/// <summary>
		/// Mirrors h_Tv with three changes. The residual sum uses mh_B and is negated. The mh_C sum
		/// is scaled by mh_K/Tcr*exp(-mh_K*T/Tcr), about 8.53e-5 at T = Tcr. The mh_cp terms sit
		/// one power of T lower.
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
			// Starts at cp_0*ln T; i = 1..4 then add cp_i*T^i/i.
			mh_hX = mh_cp[0] * log(T);
			for (var mh_i = 1; mh_i < 5; mh_i++)
			{
				mh_hX = mh_hX + mh_cp[mh_i] * mh_TT / mh_i;
				mh_TT = mh_TT * T;
			}
			mh_TT = T; 
			// Terms cp_i/((4 - i)*T^(i-4)) for i = 5..8, running from -cp_5/T to -cp_8/(4T^4).
			for (var mh_i = 5; mh_i < 9; mh_i++)
			{
				mh_hX = mh_hX + mh_cp[mh_i] / ((4 - mh_i) * mh_TT);
				mh_TT = mh_TT * T;
			}
			// For v = 0.1 and T = 350, (v - mh_b)/T ≈ 2.83e-4.
			var mh_bR = R*log(mh_bv / T);
			s = mh_hR + mh_hC + mh_hX + mh_bR + mh_sref;
			return true;
		}

		/// <summary>
		/// Passes Tmin and 80.0, as bnd_p_T_D does, plus the coefficient field by ref and T, to
		/// evaluate_cheb_1d.
		/// </summary>
		public override bool bnd_p_T_B(double T, out double _out)
		{
		    var ret = evaluate_cheb_1d(Tmin, 80.0, ref bnd_p_T_B_coeffs, ref T, out _out);
		    return ret;
		}

		public override bool bnd_p_T_D(double T, out double _out)
		{
		    var ret = evaluate_cheb_1d(Tmin, 80.0, ref bnd_p_T_D_coeffs, ref T, out _out);
		    return ret;
        }

		/// <summary>
		/// Newton search for the T at which bnd_p_T_B equals p_sat, starting at (Tmin + Tcr)/2 ≈
		/// 277.499.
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
                // Forward-difference slope; a value near zero makes the next correction very
                // large.
                var dpsatdT = (pspl2 - pspl1) / dT_step;
		        double stabilize;
                // For example, a mismatch of 2000 over a slope of 400 moves 1.25 in the first six
                // iterations, then 5.
                if (i > nstab_default) stabilize = 1.0; else stabilize = stab_default;
                T2 = T1 - stabilize * (pspl1 - p_sat) / dpsatdT;
                // The pressure test uses pspl1 from T1, but T2, one step further, is returned.
                if (rel_diff(ref T1, ref T2) < rel_diff_limit && rel_diff(ref pspl1, ref p_sat) < rel_diff_limit)
                {
                    T = T2;
                    return true;
                }

                T1 = T2;
            }
            // Reached when no iteration within iter_max_default meets both tests.
            T = double.NaN;
            return false;
		}
		
		/// <summary>
		/// Uses the start, damping and stop rule of T_B_p, applied to bnd_p_T_D.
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
		/// Indices 0..3 feed p_Tv and h_Tv; index 4 is read only in the mh_extended blocks.
		/// </summary>
		private System.Collections.Generic.List<double> mh_A = new System.Collections.Generic.List<double>{		    -133.520640267309, 
		        0.383055242306873, 
                -0.00156249994679794, 
                5.50411766003612E-06, 
                0 };
        
        /// <summary>
        /// Coefficients linear in T within p_Tv; s_Tv builds its residual part from these.
        /// </summary>
        private System.Collections.Generic.List<double> mh_B = new System.Collections.Generic.List<double>{ 
                0.111606057223498, 
                -0.000488291268872771, 
                2.96243538065019E-06, 
                -1.18851699362356E-08, 
                0 };

		/// <summary>
		/// Combined with exp(-mh_K*T/Tcr) in p_Tv and with matching factors in h_Tv and s_Tv.
		/// </summary>
		private System.Collections.Generic.List<double> mh_C = new System.Collections.Generic.List<double>{ 
		    -2144.6374772337, 
            2.52515909031852, 
            0.0302152220603037, 
            -0.000147759150488116, 
            0 };

        /// <summary>
        /// Turns on the fifth-term blocks in p_Tv, h_Tv and s_Tv.
        /// </summary>
        private bool mh_extended = false;

		/// <summary>
		/// h_Tv and s_Tv map these nine entries to different powers of T, so the order matters to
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
        /// Twenty-six coefficients read in list order by evaluate_cheb_1d.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_B_coeffs = new System.Collections.Generic.List<double>
		{
		    1804481.26849553, 
            2466354.74706584, 
            802703.943688511, 
            92418.4794591823, 
            -13793.5112155411, 
            -7395.88916173209, 
            -3283.93267105776, 
            -1790.84247037527, 
		    -931.181282045891, 
            -483.672199403327, 
		    -253.198321001069, 
		    -134.272728069878, 
            -72.9072963572660000000000000000004, 
		    -40.7572109035721, 
		    -23.4885731614748, 
		    -13.7682474455512, 
	        -7.96634824827444, 
	        -4.3660973940944, 
            -2.15976842466468, 
		    -0.9010954711537009999999999999998, 
            -0.263957385293689, 
		    -0.0323679707417179999999999999999995, 
		    0.00908074158822164, 
            -0.0440389117682742, 
            -0.0554326199149199, 
            -0.0943971936039343
        };

        /// <summary>
        /// Shares the fixed arguments of the bnd_p_T_B list; only these values tell the two curves
        /// apart.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_D_coeffs = new System.Collections.Generic.List<double>
        {
            1251158.57069164, 
            1893942.34903813, 
            830673.961680803, 
            211041.807442425, 
            35227.7536885906, 
            9136.12759217968, 
            4346.34356807922, 
            1975.00245012249, 
		    939.778058061202, 
            472.859460859518, 
		    241.004906663447, 
		    126.311979142502, 
            68.0634023868743, 
		    37.2025986264535, 
		    20.4727755911504, 
		    11.3722492143531, 
	        6.41777938198885, 
	        3.67086804356841, 
            2.09189514979587, 
		    1.18815507278601, 
            0.673777573337114000000000000000002, 
		    0.394578582920116, 
		    0.222012331711616, 
            0.132348589695275, 
            0.0624201360346745, 
            0.0602779388403866
        };
        #endregion
    }
}

/*
 * Supplies the R427A property model. p_Tv sums R·T/(v − b) and (A + B·T + C·exp(−K·T/Tcr))/(v −
 * b)^n terms, and h_Tv and s_Tv call it before adding volume integrals of the same coefficients
 * and integrals of an ideal-gas cp polynomial. bnd_p_T_B and bnd_p_T_D evaluate Chebyshev fits of
 * boundary pressure against temperature. T_B_p and T_D_p invert those fits with a damped Newton
 * search from a fixed guess. Fields are only read, never written, so no call order is required.
 */
using BrateVik.Core.Units;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R427A")]
    public class R427A : Refrigerant, IRefrigerant {

        public R427A() : base()
        {

        }


        /// <summary>
        /// new hides the inherited constants. Callers that see this object as a Refrigerant get
        /// these values through the get_const_* overrides.
        /// </summary>
        public new const double pcr = 4406382.849803185;
        public new const double Tcr = 358.63968383169976;
        public new const double vcr = 0.0020411886733098595;
        public new const double R = 91.92936836365142;
        public new const double pmin = 6571.489674027247;
        public new const double pmax = 3439467.597561032;
        public new const double Tmin = 183.14999999999998;
        public new const double Tmax = 463.15;
        public new const double vmin = 0.0006612258723844985;
        public new const double vmax = 6.477691508678549;
        /// <summary>
        /// T_B_p and T_D_p stop only when both the relative temperature step and the relative
        /// pressure residual fall below this value.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Newton step limit for T_B_p and T_D_p.
        /// </summary>
        private const int iter_max_default = 100;
        /// <summary>
        /// While the step index is at most 5, the step is multiplied by stab_default = 0.25. After
        /// that it is multiplied by 1.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        /// <summary>
        /// Temperature increment for the forward-difference slope of a boundary curve.
        /// </summary>
        private const double dT_step = 0.0043754041427467374;
        private const double dv_step = 2.4902501814380285e-08;
        private const int mh_offset = 2;
        /// <summary>
        /// Subtracted from v in every volume term, so v above this value keeps v − b positive. v =
        /// b divides R·T by zero.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Sets tau = exp(−K·T/Tcr), which is about 0.0060 at T = Tcr and larger at lower T.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Entropy offset added by s_Tv. It sets the entropy zero and drops out of differences.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;
        public override string Fluid { get { return "R427A"; } }

        public override double get_const_pcr
        { get { return pcr; } }

        public override double get_const_Tcr
        { get { return Tcr; } }

        public override double get_const_vcr
        { get { return vcr; } }

        public override double get_const_R
        { get { return R; } }

        public override double get_const_pmin
        { get { return pmin; } }

        public override double get_const_pmax
        { get { return pmax; } }

        public override double get_const_Tmin
        { get { return Tmin; } }

        public override double get_const_Tmax
        { get { return Tmax; } }

        public override double get_const_vmax
        { get { return vmax; } }
        private System.Collections.Generic.List<double> mh_A = new System.Collections.Generic.List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0.0 };


        private System.Collections.Generic.List<double> mh_B = new System.Collections.Generic.List<double> { 0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0.0 };

        private System.Collections.Generic.List<double> mh_C = new System.Collections.Generic.List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 };

        /// <summary>
        /// Keeps the index-4 term out of p, h and s while false.
        /// </summary>
        private bool mh_extended = false;

        /// <summary>
        /// cp = cp[0] + cp[1]·T + … + cp[4]·T^4 + cp[5]/T + … + cp[8]/T^4, integrated term by term
        /// in h_Tv and s_Tv.
        /// </summary>
        private System.Collections.Generic.List<double> mh_cp = new System.Collections.Generic.List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0 };

        /// <summary>
        /// Returns true for any input. Values of v at or below mh_b give a zero or negative v − b
        /// in the divisors.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double tau = Refrigerant.exp(-mh_K * T / Tcr);
            double v_m = v - mh_b;
            p = R * T / v_m;
            double Kf;
            double vm;
            double K;
            vm = v_m;
            for (int I = 0; I < 4; I ++)
            {
                // Multiplying first makes the first divisor (v − b)^2.
                vm = vm * v_m;
                p = p + (mh_A[I] + mh_B[I] * T + mh_C[I] * tau) / vm;
            }

            K = mh_alpha * v;
            if (mh_extended && K < 50.0)
            {
                Kf = Refrigerant.exp(K);
                p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * tau) / (Kf * (1.0 + mh_cdot * Kf));
            }
            return true;
        }


        /// <summary>
        /// h = ∫(T·∂p/∂T − p)dv from infinite volume to v, plus ∫cp dT from T = 0, plus p·v − R·T,
        /// which converts the energy sum to enthalpy.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            // The pressure from p_Tv supplies the p·v term. A failed call gives NaN and false.
            if (!(p_Tv(ref T, ref v, out p)))
            {
                h = 0.0 / 0.0;
                return false;
            }
            double v_m = v - mh_b;
            double p_Taa = 0.0;
            double p_Tbb = 0.0;
            double vm = v_m;
            double vf = 0.0;
            for (int I = 0;  I < 4; I ++)
            {
                // The divisor (I + 1)·(v − b)^(I+1) comes from integrating (v − b)^−(I+2) to
                // infinite volume. B·T cancels in T·∂p/∂T − p, leaving only A and C.
                vf = ((double)I - 1.0 + 2.0) * vm;
                vm = v_m * vm;
                p_Taa = p_Taa + mh_A[I] / vf;
                p_Tbb = p_Tbb + mh_C[I] / vf;
            }

            double Kf;
            double K;
            K = mh_alpha * v;
            if (mh_extended && K < 40.0)
            {
                double Ke = Refrigerant.exp(-K);
                double K1 = K * (Ke - mh_cdot * (1.0 + K * Ke));
                p_Taa = p_Taa + mh_A[4] * K1;
                p_Tbb = p_Tbb + mh_C[4] * K1;
            }

            Kf = Refrigerant.exp(0.0 - mh_K * T / Tcr);
            // T·∂p/∂T − p carries C·tau·(1 + K·T/Tcr), hence this factor. At T = Tcr it is 0.0060
            // × 6.11 ≈ 0.037.
            p_Tbb = Kf * (1.0 + mh_K * T / Tcr) * p_Tbb;
            double integral_cp_Tdt = 0.0;
            double Tk;
            double cpTt;
            Tk = T;
            
            /* Integral of cp wrt Tref=0 */
            for (int I = 0; I < 5; I ++)
            {
                integral_cp_Tdt = integral_cp_Tdt + mh_cp[I] * Tk / (1.0 + (double)I);
                Tk = Tk * T;
            }

            // Integral of cp[5]/T is cp[5]·ln T, which requires positive T.
            integral_cp_Tdt = integral_cp_Tdt + mh_cp[5] * Refrigerant.log(T);
            Tk = T;
            for (int I = 6; I < 9; I ++)
            {
                // I = 6 gives −cp[6]/T, the integral of cp[6]/T^2, and each later term's divisor
                // gains a factor of T.
                integral_cp_Tdt = integral_cp_Tdt + mh_cp[I] / ((5.0 - (double)I) * Tk);
                Tk = Tk * T;
            }

            cpTt = 0.0;
            double hi1 = p - 0.0;
            h = p_Taa + p_Tbb + integral_cp_Tdt + ((hi1 * v - R * T) + (cpTt + 0.0));
            return true;
        }


        /// <summary>
        /// s = ∫(∂p/∂T)dv from infinite volume to v, plus ∫cp/T dT, plus R·ln((v − b)/T), plus
        /// mh_sref.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            if (!(p_Tv(ref T, ref v, out p)))
            {
                s = 0.0 / 0.0;
                return false;
            }
            double v_m = v - mh_b;
            double p_Taa = 0.0;
            double p_Tbb = 0.0;
            double vm = v_m;
            double vf = 0.0;
            for (int I = 0; I < 4; I ++)
            {
                vf = ((double)I - 1.0 + 2.0) * vm;
                vm = v_m * vm;
                // ∂p/∂T of a power term is (B − C·tau·K/Tcr)/(v − b)^n, so B and C are summed here
                // with the divisors of h_Tv.
                p_Taa = p_Taa + mh_B[I] / vf;
                p_Tbb = p_Tbb + mh_C[I] / vf;
            }

            double Kf;
            double K;
            K = mh_alpha * v;
            if (mh_extended && K < 40.0)
            {
                double Ke = Refrigerant.exp(-K);
                double K1 = K * (Ke - mh_cdot * (1.0 + K * Ke));
                p_Taa = p_Taa + mh_A[4] * K1;
                p_Tbb = p_Tbb + mh_C[4] * K1;
            }

            // The integral from infinite volume gives the B sum a negative sign, while the C sum
            // keeps a positive sign after scaling by K·tau/Tcr.
            p_Taa = -p_Taa;
            Kf = Refrigerant.exp(0.0 - mh_K * T / Tcr);
            p_Tbb = mh_K * Kf / Tcr * p_Tbb;
            double integral_cp_T2dt = 0.0;
            double Tk;
            Tk = T;
            // ∫cp[0]/T dT is cp[0]·ln T, and for I = 1 to 4 the integral is cp[I]·T^I/I.
            integral_cp_T2dt = mh_cp[0] * Refrigerant.log(T);
            for (int I = 1; I < 5; I ++)
            {
                integral_cp_T2dt = integral_cp_T2dt + mh_cp[I] * Tk / (double)I;
                Tk = Tk * T;
            }

            Tk = T;
            for (int I = 5; I < 9; I ++)
            {
                // I = 5: ∫cp[5]/T^2 dT = −cp[5]/T, matching the −T divisor.
                integral_cp_T2dt = integral_cp_T2dt + mh_cp[I] / ((4.0 - (double)I) * Tk);
                Tk = Tk * T;
            }

            // Uses v − b rather than v, consistent with the leading pressure term.
            double hf1 = R * Refrigerant.log(v_m / T);
            s = p_Taa + p_Tbb + integral_cp_T2dt + hf1 + mh_sref;
            return true;
        }


        /// <summary>
        /// Chebyshev coefficients for the B curve. bnd_p_T_B passes them with a lower value 10 K
        /// above Tmin, 193.15, and 77.5.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_B_coeffs = new System.Collections.Generic.List<double> { 1152928.77662997, 1678743.94480746, 657960.943795151, 129439.399954463, 8813.5650753475, 66.0566943392538, 275.836523704263, 32.9429524783756, -18.7652280959192, -17.7094989056878, -13.7483209244672, -8.45789225450911, -4.57800176801199, -2.4512406763129, -1.40688946638324, -0.833890124678151, -0.442997336671618, -0.202764461013245, -0.116996288679001, -0.10945694693097, -0.0763806195653289, -0.014035264752028, 0.0134542024362659, -0.0104184944544004, -0.0231158276196098, -0.0190974641221539 };

        private System.Collections.Generic.List<double> bnd_p_T_D_coeffs = new System.Collections.Generic.List<double> { 1050838.74182686, 1566699.65440113, 654527.742777293, 146799.096225733, 16142.9765570841, 2344.97073861211, 1258.24333648425, 485.321857078395, 195.655773285609, 91.7526835684037, 42.3660962156266, 20.016737174647, 10.0184022460297, 5.24765053647686, 2.76215582570575, 1.40959797828832, 0.700952721311628, 0.36993089445405, 0.230756790163797, 0.177951913306561, 0.111810347159729, 0.0338026706444723, -0.0527998068109862, -0.0511252519634801, -0.0170783836990241, 0.0607591909216239 };

        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool __ret = Refrigerant.evaluate_cheb_1d(193.14999999999998, 77.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return __ret;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool __ret = Refrigerant.evaluate_cheb_1d(193.14999999999998, 77.5, ref bnd_p_T_D_coeffs, ref T, out _out);
            return __ret;
        }

        /// <summary>
        /// Newton search for the T where the B curve equals p_sat, starting from a fixed guess.
        /// Example: bp − p_sat = 8000 with slope 4000 per kelvin moves T by 0.5 in the damped phase
        /// and by 2 afterwards.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_g = 270.89484191584984;
            double stab;        
            double T_lt;
            double bp;
            double dp;
            double dbpdT;
            for (int i = 0; i < iter_max_default; i ++)
            {
                bnd_p_T_B(T_g, out bp);
                T_lt = T_g + dT_step;
                bnd_p_T_B(T_lt, out dp);
                // If the two curve values are equal, dbpdT is zero and the next step is infinite
                // or NaN.
                dbpdT = (dp - bp) / dT_step;
                if (i > nstab_default)
                    stab = 1.0;
                else
                    stab = stab_default;

                T_lt = T_g - stab * (bp - p_sat) / dbpdT;
                // The pressure test uses bp from the guess before the step, so a match plus a tiny
                // step is required. T_lt is returned.
                if (Refrigerant.rel_diff(ref T_g, ref T_lt) < rel_diff_limit && Refrigerant.rel_diff(ref bp, ref p_sat) < rel_diff_limit)
                {
                    T = T_lt;
                    {
                        return true;
                    }
                }
                T_g = T_lt;
            }
            // No pair of tests passed within iter_max_default steps.
            T = double.NaN;
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors T_B_p on the D curve via bnd_p_T_D, sharing its guess, increment, damping and
        /// limits.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_g = 270.89484191584984;
            double stab;        
            double T_lt;
            double bp;
            double dp;
            double dbpdT;
            for (int i = 0; i < iter_max_default; i ++)
            {
                bnd_p_T_D(T_g, out bp);
                T_lt = T_g + dT_step;
                bnd_p_T_D(T_lt, out dp);
                dbpdT = (dp - bp) / dT_step;
                if (i > nstab_default)
                    stab = 1.0;
                else
                    stab = stab_default;

                T_lt = T_g - stab * (bp - p_sat) / dbpdT;
                if (Refrigerant.rel_diff(ref T_g, ref T_lt) < rel_diff_limit && Refrigerant.rel_diff(ref bp, ref p_sat) < rel_diff_limit)
                {
                    T = T_lt;
                    {
                        return true;
                    }
                }
                T_g = T_lt;
            }
            T = double.NaN;
            {
                return false;
            }
        }
    }
}

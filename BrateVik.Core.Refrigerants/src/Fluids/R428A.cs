/*
 * Supplies the R428A property model. Pressure comes from R·T/(v − b) plus four (A + B·T +
 * C·tau)/(v − b)^n terms. Enthalpy and entropy reuse that pressure, integrate the same
 * coefficients over volume, and add integrals of an ideal-gas cp polynomial. Boundary pressure
 * against temperature comes from two Chebyshev fits, which T_B_p and T_D_p invert by damped Newton
 * steps from a fixed guess. No method changes a field, so calls are independent of order.
 */
using BrateVik.Core.Units;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R428A")]
    public class R428A : Refrigerant, IRefrigerant {

        public R428A() : base()
        {

        }


        /// <summary>
        /// These hide inherited constants of the same name. Polymorphic callers read them through
        /// the get_const_* overrides.
        /// </summary>
        public new const double pcr = 3644081.659546714;
        public new const double Tcr = 341.14159938665347;
        public new const double vcr = 0.001933272306985448;
        public new const double R = 77.32396127874281;
        public new const double pmin = 21279.764704274345;
        public new const double pmax = 3409465.3462019386;
        public new const double Tmin = 183.14999999999998;
        public new const double Tmax = 523.15;
        public new const double vmin = 0.0006601404401223674;
        public new const double vmax = 1.9001844732098097;
        /// <summary>
        /// Relative tolerance that both the temperature step and the pressure residual must meet in
        /// T_B_p and T_D_p.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Step limit for the Newton searches.
        /// </summary>
        private const int iter_max_default = 100;
        /// <summary>
        /// Step indices 0 to 5 use 0.25 of the Newton step, and later indices use the full step.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        /// <summary>
        /// Forward-difference increment in T for boundary-curve slopes.
        /// </summary>
        private const double dT_step = 0.004161927512517172;
        private const double dv_step = 2.3585922145222464e-08;
        private const int mh_offset = 2;
        /// <summary>
        /// v − b appears in every volume divisor and logarithm, so v must exceed this value.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// tau = exp(−K·T/Tcr) ≈ 0.0060 when T = Tcr.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Added to each s_Tv result, so it moves the entropy zero and cancels in differences.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;
        public override string Fluid { get { return "R428A"; } }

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
        /// The index-4 term stays out of p, h and s while this is false.
        /// </summary>
        private bool mh_extended = false;

        /// <summary>
        /// cp polynomial: entries 0 to 4 multiply T^0 to T^4, and entries 5 to 8 multiply T^-1 to
        /// T^-4.
        /// </summary>
        private System.Collections.Generic.List<double> mh_cp = new System.Collections.Generic.List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0 };

        /// <summary>
        /// Always reports success. Range checks on T and v are left to the caller.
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
                // Raising vm before the division makes the first power (v − b)^2.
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
        /// Sums ∫(T·∂p/∂T − p)dv from infinite volume to v, ∫cp dT from zero, and p·v − R·T, which
        /// turns the energy sum into enthalpy.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            // p feeds the p·v term. A failed pressure yields NaN and false.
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
                // Integrating (v − b)^−(I+2) out to infinite volume gives the (I + 1)·(v −
                // b)^(I+1) divisor. B·T cancels in T·∂p/∂T − p, so only A and C appear.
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
            // The C part of T·∂p/∂T − p is C·tau·(1 + K·T/Tcr), which is about 0.037·C at T = Tcr.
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

            // cp[5]/T integrates to cp[5]·ln T, so T must be positive.
            integral_cp_Tdt = integral_cp_Tdt + mh_cp[5] * Refrigerant.log(T);
            Tk = T;
            for (int I = 6; I < 9; I ++)
            {
                // For I = 6 the term is −cp[6]/T, and each following term's divisor carries one
                // more T.
                integral_cp_Tdt = integral_cp_Tdt + mh_cp[I] / ((5.0 - (double)I) * Tk);
                Tk = Tk * T;
            }

            cpTt = 0.0;
            double hi1 = p - 0.0;
            h = p_Taa + p_Tbb + integral_cp_Tdt + ((hi1 * v - R * T) + (cpTt + 0.0));
            return true;
        }


        /// <summary>
        /// Entropy is ∫(∂p/∂T)dv from infinite volume to v, plus ∫cp/T dT, plus R·ln((v − b)/T),
        /// plus the mh_sref offset.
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
                // ∂p/∂T per power term is (B − C·tau·K/Tcr)/(v − b)^n, so B and C share the h_Tv
                // divisors.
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

            // The integral from infinite volume makes the B part negative. The C part is scaled by
            // K·tau/Tcr next.
            p_Taa = -p_Taa;
            Kf = Refrigerant.exp(0.0 - mh_K * T / Tcr);
            p_Tbb = mh_K * Kf / Tcr * p_Tbb;
            double integral_cp_T2dt = 0.0;
            double Tk;
            Tk = T;
            // cp[0]/T integrates to cp[0]·ln T, and cp[I]·T^(I−1) to cp[I]·T^I/I.
            integral_cp_T2dt = mh_cp[0] * Refrigerant.log(T);
            for (int I = 1; I < 5; I ++)
            {
                integral_cp_T2dt = integral_cp_T2dt + mh_cp[I] * Tk / (double)I;
                Tk = Tk * T;
            }

            Tk = T;
            for (int I = 5; I < 9; I ++)
            {
                // For I = 5, ∫cp[5]/T^2 dT = −cp[5]/T.
                integral_cp_T2dt = integral_cp_T2dt + mh_cp[I] / ((4.0 - (double)I) * Tk);
                Tk = Tk * T;
            }

            // v − b replaces v here, in step with the R·T/(v − b) term of p_Tv.
            double hf1 = R * Refrigerant.log(v_m / T);
            s = p_Taa + p_Tbb + integral_cp_T2dt + hf1 + mh_sref;
            return true;
        }


        /// <summary>
        /// Chebyshev coefficients for the B curve. bnd_p_T_B passes 198.15, which is 15 K above
        /// Tmin, and 70.0 to the shared evaluator.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_B_coeffs = new System.Collections.Generic.List<double> { 1132235.7366891, 1590196.40252558, 578896.139849686, 106167.495961676, 9288.50404791482, 1688.33566306615, 862.447347231244, 349.187987457268, 160.935664378113, 75.6206077408425, 35.6799525205571, 18.2487058159367, 9.50283000253462, 4.75562722022027, 2.38706118743704, 1.24128191910928, 0.6280804686773, 0.292328581629478, 0.124882257560086, 0.0431714481079597, 0.00394432270284125, -0.0142329340332112, -0.0176536416776603, -0.0183631007543209, -0.0131809222544978, -0.0113375671529303 };

        private System.Collections.Generic.List<double> bnd_p_T_D_coeffs = new System.Collections.Generic.List<double> { 1123164.96849126, 1583258.23238407, 580644.505912592, 108086.068873737, 10147.8857795547, 2092.21403001564, 1075.47494703416, 472.260108722042, 236.835224460891, 123.380224050481, 66.1056711356232, 38.0280744649792, 22.6125582454755, 13.5158602416302, 8.26559951991032, 5.22653375445198, 3.35522648298967, 2.1659393873238, 1.42190856473957, 0.945748456274219, 0.615858749542544, 0.408742578980384, 0.277832605540965, 0.192056326270147, 0.112539915860149, 0.0596939705462126 };

        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool __ret = Refrigerant.evaluate_cheb_1d(198.14999999999998, 70.0, ref bnd_p_T_B_coeffs, ref T, out _out);
            return __ret;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool __ret = Refrigerant.evaluate_cheb_1d(198.14999999999998, 70.0, ref bnd_p_T_D_coeffs, ref T, out _out);
            return __ret;
        }

        /// <summary>
        /// Solves B curve(T) = p_sat by Newton steps from a fixed guess with a forward-difference
        /// slope. Example: a residual of 6000 at a slope of 3000 per kelvin gives a damped step of
        /// 0.5 and a later full step of 2.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_g = 262.1457996933267;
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
                // Equal curve values give a zero slope and an infinite or NaN step.
                dbpdT = (dp - bp) / dT_step;
                if (i > nstab_default)
                    stab = 1.0;
                else
                    stab = stab_default;

                T_lt = T_g - stab * (bp - p_sat) / dbpdT;
                // bp comes from the old guess, so both the pressure match and the small step must
                // hold before T_lt is returned.
                if (Refrigerant.rel_diff(ref T_g, ref T_lt) < rel_diff_limit && Refrigerant.rel_diff(ref bp, ref p_sat) < rel_diff_limit)
                {
                    T = T_lt;
                    {
                        return true;
                    }
                }
                T_g = T_lt;
            }
            // All iter_max_default steps passed without meeting both tests.
            T = double.NaN;
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the T_B_p search on the D curve via bnd_p_T_D, with the same guess, increment,
        /// damping and limits.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_g = 262.1457996933267;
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

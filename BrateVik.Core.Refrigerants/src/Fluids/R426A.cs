/*
 * Supplies the R426A property model. p_Tv computes pressure as R·T/(v − b) plus (A + B·T +
 * C·tau)/(v − b)^n terms, where tau = exp(−K·T/Tcr). h_Tv and s_Tv first call p_Tv, then integrate
 * the same A, B and C lists over volume and add integrals of an ideal-gas cp polynomial. Two
 * Chebyshev-fitted boundary pressure curves give pressure from temperature, and T_B_p and T_D_p
 * invert them by damped Newton iteration. No method writes a field, so the calls may come in any
 * order.
 */
using BrateVik.Core.Units;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R426A")]
    public class R426A : Refrigerant, IRefrigerant {

        public R426A() : base()
        {

        }


        /// <summary>
        /// The new modifier hides the base class constants of the same name. Code holding a
        /// Refrigerant reference reads this fluid's values through the get_const_* overrides, not
        /// through these fields.
        /// </summary>
        public new const double pcr = 4018104.9985931306;
        public new const double Tcr = 372.14337612402716;
        public new const double vcr = 0.0019874814810496148;
        public new const double R = 81.86866078415503;
        public new const double pmin = 8419.424175156646;
        public new const double pmax = 2706689.3158522346;
        public new const double Tmin = 203.14999999999998;
        public new const double Tmax = 443.15;
        public new const double vmin = 0.0006785294013587891;
        public new const double vmax = 4.30741177276999;
        /// <summary>
        /// Convergence tolerance for T_B_p and T_D_p. Both the relative change in temperature and
        /// the relative pressure residual must fall below it.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Upper bound on Newton steps in T_B_p and T_D_p before they give up.
        /// </summary>
        private const int iter_max_default = 100;
        /// <summary>
        /// Steps with index 0 to 5 (six in all) are scaled by stab_default = 0.25. From index 6 on,
        /// the full Newton step is taken.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        /// <summary>
        /// Forward-difference increment in T, used to estimate the slope of a boundary curve.
        /// </summary>
        private const double dT_step = 0.004540149188713131;
        private const double dv_step = 2.42472740688053e-08;
        private const int mh_offset = 2;
        /// <summary>
        /// Every volume term uses v − b, so v must stay above this value. At v = b the leading
        /// R·T/(v − b) term divides by zero.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Exponent scale in tau = exp(−K·T/Tcr). At T = Tcr, tau = exp(−5.1086) ≈ 0.0060.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Constant added to every entropy from s_Tv. It fixes the entropy zero point and cancels
        /// in entropy differences.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;
        public override string Fluid { get { return "R426A"; } }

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
        /// While false, only indices 0 to 3 of mh_A, mh_B and mh_C enter p, h and s.
        /// </summary>
        private bool mh_extended = false;

        /// <summary>
        /// Ideal-gas cp coefficients. Indices 0 to 4 multiply T^0 to T^4, and indices 5 to 8
        /// multiply T^-1 to T^-4. h_Tv integrates cp and s_Tv integrates cp/T term by term.
        /// </summary>
        private System.Collections.Generic.List<double> mh_cp = new System.Collections.Generic.List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0 };

        /// <summary>
        /// Sums the ideal-gas-like term and four power terms in 1/(v − b). It does no range check
        /// on T or v and returns true.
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
                // vm is raised before it is used, so the first pass divides by (v − b)^2, not by
                // (v − b).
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
        /// Builds h from three parts: the volume integral of T·(∂p/∂T) − p from infinite volume to
        /// v, the integral of ideal-gas cp from T = 0, and p·v − R·T. The last part turns the
        /// energy sum into enthalpy.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            // p is needed for the p·v term at the end. If p_Tv reports failure, h is NaN and false
            // is returned.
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
                // vf = (I + 1)·(v − b)^(I+1), the divisor from integrating 1/(v − b)^(I+2) out to
                // infinite volume. The B·T part cancels in T·∂p/∂T − p, so only A and C are
                // summed.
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
            // The C terms enter T·∂p/∂T − p as −C·tau·(1 + K·T/Tcr), so the C sum is scaled by
            // that factor. At T = Tcr it is about 0.0060 × 6.11 ≈ 0.037.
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

            // cp[5]/T integrates to cp[5]·ln T, which needs T > 0.
            integral_cp_Tdt = integral_cp_Tdt + mh_cp[5] * Refrigerant.log(T);
            Tk = T;
            for (int I = 6; I < 9; I ++)
            {
                integral_cp_Tdt = integral_cp_Tdt + mh_cp[I] / ((5.0 - (double)I) * Tk);
                Tk = Tk * T;
            }

            cpTt = 0.0;
            double hi1 = p - 0.0;
            h = p_Taa + p_Tbb + integral_cp_Tdt + ((hi1 * v - R * T) + (cpTt + 0.0));
            return true;
        }


        /// <summary>
        /// Sums four parts: the volume integral of ∂p/∂T from infinite volume to v, the integral of
        /// cp/T, R·ln((v − b)/T), and the constant mh_sref.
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
                // ∂p/∂T of each power term is (B − C·tau·K/Tcr)/(v − b)^n. The sums therefore use
                // B and C with the same divisors as h_Tv.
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

            // Integrating from infinite volume down to v makes the B part negative. The C part
            // stays positive, scaled by K·tau/Tcr below.
            p_Taa = -p_Taa;
            Kf = Refrigerant.exp(0.0 - mh_K * T / Tcr);
            p_Tbb = mh_K * Kf / Tcr * p_Tbb;
            double integral_cp_T2dt = 0.0;
            double Tk;
            Tk = T;
            // cp[0]/T integrates to cp[0]·ln T, and terms 1 to 4 give cp[I]·T^I/I.
            integral_cp_T2dt = mh_cp[0] * Refrigerant.log(T);
            for (int I = 1; I < 5; I ++)
            {
                integral_cp_T2dt = integral_cp_T2dt + mh_cp[I] * Tk / (double)I;
                Tk = Tk * T;
            }

            Tk = T;
            for (int I = 5; I < 9; I ++)
            {
                // For I = 5 the divisor is −T, since cp[5]/T^2 integrates to −cp[5]/T.
                integral_cp_T2dt = integral_cp_T2dt + mh_cp[I] / ((4.0 - (double)I) * Tk);
                Tk = Tk * T;
            }

            // The ideal-gas volume term uses v − b in place of v, matching the R·T/(v − b) term of
            // p_Tv.
            double hf1 = R * Refrigerant.log(v_m / T);
            s = p_Taa + p_Tbb + integral_cp_T2dt + hf1 + mh_sref;
            return true;
        }


        /// <summary>
        /// Chebyshev coefficients for the B boundary pressure against T. bnd_p_T_B hands them to
        /// Refrigerant.evaluate_cheb_1d with Tmin and 75.0.
        /// </summary>
        private System.Collections.Generic.List<double> bnd_p_T_B_coeffs = new System.Collections.Generic.List<double> { 866233.435329316, 1261079.00241727, 497370.599498373, 100750.613226292, 7989.45809134921, 315.810667729223, 305.121940534685, 87.8951329799604, 20.7743215214867, 7.664256106497, 2.38761885006027, 0.714429228882975, 0.257774044296768, 0.103094944504462, 0.0388701174116002, 0.013551922009575, 0.00584760163516486, 0.00287020144710884, 0.00114746851501302, 0.000367781578054673, 0.000172166137109763, 8.48693990447913e-05, 2.831253712704e-05, -2.61324708663012e-07, 1.32384639034112e-05, -5.20939632578264e-06 };

        private System.Collections.Generic.List<double> bnd_p_T_D_coeffs = new System.Collections.Generic.List<double> { 851657.507186182, 1246250.16563655, 497083.328111163, 102345.221339007, 8425.58168703506, 420.774706689494, 356.324954264281, 106.7602266164, 27.3671468483651, 10.5046589600074, 3.67232996871748, 1.27935543019201, 0.486838061889541, 0.196425692252812, 0.0829795469826497, 0.0351611946898862, 0.0150536903633736, 0.00665351813478342, 0.00298305217381044, 0.00135304399402931, 0.000620877306640109, 0.000251497215493874, 7.81874035068152e-05, 5.65833874945949e-05, 6.93618717861443e-05, 4.26394455967363e-05 };

        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool __ret = Refrigerant.evaluate_cheb_1d(Tmin, 75.0, ref bnd_p_T_B_coeffs, ref T, out _out);
            return __ret;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool __ret = Refrigerant.evaluate_cheb_1d(Tmin, 75.0, ref bnd_p_T_D_coeffs, ref T, out _out);
            return __ret;
        }

        /// <summary>
        /// Finds the T at which the B curve equals p_sat by Newton iteration from a fixed guess.
        /// Example: with bp − p_sat = 10000 and a slope of 5000 per kelvin, a damped early step
        /// moves T by 0.25·10000/5000 = 0.5, and a later full step by 2.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_g = 287.6466880620136;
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
                // A zero slope makes the next step infinite or NaN.
                dbpdT = (dp - bp) / dT_step;
                if (i > nstab_default)
                    stab = 1.0;
                else
                    stab = stab_default;

                T_lt = T_g - stab * (bp - p_sat) / dbpdT;
                // bp was taken at the old guess, so success needs both a tiny step and a matching
                // pressure. The new estimate is the one returned.
                if (Refrigerant.rel_diff(ref T_g, ref T_lt) < rel_diff_limit && Refrigerant.rel_diff(ref bp, ref p_sat) < rel_diff_limit)
                {
                    T = T_lt;
                    {
                        return true;
                    }
                }
                T_g = T_lt;
            }
            // Reached only after iter_max_default steps without passing both tests.
            T = double.NaN;
            {
                return false;
            }
        }

        /// <summary>
        /// Same damped Newton search as T_B_p, run on the D curve through bnd_p_T_D, with the same
        /// starting guess, step and limits.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_g = 287.6466880620136;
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

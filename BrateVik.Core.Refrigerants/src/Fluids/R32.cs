/*
 * Computes R32 properties from temperature and specific volume, and saturation temperatures from
 * pressure. p_Tv evaluates pressure as R T/(v - mh_b) plus four terms in rising inverse powers of
 * (v - mh_b), each with an exp(-mh_K T/Tcr) part. h_Tv and s_Tv both call p_Tv first, then add
 * sums over the same coefficient lists to integrals of the mh_cp series. bnd_p_T_B and bnd_p_T_D
 * map a temperature to a pressure through evaluate_cheb_1d, and T_B_p and T_D_p invert them with
 * damped Newton steps. None of the methods write any field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BrateVik.Core.Refrigerants.Fluids
{

    /// <summary>
    /// The attribute carries the same fluid name that the Fluid property returns.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R32")]
    public class R32 : Refrigerant, IRefrigerant
    {

        /// <summary>
        /// Each getter returns the public constant of the matching name declared below, so editing
        /// a constant changes what the getter reports.
        /// </summary>
        override public String Fluid { get => "R32"; }
        override public double get_const_pcr { get => pcr; }
        override public double get_const_Tcr { get => Tcr; }
        override public double get_const_vcr { get => vcr; }
        override public double get_const_R { get => R; }
        override public double get_const_pmin { get => pmin; }
        override public double get_const_pmax { get => pmax; }
        override public double get_const_Tmin { get => Tmin; }
        override public double get_const_Tmax { get => Tmax; }
        override public double get_const_vmax { get => vmax; }

        /// <summary>
        /// The critical constants and the pmin to pmax, Tmin to Tmax and vmin to vmax bounds,
        /// reported through the getters above.
        /// </summary>
        public const double pcr = 5.782e+06;
        public const double Tcr = 351.255;
        public const double vcr = 0.0023584905591936636;
        public const double R = 159.8196956789174;
        public const double pmin = 3813.027752329785;
        public const double pmax = 5.0866422357662115e+06;
        public const double Tmin = 173.14999999999998;
        public const double Tmax = 423.15;
        /// <summary>
        /// vmin has no getter in this class, unlike vmax.
        /// </summary>
        public const double vmin = 0.0007438850712538841;
        public const double vmax = 17.733653345229055;

        /// <summary>
        /// T_B_p and T_D_p declare locals with these names and values, which shadow the constants,
        /// so editing a value here does not change those two solvers.
        /// </summary>
        const double rel_diff_limit = 1e-09;
        const double eps_limit = 5e-324;
        const int iter_max_default = 100;
        const int nstab_default = 5;
        const double stab_default = 0.25;
        const int iter_max_default_liq = 1000;
        const int nstab_default_liq = 50;
        const double stab_default_liq = 0.25;
        /// <summary>
        /// The step sizes are this factor times a critical value: dT_step = 351.255 x 1.22e-05 =
        /// 0.0042853 and dv_step = 0.00235849 x 1.22e-05 = 2.8774e-08.
        /// </summary>
        const double delta_default = 1.22e-05;
        const double dT_step = 0.004285311;
        const double dv_step = 2.8773584822162697e-08;

        /// <summary>
        /// mh_offset makes the divisor index in h_Tv and s_Tv equal to i + 1, since i - 1 + 2 = i +
        /// 1. mh_b is subtracted from v everywhere, so v must exceed mh_b for the powers and for
        /// the log in s_Tv to stay finite.
        /// </summary>
        const int mh_offset = 2;
        const double mh_b = 0.0007836150174561825;
        const double mh_K = 5.108610128493509;
        const double mh_alpha = 0;
        const double mh_cdot = 0;
        /// <summary>
        /// mh_href is added last in h_Tv and mh_sref last in s_Tv. With mh_href zero, h carries no
        /// added constant.
        /// </summary>
        const double mh_href = 0;
        const double mh_sref = -1306.7449553442102;

        /// <summary>
        /// The four-term loops read entries 0 to 3. Entry 4 is read only inside the blocks guarded
        /// by mh_extended, which is false here.
        /// </summary>
        List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.0000055041176600361, 0 };
        List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, - 0.0000000118851699362356, 0 };
        List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, - 0.000147759150488116, 0 };
        bool mh_extended = false;

        /// <summary>
        /// h_Tv and s_Tv integrate these as c(T) = cp0 + cp1 T + cp2 T^2 + cp3 T^3 + cp4 T^4 +
        /// cp5/T + cp6/T^2 + cp7/T^3 + cp8/T^4, with cp8 zero.
        /// </summary>
        List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -5.96575029017505e-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };

        /// <summary>
        /// Gives p = R T/delta plus the sum over i = 0..3 of (A_i + B_i T + C_i exp(-K T/Tcr)) /
        /// delta^(i+2), where delta = v - mh_b. It always returns true. If v equals mh_b, the
        /// divisions give an infinite or NaN pressure rather than false.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double expTTc = exp(-mh_K * T / Tcr);
            double delta = v - mh_b;
            p = R * T / delta;
            double mh_alpha = 0.0d * v;
            double mh_cdot = 0;
            double exp_a;
            // temp is multiplied before it is used, so the first term divides by delta^2 and the
            // last by delta^5.
            double temp = delta;
            for (int i = 0; i < 4; ++i)
            {
                temp *= delta;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * expTTc) / temp;
            }
            if (mh_extended && (mh_alpha < 50.0d))
            {
                exp_a = exp(mh_alpha);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * expTTc) / (exp_a * (1 + mh_cdot * exp_a));
            }
            return true;
        }

        /// <summary>
        /// p_Tv runs first because the p v - R T term needs the pressure. A false from it would
        /// give NaN and false.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p_Pa = -1;
            if (!p_Tv(ref T, ref v, out p_Pa))
            {
                h = double.NaN;
                return false;
            }

            double delta = v - mh_b;
            double h_real = 0.0d;
            double u_real = 0.0d;
            double ideltak = delta;
            double idkm1 = 0.0d;

            // After pass i, idkm1 = (i+1) delta^(i+1) and ideltak = delta^(i+2); for example, i =
            // 1 gives 2 delta^2. So h_real sums A_i/((i+1) delta^(i+1)), and u_real sums C_i over
            // the same divisors.
            for (int i = 0; i < 4; ++i)
            {
                idkm1 = (i - 1 + mh_offset) * ideltak;
                ideltak = delta * ideltak;
                h_real += mh_A[i] / idkm1;
                u_real += mh_C[i] / idkm1;
            }

            double alpha = mh_alpha * v;
            if (mh_extended && (alpha < 40.0d))
            {
                double exp_m_alpha = exp(-alpha);
                double arvw_arv = ((double.PositiveInfinity) * (exp_m_alpha - mh_cdot * (1 + (double.PositiveInfinity) * exp_m_alpha)));
                h_real += mh_A[4] * arvw_arv;
                u_real += mh_C[4] * arvw_arv;
            }

            // The factor exp(-x)(1 + x), with x = K T/Tcr, equals exp(-x) - T d(exp(-x))/dT.
            u_real *= exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr);

            double h_ideal = 0.0;
            double temp = T;
            int mh_n_temp = 5;
            // Adds cp_i T^(i+1)/(i+1) for i = 0..4, then cp5 ln T, then cp_i/((5 - i) T^(i-5)) for
            // i = 6..8. For example, i = 6 contributes -cp6/T.
            for (int i = 0; i < mh_n_temp; ++i)
            {
                h_ideal += mh_cp[i] * temp / (1 + i);
                temp *= T;
            }
            h_ideal += mh_cp[5] * log(T);
            temp = T;
            mh_n_temp = 9;
            for (int i = 6; i < mh_n_temp; ++i)
            {
                h_ideal += mh_cp[i] / ((5 - i) * temp);
                temp *= T;
            }

            // p v - R T vanishes when p equals R T/v, so it adds only the part of p v that departs
            // from that.
            double dhs = p_Pa * v - R * T;
            h = h_real + u_real + h_ideal + dhs + mh_href;
            return true;
        }

        /// <summary>
        /// Adds five parts: minus the B sum, the C sum times K/Tcr exp(-K T/Tcr), the integral of
        /// c(T)/T, R ln((v - mh_b)/T), and mh_sref. If v is at or below mh_b, the log makes the
        /// result infinite or NaN.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p_Pa = -1;
            if (!p_Tv(ref T, ref v, out p_Pa))
            {
                s = double.NaN;
                return false;
            }

            double delta = v - mh_b;
            double s_real = 0.0d;
            double dskai = 0.0d;
            double ideltak = delta;
            double idkm1 = 0.0d;

            for (int i = 0; i < 4; ++i)
            {
                idkm1 = (i - 1 + mh_offset) * ideltak;
                ideltak = delta * ideltak;
                s_real += mh_B[i] / idkm1;
                dskai += mh_C[i] / idkm1;
            }

            double alpha = mh_alpha * v;
            if (mh_extended && (alpha < 40.0d))
            {
                double exp_m_alpha = exp(-alpha);
                double arvw_arv = ((double.PositiveInfinity) * (exp_m_alpha - mh_cdot * (1 + (double.PositiveInfinity) * exp_m_alpha)));
                s_real += mh_A[4] * arvw_arv;
                dskai += mh_C[4] * arvw_arv;
            }

            s_real = -s_real;
            // K/Tcr exp(-K T/Tcr) is the negative of the temperature derivative of exp(-K T/Tcr).
            dskai = mh_K * exp(-mh_K * T / Tcr) / Tcr * dskai;

            double s_ideal = 0.0;
            double temp = T;
            // Integrates c(T)/T as cp0 ln T, then cp_i T^i/i for i = 1..4, then cp_i/((4 - i)
            // T^(i-4)) for i = 5..8. For example, i = 5 contributes -cp5/T.
            s_ideal = mh_cp[0] * log(T);
            for (int i = 1; i < 5; ++i)
            {
                s_ideal += mh_cp[i] * temp / i;
                temp *= T;
            }
            temp = T;
            for (int i = 5; i < 9; ++i)
            {
                s_ideal += mh_cp[i] / ((4 - i) * temp);
                temp *= T;
            }


            // The log takes the ratio of (v - mh_b) to T, so a change of either moves s by R times
            // the log of its ratio.
            double s_dif_ref = R * log(delta / T);
            s = s_real + dskai + s_ideal + s_dif_ref + mh_sref;
            return true;
        }

        /// <summary>
        /// The 26 coefficients are passed by ref to evaluate_cheb_1d. The B and D lists here differ
        /// only in their trailing digits.
        /// </summary>
        List<double> bnd_p_T_B_coeffs = new List<double> {
            1498393.58069342, 2291855.52626888, 1018045.04380029, 246541.06911146, 26980.5346910266, 2297.14548564129, 1527.15252178974, 577.893435308455, 208.603652348583, 104.37249559061, 51.0932713289353, 26.225845177732, 14.422674882345, 8.12635525960406, 4.68379550587267, 2.74508777727084, 1.62341684916928, 0.965886808852926, 0.575942866703036, 0.34435042511177, 0.204909926362553, 0.122704315524571, 0.0716567021069546, 0.0430350900645848, 0.0226026504910938, 0.0136500853090559
        };
        /// <summary>
        /// The first argument equals Tmin up to rounding. The flag from evaluate_cheb_1d is
        /// returned unchanged.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool eflag = evaluate_cheb_1d(173.15000000000006, 85.99999999999996, ref bnd_p_T_B_coeffs, ref T, out _out);
            return eflag;
        }

        List<double> bnd_p_T_D_coeffs = new List<double> {
            1498393.58069341, 2291855.52626889, 1018045.04380028, 246541.069111481, 26980.5346910074, 2297.14548565992, 1527.15252178358, 577.893435315901, 208.603652342023, 104.372495596974, 51.0932713304416, 26.2258451739746, 14.4226748840573, 8.12635527099099, 4.68379548943421, 2.74508779963405, 1.62341683500232, 0.965886825300114, 0.575942854468886, 0.344350446289617, 0.204909907505289, 0.122704332705525, 0.0716566873136154, 0.0430350821644293, 0.0226026585472516, 0.0136500648792711
        };
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool eflag = evaluate_cheb_1d(173.15000000000006, 85.99999999999996, ref bnd_p_T_D_coeffs, ref T, out _out);
            return eflag;
        }

        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat. The start guess 262.2025 is the midpoint of Tmin and Tcr,
        /// (173.15 + 351.255)/2. Each pass takes a Newton step on a forward-difference slope. If
        /// 100 passes end without convergence, T is NaN and the result is false.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double Tg = 262.2025;
            // These locals shadow the class constants of the same names and hold the same values.
            var rel_diff_limit = 1e-9;
            var iter_max_default = 100;
            var nstab_default = 5;
            var stab_default = 0.25;
            var dT_step = 0.004285311;

            double p, pg;
            double Tn, pgT_step, stab_temp;

            for (int i = 0; i < iter_max_default; ++i)
            {

                bnd_p_T_B(Tg, out pg);

                Tn = Tg + dT_step;
                bnd_p_T_B(Tn, out pgT_step);
                // The slope comes from one dT_step: two curve calls per pass, the second at Tg +
                // 0.0042853.
                p = (pgT_step - pg) / (dT_step);

                // Passes i = 0..5 take a quarter step, and from i = 6 on the full step. For
                // example, pg - p_sat = 1000 with slope 40000 gives a full step of 0.025 and a
                // damped step of 0.00625.
                stab_temp = (i > nstab_default) ? 1 : stab_default;
                Tn = Tg - stab_temp * (pg - p_sat) / p;

                // Both the relative temperature change and the relative pressure mismatch must
                // drop below 1e-9. The returned value is the new guess Tn, not Tg.
                if ((rel_diff(ref Tg, ref Tn) < rel_diff_limit) && (rel_diff(ref pg, ref p_sat) < rel_diff_limit))
                {
                    T = Tn;
                    return true;
                }
                Tg = Tn;

            }
            T = Double.NaN;
            return false;
        }

        /// <summary>
        /// The same damped search as T_B_p, run on the D curve with the same start guess, step and
        /// limits.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double Tg = 262.2025;//   !INITIAL GUESS
                                 //Limits
            double rel_diff_limit = 1e-9;
            int iter_max_default = 100;
            int nstab_default = 5;
            double stab_default = 0.25;
            double dT_step = 0.004285311;
            double p, pg;
            double Tn, pgT_step, stab_temp;

            for (int i = 0; i < iter_max_default; ++i)
            {

                bnd_p_T_D(Tg, out pg);

                Tn = Tg + dT_step;
                bnd_p_T_D(Tn, out pgT_step);

                p = (pgT_step - pg) / (dT_step);

                stab_temp = (i > nstab_default) ? 1 : stab_default;
                Tn = Tg - stab_temp * (pg - p_sat) / p;

                if ((rel_diff(ref Tg, ref Tn) < rel_diff_limit) && (rel_diff(ref pg, ref p_sat) < rel_diff_limit))
                {
                    T = Tn;
                    return true;
                }
                Tg = Tn;

            }
            T = Double.NaN;
            return false;
        }
    }
}

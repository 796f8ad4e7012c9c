/*
 * Computes R401B properties from temperature and specific volume, and saturation temperatures from
 * pressure. p_Tv evaluates pressure as R T/(v - mh_b) plus four inverse-power terms in (v - mh_b),
 * each with an exp(-mh_K T/Tcr) part. h_Tv and s_Tv start from p_Tv, then combine coefficient sums
 * with integrals of the mh_cp series. The bnd_p_T methods turn temperature into pressure via
 * evaluate_cheb_1d, and T_B_p and T_D_p invert them by damped Newton iteration. No field is
 * written by any method.
 */
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute holds the same fluid name the Fluid property returns.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R401B")]
    public class R401B : Refrigerant, IRefrigerant
    {

        /// <summary>
        /// Every getter returns the same-named public constant below, so changing a constant
        /// changes the reported value.
        /// </summary>
        override public String Fluid { get => "R401B"; }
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
        /// The critical constants and the pmin to pmax, Tmin to Tmax and vmin to vmax bounds
        /// reported by the getters.
        /// </summary>
        public const double pcr = 4.72472964655055e+06;
        public const double Tcr = 379.1761284554431;
        public const double vcr = 0.0020096223785213197;
        public const double R = 89.56062205823774;
        public const double pmin = 9712.07267341184;
        public const double pmax = 3.401120596784261e+06;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 513.15;
        /// <summary>
        /// vmin is not exposed by a getter here, while vmax is.
        /// </summary>
        public const double vmin = 0.0006768498426868159;
        public const double vmax = 4.730904610613917;

        /// <summary>
        /// The two saturation solvers declare same-named locals with equal values that shadow
        /// these, so edits here do not affect them.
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
        /// The step sizes are critical values times this factor: dT_step = 379.176 x 1.22e-05 =
        /// 0.0046259 and dv_step = 0.00200962 x 1.22e-05 = 2.4517e-08.
        /// </summary>
        const double delta_default = 1.22e-05;
        const double dT_step = 0.0046259487671564065;
        const double dv_step = 2.45173930179601e-08;

        /// <summary>
        /// i - 1 + mh_offset = i + 1 gives the divisor multiplier in h_Tv and s_Tv. mh_b is taken
        /// from v throughout, so v must be above mh_b for finite powers and logs.
        /// </summary>
        const int mh_offset = 2;
        const double mh_b = 0.0007836150174561825;
        const double mh_K = 5.108610128493509;
        const double mh_alpha = 0;
        const double mh_cdot = 0;
        /// <summary>
        /// mh_href, which is zero, closes h_Tv, and mh_sref closes s_Tv.
        /// </summary>
        const double mh_href = 0;
        const double mh_sref = -1306.7449553442102;

        /// <summary>
        /// Entries 0 to 3 feed the loops. Entry 4 is used only under mh_extended, which is false
        /// here.
        /// </summary>
        List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 0.0000055041176600361, 0 };
        List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 0.00000296243538065019, - 0.0000000118851699362356, 0 };
        List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, - 0.000147759150488116, 0 };
        bool mh_extended = false;

        /// <summary>
        /// The integrals in h_Tv and s_Tv use these as c(T) = cp0 + cp1 T + ... + cp4 T^4 + cp5/T +
        /// cp6/T^2 + cp7/T^3 + cp8/T^4, with cp8 zero.
        /// </summary>
        List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 0.00000634714671409685, -5.96575029017505e-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };

        /// <summary>
        /// Computes p = R T/delta plus the sum over i = 0..3 of (A_i + B_i T + C_i exp(-K T/Tcr)) /
        /// delta^(i+2), where delta = v - mh_b. It always returns true. If v equals mh_b, the
        /// pressure comes out infinite or NaN without the method returning false.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double expTTc = exp(-mh_K * T / Tcr);
            double delta = v - mh_b;
            p = R * T / delta;
            double mh_alpha = 0.0d * v;
            double mh_cdot = 0;
            double exp_a;
            // Because temp is multiplied before it is used, the divisors are delta^2 through
            // delta^5.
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
        /// p_Tv is called first to obtain the pressure for p v - R T. If it failed, h would be NaN
        /// and the result false.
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
            // 3 gives 4 delta^4. h_real collects A_i over these divisors and u_real collects C_i.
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

            // exp(-x)(1 + x), with x = K T/Tcr, equals exp(-x) - T d(exp(-x))/dT.
            u_real *= exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr);

            double h_ideal = 0.0;
            double temp = T;
            int mh_n_temp = 5;
            // Adds cp_i T^(i+1)/(i+1) for i = 0..4, then cp5 ln T, then cp_i/((5 - i) T^(i-5)) for
            // i = 6..8. For example, i = 8 contributes -cp8/(3 T^3).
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

            // This vanishes when p equals R T/v, leaving only the departure of p v from R T.
            double dhs = p_Pa * v - R * T;
            h = h_real + u_real + h_ideal + dhs + mh_href;
            return true;
        }

        /// <summary>
        /// Combines minus the B sum, the C sum times K/Tcr exp(-K T/Tcr), the integral of c(T)/T, R
        /// ln((v - mh_b)/T), and mh_sref. If v is not above mh_b, the result is infinite or NaN.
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
            // The factor K/Tcr exp(-K T/Tcr) is minus the temperature derivative of exp(-K T/Tcr).
            dskai = mh_K * exp(-mh_K * T / Tcr) / Tcr * dskai;

            double s_ideal = 0.0;
            double temp = T;
            // Integrates c(T)/T as cp0 ln T, then cp_i T^i/i for i = 1..4, then cp_i/((4 - i)
            // T^(i-4)) for i = 5..8. For example, i = 7 contributes -cp7/(3 T^3).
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


            // R times the log of (v - mh_b)/T, so the entropy moves with the log of that ratio.
            double s_dif_ref = R * log(delta / T);
            s = s_real + dskai + s_ideal + s_dif_ref + mh_sref;
            return true;
        }

        /// <summary>
        /// 26 coefficients passed by ref to evaluate_cheb_1d. The B and D lists differ from the
        /// first entry.
        /// </summary>
        List<double> bnd_p_T_B_coeffs = new List<double> {
            1152846.70043794, 1656502.77882688, 627711.529225835, 116324.474781554, 6855.81258493851, 108.534832218958, 292.350234414361, 40.920162041101, -3.77945467356702, -2.7469690963428, -2.13016870018547, -1.31958767456966, -0.77391447028334, -0.447171576516664, -0.247490635516829, -0.131314141367441, -0.0666679569322855, -0.0323508675891212, -0.0148719279640192, -0.00644187435869569, -0.00255234090863886, -0.00113164127170173, -0.000658520400636444, -0.000783036577171083, -0.000655536031254656, -0.000740381948343554
        };
        /// <summary>
        /// Passes Tmin, 80 and T, and returns the flag from evaluate_cheb_1d unchanged.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool eflag = evaluate_cheb_1d(Tmin, 80, ref bnd_p_T_B_coeffs, ref T, out _out);
            return eflag;
        }

        List<double> bnd_p_T_D_coeffs = new List<double> {
            1068982.59546007, 1565788.99207667, 624254.789108078, 128415.141201565, 11355.8965909836, 1230.99451506445, 731.763329643275, 230.289314790582, 74.7276807491226, 31.5297697945014, 13.2489736121974, 5.79439055191259, 2.60606360173979, 1.19282930676449, 0.562889537981071, 0.263647666459413, 0.110779435771185, 0.0388029053828007, 0.0176387900419595, 0.0205458705151309, 0.0199964708035799, 0.00893096437698589, -0.00622456055767914, -0.00994488837314592, -0.00615480770088934, 0.00300218524467057
        };
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool eflag = evaluate_cheb_1d(Tmin, 80, ref bnd_p_T_D_coeffs, ref T, out _out);
            return eflag;
        }

        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat from 291.1631, the midpoint of Tmin and Tcr, (203.15 +
        /// 379.176)/2, by Newton steps on a forward-difference slope. If 100 passes end without
        /// convergence, T is NaN and the result is false.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double Tg = 291.1630642277215;
            // These locals shadow the class constants of the same names with equal values.
            var rel_diff_limit = 1e-9;
            var iter_max_default = 100;
            var nstab_default = 5;
            var stab_default = 0.25;
            var dT_step = 0.0046259487671564065;

            double p, pg;
            double Tn, pgT_step, stab_temp;

            for (int i = 0; i < iter_max_default; ++i)
            {

                bnd_p_T_B(Tg, out pg);

                Tn = Tg + dT_step;
                bnd_p_T_B(Tn, out pgT_step);
                // Each pass evaluates the curve twice, at Tg and at Tg + 0.0046259, to form the
                // slope.
                p = (pgT_step - pg) / (dT_step);

                // For i = 0..5 only a quarter of the Newton step is applied, and from i = 6 the
                // full step. For example, a mismatch of 500 over slope 20000 is a full step of
                // 0.025 and a damped step of 0.00625.
                stab_temp = (i > nstab_default) ? 1 : stab_default;
                Tn = Tg - stab_temp * (pg - p_sat) / p;

                // Convergence needs both the relative T change and the relative pressure mismatch
                // below 1e-9. The updated guess Tn is what gets returned.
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
        /// The same damped Newton search as T_B_p, applied to the D curve with the same start
        /// guess, step and limits.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double Tg = 291.1630642277215;//   !INITIAL GUESS
                                 //Limits
            double rel_diff_limit = 1e-9;
            int iter_max_default = 100;
            int nstab_default = 5;
            double stab_default = 0.25;
            double dT_step = 0.0046259487671564065;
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

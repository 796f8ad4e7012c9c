/*
 * Models one refrigerant as a set of constants plus an equation of state that gives pressure,
 * enthalpy and entropy from temperature T and specific volume v, and two boundary pressure curves
 * in T with solvers that invert them. p_Tv comes first in the property chain: h_Tv and s_Tv call
 * it, return NaN and false if it fails, and h_Tv reuses its pressure in a p*v term. T_B_p and
 * T_D_p run a damped iteration over the curves that bnd_p_T_B and bnd_p_T_D evaluate from stored
 * coefficients. All model data sit in constants and field initialisers, and the constructor does
 * nothing.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R514A")]
    public class R514A : Refrigerant
    {
        public override string Fluid => "R514A";

        /// <summary>
        /// Critical constants, exposed through the get_const_* overrides; Tcr also scales
        /// temperature in every exp(-mh_K*T/Tcr) factor of the equation of state.
        /// </summary>
        public const double pcr = 3.51980000E+06;
        public const double Tcr = 4.51250000E+02;
        public const double vcr = 2.10000000E-03;
        /// <summary>
        /// Gas constant of the ideal terms: R*T/(v-mh_b) in p_Tv, p*v-R*T in h_Tv and
        /// R*log((v-mh_b)/T) in s_Tv.
        /// </summary>
        public const double R = 59.55437025125654;

        public override double get_const_pcr => pcr;
        public override double get_const_Tcr => Tcr;
        public override double get_const_vcr => vcr;
        public override double get_const_R => R;
        
        public const double pmin = 1.91000000E+04;
        public const double pmax = 3.26850000E+06;
        public const double Tmin = 2.63150000E+02;
        public const double Tmax = 4.47150000E+02;
        public const double vmin = 7.18800000E-01;
        public const double vmax = 8.09778600E+02;

        public override double get_const_pmin => pmin;
        public override double get_const_pmax => pmax;
        public override double get_const_Tmin => Tmin;
        public override double get_const_Tmax => Tmax;
        public override double get_const_vmax => vmax;
        public override double HintMinPressureInPascal => pmin;

        /// <summary>
        /// rel_diff_limit is the tolerance that T_B_p and T_D_p apply to both the temperature step
        /// and the pressure residual. iter_max_default caps those loops at 100 passes, and
        /// nstab_default with stab_default set how many early steps are damped and by how much.
        /// </summary>
        const double rel_diff_limit = 1.00000000E-09;
        const double eps_limit = 4.94065645E-324;
        const int iter_max_default = 100;
        const int nstab_default = 5;
        const double stab_default = 0.25;
        const int iter_max_default_liq = 1000;
        const int nstab_default_liq = 50;
        const double stab_default_liq = 0.25;
        const double delta_default = 1.22e-05;
        const double dT_step = 5.50525000E-03;
        const double dv_step = 2.5619999999999997e-08;

        // EOS
        const int mh_offset = 2;
        /// <summary>
        /// Every volume term uses v - mh_b, so v must stay above mh_b; at v equal to mh_b p_Tv
        /// divides by zero. Here vmin (0.7188) is far above mh_b (about 0.00078).
        /// </summary>
        const double mh_b = 0.0007836150174561825;
        const double mh_K = 5.108610128493509;
        /// <summary>
        /// mh_alpha is read only inside the mh_extended branches; mh_cdot and mh_href enter h only
        /// as their difference, which is zero here, and mh_sref is added to every entropy.
        /// </summary>
        const double mh_alpha = 0.00000000E+00;
        const double mh_cdot = 0.00000000E+00;
        const double mh_href = 0.00000000E+00;
        const double mh_sref = -1306.7449553442102;
        readonly List<double> mh_A = new List<double> {
                    -1.33520640267309e+02,  3.83055242306873e-01, -1.56249994679794e-03,  5.50411766003612e-06,  0.0,
                };
        readonly List<double> mh_B = new List<double> {
                    1.11606057223498e-01, -4.88291268872771e-04,  2.96243538065019e-06, -1.18851699362356e-08,  0.0,
                };
        readonly List<double> mh_C = new List<double> {
                    -2.14463747723370e+03,  2.52515909031852e+00,  3.02152220603037e-02, -1.47759150488116e-04,  0.0,
                };
        /// <summary>
        /// False, so the extra exponential-volume branches in p_Tv, h_Tv and s_Tv never run for
        /// this fluid.
        /// </summary>
        readonly bool mh_extended = false;
        /// <summary>
        /// Coefficients of c(T) = cp0 + cp1*T + ... + cp4*T^4 + cp5/T + cp6/T^2 + cp7/T^3 +
        /// cp8/T^4, which h_Tv integrates over T and s_Tv integrates as c(T)/T.
        /// </summary>
        readonly List<double> mh_cp = new List<double> {
             6.14718740701857e+02,  1.02371246778146e+00, -1.48810756794919e-03,  6.34714671409685e-06, -5.96575029017505e-09,  2.51428180630971e+04, -2.02992857740616e+07,  1.83358355729903e+09,  0.0,
        };


        List<double> bnd_p_T_B_coeffs = new List<double> {
                    1.057370542798051e+06,  1.502096005317199e+06,  5.662439185203742e+05,  1.149244150350766e+05,  1.601893560316037e+04,  5.646184479451356e+03,  3.2720747474392e+03,  1.687665837596201e+03,
                    8.155276689468296e+02,  3.496390034748698e+02,  1.195443804141477e+02,  2.070238183296316e+01, -1.381716430659585e+01, -2.110400408556809e+01, -1.835599366440772e+01, -1.334274023405271e+01,
                    -8.21498614053166e+00, -6.462399641783021e+00, -3.723496013801777e+00, -2.200431352754018e+00, -7.80195964730067e-01,
                };
        List<double> bnd_p_T_D_coeffs = new List<double> {
                    1.056164767602799e+06,  1.500012576964607e+06,  5.648277235099463e+05,  1.140644758972891e+05,  1.549227953170313e+04,  5.348169301668731e+03,  3.146771382252136e+03,  1.66356925199409e+03,
                    8.511548072855398e+02,  4.070404566347865e+02,  1.796994854460594e+02,  6.924345787709876e+01,  2.260111084262046e+01,  4.665563471256289e+00, -1.409066311753463e+00, -3.81144529570683e+00,
                    -2.397506380562218e+00, -2.455176228967282e+00, -7.311585794200367e-01, -1.660330482338897e+00, -2.6537646724038e-01,
                };

        public R514A()
        {
        }

        /// <summary>
        /// Returns p = R*T/(v-mh_b) plus, for i = 0 to 3, (mh_A[i] + mh_B[i]*T +
        /// mh_C[i]*exp(-mh_K*T/Tcr)) / (v-mh_b)^(i+2). T and v are read but not changed, and the
        /// result is always true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_KT = exp(-mh_K * T / Tcr);
            double mh_bv = v - mh_b;
            p = R * T / mh_bv;
            double vr_power = mh_bv;
            for (int i = 0; i < 4; ++i)
            {
                // Multiplying before the division makes the first term use (v-mh_b)^2 and the last
                // (v-mh_b)^5.
                vr_power *= mh_bv;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_KT) / vr_power;
            }
            double alpha_exp = mh_alpha * v;
            if (mh_extended && alpha_exp < 50)
            {
                double alpha_exp_r = exp(alpha_exp);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_KT) / (alpha_exp_r * (1.0 + mh_alpha * alpha_exp_r));
            }
            return true;
        }
        /// <summary>
        /// Sums the volume integrals of the A and C terms, the temperature integral of c(T), the
        /// p*v - R*T term and the mh_cdot - mh_href offset.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            if (!p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }
            double term1, term2, gamma, term1_factor, v_factor;
            double mh_bv = v - mh_b;
            term1 = 0.0;
            term2 = 0.0;
            v_factor = mh_bv;
            gamma = 0.0;
            for (int i = 0; i < 4; i++)
            {
                // With mh_offset 2 the divisor is (i+1)*(v-mh_b)^(i+1), from 1*(v-mh_b) at i = 0
                // up to 4*(v-mh_b)^4 at i = 3, which is the antiderivative of the powers used in
                // p_Tv.
                gamma = (i - 1 + mh_offset) * v_factor;
                v_factor = mh_bv * v_factor;
                term1 += mh_A[i] / gamma;
                term2 += mh_C[i] / gamma;
            }
            double alpha_exp = mh_alpha * v;
            if (mh_extended && alpha_exp < 40)
            {
                double alpha_exp_r = exp(-alpha_exp);
                double alpha_exp_factor = (1.0 / mh_alpha) * (alpha_exp_r - mh_alpha * (1.0 + (1.0 / mh_alpha) * alpha_exp_r));
                term1 += mh_A[4] * alpha_exp_factor;
                term2 += mh_C[4] * alpha_exp_factor;
            }
            // The C sum is scaled by f*(1 + mh_K*T/Tcr) with f = exp(-mh_K*T/Tcr), which equals f
            // - T*df/dT; the same combination of the linear B*T part is zero, so mh_B never
            // appears in h.
            term2 = exp(-mh_K * T / Tcr) * (1.0 + (mh_K * T) / Tcr) * term2;
            term1_factor = 0.0;
            v_factor = T;
            for (int i = 0; i < 5; ++i)
            {
                term1_factor += mh_cp[i] * v_factor / (1 + i);
                v_factor *= T;
            }
            term1_factor += mh_cp[5] * log(T);
            v_factor = T;
            for (int i = 6; i < 9; ++i)
            {
                // Divisors are -1*T, -2*T^2 and -3*T^3 for i = 6, 7 and 8, the integrals of
                // cp[i]/T^(i-4).
                term1_factor += mh_cp[i] / ((5 - i) * v_factor);
                v_factor *= T;
            }
            double vrb_poly_factor = (p * v - R * T);
            h = term1 + term2 + term1_factor + vrb_poly_factor + (mh_cdot - mh_href);
            return true;
        }
        /// <summary>
        /// Sums the negated B volume integral, the C volume integral scaled by
        /// (mh_K/Tcr)*exp(-mh_K*T/Tcr), the integral of c(T)/T, R*log((v-mh_b)/T) and mh_sref; p
        /// itself is not used.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            if (!p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }
            double double_integral, exp_K, power, weighted_total, v_factor;
            double mh_bv = v - mh_b;
            double_integral = 0.0;
            exp_K = 0.0;
            v_factor = mh_bv;
            power = 0.0;
            for (int i = 0; i < 4; ++i)
            {
                power = (i - 1 + mh_offset) * v_factor;
                v_factor = mh_bv * v_factor;
                double_integral += mh_B[i] / power;
                exp_K += mh_C[i] / power;
            }
            double alpha_exp = mh_alpha * v;
            if (mh_extended && alpha_exp < 40)
            {
                double alpha_exp_r = exp(-alpha_exp);
                double alpha_exp_factor = (1.0 / mh_alpha) * (alpha_exp_r - mh_alpha * (1.0 + (1.0 / mh_alpha) * alpha_exp_r));
                double_integral += mh_A[4] * alpha_exp_factor;
                exp_K += mh_C[4] * alpha_exp_factor;
            }
            double_integral = -double_integral;
            // With the negated B sum this gives -d/dT of the B*T + C*f volume integrals, because
            // (mh_K/Tcr)*f equals -df/dT for f = exp(-mh_K*T/Tcr).
            exp_K = mh_K * exp(-mh_K * T / Tcr) / Tcr * exp_K;
            weighted_total = T;
            power = mh_cp[0] * log(T);
            for (int i = 1; i < 5; i++)
            {
                power += mh_cp[i] * weighted_total / i;
                weighted_total *= T;
            }
            weighted_total = T;
            for (int i = 5; i < 9; i++)
            {
                power += mh_cp[i] / ((4 - i) * weighted_total);
                weighted_total *= T;
            }
            // The log needs (v - mh_b)/T > 0, so v above mh_b and T positive.
            double vrb_factor = R * log(mh_bv / T);
            s = double_integral + exp_K + power + vrb_factor + mh_sref;
            return true;
        }
        public override bool bnd_p_T_B(double T, out double _out)
        {
            var res = evaluate_cheb_1d(Tmin, 92, ref bnd_p_T_B_coeffs, ref T, out _out);
            return res;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            var res = evaluate_cheb_1d(Tmin, 92, ref bnd_p_T_D_coeffs, ref T, out _out);
            return res;
        }
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T1, T2, p1, p2, slope, stab;
            // Start midway between Tmin and Tcr: (263.15 + 451.25)/2 = 357.2.
            T1 = 3.57200000E+02;
            for (int it = 0; it < iter_max_default; it++)
            {
                bnd_p_T_B(T1, out p1);
                T2 = T1 + dT_step;
                bnd_p_T_B(T2, out p2);
                slope = (p2 - p1) / dT_step;
                // Passes 0 to 5 take a quarter step, and from pass 6 on the full step is taken.
                if (it > nstab_default) stab = 1.0; else stab = stab_default;
                // Example: p1 - p_sat = 2000 Pa with slope 4000 Pa/K gives a full step of 0.5 K,
                // so a damped pass lowers T by 0.125 K.
                T2 = T1 - stab * (p1 - p_sat) / slope;

                // Both the step and the pressure residual at T1 must fall below 1e-9 relative; a
                // small step alone does not stop the loop.
                if (rel_diff(ref T1, ref T2) < rel_diff_limit &&
                    rel_diff(ref p1, ref p_sat) < rel_diff_limit)
                {
                    T = T2;
                    return true;
                }
                T1 = T2;
            }
            // After 100 passes without meeting both tests the result is NaN and false.
            T = double.NaN;
            return false;
        }
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T1, T2, p1, p2, slope, stab;
            T1 = 3.57200000E+02;
            for (int it = 0; it < iter_max_default; it++)
            {
                bnd_p_T_D(T1, out p1);
                T2 = T1 + dT_step;
                bnd_p_T_D(T2, out p2);
                slope = (p2 - p1) / dT_step;
                if (it > nstab_default) stab = 1.0; else stab = stab_default;
                T2 = T1 - stab * (p1 - p_sat) / slope;

                if (rel_diff(ref T1, ref T2) < rel_diff_limit &&
                    rel_diff(ref p1, ref p_sat) < rel_diff_limit)
                {
                    T = T2;
                    return true;
                }
                T1 = T2;
            }
            T = double.NaN;
            return false;
        }

    }
}

/*
 * Models one refrigerant through constants and an equation of state that returns pressure,
 * enthalpy and entropy from temperature T and specific volume v, and adds two boundary pressure
 * curves in T with iterative inverses. h_Tv and s_Tv each call p_Tv first and give NaN and false
 * if it fails; h_Tv also uses the pressure in its p*v term. bnd_p_T_B and bnd_p_T_D pass stored
 * coefficient lists to the inherited evaluate_cheb_1d. T_B_p and T_D_p search those curves for the
 * temperature at a given pressure. The constructor does no work, because all data come from
 * constants and field initialisers.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R515A")]
    public class R515A : Refrigerant
    {
        public override string Fluid => "R515A";

        /// <summary>
        /// Tcr is also the temperature scale inside every exp(-mh_K*T/Tcr) factor of p_Tv, h_Tv and
        /// s_Tv.
        /// </summary>
        public const double pcr = 3.5657177424977827e+06;
        public const double Tcr = 381.86108881463235;
        public const double vcr = 0.002022218253451824;
        /// <summary>
        /// Appears in the ideal term R*T/(v-mh_b) of p_Tv, in p*v - R*T of h_Tv and in
        /// R*log((v-mh_b)/T) of s_Tv.
        /// </summary>
        public const double R = 70.02641743180325;

        public override double get_const_pcr => pcr;
        public override double get_const_Tcr => Tcr;
        public override double get_const_vcr => vcr;
        public override double get_const_R => R;
        
        public const double pmin = 5431.262991453188;
        public const double pmax = 2.457116360196299e+06;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 4.13150000e+02;
        public const double vmin = 0.000684807294692993;
        public const double vmax = 5.324650901602033;

        public override double get_const_pmin => pmin;
        public override double get_const_pmax => pmax;
        public override double get_const_Tmin => Tmin;
        public override double get_const_Tmax => Tmax;
        public override double get_const_vmax => vmax;

        /// <summary>
        /// rel_diff_limit bounds both the relative temperature step and the relative pressure
        /// residual in T_B_p and T_D_p; those loops stop after iter_max_default passes, and the
        /// first passes are damped by stab_default.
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
        /// <summary>
        /// Offset used for the forward-difference slope in T_B_p and T_D_p.
        /// </summary>
        const double dT_step = 0.004658705283538515;
        const double dv_step = 2.4671062692112252e-08;

        // EOS
        const int mh_offset = 2;
        /// <summary>
        /// Volume enters every term as v - mh_b, so v must exceed mh_b; at v equal to mh_b the
        /// pressure divides by zero.
        /// </summary>
        const double mh_b = 0.0007836150174561825;
        const double mh_K = 5.108610128493509;
        const double mh_alpha = 0.00000000E+00;
        const double mh_cdot = 0.00000000E+00;
        const double mh_href = 0.00000000E+00;
        /// <summary>
        /// mh_sref is added to every entropy; mh_cdot - mh_href is the constant added to h and is
        /// zero here.
        /// </summary>
        const double mh_sref = -1306.7449553442102;
        /// <summary>
        /// Entries 0 to 3 of mh_A, mh_B and mh_C belong to the four volume powers; entry 4 is read
        /// only when mh_extended is true.
        /// </summary>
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
        /// False here, so the extra branches guarded by it in all three property methods are
        /// skipped.
        /// </summary>
        readonly bool mh_extended = false;
        /// <summary>
        /// Coefficients of c(T) = cp0 + cp1*T + cp2*T^2 + cp3*T^3 + cp4*T^4 + cp5/T + cp6/T^2 +
        /// cp7/T^3 + cp8/T^4; h_Tv uses its integral over T, s_Tv the integral of c(T)/T.
        /// </summary>
        readonly List<double> mh_cp = new List<double> {
             6.14718740701857e+02,  1.02371246778146e+00, -1.48810756794919e-03,  6.34714671409685e-06, -5.96575029017505e-09,  2.51428180630971e+04, -2.02992857740616e+07,  1.83358355729903e+09,  0.0,
        };

        /// <summary>
        /// 26 coefficients per curve, handed by ref to evaluate_cheb_1d with Tmin and the constant
        /// 80.
        /// </summary>
        List<double> bnd_p_T_B_coeffs = new List<double> {
                    7.60146871693674e+05,  1.12668912241378e+06,  4.62689323957030e+05,  9.90682404535280e+04,  8.42669605015432e+03,  2.90613481653595e+02,  3.08448391244126e+02,  9.44014449007935e+01,
                    2.41793132741076e+01,  1.01554883091257e+01,  3.60368787167284e+00,  1.17750550318570e+00,  3.34849226995070e-01,  8.99779553864869e-02,  6.6942986023895e-02,  5.56482660670511e-02,
                    2.36296027634828e-02, -7.31529196859051e-04, -4.26140637893568e-03,  1.50870246096983e-03,  2.15621398431392e-03, -2.27642494871276e-04,  4.29159612157910e-05,  1.41734763458319e-04,
                    -5.96113554534395e-05, -5.04853540679597e-04,
                };
        List<double> bnd_p_T_D_coeffs = new List<double> {
                    7.59837995718790e+05,  1.12633087433187e+06,  4.62648708030560e+05,  9.91075841224038e+04,  8.44820153861234e+03,  2.97539212664565e+02,  3.10479566900967e+02,  9.49921251024819e+01,
                    2.43691641035400e+01,  1.02213624460964e+01,  3.62803837022684e+00,  1.18683328341029e+00,  3.38840115550503e-01,  9.35713408678743e-02,  6.94138982160860e-02,  5.55594628159481e-02,
                    2.31898127310698e-02, -2.55674421995446e-04, -3.77103349615352e-03,  1.50353844670909e-03,  1.70747708373887e-03,  1.84146040746066e-04,  6.77731297607231e-04, -3.84584964080409e-04,
                    -3.06257346601139e-04,  9.32718656499352e-04,
                };
        public R515A()
        {
        }

        /// <summary>
        /// p = R*T/(v-mh_b) + sum over i = 0..3 of (mh_A[i] + mh_B[i]*T + mh_C[i]*exp(-mh_K*T/Tcr))
        /// / (v-mh_b)^(i+2); it always returns true and leaves T and v unchanged.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_KT = exp(-mh_K * T / Tcr);
            double mh_bv = v - mh_b;
            p = R * T / mh_bv;
            double vr_power = mh_bv;
            for (int i = 0; i < 4; ++i)
            {
                // The power is raised before use, so the exponents run from 2 to 5, not 1 to 4.
                vr_power *= mh_bv;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_KT) / vr_power;
            }
            double alpha_exp = mh_alpha * v;
            // Even when mh_extended is true, the term is dropped once mh_alpha*v reaches 50.
            if (mh_extended && alpha_exp < 50)
            {
                double alpha_exp_r = exp(alpha_exp);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_KT) / (alpha_exp_r * (1.0 + mh_alpha * alpha_exp_r));
            }
            return true;
        }
        /// <summary>
        /// Adds the volume antiderivatives of the A and C terms, the T integral of c(T), p*v - R*T
        /// and mh_cdot - mh_href.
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
                // With mh_offset 2 this is (i+1)*(v-mh_b)^(i+1): for i = 1 it is 2*(v-mh_b)^2, the
                // antiderivative of 1/(v-mh_b)^3 in p_Tv up to sign.
                gamma = (i - 1 + mh_offset) * v_factor;
                v_factor = mh_bv * v_factor;
                term1 += mh_A[i] / gamma;
                term2 += mh_C[i] / gamma;
            }
            double alpha_exp = mh_alpha * v;
            if (mh_extended && alpha_exp < 40)
            {
                double alpha_exp_r = exp(-alpha_exp);
                // Divides by mh_alpha, so the branch can only be used with a nonzero mh_alpha.
                double alpha_exp_factor = (1.0 / mh_alpha) * (alpha_exp_r - mh_alpha * (1.0 + (1.0 / mh_alpha) * alpha_exp_r));
                term1 += mh_A[4] * alpha_exp_factor;
                term2 += mh_C[4] * alpha_exp_factor;
            }
            // f*(1 + mh_K*T/Tcr) with f = exp(-mh_K*T/Tcr) equals f - T*df/dT; the linear B*T part
            // gives B*T - T*B = 0 under that combination, so mh_B does not appear here.
            term2 = exp(-mh_K * T / Tcr) * (1.0 + (mh_K * T) / Tcr) * term2;
            term1_factor = 0.0;
            v_factor = T;
            for (int i = 0; i < 5; ++i)
            {
                term1_factor += mh_cp[i] * v_factor / (1 + i);
                v_factor *= T;
            }
            // The cp5/T part of c(T) integrates to cp5*log(T).
            term1_factor += mh_cp[5] * log(T);
            v_factor = T;
            for (int i = 6; i < 9; ++i)
            {
                // For i = 6, 7 and 8 the divisors are -1*T, -2*T^2 and -3*T^3, the integrals of
                // cp[i]/T^(i-4).
                term1_factor += mh_cp[i] / ((5 - i) * v_factor);
                v_factor *= T;
            }
            double vrb_poly_factor = (p * v - R * T);
            h = term1 + term2 + term1_factor + vrb_poly_factor + (mh_cdot - mh_href);
            return true;
        }
        /// <summary>
        /// Adds the negated B volume sum, the C volume sum times (mh_K/Tcr)*exp(-mh_K*T/Tcr), the
        /// integral of c(T)/T, R*log((v-mh_b)/T) and mh_sref; the pressure from p_Tv only decides
        /// success.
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
            // With the B sum negated just above, this yields -d/dT of the B*T + C*f volume
            // integrals, since -df/dT = (mh_K/Tcr)*f for f = exp(-mh_K*T/Tcr).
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
                // For i = 5 to 8 the divisors are -1*T to -4*T^4, the integrals of cp[i]/T^(i-3).
                power += mh_cp[i] / ((4 - i) * weighted_total);
                weighted_total *= T;
            }
            // Requires (v - mh_b)/T > 0; otherwise the log gives no real value.
            double vrb_factor = R * log(mh_bv / T);
            s = double_integral + exp_K + power + vrb_factor + mh_sref;
            return true;
        }
        /// <summary>
        /// Value and success flag are whatever evaluate_cheb_1d returns for Tmin, 80 and this
        /// curve's coefficients.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            var res = evaluate_cheb_1d(Tmin, 80, ref bnd_p_T_B_coeffs, ref T, out _out);
            return res;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            var res = evaluate_cheb_1d(Tmin, 80, ref bnd_p_T_D_coeffs, ref T, out _out);
            return res;
        }
        /// <summary>
        /// Finds T where bnd_p_T_B(T) equals p_sat with Newton steps whose slope is a forward
        /// difference over dT_step.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T1, T2, p1, p2, slope, stab;
            // Start midway between Tmin and Tcr: (203.15 + 381.861...)/2 = 292.5055...
            T1 = 292.50554440731617;
            for (int it = 0; it < iter_max_default; it++)
            {
                bnd_p_T_B(T1, out p1);
                T2 = T1 + dT_step;
                bnd_p_T_B(T2, out p2);
                slope = (p2 - p1) / dT_step;
                // Passes 0 to 5 use a 0.25 step factor; pass 6 onward takes the full step.
                if (it > nstab_default) stab = 1.0; else stab = stab_default;
                // Example: p1 - p_sat = -3000 Pa with slope 6000 Pa/K means a full step of +0.5 K,
                // so a damped pass raises T by 0.125 K.
                T2 = T1 - stab * (p1 - p_sat) / slope;

                // The loop ends only when the T step and the pressure residual at T1 are both
                // under 1e-9 relative; the result is the newer T2.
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
        /// <summary>
        /// Runs the same damped iteration, start point and limits as T_B_p on the bnd_p_T_D curve.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T1, T2, p1, p2, slope, stab;
            T1 = 292.50554440731617;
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

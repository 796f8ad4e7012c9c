/*
 * Describes one refrigerant with constants, an equation of state that gives pressure, enthalpy and
 * entropy from temperature T and specific volume v, and two boundary pressure curves in T together
 * with solvers that invert them. p_Tv is computed first by h_Tv and s_Tv, which fail with NaN and
 * false if it fails; h_Tv also uses that pressure in its p*v term. The boundary curves come from
 * evaluate_cheb_1d applied to stored coefficient lists. T_B_p and T_D_p walk those curves with
 * damped Newton steps to turn a pressure back into a temperature. Constants and field initialisers
 * hold all data; the constructor is empty.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R515B")]
    public class R515B : Refrigerant
    {
        public override string Fluid => "R515B";

        public const double pcr = 3.5838896810002e+06;
        /// <summary>
        /// Tcr also scales temperature in each exp(-mh_K*T/Tcr) factor used by the three property
        /// methods.
        /// </summary>
        public const double Tcr = 382.034985872748;
        public const double vcr = 0.0020341138110651458;
        /// <summary>
        /// Used in R*T/(v-mh_b) of p_Tv, in p*v - R*T of h_Tv and in R*log((v-mh_b)/T) of s_Tv.
        /// </summary>
        public const double R = 70.77063343252051;

        public override double get_const_pcr => pcr;
        public override double get_const_Tcr => Tcr;
        public override double get_const_vcr => vcr;
        public override double get_const_R => R;
        
        public const double pmin = 5455.759547248255;
        public const double pmax = 2.4618842444646847e+06;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 4.03150000e+02;
        public const double vmin = 0.0006885874345153042;
        public const double vmax = 5.227217319091926;

        public override double get_const_pmin => pmin;
        public override double get_const_pmax => pmax;
        public override double get_const_Tmin => Tmin;
        public override double get_const_Tmax => Tmax;
        public override double get_const_vmax => vmax;

        /// <summary>
        /// T_B_p and T_D_p stop when both relative tests fall below rel_diff_limit, give up after
        /// iter_max_default passes, and damp the early passes with stab_default.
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
        /// Forward-difference offset for the pressure slope in T_B_p and T_D_p.
        /// </summary>
        const double dT_step = 0.004660826827647526;
        const double dv_step = 2.4816188494994777e-08;

        // EOS
        const int mh_offset = 2;
        /// <summary>
        /// Each volume term is built on v - mh_b, so v must stay above mh_b; v equal to mh_b makes
        /// p_Tv divide by zero.
        /// </summary>
        const double mh_b = 0.0007836150174561825;
        const double mh_K = 5.108610128493509;
        const double mh_alpha = 0.00000000E+00;
        const double mh_cdot = 0.00000000E+00;
        const double mh_href = 0.00000000E+00;
        /// <summary>
        /// Entropy always includes mh_sref; enthalpy includes mh_cdot - mh_href, zero with these
        /// values.
        /// </summary>
        const double mh_sref = -1306.7449553442102;
        /// <summary>
        /// mh_A, mh_B and mh_C share indexing: 0 to 3 for the four volume powers, 4 only for the
        /// mh_extended branches.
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
        /// False, so the branches guarded by it never contribute here.
        /// </summary>
        readonly bool mh_extended = false;
        /// <summary>
        /// Coefficients of c(T) = cp0 + cp1*T + ... + cp4*T^4 + cp5/T + cp6/T^2 + cp7/T^3 +
        /// cp8/T^4; h_Tv integrates c(T) over T and s_Tv integrates c(T)/T.
        /// </summary>
        readonly List<double> mh_cp = new List<double> {
             6.14718740701857e+02,  1.02371246778146e+00, -1.48810756794919e-03,  6.34714671409685e-06, -5.96575029017505e-09,  2.51428180630971e+04, -2.02992857740616e+07,  1.83358355729903e+09,  0.0,
        };

        /// <summary>
        /// 26 coefficients per curve, passed by ref to evaluate_cheb_1d along with Tmin and the
        /// constant 80.
        /// </summary>
        List<double> bnd_p_T_B_coeffs = new List<double> {
                    7.61667920015091e+05,  1.12885762501538e+06,  4.63493400043746e+05,  9.92091800125630e+04,  8.42876917342573e+03,  2.85401340825683e+02,  3.06002396932661e+02,  9.34370931127802e+01,
                    2.38471714598234e+01,  1.00487390493049e+01,  3.57451622248681e+00,  1.16927420354494e+00,  3.31052521348050e-01,  8.74809405480123e-02,  6.35669470466448e-02,  5.50359923502926e-02,
                    2.57904728871850e-02, -1.13641993436908e-03, -5.72276700657644e-03,  1.94662726674890e-03,  2.95063153981105e-03, -9.50058402089001e-04, -7.06267515611294e-04,  7.33741713090539e-04,
                    5.75276490687859e-04, -2.20047415605347e-03,
                };
        List<double> bnd_p_T_D_coeffs = new List<double> {
                    7.61427766670034e+05,  1.12857877565623e+06,  4.63461359322787e+05,  9.92394470644944e+04,  8.44531030322327e+03,  2.90709500826459e+02,  3.07557743803804e+02,  9.38870415898686e+01,
                    2.39936601028857e+01,  1.01019176437095e+01,  3.59173792578944e+00,  1.17507415008249e+00,  3.35740805973441e-01,  9.09674435937774e-02,  6.37235172770609e-02,  5.44089075022683e-02,
                    2.76360403529639e-02, -1.07523005882415e-03, -8.04764732468385e-03,  3.71218753767017e-03,  4.16027687838939e-03, -3.61815684709483e-03, -4.26105732781962e-04,  2.72240360348268e-03,
                    -1.46665159267812e-03, -2.67901378912435e-03,
                };
        public R515B()
        {
        }

        /// <summary>
        /// Returns p = R*T/(v-mh_b) + sum for i = 0..3 of (mh_A[i] + mh_B[i]*T +
        /// mh_C[i]*exp(-mh_K*T/Tcr)) / (v-mh_b)^(i+2); the result is always true and T and v are
        /// not changed.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            // Shared by all four volume terms, so computed once.
            double exp_KT = exp(-mh_K * T / Tcr);
            double mh_bv = v - mh_b;
            p = R * T / mh_bv;
            double vr_power = mh_bv;
            for (int i = 0; i < 4; ++i)
            {
                // Raised before the division, so i = 0 divides by (v-mh_b)^2 and i = 3 by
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
        /// Combines the volume antiderivatives of the A and C terms, the T integral of c(T), p*v -
        /// R*T and the mh_cdot - mh_href offset.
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
                // Equals (i+1)*(v-mh_b)^(i+1) with mh_offset 2, e.g. 3*(v-mh_b)^3 for i = 2,
                // matching the antiderivative of the (v-mh_b)^(i+2) divisors in p_Tv.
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
            // f*(1 + mh_K*T/Tcr), with f = exp(-mh_K*T/Tcr), is f - T*df/dT; applied to the linear
            // B*T part this gives zero, which is why mh_B is absent from h.
            term2 = exp(-mh_K * T / Tcr) * (1.0 + (mh_K * T) / Tcr) * term2;
            term1_factor = 0.0;
            v_factor = T;
            for (int i = 0; i < 5; ++i)
            {
                // Adds cp[i]*T^(i+1)/(i+1) for i = 0 to 4, the integral of the polynomial part of
                // c(T).
                term1_factor += mh_cp[i] * v_factor / (1 + i);
                v_factor *= T;
            }
            term1_factor += mh_cp[5] * log(T);
            v_factor = T;
            for (int i = 6; i < 9; ++i)
            {
                // i = 6, 7, 8 give divisors -1*T, -2*T^2, -3*T^3, integrating cp[i]/T^(i-4).
                term1_factor += mh_cp[i] / ((5 - i) * v_factor);
                v_factor *= T;
            }
            // Zero wherever p*v equals R*T; it uses the pressure from p_Tv at the same T and v.
            double vrb_poly_factor = (p * v - R * T);
            h = term1 + term2 + term1_factor + vrb_poly_factor + (mh_cdot - mh_href);
            return true;
        }
        /// <summary>
        /// Adds the negated B volume sum, the C volume sum scaled by (mh_K/Tcr)*exp(-mh_K*T/Tcr),
        /// the integral of c(T)/T, R*log((v-mh_b)/T) and mh_sref.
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
            // Together with the negated B sum this forms -d/dT of the B*T + C*f volume integrals,
            // because (mh_K/Tcr)*f = -df/dT for f = exp(-mh_K*T/Tcr).
            exp_K = mh_K * exp(-mh_K * T / Tcr) / Tcr * exp_K;
            weighted_total = T;
            // cp[0]/T integrates to cp[0]*log(T); the loop then adds cp[i]*T^i/i for i = 1 to 4.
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
            // The log needs v above mh_b and T positive.
            double vrb_factor = R * log(mh_bv / T);
            s = double_integral + exp_K + power + vrb_factor + mh_sref;
            return true;
        }
        /// <summary>
        /// Value and success both come from evaluate_cheb_1d with Tmin, 80 and this curve's
        /// coefficients.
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
        /// Solves bnd_p_T_B(T) = p_sat by Newton steps using a forward-difference slope over
        /// dT_step.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T1, T2, p1, p2, slope, stab;
            // Start midway between Tmin and Tcr: (203.15 + 382.035...)/2 = 292.592...
            T1 = 292.592492936374;
            for (int it = 0; it < iter_max_default; it++)
            {
                bnd_p_T_B(T1, out p1);
                T2 = T1 + dT_step;
                bnd_p_T_B(T2, out p2);
                slope = (p2 - p1) / dT_step;
                // Quarter steps on passes 0 to 5, full steps from pass 6 onward.
                if (it > nstab_default) stab = 1.0; else stab = stab_default;
                // Example: p1 - p_sat = 1500 Pa with slope 5000 Pa/K gives a full step of 0.3 K,
                // so a damped pass lowers T by 0.075 K.
                T2 = T1 - stab * (p1 - p_sat) / slope;

                // Both the relative step of T and the relative pressure mismatch at T1 must fall
                // under 1e-9; the newer T2 is returned.
                if (rel_diff(ref T1, ref T2) < rel_diff_limit &&
                    rel_diff(ref p1, ref p_sat) < rel_diff_limit)
                {
                    T = T2;
                    return true;
                }
                T1 = T2;
            }
            // No convergence within 100 passes gives NaN and false.
            T = double.NaN;
            return false;
        }
        /// <summary>
        /// Same damped iteration, start and limits as T_B_p, applied to the bnd_p_T_D curve.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T1, T2, p1, p2, slope, stab;
            T1 = 292.592492936374;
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

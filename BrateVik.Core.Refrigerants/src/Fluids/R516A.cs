/*
 * Supplies the R516A property model to the Refrigerant base class: critical and range constants,
 * pressure, enthalpy and entropy from temperature T and specific volume v, and two
 * boundary-pressure curves with their inverses. p_Tv evaluates an equation of state in the shifted
 * volume v - mh_b with coefficient lists mh_A, mh_B and mh_C. h_Tv and s_Tv call p_Tv first, then
 * add volume integrals of the same coefficients and an mh_cp temperature series. bnd_p_T_B and
 * bnd_p_T_D pass 26-term lists to the inherited evaluate_cheb_1d, and T_B_p and T_D_p invert them
 * by damped Newton search.
 */
using BrateVik.Core.Units;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriberAttribute(Fluid = "R516A")]
    public class R516A : Refrigerant, IRefrigerant, IDisposable
    {
        /// <summary>
        /// The get_const_* overrides below return these values directly, so editing one here
        /// changes what callers of the base class read.
        /// </summary>
        public const double pcr = 3615249.3788404E0;

        public const double Tcr = 369.784664685614E0;

        public const double vcr = 0.002175889471358747E0;

        public const double R = 81.05278373506175E0;

        public const double pmin = 10879.632129564272E0;

        public const double pmax = 2865934.4877487156E0;

        public const double Tmin = 183.14999999999998E0;

        public const double Tmax = 413.15E0;

        public const double vmin = 0.0007205510361106408E0;

        public const double vmax = 3.0756970163015516E0;

        /// <summary>
        /// Indices 0 to 3 pair with (v - mh_b)^2 through (v - mh_b)^5 in p_Tv. Index 4 is read only
        /// when mh_extended is set, so these lists need four entries, and a fifth on that path.
        /// </summary>
        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0.0 };

        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0.0 };

        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 };

        private bool mh_extended = false;

        /// <summary>
        /// h_Tv integrates cp dT and s_Tv integrates cp/T dT, with cp = mh_cp[0..4]·T^0..T^4 +
        /// mh_cp[5]/T + mh_cp[6..8]/T^2..T^4.
        /// </summary>
        private List<double> mh_cp = new List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616E0, 1833583557.29903E0, 0.0 };

        /// <summary>
        /// T_B_p and T_D_p compare both the temperature step and the pressure residual against this
        /// relative bound.
        /// </summary>
        private const double rel_diff_limit = 0.000000001;

        private const double eps_limit = 5E-324;

        /// <summary>
        /// These equal the literals in the Newton loops below: 100 iterations, and damping 0.25
        /// through iteration 5. The loops do not read these constants, so editing them alone
        /// changes nothing there.
        /// </summary>
        private const int iter_max_default = 100;

        private const int nstab_default = 5;

        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;

        private const int nstab_default_liq = 50;

        private const double stab_default_liq = 0.25;

        private const double delta_default = 0.0000122;

        /// <summary>
        /// dT_step equals delta_default × Tcr (0.0000122 × 369.784664685614), and the Newton loops
        /// repeat it as a literal. dv_step equals delta_default × vcr in the same way.
        /// </summary>
        private const double dT_step = 0.004511372909164491;

        private const double dv_step = 2.6545851550576713E-08;

        private const int mh_offset = 2;

        /// <summary>
        /// Every volume term uses v - mh_b, so v equal to mh_b divides by zero and v below it makes
        /// R*T/(v - mh_b) negative.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;

        /// <summary>
        /// exp(-mh_K*T/Tcr) weights the C coefficients. At T = Tcr it is exp(-5.1086), about
        /// 0.00605.
        /// </summary>
        private const double mh_K = 5.108610128493509;

        private const double mh_alpha = 0.0;

        private const double mh_cdot = 0.0;

        private const double mh_href = 0.0;

        private const double mh_sref = -1306.7449553442102;

        public override string Fluid => "R516A";

        public override double get_const_pcr => pcr;

        public override double get_const_Tcr => Tcr;

        public override double get_const_vcr => vcr;

        public override double get_const_R => R;

        public override double get_const_pmin => pmin;

        public override double get_const_pmax => pmax;

        public override double get_const_Tmin => Tmin;

        public override double get_const_Tmax => Tmax;

        public override double get_const_vmax => vmax;

        /// <summary>
        /// p = R*T/(v - mh_b) + Σ i=0..3 of (A_i + B_i*T + C_i*exp(-mh_K*T/Tcr))/(v - mh_b)^(i+2).
        /// The method returns true without checking T or v against Tmin..Tmax or vmin..vmax.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            // Computed once because every term of the loop shares it.
            double exp_T = exp(-mh_K * T / Tcr);
            double eff_v = v - mh_b;
            p = R * T / eff_v;
            double v_n = eff_v;
            for (int i = 0; i <= 3; i++)
            {
                // v_n is multiplied before use, so i = 0 already divides by (v - mh_b)^2 and i = 3
                // by the fifth power.
                v_n *= eff_v;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_T) / v_n;
            }

            double alpha_c = mh_alpha * v;
            // The fifth-slot term applies only with mh_extended set and alpha_c below 50.
            if (mh_extended && alpha_c < 50.0)
            {
                double arg_exp = exp(alpha_c);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_T) / (arg_exp * (1.0 + mh_cdot * arg_exp));
            }

            return true;
        }

        /// <summary>
        /// Enthalpy is sumA + sumC + the mh_cp integral + (p*v - R*T) + mh_href. Only a failed p_Tv
        /// yields NaN and false.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            if (!p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }

            double eff_v = v - mh_b;
            double sumA = 0.0;
            double sumC = 0.0;
            double v_n = eff_v;
            double term_n = 0.0;
            for (int i = 0; i <= 3; i++)
            {
                // i - 1 + 2 is i + 1, and v_n advances after use, so term_n = (i+1)*(v -
                // mh_b)^(i+1); for example, i = 1 gives 2*(v - mh_b)^2. B does not appear in this
                // sum.
                term_n = ((double)i - 1 + 2) * v_n;
                v_n = eff_v * v_n;
                sumA += mh_A[i] / term_n;
                sumC += mh_C[i] / term_n;
            }

            double alpha_v = mh_alpha * v;
            if (mh_extended && alpha_v < 40.0)
            {
                double exp_av = exp(0.0 - alpha_v);
                double ext_term = double.PositiveInfinity * (exp_av - mh_cdot * (1.0 + double.PositiveInfinity * exp_av));
                sumA += mh_A[4] * ext_term;
                sumC += mh_C[4] * ext_term;
            }

            // The C sum is weighted by exp(-K*T/Tcr)*(1 + K*T/Tcr). At T = Tcr that is about
            // 0.00605 × 6.109 ≈ 0.0369.
            sumC = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * sumC;
            double sum_phiT = 0.0;
            double T_n = T;
            // mh_cp[i]*T^i integrates to mh_cp[i]*T^(i+1)/(i+1); for example, entry 0 contributes
            // mh_cp[0]*T.
            for (int i = 0; i <= 4; i++)
            {
                sum_phiT += mh_cp[i] * T_n / (1.0 + (double)i);
                T_n *= T;
            }

            // T must be positive here, or the log gives NaN or -infinity.
            sum_phiT += mh_cp[5] * log(T);
            T_n = T;
            for (int i = 6; i <= 8; i++)
            {
                // (5 - i) gives -mh_cp[6]/T, -mh_cp[7]/(2T^2) and -mh_cp[8]/(3T^3).
                sum_phiT += mh_cp[i] / ((5.0 - (double)i) * T_n);
                T_n *= T;
            }

            // p*v uses the full v, not v - mh_b.
            double pv = p * v;
            double RT = R * T;
            h = sumA + sumC + sum_phiT + (pv - RT) + mh_href;
            return true;
        }

        /// <summary>
        /// Entropy is -Σ B_i/((i+1)(v - mh_b)^(i+1)) + the C term + the mh_cp integral + R*ln((v -
        /// mh_b)/T) + mh_sref. The method uses p_Tv only for its success flag.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            if (!p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }

            double eff_v = v - mh_b;
            double sumB = 0.0;
            double sumC = 0.0;
            double v_n = eff_v;
            double term_n = 0.0;
            for (int i = 0; i <= 3; i++)
            {
                term_n = ((double)i - 1 + 2) * v_n;
                v_n = eff_v * v_n;
                sumB += mh_B[i] / term_n;
                sumC += mh_C[i] / term_n;
            }

            double alpha_v = mh_alpha * v;
            if (mh_extended && alpha_v < 40.0)
            {
                double exp_av = exp(0.0 - alpha_v);
                double ext_term = double.PositiveInfinity * (exp_av - mh_cdot * (1.0 + double.PositiveInfinity * exp_av));
                sumB += mh_A[4] * ext_term;
                sumC += mh_C[4] * ext_term;
            }

            sumB = 0.0 - sumB;
            // The C sum is weighted by (mh_K/Tcr)*exp(-mh_K*T/Tcr) instead of the enthalpy factor.
            sumC = mh_K * exp(-mh_K * T / Tcr) / Tcr * sumC;
            double sum_phiT = 0.0;
            double T_n = T;
            // Entry 0 gives mh_cp[0]*ln(T), and entries 1..4 give mh_cp[i]*T^i/i.
            sum_phiT = mh_cp[0] * log(T);
            for (int i = 1; i <= 4; i++)
            {
                sum_phiT += mh_cp[i] * T_n / (double)i;
                T_n *= T;
            }

            T_n = T;
            for (int i = 5; i <= 8; i++)
            {
                // (4 - i) gives -mh_cp[5]/T, -mh_cp[6]/(2T^2), and so on. mh_cp[8] is 0.0, so its
                // term adds nothing.
                sum_phiT += mh_cp[i] / ((4.0 - (double)i) * T_n);
                T_n *= T;
            }

            // This needs v > mh_b and T > 0; otherwise the log gives NaN or -infinity.
            double sv = R * log(eff_v / T);
            s = sumB + sumC + sum_phiT + sv + mh_sref;
            return true;
        }

        /// <summary>
        /// Holds the 26 coefficients that bnd_p_T_B passes by reference to evaluate_cheb_1d.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
        {
            915633.829268828,
            1325262.05151987,
            514563.323197447,
            101850.332879732,
            8311.60290704895,
            741.568710645282,
            455.849707977795,
            135.451848749193,
            47.6414699799464,
            23.8264806095724,
            11.3442885524567,
            5.09108663761348,
            1.9490359230185,
            0.591401337017683,
            0.198010763384973,
            0.133504061394402,
            0.0969721515272977,
            0.0481908717970035,
            0.0167455709035811,
            0.00661945632230678,
            0.00464163235280308,
            0.00320508459869045,
            0.00166266385032746,
            0.000710091185807895,
            0.000261874389243873,
            0.000117161748447076
        };

        /// <summary>
        /// Shares both leading arguments with bnd_p_T_D and differs from it only in the coefficient
        /// list.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool result = evaluate_cheb_1d(203.14999999999998, 77.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return result;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool result = evaluate_cheb_1d(203.14999999999998, 77.5, ref bnd_p_T_D_coeffs, ref T, out _out);
            return result;
        }

        /// <summary>
        /// Finds the T at which bnd_p_T_B equals p_sat, taking the slope by a forward difference at
        /// each step.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // The start guess equals (Tmin + Tcr)/2 = (183.15 + 369.7847)/2.
            double Ti = 276.467332342807;
            for (int iter = 0; iter < 100; iter++)
            {
                double bnd_i;
                bnd_p_T_B(Ti, out bnd_i);
                double T_p = Ti + 0.004511372909164491;
                double bnd_p;
                bnd_p_T_B(T_p, out bnd_p);
                // The step divisor is the same value as dT_step.
                double bnd_d = (bnd_p - bnd_i) / 0.004511372909164491;
                // This local eps_limit hides the class constant of that name and acts as damping:
                // 0.25 for iterations 0..5, then 1.0. For example, a residual of 1000 with a slope
                // of 2000 moves T by 0.125 early and by 0.5 later.
                double eps_limit = (iter > 5.0) ? 1.0 : 0.25;
                T_p = Ti - eps_limit * (bnd_i - p_sat) / bnd_d;
                // The search stops only when both relative differences are below 1e-9. If 100
                // iterations pass without that, it returns NaN and false.
                if (rel_diff(ref Ti, ref T_p) < rel_diff_limit && rel_diff(ref bnd_i, ref p_sat) < rel_diff_limit)
                {
                    T = T_p;
                    return true;
                }

                Ti = T_p;
            }

            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Runs the same search as T_B_p but against bnd_p_T_D, so edits to one loop belong in
        /// both.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double Ti = 276.467332342807;
            for (int iter = 0; iter < 100; iter++)
            {
                double bnd_i;
                bnd_p_T_D(Ti, out bnd_i);
                double T_p = Ti + 0.004511372909164491;
                double bnd_p;
                bnd_p_T_D(T_p, out bnd_p);
                double bnd_d = (bnd_p - bnd_i) / 0.004511372909164491;
                double eps_limit = (iter > 5.0) ? 1.0 : 0.25;
                T_p = Ti - eps_limit * (bnd_i - p_sat) / bnd_d;
                if (rel_diff(ref Ti, ref T_p) < rel_diff_limit && rel_diff(ref bnd_i, ref p_sat) < rel_diff_limit)
                {
                    T = T_p;
                    return true;
                }

                Ti = T_p;
            }

            T = double.NaN;
            return false;
        }

        /// <summary>
        /// These coefficients differ from the B list, so the two boundaries give different
        /// pressures at the same T.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double>()
        {
            915207.781900315,
            1324824.9181319,
            514323.782331644,
            101753.744470323,
            8344.60866499618,
            779.772990513041,
            467.82480747127,
            138.396804547956,
            49.1074832068854,
            24.6250124933387,
            11.660684222246,
            5.16276284396095,
            1.95423871373759,
            0.615714653274043,
            0.245028055658125,
            0.16626230839464,
            0.0881087334196159,
            0.00882718101056506,
            -0.0170425353041141,
            0.0055960692119507,
            0.030883660681043,
            0.0284799102023962,
            0.00054054787327003,
            -0.0261671388071434,
            -0.0320859689023304,
            -0.0143601579952851
        };
    }
}

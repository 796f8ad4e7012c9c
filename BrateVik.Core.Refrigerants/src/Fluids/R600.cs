/*
 * Supplies the R600 property model to the Refrigerant base class: critical and range constants,
 * pressure, enthalpy and entropy from temperature T and specific volume v, and two
 * boundary-pressure curves with their inverses. p_Tv evaluates an equation of state in v - mh_b
 * with coefficient lists mh_A, mh_B and mh_C. h_Tv and s_Tv call p_Tv, then add volume integrals
 * of those coefficients and an mh_cp temperature series. bnd_p_T_B and bnd_p_T_D feed 26-term
 * lists to the inherited evaluate_cheb_1d, and T_B_p and T_D_p invert them by damped Newton
 * search.
 */
using BrateVik.Core.Units;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriberAttribute(Fluid = "R600")]
    public class R600 : Refrigerant, IRefrigerant, IDisposable
    {
        /// <summary>
        /// The get_const_* overrides return these directly, so changing a value here changes what
        /// the base class sees.
        /// </summary>
        public const double pcr = 3796000.0;

        public const double Tcr = 425.125E0;

        public const double vcr = 0.004385964912267071E0;

        public const double R = 143.05136157956858E0;

        public const double pmin = 2466.126862134809E0;

        public const double pmax = 2634348.8122502486E0;

        public const double Tmin = 203.14999999999998E0;

        public const double Tmax = 523.15E0;

        public const double vmin = 0.0014863338155240192E0;

        public const double vmax = 30.342917558821263E0;

        /// <summary>
        /// Indices 0..3 pair with (v - mh_b)^2..(v - mh_b)^5 in p_Tv. Index 4 is read only on the
        /// mh_extended path.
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
        /// Relative bound that both Newton loops apply to the temperature step and to the pressure
        /// residual.
        /// </summary>
        private const double rel_diff_limit = 0.000000001;

        private const double eps_limit = 5E-324;

        /// <summary>
        /// These match the literals 100, 5 and 0.25 in T_B_p and T_D_p, but the loops do not read
        /// them.
        /// </summary>
        private const int iter_max_default = 100;

        private const int nstab_default = 5;

        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;

        private const int nstab_default_liq = 50;

        private const double stab_default_liq = 0.25;

        private const double delta_default = 0.0000122;

        /// <summary>
        /// dT_step = delta_default × Tcr = 0.0000122 × 425.125, and dv_step = delta_default × vcr.
        /// The Newton loops write dT_step out as a literal.
        /// </summary>
        private const double dT_step = 0.005186525;

        private const double dv_step = 5.350877192965827E-08;

        private const int mh_offset = 2;

        /// <summary>
        /// All volume terms use v - mh_b; v equal to it divides by zero.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;

        private const double mh_K = 5.108610128493509;

        private const double mh_alpha = 0.0;

        private const double mh_cdot = 0.0;

        private const double mh_href = 0.0;

        private const double mh_sref = -1306.7449553442102;

        public override string Fluid => "R600";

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
        /// The method returns true with no range check on T or v.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_T = exp(-mh_K * T / Tcr);
            double eff_v = v - mh_b;
            p = R * T / eff_v;
            double v_n = eff_v;
            for (int i = 0; i <= 3; i++)
            {
                // Squaring happens before the first add, so the lowest power is 2.
                v_n *= eff_v;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_T) / v_n;
            }

            double alpha_c = mh_alpha * v;
            // The fifth-slot term needs mh_extended set and alpha_c below 50.
            if (mh_extended && alpha_c < 50.0)
            {
                double arg_exp = exp(alpha_c);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_T) / (arg_exp * (1.0 + mh_cdot * arg_exp));
            }

            return true;
        }

        /// <summary>
        /// Enthalpy is the A and C volume integrals + the mh_cp integral + p*v - R*T + mh_href. The
        /// method fails only if p_Tv does.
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
                // term_n = (i+1)*(v - mh_b)^(i+1); for example, i = 2 gives 3*(v - mh_b)^3.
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

            // The factor exp(-K*T/Tcr)*(1 + K*T/Tcr) is about 0.0369 at T = Tcr.
            sumC = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * sumC;
            double sum_phiT = 0.0;
            double T_n = T;
            for (int i = 0; i <= 4; i++)
            {
                // Entry i becomes mh_cp[i]*T^(i+1)/(i+1); for example, entry 1 gives
                // mh_cp[1]*T^2/2.
                sum_phiT += mh_cp[i] * T_n / (1.0 + (double)i);
                T_n *= T;
            }

            // T must be positive for this log.
            sum_phiT += mh_cp[5] * log(T);
            T_n = T;
            for (int i = 6; i <= 8; i++)
            {
                // Gives -mh_cp[6]/T, -mh_cp[7]/(2T^2) and -mh_cp[8]/(3T^3).
                sum_phiT += mh_cp[i] / ((5.0 - (double)i) * T_n);
                T_n *= T;
            }

            // p*v uses the unshifted v.
            double pv = p * v;
            double RT = R * T;
            h = sumA + sumC + sum_phiT + (pv - RT) + mh_href;
            return true;
        }

        /// <summary>
        /// Entropy is the negated B volume integrals + (mh_K/Tcr)*exp(-mh_K*T/Tcr)*ΣC + the mh_cp
        /// integral + R*ln((v - mh_b)/T) + mh_sref. The method uses p_Tv only for its success flag.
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
            sumC = mh_K * exp(-mh_K * T / Tcr) / Tcr * sumC;
            double T_n = T;
            // mh_cp[0]/T integrates to mh_cp[0]*ln(T), and entries 1..4 give mh_cp[i]*T^i/i.
            double sum_phiT = mh_cp[0] * log(T);
            for (int i = 1; i <= 4; i++)
            {
                sum_phiT += mh_cp[i] * T_n / (double)i;
                T_n *= T;
            }

            T_n = T;
            for (int i = 5; i <= 8; i++)
            {
                // (4 - i) gives -mh_cp[5]/T, -mh_cp[6]/(2T^2), and so on.
                sum_phiT += mh_cp[i] / ((4.0 - (double)i) * T_n);
                T_n *= T;
            }

            // Needs v > mh_b and T > 0, otherwise the log gives NaN or -infinity.
            double sv = R * log(eff_v / T);
            s = sumB + sumC + sum_phiT + sv + mh_sref;
            return true;
        }

        /// <summary>
        /// Holds the 26 coefficients that bnd_p_T_B hands to evaluate_cheb_1d by reference.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
        {
            791236.586058231,
            1199073.85564650,
            516992.775860664,
            116505.770714542,
            9636.31129784134,
            183.845090908189,
            499.104076182266,
            159.709919537680,
            35.9565915310822,
            15.9509921522175,
            6.12767866781039,
            2.10030450625365,
            0.549416442483318,
            0.0377927814436766,
            0.00985564284077509,
            0.0586391587327162,
            0.0525151126311738,
            0.0173110307082236,
            -0.00438949205318624,
            -0.00559549593197889,
            -0.000178261662155441,
            0.00206803039069980,
            0.00102305992271085,
            -0.000178771019198450,
            -0.000382847357789836,
            -0.0000706205960622967
        };

        /// <summary>
        /// Uses the same two leading arguments as bnd_p_T_D; only the coefficient list differs.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool result = evaluate_cheb_1d(203.15, 99.99999999999999, ref bnd_p_T_B_coeffs, ref T, out _out);
            return result;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool result = evaluate_cheb_1d(203.15, 99.99999999999999, ref bnd_p_T_D_coeffs, ref T, out _out);
            return result;
        }

        /// <summary>
        /// Newton search for the T at which bnd_p_T_B equals p_sat, taking the slope by a forward
        /// difference.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // The start guess equals (Tmin + Tcr)/2 = (203.15 + 425.125)/2.
            double Ti = 314.1375;
            for (int iter = 0; iter < 100; iter++)
            {
                double bnd_i;
                bnd_p_T_B(Ti, out bnd_i);
                double T_p = Ti + 0.005186525;
                double bnd_p;
                bnd_p_T_B(T_p, out bnd_p);
                // The step divisor is the same value as dT_step.
                double bnd_d = (bnd_p - bnd_i) / 0.005186525;
                // This local eps_limit hides the class constant and damps the step: 0.25 for
                // iterations 0..5, full steps from iteration 6.
                double eps_limit = (iter > 5.0) ? 1.0 : 0.25;
                T_p = Ti - eps_limit * (bnd_i - p_sat) / bnd_d;
                // The loop exits only when both the step and the residual fall below 1e-9
                // relative. After 100 tries it returns NaN and false.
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
        /// Mirrors T_B_p against bnd_p_T_D, so keep the two loops identical when editing.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double Ti = 314.1375;
            for (int iter = 0; iter < 100; iter++)
            {
                double bnd_i;
                bnd_p_T_D(Ti, out bnd_i);
                double T_p = Ti + 0.005186525;
                double bnd_p;
                bnd_p_T_D(T_p, out bnd_p);
                double bnd_d = (bnd_p - bnd_i) / 0.005186525;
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
        /// These coefficients agree with the B list to about ten significant digits in the leading
        /// terms, so the two boundaries nearly coincide.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double>()
        {
            791236.586058203,
            1199073.85564657,
            516992.775860597,
            116505.770714614,
            9636.31129776419,
            183.845090972199,
            499.104076150895,
            159.709919565986,
            35.9565915179501,
            15.9509921586768,
            6.12767867219935,
            2.10030447996343,
            0.549416470050534,
            0.0377927706430414,
            0.00985565091990604,
            0.0586391500108677,
            0.0525151337402502,
            0.0173110098820926,
            -0.00438946291306495,
            -0.00559552568693257,
            -0.000178230441263409,
            0.00206800392981751,
            0.00102309666246447,
            -0.000178796911759168,
            -0.000382835678675095,
            -0.0000706273094741288
        };
    }
}

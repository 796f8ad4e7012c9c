/*
 * Supplies the R600a property model to the Refrigerant base class: critical and range constants,
 * pressure, enthalpy and entropy from temperature T and specific volume v, and two
 * boundary-pressure curves with their inverses. p_Tv evaluates an equation of state in v - mh_b
 * with coefficient lists mh_A, mh_B and mh_C. h_Tv and s_Tv call p_Tv, then add volume integrals
 * and an mh_cp temperature series. bnd_p_T_B and bnd_p_T_D pass 26-term lists to the inherited
 * evaluate_cheb_1d, and T_B_p and T_D_p invert them by damped Newton search.
 */
using BrateVik.Core.Units;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriberAttribute(Fluid = "R600a")]
    public class R600a : Refrigerant, IRefrigerant, IDisposable
    {
        /// <summary>
        /// The get_const_* overrides return these unchanged, and bnd_p_T_B and bnd_p_T_D read Tmin
        /// directly.
        /// </summary>
        public const double pcr = 3629000.0;

        public const double Tcr = 407.81E0;

        public const double vcr = 0.004434589800768067E0;

        public const double R = 143.05136157956858E0;

        public const double pmin = 4775.334901205549E0;

        public const double pmax = 2836632.8650161E0;

        public const double Tmin = 203.14999999999998E0;

        public const double Tmax = 523.15E0;

        public const double vmin = 0.0015226965239915657E0;

        public const double vmax = 15.668614774856385E0;

        /// <summary>
        /// p_Tv uses indices 0..3 with (v - mh_b)^2..^5. Index 4 is used only on the mh_extended
        /// path.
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
        /// Both Newton loops test the temperature step and the pressure residual against this
        /// relative bound.
        /// </summary>
        private const double rel_diff_limit = 0.000000001;

        private const double eps_limit = 5E-324;

        /// <summary>
        /// These equal the literals 100, 5 and 0.25 in the Newton loops, but the loops do not read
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
        /// dT_step = 0.0000122 × 407.81, that is delta_default × Tcr, and dv_step = delta_default ×
        /// vcr. The loops repeat dT_step as a literal.
        /// </summary>
        private const double dT_step = 0.004975282;

        private const double dv_step = 5.4101995569370424E-08;

        private const int mh_offset = 2;

        /// <summary>
        /// Every volume term subtracts mh_b, so v at mh_b divides by zero.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;

        private const double mh_K = 5.108610128493509;

        private const double mh_alpha = 0.0;

        private const double mh_cdot = 0.0;

        private const double mh_href = 0.0;

        private const double mh_sref = -1306.7449553442102;

        public override string Fluid => "R600a";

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
        /// It always returns true, without range checks.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_T = exp(-mh_K * T / Tcr);
            double eff_v = v - mh_b;
            p = R * T / eff_v;
            double v_n = eff_v;
            for (int i = 0; i <= 3; i++)
            {
                // Multiplying first makes i = 0 use the square of v - mh_b.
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
        /// Enthalpy is the A and C volume integrals + the mh_cp integral + (p*v - R*T) + mh_href.
        /// NaN and false come only from a failed p_Tv.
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
                // i - 1 + 2 = i + 1, so term_n = (i+1)*(v - mh_b)^(i+1).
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

            // exp(-K*T/Tcr)*(1 + K*T/Tcr) weights the C sum; at T = Tcr it is about 0.0369.
            sumC = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * sumC;
            double sum_phiT = 0.0;
            double T_n = T;
            for (int i = 0; i <= 4; i++)
            {
                // Entry i gives mh_cp[i]*T^(i+1)/(i+1).
                sum_phiT += mh_cp[i] * T_n / (1.0 + (double)i);
                T_n *= T;
            }

            // The log needs T > 0.
            sum_phiT += mh_cp[5] * log(T);
            T_n = T;
            for (int i = 6; i <= 8; i++)
            {
                // Yields -mh_cp[6]/T, -mh_cp[7]/(2T^2) and -mh_cp[8]/(3T^3).
                sum_phiT += mh_cp[i] / ((5.0 - (double)i) * T_n);
                T_n *= T;
            }

            // p*v uses the full v.
            double pv = p * v;
            double RT = R * T;
            h = sumA + sumC + sum_phiT + (pv - RT) + mh_href;
            return true;
        }

        /// <summary>
        /// Entropy is -ΣB_i/((i+1)(v - mh_b)^(i+1)) + (mh_K/Tcr)*exp(-mh_K*T/Tcr)*ΣC + the mh_cp
        /// integral + R*ln((v - mh_b)/T) + mh_sref. p_Tv serves only as a success check.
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
            // Entry 0 gives mh_cp[0]*ln(T), and entries 1..4 give mh_cp[i]*T^i/i.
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

            // Needs v > mh_b and T > 0, or the log gives NaN or -infinity.
            double sv = R * log(eff_v / T);
            s = sumB + sumC + sum_phiT + sv + mh_sref;
            return true;
        }

        /// <summary>
        /// Holds the 26 coefficients that bnd_p_T_B passes by reference to evaluate_cheb_1d.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
        {
            877420.047921090,
            1304305.32014899,
            534511.990822025,
            111043.169408478,
            8229.14616783835,
            427.803055708112,
            497.342540534586,
            130.261808083954,
            36.7242391998958,
            19.1679305138087,
            7.89904899826908,
            2.59897534894541,
            0.590270710244606,
            0.209397104954472,
            0.270097186795719,
            0.222799525449366,
            0.0881444370380872,
            0.00238865943866968,
            -0.00880056143334773,
            0.00535867825703034,
            0.00955086520651307,
            0.00409935784558479,
            -0.000416579119631965,
            -0.000737541080278805,
            0.000163342144647560,
            0.000480559455112569
        };

        /// <summary>
        /// Passes Tmin, equal to the literal 203.15 used in R600, and the same second argument as
        /// bnd_p_T_D.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool result = evaluate_cheb_1d(Tmin, 95.0, ref bnd_p_T_B_coeffs, ref T, out _out);
            return result;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool result = evaluate_cheb_1d(Tmin, 95.0, ref bnd_p_T_D_coeffs, ref T, out _out);
            return result;
        }

        /// <summary>
        /// Newton search for the T at which bnd_p_T_B equals p_sat, with a forward-difference
        /// slope.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // The start guess equals (Tmin + Tcr)/2 = (203.15 + 407.81)/2.
            double Ti = 305.48;
            for (int iter = 0; iter < 100; iter++)
            {
                double bnd_i;
                bnd_p_T_B(Ti, out bnd_i);
                double T_p = Ti + 0.004975282;
                double bnd_p;
                bnd_p_T_B(T_p, out bnd_p);
                // The step divisor is the same value as dT_step.
                double bnd_d = (bnd_p - bnd_i) / 0.004975282;
                // Local damping that hides the class eps_limit: 0.25 up to iteration 5, then 1.0.
                // For example, residual 1000 over slope 2000 shifts T by 0.125, then by 0.5.
                double eps_limit = (iter > 5.0) ? 1.0 : 0.25;
                T_p = Ti - eps_limit * (bnd_i - p_sat) / bnd_d;
                // Success needs both relative differences below 1e-9. Otherwise, after 100
                // iterations, the method returns NaN and false.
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
        /// The same search as T_B_p against bnd_p_T_D, so change both loops together.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double Ti = 305.48;
            for (int iter = 0; iter < 100; iter++)
            {
                double bnd_i;
                bnd_p_T_D(Ti, out bnd_i);
                double T_p = Ti + 0.004975282;
                double bnd_p;
                bnd_p_T_D(T_p, out bnd_p);
                double bnd_d = (bnd_p - bnd_i) / 0.004975282;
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
        /// These agree closely with the B list, so bnd_p_T_B and bnd_p_T_D nearly coincide.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double>()
        {
            877420.047921114,
            1304305.32014894,
            534511.990822082,
            111043.169408431,
            8229.14616785586,
            427.803055698223,
            497.342540550415,
            130.261808074751,
            36.7242391978334,
            19.1679305171333,
            7.89904899758635,
            2.59897533654665,
            0.590270729874867,
            0.209397074998405,
            0.270097226788585,
            0.222799498465153,
            0.0881444488253001,
            0.00238864950524422,
            -0.00880054247619511,
            0.00535866470143138,
            0.00955087145893020,
            0.00409936578628811,
            -0.000416603474502619,
            -0.000737519485123042,
            0.000163334100606247,
            0.000480568419679532
        };
    }
}

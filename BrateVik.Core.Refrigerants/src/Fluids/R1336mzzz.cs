/*
 * Supplies the property functions of the fluid R1336mzz(Z) to the Refrigerant base class: fixed
 * critical and range constants, pressure from temperature and specific volume, enthalpy and
 * entropy, and saturation boundary pressures with their inverses. p_Tv is the core. h_Tv and s_Tv
 * each call it first, then add volume and temperature integrals of the same coefficient lists.
 * bnd_p_T_B and bnd_p_T_D turn temperature into pressure through evaluate_cheb_1d with fixed
 * coefficient lists. T_B_p and T_D_p invert them by a damped Newton iteration with a
 * finite-difference slope. No shown method changes instance state.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Tags the class with the same fluid string that the Fluid property returns.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R1336mzz(Z)")]
    public class R1336mzzz : Refrigerant
    {

        #region Constants
        /// <summary>
        /// Tcr scales the exponent in every temperature term below, and together with Tmin it sets
        /// the starting point of the saturation inversions.
        /// </summary>
        public const double pcr = 2903000.0;
        public const double Tcr = 444.5;
        public const double vcr = 0.002002457159111145;
        /// <summary>
        /// Gas constant used in the R*T/(v - mh_b) leading term of p_Tv, the p*v - R*T term of h_Tv
        /// and the logarithmic term of s_Tv.
        /// </summary>
        public const double R = 50.680620324767155;
        public const double pmin = 110.8559781114189;
        public const double pmax = 1981391.0765645455;
        public const double Tmin = 192.64999999999998;
        public const double Tmax = 483.15;
        public const double vmin = 0.0006182758629562912;
        public const double vmax = 220.8820678469629;

        /// <summary>
        /// Both the relative temperature step and the relative pressure mismatch must fall below
        /// this for T_B_p or T_D_p to report success.
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 5e-324;
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        /// <summary>
        /// Relative step size: dT_step is Tcr times this value (444.5 × 1.22e-5 = 0.0054229 K), and
        /// dv_step is vcr times it (about 2.443e-8).
        /// </summary>
        private const double delta_default = 1.22E-05;
        private const double dT_step = 0.0054229000000000005;
        private const double dv_step = 2.4429977341155966E-08;
        #endregion

        #region MH Constants
        /// <summary>
        /// Offset that is to be implemented into the internal function!
        /// </summary>
        private const int mh_offset = 0 + 2;
        /// <summary>
        /// Entry i (0 to 3) of mh_A, mh_B and mh_C pairs with 1/(v - mh_b)^(i+2) in p_Tv. Entry 4
        /// is read only inside the mh_extended branches.
        /// </summary>
        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0 };
        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0 };
        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 };
        private bool mh_extended = false;
        /// <summary>
        /// Offset subtracted from v in every volume term. v equal to it divides by zero, and v
        /// below it gives negative powers and, in s_Tv, the log of a negative number.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// As read by h_Tv and s_Tv, entries 0 to 4 multiply T^0 to T^4 and entries 5 to 8 multiply
        /// T^-1 to T^-4 in a heat-capacity expression.
        /// </summary>
        private List<double> mh_cp = new List<double>(){ 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-9, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0};
        /// <summary>
        /// p_Tv, h_Tv and s_Tv repeat this value as a literal in exp(-K*T/Tcr), so the literal and
        /// the constant must change together.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;
        #endregion

        #region Overrides
        public override string Fluid => "R1336mzz(Z)";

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
        /// Computes p = R*T/(v-b) + Σ (A_i + B_i*T + C_i*e^(-K*T/Tcr)) / (v-b)^(i+2) for i = 0..3.
        /// T and v are taken by ref but not modified, and the method returns true for any input.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_temp = exp(-5.108610128493509 * T / Tcr);
            double vmb = v - mh_b;
            p = R * T / vmb;
            double v_temp = vmb;
            // v_temp is multiplied before use, so i = 0 divides by (v-b)^2 and i = 3 by (v-b)^5.
            for (int i = 0; i < 4; i++)
            {
                v_temp *= vmb;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_temp) / v_temp;
            }
            double _v_temp;
            if (mh_extended && 0.0 * v < 50.0)
            {
                _v_temp = exp(0.0 * v);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_temp) / (_v_temp * (1 + 0.0 * _v_temp));
            }
            return true;
        }

        /// <summary>
        /// Sums the volume integral of the A terms, the volume integral of the C terms with a
        /// temperature factor, the antiderivative of the heat-capacity expression, p*v - R*T and
        /// mh_href. p_Tv runs first because the p*v term needs the pressure at this same state.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            if (!p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }
            double vmb = v - mh_b;
            double I_v1 = 0.0;
            double I_vK = 0.0;
            double v_power = vmb;
            double v_power_plus = 0.0;
            // v_power_plus is (i+1)*(v-b)^(i+1), so i = 2 contributes A_2/(3*(v-b)^3), which is
            // the integral from v to infinity of A_2/(v-b)^4. The B terms are not summed here.
            for (int i = 0; i < 4; i++)
            {
                v_power_plus = ((i - 1) + 2) * v_power;
                v_power *= vmb;
                I_v1 += mh_A[i] / v_power_plus;
                I_vK += mh_C[i] / v_power_plus;
            }
            double _coef;
            double _v_temp;
            if (mh_extended && 0.0 * v < 40.0)
            {
                _v_temp = exp(-0.0 * v);
                _coef = double.PositiveInfinity * (_v_temp - 0.0 * (1 + double.PositiveInfinity * _v_temp));
                I_v1 += mh_A[4] * _coef;
                I_vK += mh_C[4] * _coef;
            }

            // At T = Tcr the factor e^(-K)*(1 + K) is about 0.00604 × 6.109 ≈ 0.037.
            I_vK = exp(-5.108610128493509 * T / Tcr) * (1.0 + mh_K * T / Tcr) * I_vK;
            double I_T1 = 0;
            double T_power = T;
            // Adds cp[i]*T^(i+1)/(i+1) for i = 0..4.
            for (int i = 0; i < 5; i++)
            {
                I_T1 += mh_cp[i] * T_power / (i + 1);
                T_power *= T;
            }
            // The 1/T term integrates to a logarithm, so T must be positive.
            I_T1 += mh_cp[5] * log(T);
            T_power = T;
            // For i = 6..8 the divisor (5 - i)*T^(i-5) is -T, -2T^2 and -3T^3, which gives the
            // antiderivatives of cp[6]/T^2, cp[7]/T^3 and cp[8]/T^4.
            for (int i = 6; i < 9; i++)
            {
                I_T1 += mh_cp[i] / ((5 - i) * T_power);
                T_power *= T;
            }

            double I_vp = p * v - R * T;
            h = I_v1 + I_vK + I_T1 + I_vp + mh_href;
            return true;
        }

        /// <summary>
        /// Uses the same volume loop as h_Tv but with mh_B in place of mh_A. The B sum is negated,
        /// the C sum is scaled by K*e^(-K*T/Tcr)/Tcr, the heat-capacity expression divided by T is
        /// integrated, and R*ln((v-b)/T) plus mh_sref are added.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            if (!p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }
            double vmb = v - mh_b;
            double I_v1s = 0.0;
            double I_vKs = 0.0;
            double v_power = vmb;
            double v_power_plus = 0.0;
            for (int i = 0; i < 4; i++)
            {
                v_power_plus = ((i - 1) + 2) * v_power;
                v_power *= vmb;
                I_v1s += mh_B[i] / v_power_plus;
                I_vKs += mh_C[i] / v_power_plus;
            }
            double _coef;
            double _v_temp;
            if (mh_extended && 0.0 * v < 40.0)
            {
                _v_temp = exp(-0.0 * v);
                _coef = double.PositiveInfinity * (_v_temp - 0.0 * (1 + double.PositiveInfinity * _v_temp));
                I_v1s += mh_A[4] * _coef;
                I_vKs += mh_C[4] * _coef;
            }

            I_v1s = -I_v1s;
            I_vKs = mh_K * exp(-5.108610128493509 * T / Tcr) / Tcr * I_vKs;
            double I_T1s = 0;
            double T_power = T;
            // cp[0]/T integrates to cp[0]*ln T. T_power starts at T, so the loop adds cp[i]*T^i/i,
            // for example cp[2]*T^2/2 at i = 2.
            I_T1s += mh_cp[0] * log(T);
            for (int i = 1; i < 5; i++)
            {
                I_T1s += mh_cp[i] * T_power / i;
                T_power *= T;
            }
            T_power = T;
            // For i = 5..8 the divisor (4 - i)*T^(i-4) runs through -T, -2T^2, -3T^3 and -4T^4.
            for (int i = 5; i < 9; i++)
            {
                I_T1s += mh_cp[i] / ((4 - i) * T_power);
                T_power *= T;
            }
            double I_vps = R * log(vmb / T);
            s = I_v1s + I_vKs + I_T1s + I_vps + mh_sref;
            return true;
        }

        /// <summary>
        /// Passes T, the two fixed numbers shown and the 26 coefficients to evaluate_cheb_1d, and
        /// returns its success flag unchanged.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool okay = evaluate_cheb_1d(198.1500000000001, 112.49999999999994, ref bnd_p_T_B_coeffs, ref T, out _out);
            return okay;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool okay = evaluate_cheb_1d(198.1500000000001, 112.49999999999994, ref bnd_p_T_D_coeffs, ref T, out _out);
            return okay;
        }

        /// <summary>
        /// Finds the T at which bnd_p_T_B equals p_sat by Newton steps with a forward-difference
        /// slope. It starts at the midpoint of Tmin and Tcr, 318.575 K.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T0 = 0.5 * (Tmin + Tcr);
            double p0, p1, T1, ddT, stab;
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_B(T0, out p0);
                T1 = T0 + dT_step;
                bnd_p_T_B(T1, out p1);
                ddT = (p1 - p0) / dT_step;
                // Iterations 0 to 5 take a quarter step, and later ones take the full step. For
                // example, a pressure excess of 1000 with slope 5000 per K gives a full step of
                // -0.2 K but a damped step of -0.05 K.
                if (iter > nstab_default)
                    stab = 1.0;
                else
                    stab = stab_default;
                T1 = T0 - stab * (p0 - p_sat) / ddT;
                // The pressure test uses p0 at the old T0, while the returned value is the newer
                // T1.
                if (rel_diff(ref T0, ref T1) < rel_diff_limit && rel_diff(ref p0, ref p_sat) < rel_diff_limit)
                {
                    T = T1;
                    return true;
                }
                T0 = T1;
            }
            // After iter_max_default passes without convergence, T is NaN and false is returned.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Repeats the T_B_p iteration on bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T0 = 0.5 * (Tmin + Tcr);
            double p0, p1, T1, ddT, stab;
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                bnd_p_T_D(T0, out p0);
                T1 = T0 + dT_step;
                bnd_p_T_D(T1, out p1);
                ddT = (p1 - p0) / dT_step;
                if (iter > nstab_default)
                    stab = 1.0;
                else
                    stab = stab_default;
                T1 = T0 - stab * (p0 - p_sat) / ddT;
                if (rel_diff(ref T0, ref T1) < rel_diff_limit && rel_diff(ref p0, ref p_sat) < rel_diff_limit)
                {
                    T = T1;
                    return true;
                }
                T0 = T1;
            }
            T = double.NaN;
            return false;
        }

        #endregion

        #region Coefficients
        /// <summary>
        /// 26 coefficients read by bnd_p_T_B. The D list below agrees with them except in trailing
        /// digits.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new()
        {
            535845.887387411,
            859754.798566276,
            436396.094613418,
            130375.888132503,
            18110.6042238348,
            249.509066543923,
            348.327246274118,
            242.436627136955,
            40.4599394303759,
            14.1628359275917,
            8.26735534033109,
            2.69051518903097,
            1.07258345512562,
            0.532270576153525,
            0.226481661323091,
            0.092206341329177,
            0.0344999544300479,
            0.00813383555674589,
            -0.00252108210630008,
            -0.00538338117101749,
            -0.00496479065773765,
            -0.00335276188195969,
            -0.00180614343023757,
            -0.000527857816195651,
            4.73278284566605E-05,
            0.000422061721616331,
        };
        private List<double> bnd_p_T_D_coeffs = new()
        {
            535845.887387385,
            859754.798566312,
            436396.094613394,
            130375.888132507,
            18110.6042238309,
            249.5090665343,
            348.327246293043,
            242.436627101568,
            40.4599394330944,
            14.1628359217024,
            8.2673553496617,
            2.69051518943608,
            1.07258345093634,
            0.532270578424499,
            0.226481637418437,
            0.0922063536268357,
            0.034499965337335,
            0.00813384190220653,
            -0.00252109138725146,
            -0.00538336486223166,
            -0.00496484792477064,
            -0.00335270300708697,
            -0.00180615656113593,
            -0.000527845432647548,
            4.73181889461282E-05,
            0.000422056417247561,
        };
        #endregion
    }
}

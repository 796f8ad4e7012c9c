/*
 * Supplies the property functions of the fluid R134a to the Refrigerant base class: critical and
 * range constants, pressure from temperature and specific volume, enthalpy and entropy, and fitted
 * saturation boundary pressures with their inverses. h_Tv and s_Tv each call p_Tv first, then add
 * volume and temperature integrals built from the same mh_A, mh_B, mh_C and mh_cp lists. bnd_p_T_B
 * and bnd_p_T_D evaluate fixed coefficient lists through evaluate_cheb_1d. T_B_p and T_D_p invert
 * those functions with a damped Newton loop whose slope comes from a finite difference. No shown
 * method changes instance state.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Carries the same fluid string that the Fluid property returns.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R134a")]
    public class R134a : Refrigerant
    {

        #region Constants
        /// <summary>
        /// Tcr appears in every temperature exponent and, averaged with Tmin, sets the Newton
        /// starting temperature.
        /// </summary>
        public const double pcr = 4059280.0;
        public const double Tcr = 374.21;
        public const double vcr = 0.001953506728584077;
        /// <summary>
        /// Gas constant used in R*T/(v - mh_b) in p_Tv, in p*v - R*T in h_Tv and in R*ln((v-b)/T)
        /// in s_Tv.
        /// </summary>
        public const double R = 81.48874713815275;
        public const double pmin = 7981.351712991755;
        public const double pmax = 3591227.1634664293;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 443.15;
        public const double vmin = 0.000640765329157087;
        public const double vmax = 4.5228265640613685;

        /// <summary>
        /// Tolerance that both the relative temperature step and the relative pressure mismatch
        /// must meet before T_B_p or T_D_p succeeds.
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Iteration cap, then the number of early iterations that are damped and the damping
        /// factor used during them.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        /// <summary>
        /// dT_step is Tcr times this value (374.21 × 1.22e-5 = 0.004565362 K), and dv_step is vcr
        /// times it.
        /// </summary>
        private const double delta_default = 1.22E-05;
        private const double dT_step = 0.004565362;
        private const double dv_step = 2.383278208872574E-08;
        #endregion

        #region MH Constants
        /// <summary>
        /// Offset that is to be implemented into the internal function!
        /// </summary>
        private const int mh_offset = 0 + 2;
        /// <summary>
        /// Entries 0 to 3 pair with 1/(v - mh_b)^2 through 1/(v - mh_b)^5 in p_Tv. Entry 4 is read
        /// only inside the mh_extended branches.
        /// </summary>
        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0 };
        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0 };
        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 };
        private bool mh_extended = false;
        /// <summary>
        /// Subtracted from v in every volume term. v at or below it makes v - mh_b zero or
        /// negative, so p becomes infinite or changes sign and s_Tv takes a log of a non-positive
        /// value.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Read by h_Tv and s_Tv as coefficients of T^0 to T^4 (entries 0 to 4) and T^-1 to T^-4
        /// (entries 5 to 8).
        /// </summary>
        private List<double> mh_cp = new List<double>(){ 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-9, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0};
        /// <summary>
        /// The literal in the three exp(-K*T/Tcr) calls repeats this value, so any change must
        /// reach both.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;
        #endregion

        #region Overrides
        public override string Fluid => "R134a";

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
        /// Evaluates p = R*T/(v-b) plus four terms (A_i + B_i*T + C_i*e^(-K*T/Tcr)) / (v-b)^(i+2).
        /// The ref arguments stay unchanged, and the result flag is always true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_temp = exp(-5.108610128493509 * T / Tcr);
            double vmb = v - mh_b;
            p = R * T / vmb;
            double v_temp = vmb;
            // The power is raised before each division, so the exponents run 2, 3, 4, 5 for i =
            // 0..3.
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
        /// Adds the volume integrals of the A and C terms, the antiderivative of the heat-capacity
        /// expression, p*v - R*T and mh_href. The pressure from p_Tv is needed for the p*v term.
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
            // Divisors are 1*(v-b), 2*(v-b)^2, 3*(v-b)^3 and 4*(v-b)^4, so each term integrates
            // A_i/(v-b)^(i+2) from v to infinity. The B terms are absent.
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

            // Scales the C sum by e^(-K*T/Tcr)*(1 + K*T/Tcr). At T = 278.68 K, K*T/Tcr ≈ 3.80, so
            // the factor is about 0.0223 × 4.80 ≈ 0.107.
            I_vK = exp(-5.108610128493509 * T / Tcr) * (1.0 + mh_K * T / Tcr) * I_vK;
            double I_T1 = 0;
            double T_power = T;
            // Adds cp[i]*T^(i+1)/(i+1) for the five polynomial entries.
            for (int i = 0; i < 5; i++)
            {
                I_T1 += mh_cp[i] * T_power / (i + 1);
                T_power *= T;
            }
            // The logarithm requires T > 0.
            I_T1 += mh_cp[5] * log(T);
            T_power = T;
            // The divisors -T, -2T^2 and -3T^3 integrate cp[6]/T^2, cp[7]/T^3 and cp[8]/T^4.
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
        /// Runs the volume loop of h_Tv with mh_B in place of mh_A and negates it. The C sum is
        /// scaled by K*e^(-K*T/Tcr)/Tcr, the heat-capacity expression over T is integrated, and
        /// R*ln((v-b)/T) and mh_sref are added.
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
            // cp[0]/T integrates to cp[0]*ln T. The loop then adds cp[i]*T^i/i, for example
            // cp[3]*T^3/3.
            I_T1s += mh_cp[0] * log(T);
            for (int i = 1; i < 5; i++)
            {
                I_T1s += mh_cp[i] * T_power / i;
                T_power *= T;
            }
            T_power = T;
            // Divisors here run -T, -2T^2, -3T^3 and -4T^4 for i = 5..8.
            for (int i = 5; i < 9; i++)
            {
                I_T1s += mh_cp[i] / ((4 - i) * T_power);
                T_power *= T;
            }
            // The ratio must be positive, so v below mh_b yields NaN.
            double I_vps = R * log(vmb / T);
            s = I_v1s + I_vKs + I_T1s + I_vps + mh_sref;
            return true;
        }

        /// <summary>
        /// Passes T, the coefficients and the two numbers Tmin + 20 = 203.15 and 82.5 to
        /// evaluate_cheb_1d, and returns its flag.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool okay = evaluate_cheb_1d(Tmin + 0.5 * 40, 82.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return okay;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool okay = evaluate_cheb_1d(Tmin + 0.5 * 40, 82.5, ref bnd_p_T_D_coeffs, ref T, out _out);
            return okay;
        }

        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat by Newton steps. It starts from 0.5 × (183.15 + 374.21) =
        /// 278.68 K.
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
                // The slope comes from one forward step of dT_step.
                ddT = (p1 - p0) / dT_step;
                // Steps are quartered for iterations 0 to 5 and full from iteration 6. For
                // example, a pressure mismatch of 2000 with slope 4000 per K moves T by 0.125 K
                // instead of 0.5 K.
                if (iter > nstab_default)
                    stab = 1.0;
                else
                    stab = stab_default;
                T1 = T0 - stab * (p0 - p_sat) / ddT;
                // p0 belongs to the old T0, while the value returned is the new T1.
                if (rel_diff(ref T0, ref T1) < rel_diff_limit && rel_diff(ref p0, ref p_sat) < rel_diff_limit)
                {
                    T = T1;
                    return true;
                }
                T0 = T1;
            }
            // Running out of iterations leaves T as NaN and returns false.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// The same loop as T_B_p, applied to bnd_p_T_D.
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
        /// 26 coefficients used by bnd_p_T_B. The D list below matches them except in trailing
        /// digits.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new()
        {
            1110862.09569672,
            1644684.20674269,
            673567.646952264,
            144780.012302259,
            13959.1236200766,
            1693.15254143072,
            1030.1340762984,
            378.005654567668,
            142.732769561581,
            65.6919012023849,
            30.7463879897961,
            15.2994423088196,
            8.07971376419458,
            4.41845812537097,
            2.47498454542964,
            1.40595045857155,
            0.805976979265692,
            0.465911080173053,
            0.271299631486758,
            0.159529041366048,
            0.0940510922498558,
            0.0561861454606145,
            0.0328829989299687,
            0.0198844000253123,
            0.010512429659272,
            0.00641480652398932,
        };
        private List<double> bnd_p_T_D_coeffs = new()
        {
            1110862.09569673,
            1644684.20674268,
            673567.646952274,
            144780.012302251,
            13959.1236200827,
            1693.15254142551,
            1030.13407630495,
            378.005654558967,
            142.732769563627,
            65.6919012075144,
            30.7463879866967,
            15.2994423111656,
            8.07971376033294,
            4.41845813354957,
            2.47498453568098,
            1.40595046783262,
            0.80597696963591,
            0.465911079694793,
            0.271299638793658,
            0.159529025666276,
            0.0940511083296334,
            0.0561861324494794,
            0.0328830143561394,
            0.0198843895836631,
            0.0105124313829212,
            0.00641480748845438,
        };
        #endregion
    }
}

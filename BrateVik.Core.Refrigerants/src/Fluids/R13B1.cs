/*
 * Supplies the property functions of the fluid R13B1 to the Refrigerant base class: constants,
 * pressure from temperature and specific volume, enthalpy, entropy, and saturation boundary fits
 * with their inverses. p_Tv comes first. h_Tv and s_Tv call it, then add integrals over volume and
 * temperature built from the mh_ coefficient lists. The boundary functions feed fixed coefficient
 * lists to evaluate_cheb_1d, and T_B_p and T_D_p invert them by a damped finite-difference Newton
 * iteration. No shown method changes instance state.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Uses the same string that the Fluid property returns.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R13B1")]
    public class R13B1 : Refrigerant
    {

        #region Constants
        /// <summary>
        /// Tcr sets the scale of the exponential temperature terms and half of the Newton starting
        /// point.
        /// </summary>
        public const double pcr = 3984600.0;
        public const double Tcr = 340.1499938964844;
        public const double vcr = 0.0013425999786704779;
        /// <summary>
        /// Gas constant shared by p_Tv (R*T/(v-b)), h_Tv (p*v - R*T) and s_Tv (R*ln((v-b)/T)).
        /// </summary>
        public const double R = 55.83134615929491;
        public const double pmin = 54219.78452683039;
        public const double pmax = 2827813.0273229075;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 513.15;
        public const double vmin = 0.0037061053626772636;
        public const double vmax = 0.5277958153635244;

        /// <summary>
        /// The saturation inversions stop only when both the relative T step and the relative
        /// pressure mismatch are below this.
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Iteration cap for the inversions, followed by the count of damped early steps and the
        /// damping factor.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        /// <summary>
        /// dT_step is Tcr × 1.22e-5 ≈ 0.00415 K, and dv_step is vcr × 1.22e-5 ≈ 1.638e-8.
        /// </summary>
        private const double delta_default = 1.22E-05;
        private const double dT_step = 0.0041498299255371095;
        private const double dv_step = 1.637971973977983E-08;
        #endregion

        #region MH Constants
        /// <summary>
        /// Offset that is to be implemented into the internal function!
        /// </summary>
        private const int mh_offset = 0 + 2;
        /// <summary>
        /// Index i (0 to 3) of these lists goes with 1/(v - mh_b)^(i+2) in p_Tv. Index 4 is read
        /// only under mh_extended.
        /// </summary>
        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0 };
        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0 };
        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 };
        private bool mh_extended = false;
        /// <summary>
        /// Offset subtracted from v everywhere. v equal to it divides by zero, and v below it flips
        /// signs and makes the log in s_Tv NaN.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// h_Tv and s_Tv treat entries 0 to 4 as coefficients of T^0 to T^4 and entries 5 to 8 as
        /// coefficients of T^-1 to T^-4.
        /// </summary>
        private List<double> mh_cp = new List<double>(){ 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-9, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0};
        /// <summary>
        /// Repeated as a literal inside the exp calls of p_Tv, h_Tv and s_Tv.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;
        #endregion

        #region Overrides
        public override string Fluid => "R13B1";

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
        /// Returns p = R*T/(v-b) + Σ_{i=0..3} (A_i + B_i*T + C_i*e^(-K*T/Tcr)) / (v-b)^(i+2). It
        /// leaves T and v unchanged and always reports true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_temp = exp(-5.108610128493509 * T / Tcr);
            double vmb = v - mh_b;
            p = R * T / vmb;
            double v_temp = vmb;
            // The multiplication happens before the division, so the exponents are 2 to 5.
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
        /// Combines the volume integrals of the A and C terms, the temperature antiderivative of
        /// mh_cp, p*v - R*T and mh_href. p_Tv is called first to get the p used in p*v.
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
            // Term i is A_i/((i+1)*(v-b)^(i+1)), the integral from v to infinity of
            // A_i/(v-b)^(i+2). For i = 3 that is A_3/(4*(v-b)^4).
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

            // Applies e^(-K*T/Tcr)*(1 + K*T/Tcr) to the C sum. At T = Tcr this is about 0.037.
            I_vK = exp(-5.108610128493509 * T / Tcr) * (1.0 + mh_K * T / Tcr) * I_vK;
            double I_T1 = 0;
            double T_power = T;
            // Adds cp[i]*T^(i+1)/(i+1) for i = 0..4.
            for (int i = 0; i < 5; i++)
            {
                I_T1 += mh_cp[i] * T_power / (i + 1);
                T_power *= T;
            }
            // The cp[5]/T term becomes cp[5]*ln T, which needs T > 0.
            I_T1 += mh_cp[5] * log(T);
            T_power = T;
            // (5 - i)*T^(i-5) gives -T, -2T^2 and -3T^3 for i = 6, 7 and 8.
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
        /// Takes the h_Tv volume loop with mh_B instead of mh_A and negates it. The C sum is scaled
        /// by K*e^(-K*T/Tcr)/Tcr, the heat-capacity expression over T is integrated, and
        /// R*ln((v-b)/T) plus mh_sref are added.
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
            // cp[0]/T integrates to cp[0]*ln T. The loop adds cp[i]*T^i/i for i = 1..4, for
            // example cp[4]*T^4/4.
            I_T1s += mh_cp[0] * log(T);
            for (int i = 1; i < 5; i++)
            {
                I_T1s += mh_cp[i] * T_power / i;
                T_power *= T;
            }
            T_power = T;
            // (4 - i)*T^(i-4) runs -T, -2T^2, -3T^3 and -4T^4 across i = 5..8.
            for (int i = 5; i < 9; i++)
            {
                I_T1s += mh_cp[i] / ((4 - i) * T_power);
                T_power *= T;
            }
            // NaN results when v < mh_b, because the log's argument is then negative.
            double I_vps = R * log(vmb / T);
            s = I_v1s + I_vKs + I_T1s + I_vps + mh_sref;
            return true;
        }

        /// <summary>
        /// Evaluates the fit with the two arguments Tmin and 60 plus the coefficient list, and
        /// passes the flag from evaluate_cheb_1d through.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool okay = evaluate_cheb_1d(Tmin, 60, ref bnd_p_T_B_coeffs, ref T, out _out);
            return okay;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool okay = evaluate_cheb_1d(Tmin, 60, ref bnd_p_T_D_coeffs, ref T, out _out);
            return okay;
        }

        /// <summary>
        /// Newton search for the T where bnd_p_T_B matches p_sat. It starts at 0.5 × (203.15 +
        /// 340.15) ≈ 271.65 K.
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
                // Forward-difference slope over dT_step.
                ddT = (p1 - p0) / dT_step;
                // Iterations 0 to 5 apply a quarter of the Newton correction. For example, a
                // mismatch of 400 with slope 2000 per K moves T by 0.05 K instead of 0.2 K.
                if (iter > nstab_default)
                    stab = 1.0;
                else
                    stab = stab_default;
                T1 = T0 - stab * (p0 - p_sat) / ddT;
                // The pressure mismatch is measured at T0, but T1 is what gets returned.
                if (rel_diff(ref T0, ref T1) < rel_diff_limit && rel_diff(ref p0, ref p_sat) < rel_diff_limit)
                {
                    T = T1;
                    return true;
                }
                T0 = T1;
            }
            // T is NaN and the result is false when no iterate converges.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Applies the T_B_p loop to bnd_p_T_D.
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
        /// 26 coefficients for bnd_p_T_B. The D list below holds the same values.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new()
        {
            1031718.51490128,
            1328870.83421191,
            405734.910586535,
            57302.6757010022,
            3384.03193961261,
            609.598611686861,
            178.64528175157,
            13.2393883121886,
            0.276721972424461,
            0.273788687377645,
            0.0261089396128783,
            -0.000331345809038091,
            0.000386118960383511,
            2.71644155718955E-05,
            -1.33821697660139E-06,
            6.30832975119945E-07,
            -5.09758561762313E-10,
            -3.71411262779066E-10,
            7.03978679546047E-10,
            2.72714910523115E-11,
            -2.73942868457112E-10,
            -1.10419568642943E-10,
            -5.90990529200106E-10,
            -1.91756303074802E-10,
            -1.35105224674265E-10,
            3.1250715593562E-10,
        };
        private List<double> bnd_p_T_D_coeffs = new()
        {
            1031718.51490128,
            1328870.83421191,
            405734.910586535,
            57302.6757010022,
            3384.03193961261,
            609.598611686861,
            178.64528175157,
            13.2393883121886,
            0.276721972424461,
            0.273788687377645,
            0.0261089396128783,
            -0.000331345809038091,
            0.000386118960383511,
            2.71644155718955E-05,
            -1.33821697660139E-06,
            6.30832975119945E-07,
            -5.09758561762313E-10,
            -3.71411262779066E-10,
            7.03978679546047E-10,
            2.72714910523115E-11,
            -2.73942868457112E-10,
            -1.10419568642943E-10,
            -5.90990529200106E-10,
            -1.91756303074802E-10,
            -1.35105224674265E-10,
            3.1250715593562E-10,
        };
        #endregion
    }
}

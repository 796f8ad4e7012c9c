using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Fluid class for R41. The structure and equations are the same as the other refrigerant
    /// classes; only the constants and fits differ.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R41")]
    public class R41 : Refrigerant, IRefrigerant, IDisposable
    {
        // Define all constant properties here
        //Critical point
        public const double pcr = 5897000.0;
        /// <summary>
        /// Tcr scales the exponential temperature term in p, h and s.
        /// </summary>
        public const double Tcr = 317.28;
        public const double vcr = 0.00315949620897737;
        //Non-dimensionalizing values
        public const double R = 244.30639063589024;
        //Saturation State
        public const double pmin = 2473.081979553136;
        /// <summary>
        /// These limits are exposed only through the get_const_ overrides. vmin has no override.
        /// </summary>
        public const double pmax = 4819618.902687514;
        public const double Tmin = 146.14999999999998;
        public const double Tmax = 413.15;
        public const double vmin = 0.0010185736526876024;
        public const double vmax = 40.810730508793476;

        public override String Fluid { get { return "R41"; } }
        public override double get_const_pcr { get { return R41.pcr; } }
        public override double get_const_Tcr { get { return R41.Tcr; } }
        public override double get_const_vcr { get { return R41.vcr; } }
        public override double get_const_R { get { return R41.R; } }
        public override double get_const_pmin { get { return R41.pmin; } }
        public override double get_const_pmax { get { return R41.pmax; } }
        public override double get_const_Tmin { get { return R41.Tmin; } }
        public override double get_const_Tmax { get { return R41.Tmax; } }
        public override double get_const_vmax { get { return R41.vmax; } }

        //Other default values
        private const double rel_diff_limit = 1.0E-9;
        /// <summary>
        /// Both the temperature change and the pressure mismatch must fall below rel_diff_limit for
        /// the saturation solvers to succeed.
        /// </summary>
        private const double eps_limit = double.Epsilon;
        private const Int32 iter_max_default = 100;
        /// <summary>
        /// The first nstab_default + 1 Newton steps, i = 0 to 5, are scaled by stab_default. After
        /// that the full step is used.
        /// </summary>
        private const Int32 nstab_default = 5;
        private const double stab_default = 0.25;
        private const Int32 iter_max_default_liq = 1000;
        private const Int32 nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 0.00001220;
        /// <summary>
        /// This equals delta_default * Tcr: 0.0000122 * 317.28 = 0.003870816 K.
        /// </summary>
        private const double dT_step = 0.0038708159999999996;
        /// <summary>
        /// This equals 0.0000122 * vcr = 0.0000122 * 0.0031594962 m^3/kg.
        /// </summary>
        private const double dv_step = 0.00000003854585374952391;

        //Equation of state constants
        private const Int32 mh_offset = 2;
        private const double mh_b = 0.0007836150174561825;
        private const double mh_K = 5.108610128493509;
        /// <summary>
        /// With these zeros and mh_extended false, the fifth coefficient term never contributes.
        /// </summary>
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;

        //EOS and property function for Mollerup-Hansen
        //<summary>
        //Pressure EOS for R41
        //</summary>
        //<remarks>
        //T     : Temperature in base units of Kelvin
        //v     : Specific volume in base units of m^3/kg
        //p     : Pressure in base units of Pascal

        //Source: R41 desktop model
        //</remarks>

        private List<double> mh_A = new List<double> { -133.520640267309,
              0.383055242306873,
              -0.00156249994679794,
              5.50411766003612e-06,
              0.0 };
        private List<double> mh_B = new List<double> { 0.111606057223498,
              -0.000488291268872771,
              2.96243538065019e-06,
              -1.18851699362356e-08,
              0.0 };
        private List<double> mh_C = new List<double> { -2144.6374772337,
              2.52515909031852,
              0.0302152220603037,
              -0.000147759150488116,
              0.0 };
        private Boolean mh_extended = false;

        /// <summary>
        /// p = RT/(v - b) + sum over k = 0..3 of (A_k + B_k*T + C_k*exp(-K*T/Tcr)) / (v - b)^(k+2).
        /// v must exceed mh_b, since v = mh_b divides by zero. The shown code always returns true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_term = Refrigerant.exp(-mh_K * T / Tcr);
            double b1 = v - mh_b;
            p = R * T / b1;

            double denom = b1;
            // denom is multiplied before use, so the powers run from b1^2 to b1^5.
            for (Int32 k = 0; k < 4; k++)
            {
                denom *= b1;
                p += (mh_A[k] + mh_B[k] * T + mh_C[k] * exp_term) / denom;
            }

            double exp_invar = mh_alpha * v;
            // The limit of 50 keeps exp(exp_invar) finite.
            if (mh_extended && exp_invar < 50.0)
            {
                double exp_val = Refrigerant.exp(exp_invar);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_term) / (exp_val * (1.0 + mh_cdot * exp_val));
            }

            return true;
        }

        private List<double> mh_cp = new List<double> { 614.718740701857,
              1.02371246778146,
              -0.00148810756794919,
              6.34714671409685e-06,
              -5.96575029017505e-09,
              25142.8180630971,
              -2.02992857740616e+07,
              1.83358355729903e+09,
              0.0 };

        //<summary>
        //Enthalpy EOS for R41
        //</summary>
        //<remarks>
        //T     : Temperature in base units of Kelvin
        //v     : Specific volume in base units of m^3/kg
        //h     : Enthalpy in base units of J/kg

        //Source: R41 desktop model
        //</remarks>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            if (!p_Tv(ref T, ref v, out p))
            {
                h = Double.NaN;
                return false;
            }

            double b1 = v - mh_b;
            double integ = 0.0;
            double integ_C = 0.0;
            double denom = b1;
            double b_k = 0.0;
            // With mh_offset = 2, b_k = (k+1) * b1^(k+1), the divisor of the antiderivative of
            // 1/b1^(k+2).
            for (Int32 k = 0; k < 4; k++)
            {
                b_k = (k - 1 + mh_offset) * denom;
                denom = b1 * denom;
                integ += mh_A[k] / b_k;
                integ_C += mh_C[k] / b_k;
            }
            double exp_invar = mh_alpha * v;
            if (mh_extended && exp_invar < 40.0)
            {
                double exp_val = Refrigerant.exp(-exp_invar);
                double integ_term = 1.0 / mh_cdot * (exp_val - mh_cdot * (1.0 + 1.0 / mh_cdot * exp_val));
                integ += mh_A[4] * integ_term;
                integ_C += mh_C[4] * integ_term;
            }
            // The C terms depend on T through exp(-K*T/Tcr), hence the factor (1 + K*T/Tcr).
            integ_C = Refrigerant.exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * integ_C;

            double integ_ph = 0.0;
            double T_k = T;
            // This integrates the positive powers of T in cp, for example cp2*T^2 becomes
            // cp2*T^3/3.
            for (Int32 kk = 0; kk < 5; kk++)
            {
                integ_ph += mh_cp[kk] * (T_k) / (1 + kk);
                T_k = T_k * T;
            }
            integ_ph += mh_cp[5] * Refrigerant.log(T);
            T_k = T;
            // Negative powers: dividing by (5 - kk) yields -cp6/T, -cp7/(2T^2) and -cp8/(3T^3).
            for (Int32 kk = 6; kk < 9; kk++)
            {
                integ_ph += mh_cp[kk] / ((5 - kk) * T_k);
                T_k = T_k * T;
            }
            // RT is already inside the ideal-gas part, so only the non-ideal excess of pv is
            // added.
            double pv = p * v - R * T;
            h = integ + integ_C + integ_ph + pv + mh_href;
            return true;
        }

        //<summary>
        //Entropy EOS for R41
        //</summary>
        //<remarks>
        //T     : Temperature in base units of Kelvin
        //v     : Specific volume in base units of m^3/kg
        //s     : Entropy in base units of J/kg-K

        //Source: R41 desktop model
        //</remarks>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            if (!p_Tv(ref T, ref v, out p))
            {
                s = Double.NaN;
                return false;
            }

            double b1 = v - mh_b;
            double integ = 0.0;
            double integ_C = 0.0;
            double denom = b1;
            double b_k = 0.0;
            for (int k = 0; k < 4; k++)
            {
                b_k = (k - 1 + mh_offset) * denom;
                denom = b1 * denom;
                integ += mh_B[k] / b_k;
                integ_C += mh_C[k] / b_k;
            }

            double exp_invar = mh_alpha * v;
            if (mh_extended && exp_invar < 40.0)
            {
                double exp_val = Refrigerant.exp(-exp_invar);
                double integ_term = 1.0 / mh_cdot * (exp_val - mh_cdot * (1.0 + 1.0 / mh_cdot * exp_val));
                integ += mh_A[4] * integ_term; integ_C += mh_C[4] * integ_term;
            }
            // The antiderivatives of 1/b1^(k+2) are negative, hence the sign change.
            integ = -integ;
            integ_C = mh_K * Refrigerant.exp(-mh_K * T / Tcr) / Tcr * integ_C;

            double integ_phs = 0.0; double T_k = T;
            integ_phs += mh_cp[0] * Refrigerant.log(T);
            for (Int32 k = 1; k < 5; k++)
            {
                integ_phs += (mh_cp[k] * (T_k) / k);
                T_k *= T;
            }
            T_k = T;
            // For k = 5, 4 - k = -1 gives -cp5/T. This is consistent with cp5*log(T) in the
            // enthalpy.
            for (Int32 k = 5; k < 9; k++)
            {
                integ_phs += (mh_cp[k] / ((4 - k) * T_k));
                T_k *= T;
            }
            // b1 / T must be positive for the logarithm, so v > mh_b.
            double integ_v = R * Refrigerant.log(b1 / T);
            s = integ + integ_C + integ_phs + integ_v + mh_sref;
            return true;
        }

        //<summary>
        //Function to reflect the Crest function for bnd_p_T_B of R41
        //</summary>
        //<remarks>
        //T        : Temperature in base units of Kelvin
        //_out     : Pressure in base units of Pascal
        //
        //<source type="numeric">
        //Fit empirically from the original Willow model for R41
        //Functional form:
        //p = Chebyshev polynomial of the form p(T) = sum(fit_out * Chebyshev_n)
        //</source>
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1408274.83291811,
              2167526.88346273,
              976256.184467139,
              238970.497205428,
              25003.3817309062,
              1488.95113608444,
              1309.71441057014,
              489.995026842571,
              158.31110252192,
              76.7110554352956,
              33.9244815941936,
              15.1353122925298,
              7.26593035286031,
              3.51899501852547,
              1.74476772819647,
              0.885267968021824,
              0.455659060498742,
              0.237898369711068,
              0.125663288494694,
              0.0671039366938904,
              0.0360420415771693,
              0.0195808058495431,
              0.0105102765206565,
              0.00578617297533357,
              0.00284909922154671,
              0.00158397583171663 };
        /// <summary>
        /// Bubble pressure in Pa from the Chebyshev fit. The two literals are the fit's interval
        /// parameters and must stay paired with these coefficients.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool ret_code = Refrigerant.evaluate_cheb_1d(146.15000000000018, 80.9999999999999, ref bnd_p_T_B_coeffs, ref T, out _out);
            return ret_code;
        }

        //<summary>
        //Function to reflect the Crest function for bnd_p_T_D of R41
        //</summary>
        //<remarks>
        //T        : Temperature in base units of Kelvin
        //_out     : Pressure in base units of Pascal
        //
        //<source type="numeric">
        //Fit empirically from the original Willow model for R41
        //Functional form:
        //p = Chebyshev polynomial of the form p(T) = sum(fit_out * Chebyshev_n)
        //</source>
        private List<double> bnd_p_T_D_coeffs = new List<double> { 1408274.83291812,
              2167526.88346271,
              976256.18446714,
              238970.497205417,
              25003.3817309115,
              1488.95113608506,
              1309.71441057113,
              489.995026856533,
              158.311102499292,
              76.7110554515389,
              33.9244815669278,
              15.1353123274366,
              7.26593032012483,
              3.51899503229553,
              1.74476772192697,
              0.885267964553806,
              0.455659076726549,
              0.237898358805359,
              0.125663295066642,
              0.067103909498002,
              0.0360420587796642,
              0.0195807896671923,
              0.0105102836569429,
              0.00578615811650711,
              0.00284911073063812,
              0.00158396968810422 };
        /// <summary>
        /// Dew pressure in Pa. It uses the same interval parameters as the bubble fit.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool ret_code = Refrigerant.evaluate_cheb_1d(146.15000000000018, 80.9999999999999, ref bnd_p_T_D_coeffs, ref T, out _out);

            return ret_code;
        }

        //<summary>
        //Find the vapor-liquid saturation temperature [K] of R41 at a given saturation pressure
        //</summary>
        //<param name="p_sat">Saturation pressure [Pa]</param>
        //<param name="T">Saturation temperature [K]</param>

        public override bool T_B_p(ref double p_sat, out double T)
        {
            // The start is the midpoint of Tmin and Tcr: (146.15 + 317.28) / 2 = 231.715 K.
            double T_guess = 231.71499999999997; //Initial guess at saturation temperature
            double T_old, p_guess, pl, ps, frac;

            for (Int32 i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_B(T_guess, out p_guess);
                T_old = T_guess + dT_step;
                bnd_p_T_B(T_old, out pl);
                // Forward-difference slope over dT_step. A flat or noisy fit makes the step blow
                // up.
                ps = (pl - p_guess) / dT_step;
                // The first six steps are damped to a quarter of the Newton step to limit
                // overshoot.
                if (i > nstab_default) frac = 1.0; else frac = stab_default;
                T_old = T_guess - frac * (p_guess - p_sat) / ps;
                // p_guess belongs to the pre-update temperature, so the pressure must already
                // match before success is reported.
                if (Refrigerant.rel_diff(ref T_guess, ref T_old) < rel_diff_limit && Refrigerant.rel_diff(ref p_guess, ref p_sat) < rel_diff_limit)
                {
                    T = T_old; return true;
                }
                T_guess = T_old;
            }
            // After 100 steps without convergence, T is NaN and false is returned.
            T = Double.NaN; return false;
        }

        //<summary>
        //Find the vapor-liquid saturation temperature [K] of R41 at a given saturation pressure
        //</summary>
        //<param name="p_sat">Saturation pressure [Pa]</param>
        //<param name="T">Saturation temperature [K]</param>
        public override bool T_D_p(ref double p_sat, out double T)

        {
            // Dew-side version of T_B_p, with the same guess and damping.
            double T_guess = 231.71499999999997; //Initial guess at saturation temperature
            double T_old, p_guess, pl, ps, frac;

            for (Int32 i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_D(T_guess, out p_guess);
                T_old = T_guess + dT_step;
                bnd_p_T_D(T_old, out pl);
                ps = (pl - p_guess) / dT_step;
                if (i > nstab_default) frac = 1.0; else frac = stab_default;
                T_old = T_guess - frac * (p_guess - p_sat) / ps;
                if (Refrigerant.rel_diff(ref T_guess, ref T_old) < rel_diff_limit && Refrigerant.rel_diff(ref p_guess, ref p_sat) < rel_diff_limit)
                {
                    T = T_old; return true;
                }
                T_guess = T_old;
            }
            T = Double.NaN; return false;
        }
    }
}

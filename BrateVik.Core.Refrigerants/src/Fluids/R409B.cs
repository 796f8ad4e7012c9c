using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Fluid class for R409B. It combines a Mollerup-Hansen pressure equation in T and v with
    /// Chebyshev fits of the bubble and dew pressures, and solves those fits backwards for
    /// temperature.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R409B")]
    public class R409B : Refrigerant, IRefrigerant, IDisposable
    {
        // Define all constant properties here
        //Critical point
        public const double pcr = 4790853.905711993;
        /// <summary>
        /// Tcr scales the exponential temperature term in all three property functions, so h and s
        /// shift with p when it changes.
        /// </summary>
        public const double Tcr = 380.7337716198243;
        public const double vcr = 0.001954939459302125;
        //Non-dimensionalizing values
        public const double R = 86.00596351372411;
        //Saturation State
        public const double pmin = 9008.6315837212;
        /// <summary>
        /// These saturation limits are only exposed through the get_const_ overrides. vmin has no
        /// override, unlike vmax.
        /// </summary>
        public const double pmax = 3311437.991928962;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 513.15;
        public const double vmin = 0.0006627916477077288;
        public const double vmax = 4.897969683696856;

        public override String Fluid { get { return "R409B"; } }
        public override double get_const_pcr { get { return R409B.pcr; } }
        public override double get_const_Tcr { get { return R409B.Tcr; } }
        public override double get_const_vcr { get { return R409B.vcr; } }
        public override double get_const_R { get { return R409B.R; } }
        public override double get_const_pmin { get { return R409B.pmin; } }
        public override double get_const_pmax { get { return R409B.pmax; } }
        public override double get_const_Tmin { get { return R409B.Tmin; } }
        public override double get_const_Tmax { get { return R409B.Tmax; } }
        public override double get_const_vmax { get { return R409B.vmax; } }

        //Other default values
        private const double rel_diff_limit = 1.0E-9;
        private const double eps_limit = double.Epsilon;
        /// <summary>
        /// T_B_p and T_D_p make at most this many Newton steps. The first nstab_default + 1 steps,
        /// i = 0 to 5, are scaled by stab_default.
        /// </summary>
        private const Int32 iter_max_default = 100;
        private const Int32 nstab_default = 5;
        private const double stab_default = 0.25;
        private const Int32 iter_max_default_liq = 1000;
        private const Int32 nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        /// <summary>
        /// The finite-difference steps are delta_default times a critical value. For example,
        /// 0.0000122 * 380.7337716 K gives the 0.0046449520 K dT_step.
        /// </summary>
        private const double delta_default = 0.00001220;
        private const double dT_step = 0.004644952013761857;
        /// <summary>
        /// This is 0.0000122 * vcr = 0.0000122 * 0.0019549395 m^3/kg.
        /// </summary>
        private const double dv_step = 0.000000023850261403485927;

        //Equation of state constants
        private const Int32 mh_offset = 2;
        private const double mh_b = 0.0007836150174561825;
        private const double mh_K = 5.108610128493509;
        /// <summary>
        /// With mh_alpha and mh_cdot at zero and mh_extended false, the fifth coefficient term is
        /// never added in any property function.
        /// </summary>
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;

        //EOS and property function for Mollerup-Hansen
        //<summary>
        //Pressure EOS for R409B
        //</summary>
        //<remarks>
        //T     : Temperature in base units of Kelvin
        //v     : Specific volume in base units of m^3/kg
        //p     : Pressure in base units of Pascal

        //Source: R409B desktop model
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
        /// Returns p = RT/(v - b) + sum over k = 0..3 of (A_k + B_k*T + C_k*exp(-K*T/Tcr)) / (v -
        /// b)^(k+2). v must exceed mh_b. At v = mh_b, b1 is zero and the division gives an infinite
        /// or NaN pressure. The shown code always returns true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exp_term = Refrigerant.exp(-mh_K * T / Tcr);
            double b1 = v - mh_b;
            p = R * T / b1;

            double denom = b1;
            // denom is multiplied before use, so the four terms divide by b1^2 through b1^5.
            for (Int32 k = 0; k < 4; k++)
            {
                denom *= b1;
                p += (mh_A[k] + mh_B[k] * T + mh_C[k] * exp_term) / denom;
            }

            double exp_invar = mh_alpha * v;
            // exp_invar below 50 keeps exp(exp_invar) finite in the extra term.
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
        //Enthalpy EOS for R409B
        //</summary>
        //<remarks>
        //T     : Temperature in base units of Kelvin
        //v     : Specific volume in base units of m^3/kg
        //h     : Enthalpy in base units of J/kg

        //Source: R409B desktop model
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
            // With mh_offset = 2, b_k = (k+1) * b1^(k+1). This is the antiderivative divisor of
            // 1/b1^(k+2). For k = 0 it is 1 * b1.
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
            // The C terms carry exp(-K*T/Tcr), so the energy part takes the factor (1 + K*T/Tcr).
            integ_C = Refrigerant.exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * integ_C;

            double integ_ph = 0.0;
            double T_k = T;
            // This integrates cp0..cp4 * T^kk to T^(kk+1)/(kk+1), for example cp1*T becomes
            // cp1*T^2/2.
            for (Int32 kk = 0; kk < 5; kk++)
            {
                integ_ph += mh_cp[kk] * (T_k) / (1 + kk);
                T_k = T_k * T;
            }
            integ_ph += mh_cp[5] * Refrigerant.log(T);
            T_k = T;
            // mh_cp[6..8] are coefficients of T^-2..T^-4. Dividing by (5 - kk) gives -cp6/T,
            // -cp7/(2T^2) and -cp8/(3T^3).
            for (Int32 kk = 6; kk < 9; kk++)
            {
                integ_ph += mh_cp[kk] / ((5 - kk) * T_k);
                T_k = T_k * T;
            }
            // The ideal-gas part already includes RT, so only the non-ideal excess of pv is added.
            double pv = p * v - R * T;
            h = integ + integ_C + integ_ph + pv + mh_href;
            return true;
        }

        //<summary>
        //Entropy EOS for R409B
        //</summary>
        //<remarks>
        //T     : Temperature in base units of Kelvin
        //v     : Specific volume in base units of m^3/kg
        //s     : Entropy in base units of J/kg-K

        //Source: R409B desktop model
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
            // The sign flips because the antiderivatives of 1/b1^(k+2) are negative.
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
            // For k = 5, the divisor 4 - k = -1 turns cp5/T^2 into -cp5/T, which matches the
            // cp5*log(T) term in the enthalpy.
            for (Int32 k = 5; k < 9; k++)
            {
                integ_phs += (mh_cp[k] / ((4 - k) * T_k));
                T_k *= T;
            }
            // b1 / T must be positive for the logarithm, so v must stay above mh_b.
            double integ_v = R * Refrigerant.log(b1 / T);
            s = integ + integ_C + integ_phs + integ_v + mh_sref;
            return true;
        }

        //<summary>
        //Function to reflect the Crest function for bnd_p_T_B of R409B
        //</summary>
        //<remarks>
        //T        : Temperature in base units of Kelvin
        //_out     : Pressure in base units of Pascal
        //
        //<source type="numeric">
        //Fit empirically from the original Willow model for R409B
        //Functional form:
        //p = Chebyshev polynomial of the form p(T) = sum(fit_out * Chebyshev_n)
        //</source>
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1161326.36229659,
              1660392.2286627,
              620081.129805231,
              110845.058502299,
              5277.3466345322,
              -211.051338750627,
              189.082838522935,
              -0.412185401131913,
              -19.4026675642818,
              -9.04099793837451,
              -4.78766423796651,
              -2.47428655980805,
              -1.28194400549877,
              -0.667332654183367,
              -0.340276972510733,
              -0.16898570527657,
              -0.0813653951898603,
              -0.0380241744391213,
              -0.01732476622247,
              -0.0078280483685985,
              -0.00359687344268872,
              -0.00196187441278755,
              -0.00133976750209275,
              -0.00123554707749266,
              -0.000926254758301723,
              -0.000695939301588306 };
        /// <summary>
        /// Bubble pressure in Pa from T via Chebyshev coefficients. Tmin and 80 are passed as the
        /// fit's interval parameters.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool ret_code = Refrigerant.evaluate_cheb_1d(Tmin, 80, ref bnd_p_T_B_coeffs, ref T, out _out);
            return ret_code;
        }

        //<summary>
        //Function to reflect the Crest function for bnd_p_T_D of R409B
        //</summary>
        //<remarks>
        //T        : Temperature in base units of Kelvin
        //_out     : Pressure in base units of Pascal
        //
        //<source type="numeric">
        //Fit empirically from the original Willow model for R409B
        //Functional form:
        //p = Chebyshev polynomial of the form p(T) = sum(fit_out * Chebyshev_n)
        //</source>
        private List<double> bnd_p_T_D_coeffs = new List<double> { 1037193.98488012,
              1522548.50235009,
              610479.927348167,
              126999.036686329,
              11668.0576527594,
              1376.42474221171,
              782.955714376193,
              249.80855233631,
              81.3517991536074,
              33.5509333897428,
              13.7678933885156,
              5.8858056153037,
              2.60420026757521,
              1.17474691128563,
              0.534945637616018,
              0.233620258882595,
              0.0935435601078556,
              0.0386092609821899,
              0.0229022528100532,
              0.0223993392102647,
              0.015445287454611,
              0.00349409623024783,
              -0.0123427206120181,
              -0.0108778938034327,
              -0.00487702280400429,
              0.0124546951889563 };
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool ret_code = Refrigerant.evaluate_cheb_1d(Tmin, 80, ref bnd_p_T_D_coeffs, ref T, out _out);

            return ret_code;
        }

        //<summary>
        //Find the vapor-liquid saturation temperature [K] of R409B at a given saturation pressure
        //</summary>
        //<param name="p_sat">Saturation pressure [Pa]</param>
        //<param name="T">Saturation temperature [K]</param>

        public override bool T_B_p(ref double p_sat, out double T)
        {
            // The starting guess is the midpoint of Tmin and Tcr: (203.15 + 380.7338) / 2 =
            // 291.9419 K.
            double T_guess = 291.94188580991215; //Initial guess at saturation temperature
            double T_old, p_guess, pl, ps, frac;

            for (Int32 i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_B(T_guess, out p_guess);
                T_old = T_guess + dT_step;
                bnd_p_T_B(T_old, out pl);
                // The slope is a forward difference over dT_step. It is zero or tiny on a flat
                // fit, which gives an infinite step.
                ps = (pl - p_guess) / dT_step;
                // The first six steps move only a quarter of the Newton step, which damps
                // overshoot from the mid-range guess.
                if (i > nstab_default) frac = 1.0; else frac = stab_default;
                T_old = T_guess - frac * (p_guess - p_sat) / ps;
                // p_guess is evaluated at the old T_guess, so convergence requires the pressure
                // before the update to already match.
                if (Refrigerant.rel_diff(ref T_guess, ref T_old) < rel_diff_limit && Refrigerant.rel_diff(ref p_guess, ref p_sat) < rel_diff_limit)
                {
                    T = T_old; return true;
                }
                T_guess = T_old;
            }
            // T is NaN after 100 unconverged steps, so callers must check the return value.
            T = Double.NaN; return false;
        }

        //<summary>
        //Find the vapor-liquid saturation temperature [K] of R409B at a given saturation pressure
        //</summary>
        //<param name="p_sat">Saturation pressure [Pa]</param>
        //<param name="T">Saturation temperature [K]</param>
        public override bool T_D_p(ref double p_sat, out double T)

        {
            // Dew-side counterpart of T_B_p. It uses the same guess and damping, but evaluates
            // bnd_p_T_D.
            double T_guess = 291.94188580991215; //Initial guess at saturation temperature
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

using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Fluid class for R410A. It has the same structure as the other refrigerant classes, with its
    /// own constants and bubble and dew fits.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R410A")]
    public class R410A : Refrigerant, IRefrigerant, IDisposable
    {
        // Define all constant properties here
        //Critical point
        public const double pcr = 4901200.0;
        /// <summary>
        /// Tcr scales the exponential temperature term used in p, h and s.
        /// </summary>
        public const double Tcr = 344.494;
        public const double vcr = 0.0021785065210900073;
        //Non-dimensionalizing values
        public const double R = 114.5472760086739;
        //Saturation State
        public const double pmin = 53488.77501045224;
        /// <summary>
        /// These limits are exposed only through the get_const_ overrides. vmin has no override.
        /// </summary>
        public const double pmax = 4094855.865597635;
        public const double Tmin = 209.99999999999997;
        public const double Tmax = 483.15;
        public const double vmin = 0.000717400344028013;
        public const double vmax = 1.0334916884119978;

        public override String Fluid { get { return "R410A"; } }
        public override double get_const_pcr { get { return R410A.pcr; } }
        public override double get_const_Tcr { get { return R410A.Tcr; } }
        public override double get_const_vcr { get { return R410A.vcr; } }
        public override double get_const_R { get { return R410A.R; } }
        public override double get_const_pmin { get { return R410A.pmin; } }
        public override double get_const_pmax { get { return R410A.pmax; } }
        public override double get_const_Tmin { get { return R410A.Tmin; } }
        public override double get_const_Tmax { get { return R410A.Tmax; } }
        public override double get_const_vmax { get { return R410A.vmax; } }

        //Other default values
        private const double rel_diff_limit = 1.0E-9;
        /// <summary>
        /// The saturation solvers require both relative changes below rel_diff_limit.
        /// </summary>
        private const double eps_limit = double.Epsilon;
        private const Int32 iter_max_default = 100;
        /// <summary>
        /// Steps i = 0 to 5 use stab_default damping. Later steps are full Newton steps.
        /// </summary>
        private const Int32 nstab_default = 5;
        private const double stab_default = 0.25;
        private const Int32 iter_max_default_liq = 1000;
        private const Int32 nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 0.00001220;
        /// <summary>
        /// This equals delta_default * Tcr: 0.0000122 * 344.494 = 0.0042028268 K.
        /// </summary>
        private const double dT_step = 0.0042028268;
        /// <summary>
        /// This equals 0.0000122 * vcr = 0.0000122 * 0.0021785065 m^3/kg.
        /// </summary>
        private const double dv_step = 0.00000002657777955729809;

        //Equation of state constants
        private const Int32 mh_offset = 2;
        private const double mh_b = 0.0007836150174561825;
        private const double mh_K = 5.108610128493509;
        /// <summary>
        /// With these zeros and mh_extended false, the fifth coefficient term is skipped
        /// everywhere.
        /// </summary>
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;

        //EOS and property function for Mollerup-Hansen
        //<summary>
        //Pressure EOS for R410A
        //</summary>
        //<remarks>
        //T     : Temperature in base units of Kelvin
        //v     : Specific volume in base units of m^3/kg
        //p     : Pressure in base units of Pascal

        //Source: R410A desktop model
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
            // denom is multiplied first, giving divisors from b1^2 to b1^5.
            for (Int32 k = 0; k < 4; k++)
            {
                denom *= b1;
                p += (mh_A[k] + mh_B[k] * T + mh_C[k] * exp_term) / denom;
            }

            double exp_invar = mh_alpha * v;
            // The cap of 50 keeps exp(exp_invar) finite.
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
        //Enthalpy EOS for R410A
        //</summary>
        //<remarks>
        //T     : Temperature in base units of Kelvin
        //v     : Specific volume in base units of m^3/kg
        //h     : Enthalpy in base units of J/kg

        //Source: R410A desktop model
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
            // mh_offset = 2 makes b_k = (k+1) * b1^(k+1), the antiderivative divisor of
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
            // The factor (1 + K*T/Tcr) comes from the temperature dependence of exp(-K*T/Tcr).
            integ_C = Refrigerant.exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * integ_C;

            double integ_ph = 0.0;
            double T_k = T;
            // This integrates the T^kk terms of cp, for example cp3*T^3 becomes cp3*T^4/4.
            for (Int32 kk = 0; kk < 5; kk++)
            {
                integ_ph += mh_cp[kk] * (T_k) / (1 + kk);
                T_k = T_k * T;
            }
            integ_ph += mh_cp[5] * Refrigerant.log(T);
            T_k = T;
            // Dividing by (5 - kk) gives -cp6/T, -cp7/(2T^2) and -cp8/(3T^3).
            for (Int32 kk = 6; kk < 9; kk++)
            {
                integ_ph += mh_cp[kk] / ((5 - kk) * T_k);
                T_k = T_k * T;
            }
            // The ideal-gas part already holds RT, so only the excess of pv is added.
            double pv = p * v - R * T;
            h = integ + integ_C + integ_ph + pv + mh_href;
            return true;
        }

        //<summary>
        //Entropy EOS for R410A
        //</summary>
        //<remarks>
        //T     : Temperature in base units of Kelvin
        //v     : Specific volume in base units of m^3/kg
        //s     : Entropy in base units of J/kg-K

        //Source: R410A desktop model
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
            // The sign is negated because the antiderivatives of 1/b1^(k+2) are negative.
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
            // At k = 5, 4 - k = -1 gives -cp5/T, matching cp5*log(T) in the enthalpy.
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
        //Function to reflect the Crest function for bnd_p_T_B of R410A
        //</summary>
        //<remarks>
        //T        : Temperature in base units of Kelvin
        //_out     : Pressure in base units of Pascal
        //
        //<source type="numeric">
        //Fit empirically from the original Willow model for R410A
        //Functional form:
        //p = Chebyshev polynomial of the form p(T) = sum(fit_out * Chebyshev_n)
        //</source>
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1430280.62220333,
              1917763.88777001,
              639122.803899487,
              105171.99336899,
              8005.94580482657,
              1067.45506472726,
              394.446412199155,
              92.6356469532957,
              26.593085928008,
              9.65542638973905,
              3.61806339617836,
              1.47197556022469,
              0.630671339095423,
              0.279668885125351,
              0.127942412142441,
              0.0599778385527814,
              0.0286929156970479,
              0.0139663399288046,
              0.00689702688761298,
              0.00345115885072618,
              0.00174213629101263,
              0.000890314979751104,
              0.000451905658420854,
              0.000234796883514619,
              0.000110463213743184,
              0.0000581054340796779 };
        /// <summary>
        /// Bubble pressure in Pa from the Chebyshev fit. Tmin and 63.075 are its interval
        /// parameters.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool ret_code = Refrigerant.evaluate_cheb_1d(Tmin, 63.075, ref bnd_p_T_B_coeffs, ref T, out _out);
            return ret_code;
        }

        //<summary>
        //Function to reflect the Crest function for bnd_p_T_D of R410A
        //</summary>
        //<remarks>
        //T        : Temperature in base units of Kelvin
        //_out     : Pressure in base units of Pascal
        //
        //<source type="numeric">
        //Fit empirically from the original Willow model for R410A
        //Functional form:
        //p = Chebyshev polynomial of the form p(T) = sum(fit_out * Chebyshev_n)
        //</source>
        private List<double> bnd_p_T_D_coeffs = new List<double> { 1426663.66537834,
              1913504.81967246,
              638477.021833485,
              105696.749278925,
              8462.77608452839,
              1317.64774804706,
              513.552999738076,
              142.645089349697,
              46.3855035084122,
              17.7987338764502,
              7.15991349217851,
              3.06554712625874,
              1.36761930519275,
              0.628928071155692,
              0.296848855994323,
              0.143072072110544,
              0.070174082992678,
              0.0349391515702414,
              0.0176143847135978,
              0.00898361509419833,
              0.00461489372348989,
              0.00239757103986213,
              0.00123491311389919,
              0.000650872473063423,
              0.000309771008837651,
              0.000165037965023538 };
        /// <summary>
        /// Dew pressure in Pa. It shares the bubble fit's interval parameters.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool ret_code = Refrigerant.evaluate_cheb_1d(Tmin, 63.075, ref bnd_p_T_D_coeffs, ref T, out _out);

            return ret_code;
        }

        //<summary>
        //Find the vapor-liquid saturation temperature [K] of R410A at a given saturation pressure
        //</summary>
        //<param name="p_sat">Saturation pressure [Pa]</param>
        //<param name="T">Saturation temperature [K]</param>

        public override bool T_B_p(ref double p_sat, out double T)
        {
            // The start is the midpoint of Tmin and Tcr: (210 + 344.494) / 2 = 277.247 K.
            double T_guess = 277.247; //Initial guess at saturation temperature
            double T_old, p_guess, pl, ps, frac;

            for (Int32 i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_B(T_guess, out p_guess);
                T_old = T_guess + dT_step;
                bnd_p_T_B(T_old, out pl);
                // Forward-difference slope. A near-zero value makes the Newton step explode.
                ps = (pl - p_guess) / dT_step;
                // The first six steps take a quarter step to avoid overshooting from the midpoint
                // guess.
                if (i > nstab_default) frac = 1.0; else frac = stab_default;
                T_old = T_guess - frac * (p_guess - p_sat) / ps;
                // p_guess comes from the old temperature, so the pressure match is checked before
                // the update.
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
        //Find the vapor-liquid saturation temperature [K] of R410A at a given saturation pressure
        //</summary>
        //<param name="p_sat">Saturation pressure [Pa]</param>
        //<param name="T">Saturation temperature [K]</param>
        public override bool T_D_p(ref double p_sat, out double T)

        {
            // Dew-side counterpart of T_B_p, with the same start and damping.
            double T_guess = 277.247; //Initial guess at saturation temperature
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

/*
 * Supplies R417C's constants and property functions to the Refrigerant base class. The
 * equation-of-state coefficients mh_A, mh_B, mh_C and mh_cp hold the same values as in R417A; the
 * fluid-specific values are the dimensional constants, dT_step and the boundary tables. p_Tv gives
 * pressure from T and v, and h_Tv and s_Tv call it and then add integrals of its series to
 * ideal-gas parts. The boundary pressure curves are evaluated relative to Tmin and are inverted
 * for temperature by a damped Newton loop.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Refrigerant fluid constants and methods for R417C
    /// </summary>
    [RefrigerantDescriber(Fluid = "R417C")]
    public class R417C : Refrigerant
    {
        /// <summary>
        /// R417C refrigerant fluid constants
        /// </summary>
        #region Dimensional_Constants

        public const double pcr = 4006503.0251399362;
        public const double Tcr = 367.7300119200944;
        public const double vcr = 0.0019458693445202184;
        /// <summary>
        /// R drives the R·T/(v − mh_b) lead term of p_Tv and the R·T and R·ln terms of h_Tv and
        /// s_Tv.
        /// </summary>
        public const double R = 80.15359411315085;
        public const double pmin = 9396.42221787076;
        public const double pmax = 2930342.558503661;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 443.15;
        public const double vmin = 0.0006710878405048578;
        public const double vmax = 3.778579994436151;

        #endregion

        #region Function_Parameters
        /// <summary>
        /// Convergence parameters
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Upper bound of 100 passes for T_B_p and T_D_p; reaching it makes them return false with
        /// NaN.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;

        private const double delta_default = 1.22e-5;
        /// <summary>
        /// Offset used for the forward-difference slope of the boundary curves in the Newton loops.
        /// </summary>
        private const double dT_step = 0.004486306145425152;
        private const double dv_step = 2.3739606003146664e-08;

        // Modified Helmholtz equation parameters
        private const int mh_offset = 2;
        /// <summary>
        /// Every power and log in the property methods is taken of v − mh_b, so volumes at or below
        /// this value yield infinite or NaN results.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        private const double mh_K = 5.108610128493509;

        private const double mh_alpha = 0;
        private const double mh_cdot = 0;
        private const double mh_href = 0; // kJ/kg
        private const double mh_sref = -1306.7449553442102; // J/kgK
        #endregion

        public override string Fluid
        {
            get
            {
                return "R417C";
            }
        }

        public override double get_const_pcr
        {
            get
            {
                return pcr;
            }
        }

        public override double get_const_Tcr
        {
            get
            {
                return Tcr;
            }
        }

        public override double get_const_vcr
        {
            get
            {
                return vcr;
            }
        }

        public override double get_const_R
        {
            get
            {
                return R;
            }
        }

        public override double get_const_pmin
        {
            get
            {
                return pmin;
            }
        }

        public override double get_const_pmax
        {
            get
            {
                return pmax;
            }
        }

        public override double get_const_Tmin
        {
            get
            {
                return Tmin;
            }
        }

        public override double get_const_Tmax
        {
            get
            {
                return Tmax;
            }
        }

        public override double get_const_vmax
        {
            get
            {
                return vmax;
            }
        }

        #region Modified_Helmholtz

        private List<double> mh_A = new List<double> { -1.335206402673090e+02, 3.830552423068730e-01, -1.562499946797940e-03, 5.504117660036120e-06, 0.000000000000000e+00 };

        private List<double> mh_B = new List<double> { 1.116060572234980e-01, -4.882912688727710e-04, 2.962435380650190e-06, -1.188516993623560e-08, 0.000000000000000e+00 };

        /// <summary>
        /// Multiplied by exp(−mh_K·T/Tcr), so these terms weaken as T rises.
        /// </summary>
        private List<double> mh_C = new List<double> { -2.144637477233700e+03, 2.525159090318520e+00, 3.021522206030370e-02, -1.477591504881160e-04, 0.000000000000000e+00 };

        private bool mh_extended = false;

        /// <summary>
        /// Adds four correction terms over (v − mh_b)^2 … (v − mh_b)^5 to R·T/(v − mh_b).
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double err;
            // Depends only on T, so it is evaluated once and reused for all four terms.
            double exp_fac = exp(-mh_K * T / Tcr);

            double vmb1 = v - mh_b;
            p = R * T / vmb1;

            double Sum;
            double vmb1_inv_n;

            vmb1_inv_n = vmb1;
            for (int i = 0; i < 4; i++)
            {
                vmb1_inv_n *= vmb1;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_fac) / vmb1_inv_n;
            }

            err = 0 * v;

            if (mh_extended && err < 50.0)
            {
                Sum = exp(err);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_fac) / (Sum * (1 + 0 * Sum));

            }

            return true;
        }

        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            double err;
            // p must be known before pcp_sum; when p_Tv reports false, h is set to NaN and false
            // is returned.
            if(!p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }

            double exp_fac;

            double b_vi;
            double vmb1_inv_n;
            double h_sum; double h_sum_2;

            double pcp_sum;

            double vmb1;

            vmb1 = v - mh_b;

            h_sum = 0;
            h_sum_2 = 0;
            vmb1_inv_n = vmb1;

            for (int i = 0; i < 4; i++)
            {
                b_vi = (i - 1 + mh_offset) * vmb1_inv_n;
                vmb1_inv_n = vmb1 * vmb1_inv_n;

                h_sum += mh_A[i] / b_vi;
                h_sum_2 += mh_C[i] / b_vi;
            }

            err = 0 * v;
            if (mh_extended && err < 40)
            {
                exp_fac = exp(-err);
                double a = double.PositiveInfinity * (exp_fac - (0 * (1 + double.PositiveInfinity * exp_fac)));
                h_sum += mh_A[4] * a;
                h_sum_2 += mh_C[4] * a;
            }

            h_sum_2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * h_sum_2;

            // ideal part has danger of 'catastrophic cancelation'
            double h_sum_1 = 0;
            double TT = T;
            // Integrates cp(T) = Σ mh_cp[i]·T^i (i = 0..4) + mh_cp[5]/T + mh_cp[6]/T^2 +
            // mh_cp[7]/T^3 + mh_cp[8]/T^4. The polynomial terms become mh_cp[i]·T^(i+1)/(i+1), and
            // the last three become mh_cp[i]/((5 − i)·T^(i−5)) with divisors −1, −2 and −3.
            for (int i = 0; i < 5; i++) { h_sum_1 += mh_cp[i] * TT / (1 + i); TT *= T; }
            h_sum_1 += mh_cp[5] * log(T);
            TT = T;
            for (int i = 6; i < 9; i++) { h_sum_1 += mh_cp[i] / ((5 - i) * TT); TT *= T; }

            pcp_sum = p * v - R * T;

            h = (h_sum + h_sum_2 + h_sum_1 + pcp_sum + mh_href);
            return true;
        }

        /// <summary>
        /// Uses the same divisors as h_Tv. Because entropy integrates ∂p/∂T, mh_A drops out and
        /// mh_B and mh_C remain.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            double err;
            if (!p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }

            double exp_fac;

            double b_vi, vmb1_inv_n;
            double s_sum, s_sum_2;
            double s_sum_1, TT;
            double vmb1;

            vmb1 = v - mh_b;
            s_sum = s_sum_2 = 0;
            vmb1_inv_n = vmb1;
            // b_vi = (i + 1)·(v − mh_b)^(i+1); for example, i = 2 with v − mh_b = 0.01 gives
            // 3·1e-6.
            for (int i = 0; i < 4; i++)
            {
                b_vi = (i - 1 + mh_offset) * vmb1_inv_n;
                vmb1_inv_n = vmb1 * vmb1_inv_n;

                s_sum += mh_B[i] / b_vi;
                s_sum_2 += mh_C[i] / b_vi;
            }


            err = 0 * v;
            if (mh_extended && err < 40)
            {
                exp_fac = exp(-err);
                double a = double.PositiveInfinity * (exp_fac - (0 * (1 + double.PositiveInfinity * exp_fac)));
                s_sum += mh_A[4] * a;
                s_sum_2 += mh_C[4] * a;
            }

            // ∂p/∂T of mh_B[i]·T/(v − mh_b)^(i+2) integrates to −mh_B[i]/b_vi, while the mh_C part
            // gains +mh_K/Tcr·exp(−mh_K·T/Tcr) from differentiating the exponential.
            s_sum = -s_sum;
            s_sum_2 = mh_K * exp(-mh_K * T / Tcr) / Tcr * s_sum_2;

            // ideal part has danger of catastrophic cancelation
            s_sum_1 = mh_cp[0] * log(T); TT = T;
            // The cp/T integral: mh_cp[1..4] give mh_cp[i]·T^i/i, and mh_cp[5..8] give
            // mh_cp[i]/((4 − i)·T^(i−4)); for instance mh_cp[5]/T in cp becomes −mh_cp[5]/T.
            for (int i = 1; i < 5; i++) { s_sum_1 += (mh_cp[i] * TT / i); TT *= T; }
            TT = T;
            for (int i = 5; i < 9; i++) { s_sum_1 += mh_cp[i] / ((4 - i) * TT); TT *= T; }

            s = (s_sum + s_sum_2 + s_sum_1 + R * log(vmb1 / T) + mh_sref);
            return true;
        }


        /// <summary>
        /// Nine heat-capacity coefficients: indices 0–4 multiply T^0..T^4 and indices 5–8 multiply
        /// T^−1..T^−4 in the cp form that h_Tv and s_Tv integrate.
        /// </summary>
        private List<double> mh_cp = new List<double> { 6.147187407018570e+02, 1.023712467781460e+00, -1.488107567949190e-03,
            6.347146714096850e-06, -5.965750290175050e-09, 2.514281806309710e+04, -2.029928577406160e+07,
            1.833583557299030e+09, 0.000000000000000e+00 };

        #endregion

        #region Boundary_Functions

        // Boundary liquid pressure vs temperature function
        private List<double> bnd_p_T_B_coeffs = new List<double> { 962616.608601657, 1.38823751759365E+06,
            535301.441730261, 104929.011910139, 8133.02484332639, 478.834687429519, 351.371477118314, 96.260660831637,
            24.8425601280599, 8.51219323121321, 2.09076163713062, 0.46735760037596, 0.16980938083328, 0.0494873620387402,
            -0.00955984048682251, -0.0143371927416949, -0.00590580084978173, -0.0035504694524616, -0.00328730431198396, -0.00207856905059837,
            -0.00100646525147834, -0.000534494520370204, -0.000281711274964973, -0.00019207135874344, -0.000194398139352712, -0.000101340789048121 };

        // Boundary vapor pressure vs temperature function
        private List<double> bnd_p_T_D_coeffs = new List<double> { 923438.469755757, 1.34908793028965E+06, 536171.546466014,
            110321.602035036, 9646.27173596286, 858.050891751531, 544.426925670752, 176.791569331568, 57.1485589444755,
            23.8574412291616, 9.46776930357837, 3.82723240337063, 1.68625508503458, 0.788768985148466, 0.36778753714656,
            0.167904273438827, 0.079649018975074, 0.0397803885642496, 0.019504173525199, 0.00925908691221272, 0.00449250681154842,
            0.00221288543348448, 0.0010443663027201, 0.00058109593805468, 0.0003558758918197, 0.000202137507604456};

        /// <summary>
        /// The offset follows Tmin and the range is 75, so changing Tmin also moves where this
        /// curve is evaluated; evaluate_cheb_1d's flag is returned as is.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            double offset = Tmin;
            double range = 75;
            bool err;
            err = evaluate_cheb_1d(offset, range, ref bnd_p_T_B_coeffs, ref T, out _out);
            return err;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            double offset = Tmin;
            double range = 75;
            bool err;
            err = evaluate_cheb_1d(offset, range, ref bnd_p_T_D_coeffs, ref T, out _out);
            return err;
        }


        /// <summary>
        /// Starts at 0.5·(Tmin + Tcr) ≈ 285.44 and damps the first six Newton steps by
        /// stab_default.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_out = 0.5 * (Tmin + Tcr);

            double p_sat_out;
            double dpsat_dT;
            double T_out_tmp;

            int i; double f;
            for (i = 0; i < iter_max_default; i++)
            {

                // dpsat_dT briefly holds the pressure at T_out + dT_step before it becomes the
                // slope.
                bnd_p_T_B(T_out, out p_sat_out);
                T_out_tmp = T_out + dT_step;
                bnd_p_T_B(T_out_tmp, out dpsat_dT);
                dpsat_dT = (dpsat_dT - p_sat_out) / dT_step;

                if (i > nstab_default)
                    f = 1.0;
                else
                    f = stab_default;
                T_out_tmp = T_out - f * (p_sat_out - p_sat) / dpsat_dT;

                // converged ?
                if (rel_diff(ref T_out, ref T_out_tmp) < rel_diff_limit && rel_diff(ref p_sat_out, ref p_sat) < rel_diff_limit)
                {
                    T = T_out_tmp;
                    return true;
                }
                T_out = T_out_tmp;
            }
            T = double.NaN;
            return false;
        }

        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_out = 0.5 * (Tmin + Tcr);
            double p_sat_out;
            double dpsat_dT;
            double T_out_tmp;
            int i; double f;
            for (i = 0; i < iter_max_default; i++)
            {
                bnd_p_T_D(T_out, out p_sat_out);
                T_out_tmp = T_out + dT_step;
                bnd_p_T_D(T_out_tmp, out dpsat_dT);
                dpsat_dT = (dpsat_dT - p_sat_out) / dT_step;

                if (i > nstab_default)
                    f = 1.0;
                else
                    f = stab_default;
                // With slope 20000 and residual −500, a damped step raises T by 0.00625 and a full
                // step raises it by 0.025.
                T_out_tmp = T_out - f * (p_sat_out - p_sat) / dpsat_dT;

                // converged ?
                if (rel_diff(ref T_out, ref T_out_tmp) < rel_diff_limit && rel_diff(ref p_sat_out, ref p_sat) < rel_diff_limit)
                {
                    T = T_out_tmp;
                    return true;
                }
                T_out = T_out_tmp;
            }
            // Reached only after iter_max_default passes without both convergence tests holding.
            T = double.NaN; 
            return false;
        }

        #endregion
    }
}

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BrateVik.Core;
using BrateVik.Core.Units;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Registers this class under the fluid key "R1150". Fluid below must return the same string.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R1150")]
    public class R1150 : Refrigerant
    {
        /// <summary>
        /// Critical-point and range constants in SI units. Tcr = 282.35 K lies inside Tmin..Tmax,
        /// so states above the critical temperature are in range.
        /// </summary>
        public const Double pcr = 5.0418e6; // pcr [Pa], critical pressure
        public const Double Tcr = 282.35; // Tcr [K], critical temperature
        public const Double vcr = 0.004667662435108407; // vcr [m3/kg], critical (specific) volume
        public const Double R = 296.375952742164; // R [J/kg K], gas constant
        public const Double pmin = 15649.2370130763; // pmin [Pa], minimum pressure
        public const Double pmax = 3651619.52126446; // pmax [Pa], maximum pressure
        public const Double Tmin = 143.150000000000; // Tmin [K], minimum temperature
        public const Double Tmax = 433.150000000000; // Tmax [K], maximum temperature
        public const Double vmin = 0.00164893241226287; // vmin [m3/kg], minimum (specific) volume
        public const Double vmax = 8.20128913211812; // vmax [m3/kg], maximum (specific) volume

        /// <summary>
        /// Martin-Hou coefficient rows for the (v - b) power terms. Indices 0 to 3 are used unless
        /// mh_extended is set.
        /// </summary>
        private List<Double> mh_A = new List<Double> { -133.520640267309, 0.383055242306873,
            -0.00156249994679794, 5.50411766003612e-06, 0.00000000000000000 };
        private List<Double> mh_B = new List<Double> { 0.111606057223498, -0.000488291268872771,
            2.96243538065019e-06, -1.18851699362356e-08, 0.00000000000000000 };
        private List<Double> mh_C = new List<Double> { -2144.63747723370, 2.52515909031852, 0.0302152220603037,
            -0.000147759150488116, 0.00000000000000000 };
        private Boolean mh_extended = false;
        /// <summary>
        /// Ideal-gas heat capacity coefficients, tied by index to the powers of T in h_Tv and s_Tv.
        /// </summary>
        private List<Double> mh_cp = new List<Double> { 614.718740701857, 1.02371246778146, -0.00148810756794919,
            6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.00000000000000000 };

        /// <summary>
        /// Chebyshev coefficients of the bubble pressure fit. The dew list below has the same
        /// length and layout.
        /// </summary>
        private List<Double> bnd_p_T_B_coeffs = new List<double> {
            1196453.46788690, 1707249.85995651,
            631235.022314491, 110274.579842984, 5506.26421160727, 361.899974557364, 410.621363551174, 87.2161258058167,
            25.0535826623682, 10.0387494593802, 3.32258644524574, 1.29201327212376, 0.517676043053501, 0.206274050483165, 0.0869463317931296, 0.0394578017191220,
            0.0189650015020870, 0.00856501567296608, 0.00311211715347326, 0.000816672737871785, 0.000261094472416634, 0.000257136169616630, 0.000226545860859757,
            0.000102827144893631, 0.00000849015474917624, -0.0000210185325456504
        };

        private List<Double> bnd_p_T_D_coeffs = new List<double> {
            1196453.46788691, 1707249.85995650,
            631235.022314508, 110274.579842985, 5506.26421159783, 361.899974580407, 410.621363536314, 87.2161258184688,
            25.0535826728726, 10.0387494407622, 3.32258645893281, 1.29201325549104, 0.517676034412359, 0.206274071067033, 0.0869463069369594, 0.0394578234063505,
            0.0189649837446745, 0.00856502498696388, 0.00311210870252316, 0.000816674768014231, 0.000261096396601675, 0.000257122146293307, 0.000226554927803215,
            0.000102832553158652, 0.00000848324254752330, -0.0000210142621569214
        };

        /// <summary>
        /// Relative tolerance that must be met by both the temperature change and the pressure
        /// residual.
        /// </summary>
        const Double rel_diff_limit = 1E-9;
        const Double eps_limit = 5E-324;
        const int iter_max_default = 100; // maximum number of iterations
        const int nstab_default = 5; // iteration for implementation of stabilization factor
        const Double stab_default = 0.25; // stabilization factor
        const int iter_max_default_liq = 1000; // maximum number of iterations (for calculations in the liquid region)
        const int nstab_default_liq = 50; // iteration for implementation of stabilization factor (for calculations in the liquid region)
        const Double stab_default_liq = 0.25; // stabilization factor (for calculations in the liquid region)
        const Double delta_default = 1.22E-5; // delta to mimic numdifftools
        /// <summary>
        /// Temperature step for the forward-difference slope in T_B_p and T_D_p.
        /// </summary>
        const Double dT_step = 3.444670000000000E-3; // dT step used in T_X determination
        const Double dv_step = 5.694548170832257E-8; // dv step used in rho_X determination
        const int mh_offset = 2; // offset for first exponent in the jth (S0_T) and p terms.

        const Double mh_b = 7.83615017456182E-4; // b for Martin-Hou equation of state.
        const Double mh_K = 5.108610128493509; // K for Martin-Hou equation of state.
        const Double mh_alpha = 0.0; // alpha for Martin-Hou equation of state (AS actually)
        const Double mh_cdot = 0.0; // cdot for Martin-Hou equation of state (CS actually)
        const Double mh_href = 0.0; // href for Martin-Hou equation of state (DS for the href/sref actually)
        const Double mh_sref = -1306.74495534421; // sref for Martin-Hou equation of state.

        public override string Fluid { get { return "R1150"; } }
        public override Double get_const_pcr { get { return pcr; } }
        public override Double get_const_Tcr { get { return Tcr; } }
        public override Double get_const_vcr { get { return vcr; } }
        public override Double get_const_R { get { return R; } }
        public override Double get_const_pmin { get { return pmin; } }
        public override Double get_const_pmax { get { return pmax; } }
        public override Double get_const_Tmin { get { return Tmin; } }
        public override Double get_const_Tmax { get { return Tmax; } }
        public override Double get_const_vmax { get { return vmax; } }


        /** @brief Function for the pressure based upon temperature (T) and density (1/v)

        p = pressure [pascals], v = (specific) volume [m3/kg], T = temperature [K]

        @param T Temperature in [Kelvin]
        @param v Specific volume in [m3/kg]

        @param p Pressure in [pascals]
    */
        public override Boolean p_Tv(ref Double T, ref Double v, out Double p)
        {
            // first terms
            Double exp_test = exp(-mh_K * T / Tcr);

            // intermediate calculation
            Double bm = v - mh_b;

            // pressure
            p = R * T / bm;
            Double bpow, exp_final;

            // second term
            bpow = (bm);

            // Sums four terms with divisors (v-b)^2 to (v-b)^5.
            for (int jj = 0; jj < 4; jj++)
            {
                // The power is raised before the division, which makes the lowest divisor (v-b)^2.
                bpow = bpow * bm;
                p += (mh_A[jj] + mh_B[jj] * T + mh_C[jj] * exp_test) / bpow;
            }

            // third term (optional)
            exp_final = 0.0 * v;

            if ((mh_extended == true) && (exp_final < 50.0))
            {
                Double exp_final_again;
                exp_final_again = exp(exp_final);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_test) / (exp_final_again * (1.0 + 0.0 * exp_final_again));
            }


            return true;
        }

        public override Boolean h_Tv(ref Double T, ref Double v, out Double h)
        {
            Double p;
            // The pressure must come from the same T and v for the p*v - R*T term.
            if (p_Tv(ref T, ref v, out p) == false)
            {
                h = Double.NaN;
                return false;
            }

            // intermediate variables
            Double bm = v - mh_b;
            Double bSum, cSum, bpow, exp_inner, intC4, intC5, h_offset;
            bSum = 0.0;
            cSum = 0.0;
            bpow = bm;
            exp_inner = 0.0;
            for (int j = 0; j < 4; j++)
            {
                // (j+1)*(v-b)^(j+1) with mh_offset = 2. Example: j = 3 gives 4*(v-b)^4.
                exp_inner = ((double)j - 1.0 + mh_offset) * bpow;
                bpow = bm * bpow;
                bSum += mh_A[j] / exp_inner;
                cSum += mh_C[j] / exp_inner;
            }

            // third term (optional)
            Double exp_final = 0.0 * v;
            if ((mh_extended == true) && (exp_final < 40.0))
            {
                Double exp_test = exp(-exp_final);
                Double exp_test_again = (Double.PositiveInfinity) * (exp_test - 0.0 * (1.0 + (Double.PositiveInfinity) * exp_test));
                bSum += mh_A[4] * exp_test_again;
                cSum += mh_C[4] * exp_test_again;
            }
            // The C sum takes the factor e^(-K T/Tcr)*(1 + K T/Tcr) once, after summing.
            cSum = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * cSum;

            // intermediate variable again (J0)
            intC4 = 0.0;
            bpow = T;
            // Adds cp[j]*T^(j+1)/(j+1) for j = 0..4.
            for (int j = 0; j < 5; j++)
            {
                intC4 += mh_cp[j] * bpow / (1.0 + j);
                bpow = bpow * T;
            }
            // The log term needs T > 0.
            intC4 += mh_cp[5] * log(T);
            bpow = T;
            // Negative-power terms. Example: j = 8 gives -cp[8]/(3*T^3).
            for (int j = 6; j < 9; j++)
            {
                intC4 += mh_cp[j] / ((5 - j) * bpow);
                bpow = bpow * T;
            }

            h_offset = 0.0;
            // Departure of p*v from R*T at the given state.
            intC5 = p * v - R * T;

            // enthalpy
            h = bSum + cSum + intC4 + intC5 + h_offset;
            return true;
        }


        // This section is for s_T_v, how entropy varies between temperature (T) and specific volume (v)
        public override Boolean s_Tv(ref Double T, ref Double v, out Double s)
        {
            Double p;
            if (p_Tv(ref T, ref v, out p) == false)
            {
                s = Double.NaN;
                return false;
            }

            // intermediate variables
            Double bm = v - mh_b;
            Double bSum, cSum, bpow, exp_inner, intC3;
            bSum = 0.0;
            cSum = 0.0;
            bpow = bm;
            exp_inner = 0.0;

            // Uses the B row, because entropy needs the T-derivative of the pressure terms.
            for (int j = 0; j < 4; j++)
            {
                exp_inner = ((double)j - 1.0 + mh_offset) * bpow;
                bpow = bm * bpow;
                bSum += mh_B[j] / exp_inner;
                cSum += mh_C[j] / exp_inner;
            }

            // third term (optional)
            Double exp_final = 0.0 * v;
            if ((mh_extended == true) && (exp_final < 40.0))
            {
                Double exp_test = exp(-exp_final);
                Double exp_test_again = (Double.PositiveInfinity) * (exp_test - 0.0 * (1.0 + (Double.PositiveInfinity) * exp_test));
                bSum += mh_A[4] * exp_test_again;
                cSum += mh_C[4] * exp_test_again;
            }
            // Negation follows the optional term so both parts change sign together.
            bSum = -bSum;
            // Factor K/Tcr*e^(-K T/Tcr) from the T-derivative of the exponential.
            cSum = mh_K * exp(-mh_K * T / Tcr) / Tcr * cSum;

            // final intermediate variable
            bpow = T;
            // Log term; T must be positive.
            intC3 = mh_cp[0] * log(T);
            for (int j = 1; j < 5; j++)
            {
                intC3 += mh_cp[j] * bpow / j;
                bpow = bpow * T;
            }
            bpow = T;
            // For j = 5..8 the divisor (4-j)*T^(j-4) is negative.
            for (int j = 5; j < 9; j++)
            {
                intC3 += mh_cp[j] / ((4 - j) * bpow);
                bpow = bpow * T;
            }

            // Requires v > mh_b; otherwise s becomes NaN.
            Double intS3 = R * log(bm / T);
            s = bSum + cSum + intC3 + intS3 + mh_sref;
            return true;
        }



        /* These functions are for the saturation calculations */

        public override Boolean bnd_p_T_B(Double T, out Double _out)
        {
            Boolean okay;
            // Bubble and dew fits use the same range arguments; only the coefficients differ.
            okay = evaluate_cheb_1d(Tmin, 62.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return okay;
        }


        public override Boolean bnd_p_T_D(Double T, out Double _out)
        {
            Boolean okay;
            okay = evaluate_cheb_1d(Tmin, 62.5, ref bnd_p_T_D_coeffs, ref T, out _out);
            return okay;
        }



        /// <summary>
        /// Damped Newton search on the bubble fit for the temperature at p_sat. Returns false and
        /// NaN if it does not settle within iter_max_default steps.
        /// </summary>
        public override Boolean T_B_p(ref Double p_sat, out Double T)
        {
            // Fixed start inside the fitted range, below Tcr.
            Double Tinit = 212.75; // initial guess for T_sat
            Double pinit2, pdiv = 0, Tinit2, dpdT;
            int iter = 0;

            while (iter < iter_max_default)
            {
                // Pressure at the current guess. Both the update and the stop test use it.
                bnd_p_T_B(Tinit, out pdiv);
                Tinit2 = Tinit + dT_step;
                bnd_p_T_B(Tinit2, out  pinit2);
                // A zero slope would make the next guess infinite or NaN.
                dpdT = (pinit2 - pdiv) / dT_step;

                // for stabilization
                Double stab_fact;
                // Damped by 0.25 for iterations 0 to 5, then full steps. Example: a residual of
                // 2000 Pa with a slope of 1000 Pa/K moves 0.5 K instead of 2 K.
                if (iter > nstab_default)
                {
                    stab_fact = 1.0;
                }
                else
                {
                    stab_fact = stab_default;
                }

                Tinit2 = Tinit - stab_fact * (pdiv - p_sat) / dpdT;

                // Both limits must hold; the step alone can be small while the residual is still
                // large.
                if (rel_diff(ref Tinit, ref Tinit2) < rel_diff_limit && rel_diff(ref pdiv, ref p_sat) < rel_diff_limit)
                {
                    T = Tinit2;
                    return true;
                }

                Tinit = Tinit2;

                iter++;
            }

            // Reached after 100 iterations without convergence.
            T = Double.NaN;
            return false;
        }

        public override Boolean T_D_p(ref Double p_sat, out Double T)
        {
            Double Tinit = 212.75; // initial guess for T_sat
            Double pinit2, pdiv = 0, Tinit2, dpdT;
            int iter = 0;

            while (iter < iter_max_default)
            {
                bnd_p_T_D(Tinit, out pdiv);
                Tinit2 = Tinit + dT_step;
                bnd_p_T_D(Tinit2, out  pinit2);
                dpdT = (pinit2 - pdiv) / dT_step;

                // for stabilization
                Double stab_fact;
                if (iter > nstab_default)
                {
                    stab_fact = 1.0;
                }
                else
                {
                    stab_fact = stab_default;
                }

                Tinit2 = Tinit - stab_fact * (pdiv - p_sat) / dpdT;

                if (rel_diff(ref Tinit, ref Tinit2) < rel_diff_limit && rel_diff(ref pdiv, ref p_sat) < rel_diff_limit)
                {
                    T = Tinit2;
                    return true;
                }

                Tinit = Tinit2;

                iter++;
            }

            T = Double.NaN;
            return false;
        }

    }
}

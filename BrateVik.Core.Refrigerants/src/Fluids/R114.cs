using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BrateVik.Core;
using BrateVik.Core.Units;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Registers this class under the fluid key "R114". Fluid below must return the same string.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R114")]
    public class R114 : Refrigerant
    {
        /// <summary>
        /// Critical-point and range constants in SI units (K, Pa, m3/kg). All methods here assume
        /// these units.
        /// </summary>
        public const Double pcr = 3.257e6; // pcr [Pa], critical pressure
        public const Double Tcr = 418.83; // Tcr [K], critical temperature
        public const Double vcr = 0.00172422968026858; // vcr [m3/kg], critical (specific) volume
        public const Double R = 48.6450456526699; // R [J/kg K], gas constant
        public const Double pmin = 128565.389202302; // pmin [Pa], minimum pressure
        public const Double pmax = 2487525.33302044; // pmax [Pa], maximum pressure
        public const Double Tmin = 283.150000000000; // Tmin [K], minimum temperature
        public const Double Tmax = 493.150000000000; // Tmax [K], maximum temperature
        public const Double vmin = 0.000662996852221763; // vmin [m3/kg], minimum (specific) volume
        public const Double vmax = 0.185193097031166; // vmax [m3/kg], maximum (specific) volume

        /// <summary>
        /// Martin-Hou coefficient rows for the (v - b) power terms. Only indices 0 to 3 are read
        /// unless mh_extended is set.
        /// </summary>
        private List<Double> mh_A = new List<Double> { -133.520640267309, 0.383055242306873,
            -0.00156249994679794, 5.50411766003612e-06, 0.00000000000000000 };
        private List<Double> mh_B = new List<Double> { 0.111606057223498, -0.000488291268872771,
            2.96243538065019e-06, -1.18851699362356e-08, 0.00000000000000000 };
        private List<Double> mh_C = new List<Double> { -2144.63747723370, 2.52515909031852, 0.0302152220603037,
            -0.000147759150488116, 0.00000000000000000 };
        private Boolean mh_extended = false;
        /// <summary>
        /// Ideal-gas heat capacity coefficients. The index order fixes which power of T each one
        /// multiplies in h_Tv and s_Tv.
        /// </summary>
        private List<Double> mh_cp = new List<Double> { 614.718740701857, 1.02371246778146, -0.00148810756794919,
            6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.00000000000000000 };

        /// <summary>
        /// Chebyshev coefficients of the bubble pressure fit. The dew list must keep the same
        /// length and order.
        /// </summary>
        private List<Double> bnd_p_T_B_coeffs = new List<double> {
            1021951.36901177, 1146424.69516067,
            284063.395283279, 32721.9500733482, 1942.12182822386, 314.662660227669, 83.9108708826347, 17.4827017149275, 4.24942451043349, 1.09379244079361,
            0.289860427118283, 0.0803750752515442, 0.0227712758530299, 0.00655985574862988, 0.00190073299809723, 0.000545717805074758, 0.000152122673769917,
            0.0000396945248044280, 0.00000878879916527178, 0.00000114879052664525, -4.44076440246795e-07, -4.47649767106439e-07, -3.06336030283804e-07,
            -1.58268187741658e-07, -6.88425426449961e-08, -4.22959539545547e-08
        };

        private List<Double> bnd_p_T_D_coeffs = new List<double> {
            1021951.36901181, 1146424.69516061, 
            284063.395283328, 32721.9500733220, 1942.12182823653, 314.662660238882, 83.9108708615366, 17.4827017336604,
            4.24942450551566, 1.09379244839280, 0.289860436039801, 0.0803750576064526, 0.0227712898950189, 0.00655985019504820, 0.00190074248407107, 0.000545713827789957,
            0.000152144061994388, 0.0000396635332088796, 0.00000882765571444105, 0.00000111514774825745, -4.07023200906187e-07, -4.73065382752990e-07,
            -3.00170630726906e-07, -1.63147799241254e-07, -7.57544981207874e-08, -3.60705612669943e-08
        };

        /// <summary>
        /// Relative tolerance applied both to the temperature step and to the pressure residual in
        /// the saturation searches.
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
        /// Forward-difference step for the slope dp/dT used by the saturation searches.
        /// </summary>
        const Double dT_step = 5.109726000000000E-3; // dT step used in T_X determination
        const Double dv_step = 2.103560209927667E-8; // dv step used in rho_X determination
        const int mh_offset = 2; // offset for first exponent in the jth (S0_T) and p terms.

        const Double mh_b = 7.83615017456182E-4; // b for Martin-Hou equation of state.
        const Double mh_K = 5.108610128493509; // K for Martin-Hou equation of state.
        const Double mh_alpha = 0.0; // alpha for Martin-Hou equation of state (AS actually)
        const Double mh_cdot = 0.0; // cdot for Martin-Hou equation of state (CS actually)
        const Double mh_href = 0.0; // href for Martin-Hou equation of state (DS for the href/sref actually)
        const Double mh_sref = -1306.74495534421; // sref for Martin-Hou equation of state.

        public override string Fluid { get { return "R114"; } }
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

            // Divisors run from (v-b)^2 to (v-b)^5, because bpow is multiplied before it is used.
            for (int jj = 0; jj < 4; jj++)
            {
                // Multiplying first keeps the exponent one above the ideal-gas term; reordering
                // would change every term.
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
            // p_Tv is called first because its pressure feeds the p*v - R*T term.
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
                // Equals (j+1)*(v-b)^(j+1) with mh_offset = 2. Example: j = 0 gives 1*(v-b), the
                // integral of 1/(v-b)^2.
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
            // Applies e^(-K T/Tcr)*(1 + K T/Tcr) to the whole C sum at once.
            cSum = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * cSum;

            // intermediate variable again (J0)
            intC4 = 0.0;
            bpow = T;
            // Adds cp[j]*T^(j+1)/(j+1) for j = 0..4. bpow starts at T^1.
            for (int j = 0; j < 5; j++)
            {
                intC4 += mh_cp[j] * bpow / (1.0 + j);
                bpow = bpow * T;
            }
            // The log term needs T > 0.
            intC4 += mh_cp[5] * log(T);
            bpow = T;
            // For j = 6..8, (5-j) is negative. Example: j = 7 gives -cp[7]/(2*T^2).
            for (int j = 6; j < 9; j++)
            {
                intC4 += mh_cp[j] / ((5 - j) * bpow);
                bpow = bpow * T;
            }

            h_offset = 0.0;
            // Departure term built from the pressure computed above.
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

            // Uses the B row, since entropy depends on how the pressure terms change with T.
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
            // Negated after the optional term so that every added term shares the sign.
            bSum = -bSum;
            // Factor K/Tcr*e^(-K T/Tcr) from differentiating the exponential in T.
            cSum = mh_K * exp(-mh_K * T / Tcr) / Tcr * cSum;

            // final intermediate variable
            bpow = T;
            // The cp[0] term enters as a log, so T must be positive.
            intC3 = mh_cp[0] * log(T);
            for (int j = 1; j < 5; j++)
            {
                intC3 += mh_cp[j] * bpow / j;
                bpow = bpow * T;
            }
            bpow = T;
            // For j = 5..8 the divisor is (4-j)*T^(j-4), negative throughout.
            for (int j = 5; j < 9; j++)
            {
                intC3 += mh_cp[j] / ((4 - j) * bpow);
                bpow = bpow * T;
            }

            // Needs v > mh_b, or the log returns NaN.
            Double intS3 = R * log(bm / T);
            s = bSum + cSum + intC3 + intS3 + mh_sref;
            return true;
        }



        /* These functions are for the saturation calculations */

        public override Boolean bnd_p_T_B(Double T, out Double _out)
        {
            Boolean okay;
            // Range arguments are passed literally here; both fits must keep using the same pair.
            okay = evaluate_cheb_1d(283.1500000000002, 59.999999999999886, ref bnd_p_T_B_coeffs, ref T, out _out);
            return okay;
        }


        public override Boolean bnd_p_T_D(Double T, out Double _out)
        {
            Boolean okay;
            okay = evaluate_cheb_1d(283.1500000000002, 59.999999999999886, ref bnd_p_T_D_coeffs, ref T, out _out);
            return okay;
        }



        /// <summary>
        /// Damped Newton search on the bubble fit for the temperature at p_sat. Returns false and
        /// NaN after iter_max_default attempts.
        /// </summary>
        public override Boolean T_B_p(ref Double p_sat, out Double T)
        {
            // A fixed start inside the fitted range; a start outside it can send the steps away
            // from the fitted curve.
            Double Tinit = 350.99; // initial guess for T_sat
            Double pinit2, pdiv = 0, Tinit2, dpdT;
            int iter = 0;

            while (iter < iter_max_default)
            {
                // Pressure at the current guess. The step and the convergence test both use it.
                bnd_p_T_B(Tinit, out pdiv);
                Tinit2 = Tinit + dT_step;
                bnd_p_T_B(Tinit2, out pinit2);
                // A zero slope makes the next guess infinite or NaN, and the loop then runs to its
                // limit.
                dpdT = (pinit2 - pdiv) / dT_step;

                // for stabilization
                Double stab_fact;
                // The first six iterations (0 to 5) use stab_default = 0.25. Example: a full step
                // of 4 K becomes 1 K.
                if (iter > nstab_default)
                {
                    stab_fact = 1.0;
                }
                else
                {
                    stab_fact = stab_default;
                }

                Tinit2 = Tinit - stab_fact * (pdiv - p_sat) / dpdT;

                // Stops only when the temperature has settled and the pressure matches p_sat.
                if (rel_diff(ref Tinit, ref Tinit2) < rel_diff_limit && rel_diff(ref pdiv, ref p_sat) < rel_diff_limit)
                {
                    T = Tinit2;
                    return true;
                }

                Tinit = Tinit2;

                iter++;
            }

            // No convergence within 100 iterations.
            T = Double.NaN;
            return false;
        }

        public override Boolean T_D_p(ref Double p_sat, out Double T)
        {
            Double Tinit = 350.99; // initial guess for T_sat
            Double pinit2, pdiv = 0, Tinit2, dpdT;
            int iter = 0;

            while (iter < iter_max_default)
            {
                bnd_p_T_D(Tinit, out pdiv);
                Tinit2 = Tinit + dT_step;
                bnd_p_T_D(Tinit2, out pinit2);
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

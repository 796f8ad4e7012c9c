using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BrateVik.Core;
using BrateVik.Core.Units;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Registers this class under the fluid key "R11" so it can be looked up by name. Fluid below
    /// must return the same string.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R11")]
    public class R11 : Refrigerant
    {
        /// <summary>
        /// Critical-point and range constants in SI units. T is in K, p in Pa and v in m3/kg
        /// throughout, and every method assumes those units.
        /// </summary>
        public const Double pcr = 4.407638e6;       // pcr [Pa], critical pressure
        public const Double Tcr = 471.11;       // Tcr [K], critical temperature
        public const Double vcr = 0.00180505439919721;      // vcr [m3/kg], critical (specific) volume
        public const Double R = 60.5269047230796;       // R [J/kg K], gas constant
        public const Double pmin = 15730.2634713040;        // pmin [Pa], minimum pressure
        public const Double pmax = 1491561.33827498;        // pmax [Pa], maximum pressure
        public const Double Tmin = 253.150000000000;        // Tmin [K], minimum temperature
        public const Double Tmax = 523.150000000000;        // Tmax [K], maximum temperature
        public const Double vmin = 0.000632416099369704;        // vmin [m3/kg], minimum (specific) volume
        public const Double vmax = 2.01128863809374;        // vmax [m3/kg], maximum (specific) volume

        /// <summary>
        /// Martin-Hou coefficient rows for the (v - b) power terms. Only indices 0 to 3 are used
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
        /// Ideal-gas heat capacity coefficients. Each index is tied to a fixed power of T in h_Tv
        /// and s_Tv, so reordering them changes both results.
        /// </summary>
        private List<Double> mh_cp = new List<Double> { 614.718740701857, 1.02371246778146, -0.00148810756794919,
            6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.00000000000000000 };

        /// <summary>
        /// Chebyshev coefficients for the bubble pressure curve, highest weight first. The dew set
        /// below has the same length and is read the same way.
        /// </summary>
        private List<Double> bnd_p_T_B_coeffs = new List<double> {
            511223.16769080300, 698178.83528492500, 240480.86551176000, 39863.8272604432,  1920.23338599615, -131.975163730106, 21.1674778747058, 4.65567145886953,
            0.339341864285085,0.190107929348334,0.0260240483198088,0.00403094454272724,0.00139499264368578,0.000197751145894987,4.38213843155021e-05,1.16063890415489e-05,
            1.88485251430686e-06,4.45582238696187e-07,1.24130437577506e-07,5.72924515362891e-08,-2.75638620902509e-09,1.93911281168790e-09,-2.77705320032906e-08,
            2.33623012092730e-08,-7.46410641752218e-09,3.48240384835549e-08};

        private List<Double> bnd_p_T_D_coeffs = new List<double> {
            511223.16769078900, 698178.83528495700, 240480.865511766, 39863.8272604187, 1920.23338603476, -131.975163699470, 21.1674778320146, 4.65567151515725,
            0.339341825900962,0.190107957180369,0.0260240563852077,0.00403092350502688,0.00139503145313591,0.000197673182915468,4.38255172813347e-05,1.16181293131997e-05,
            1.86741586800196e-06,4.53309484206538e-07,1.06060599249300e-07,2.02224125506390e-08,4.81799048118132e-09,1.17144821295249e-09,2.33763641965153e-10,
            1.06256847007825e-09,7.44880250827712e-10,8.58671156159302e-10};

        /// <summary>
        /// Both the temperature step and the pressure residual must fall below this relative limit
        /// before a saturation search stops.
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
        /// Forward-difference step for dp/dT in T_B_p and T_D_p. A step that is too small lets
        /// rounding dominate the slope.
        /// </summary>
        const Double dT_step = 5.7475420000000E-3; // dT step used in T_X determination
        const Double dv_step = 2.2021663670205944E-8; // dv step used in rho_X determination
        const int mh_offset = 2; // offset for first exponent in the jth (S0_T) and p terms.

        const Double mh_b = 7.83615017456182E-4; // b for Martin-Hou equation of state.
        const Double mh_K = 5.108610128493509; // K for Martin-Hou equation of state.
        const Double mh_alpha = 0.0; // alpha for Martin-Hou equation of state (AS actually)
        const Double mh_cdot = 0.0; // cdot for Martin-Hou equation of state (CS actually)
        const Double mh_href = 0.0; // href for Martin-Hou equation of state (DS for the href/sref actually)
        const Double mh_sref = -1306.74495534421; // sref for Martin-Hou equation of state.

        public override string Fluid { get { return "R11"; } }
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

            // Runs j = 0..3, giving divisors (v-b)^2 to (v-b)^5. bpow is squared before its first
            // use, so the ideal term above holds the only (v-b)^1.
            for (int jj = 0; jj < 4; jj++)
            {
                // Raise the power before dividing; moving this line after the sum would shift
                // every exponent down by one.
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
            // The pressure from the same T and v is needed for the p*v - R*T term, so it is
            // computed first.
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
                // With mh_offset = 2 this factor is (j+1), and bpow is still (v-b)^(j+1) here.
                // Example: j = 1 gives 2*(v-b)^2, the integral of 1/(v-b)^3.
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
            // Temperature factor of the C terms, e^(-K T/Tcr)*(1 + K T/Tcr). It is applied once to
            // the whole sum rather than per term.
            cSum = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * cSum;

            // intermediate variable again (J0)
            intC4 = 0.0;
            bpow = T;
            // Polynomial part of the integrated heat capacity: cp[j]*T^(j+1)/(j+1) for j = 0..4.
            for (int j = 0; j < 5; j++)
            {
                intC4 += mh_cp[j] * bpow / (1.0 + j);
                bpow = bpow * T;
            }
            // cp[5] enters as a log term, so T must be above zero.
            intC4 += mh_cp[5] * log(T);
            bpow = T;
            // For j = 6..8, the divisor (5-j)*T^(j-5) is negative. Example: j = 6 gives -cp[6]/T.
            for (int j = 6; j < 9; j++)
            {
                intC4 += mh_cp[j] / ((5 - j) * bpow);
                bpow = bpow * T;
            }

            h_offset = 0.0;
            // The departure of p*v from R*T, using the pressure from p_Tv above.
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

            // Same power series as h_Tv but built from the B row, because entropy needs the
            // T-derivative of the pressure terms.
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
            // Sign flip applied once after summing. It must follow the optional term so that term
            // is flipped too.
            bSum = -bSum;
            // T-derivative factor of e^(-K T/Tcr), which is -(K/Tcr)*e^(-K T/Tcr). Its sign is
            // carried by the ordering with bSum, not here.
            cSum = mh_K * exp(-mh_K * T / Tcr) / Tcr * cSum;

            // final intermediate variable
            bpow = T;
            intC3 = mh_cp[0] * log(T);
            for (int j = 1; j < 5; j++)
            {
                intC3 += mh_cp[j] * bpow / j;
                bpow = bpow * T;
            }
            bpow = T;
            for (int j = 5; j < 9; j++)
            {
                intC3 += mh_cp[j] / ((4 - j) * bpow);
                bpow = bpow * T;
            }

            // Requires v > mh_b; otherwise the log gives NaN and so does s.
            Double intS3 = R * log(bm / T);
            s = bSum + cSum + intC3 + intS3 + mh_sref;
            return true;
        }



        /* These functions are for the saturation calculations */

        public override Boolean bnd_p_T_B(Double T, out Double _out)
        {
            Boolean okay;
            // Bubble and dew fits take identical range arguments; only the coefficient lists
            // differ.
            okay = evaluate_cheb_1d(Tmin, 75.0, ref bnd_p_T_B_coeffs, ref T, out _out);
            return okay;
        }


        public override Boolean bnd_p_T_D(Double T, out Double _out)
        {
            Boolean okay;
            okay = evaluate_cheb_1d(Tmin, 75.0, ref bnd_p_T_D_coeffs, ref T, out _out);
            return okay;
        }



        /// <summary>
        /// Finds the bubble temperature for p_sat by damped Newton steps on the Chebyshev fit.
        /// Returns false and NaN if it does not converge within iter_max_default steps.
        /// </summary>
        public override Boolean T_B_p(ref Double p_sat, out Double T)
        {
            // Start halfway between Tmin and Tcr: 0.5*(253.15 + 471.11) = 362.13 K.
            Double Tinit = 0.5 * (Tmin + Tcr);
            Double pinit2, pdiv = 0, Tinit2, dpdT;
            int iter = 0;

            while (iter < iter_max_default)
            {
                // pdiv is the fit pressure at the current guess and is the value tested against
                // p_sat below.
                bnd_p_T_B(Tinit, out pdiv);
                Tinit2 = Tinit + dT_step;
                bnd_p_T_B(Tinit2, out pinit2);
                // If the fit is flat here, dpdT is zero and the next guess becomes infinite or
                // NaN.
                dpdT = (pinit2 - pdiv) / dT_step;

                // for stabilization
                Double stab_fact;
                // Iterations 0 to 5 take a quarter step, and later ones a full Newton step.
                // Example: a residual of 1000 Pa with a slope of 500 Pa/K gives 0.5 K instead of 2
                // K.
                if (iter > nstab_default)
                {
                    stab_fact = 1.0;
                }
                else
                {
                    stab_fact = stab_default;
                }

                Tinit2 = Tinit - stab_fact * (pdiv - p_sat) / dpdT;

                // Both tests are needed: a small step alone can occur while the pressure is still
                // off during the damped phase.
                if (rel_diff(ref Tinit, ref Tinit2) < rel_diff_limit && rel_diff(ref pdiv, ref p_sat) < rel_diff_limit)
                {
                    T = Tinit2;
                    return true;
                }

                Tinit = Tinit2;

                iter++;
            }

            // Reached after 100 iterations without meeting both limits.
            T = Double.NaN;
            return false;
        }

        public override Boolean T_D_p(ref Double p_sat, out Double T)
        {
            Double Tinit = 0.5 * (Tmin + Tcr);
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

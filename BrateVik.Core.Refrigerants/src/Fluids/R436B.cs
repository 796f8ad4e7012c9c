/*
 * Models the fluid R436B in terms of temperature T and specific volume v. Pressure comes from
 * p_Tv, a sum of terms in inverse powers of v - mh_b with temperature-dependent numerators.
 * Enthalpy and entropy call p_Tv first, then combine integrated versions of the same coefficients
 * with an ideal-gas series in T. Two fitted boundary pressures, bnd_p_T_B and bnd_p_T_D, are
 * functions of T, and T_B_p and T_D_p recover T from a pressure by damped Newton iteration over
 * them. Every coefficient list is only read, so calls are independent of one another and of their
 * order.
 */
using System;
using System.Collections.Generic;
using BrateVik.Core.Refrigerants;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Equation of state
    ///
    /// The equation is valid in the following range:
    /// Tmin = 183.15 K
    /// Tmax = 523.15 K
    /// pmax = 3038458.92485359 Pa
    /// vmin = 0.00152733023629585 m**3/kg
    /// </summary>
    [RefrigerantDescriber(Fluid = "R436B")]
    public class R436B : Refrigerant
    {

        /// <summary>
        /// Tcr enters the exponent exp(-mh_K*T/Tcr) in all three state functions, and R enters
        /// their ideal terms; pcr and vcr are only returned by getters.
        /// </summary>
        public const Double pcr = 4250916.585790401; // Pa
        public const Double Tcr = 390.57864344599676; // K
        public const Double vcr = 0.004539701553780497; // m**3/kg
        public const Double R = 166.71337406512765; // J/(kg*K)
        /// <summary>
        /// Published range through the get_const_ getters; inputs outside it are still evaluated,
        /// since nothing here compares against these values.
        /// </summary>
        public const Double pmin = 30609.13523546442; // Pa
        public const Double pmax = 3038458.9248535875; // Pa
        public const Double Tmin = 183.14999999999998; // K
        public const Double Tmax = 523.15; // K
        public const Double vmin = 0.0015273302362958467; // m**3/kg
        public const Double vmax = 2.8466770664652365; // m**3/kg

        // iteration/convergence settings
        const Double rel_diff_limit = 1e-9;
        const Double eps_limit = Double.Epsilon;
        /// <summary>
        /// T_B_p and T_D_p stop after 100 passes with NaN and false unless both relative tests have
        /// dropped below rel_diff_limit first.
        /// </summary>
        const int iter_max_default = 100;
        /// <summary>
        /// Damping: the six passes with iter from 0 to 5 move by stab_default = 0.25 of the Newton
        /// step; subsequent passes move the whole step.
        /// </summary>
        const int nstab_default = 5;
        const Double stab_default = 0.25;
        const int iter_max_default_liq = 1000;
        const int nstab_default_liq = 50;
        const Double stab_default_liq = 0.25;
        const Double delta_default = 1.22e-05;
        /// <summary>
        /// Kelvin increment for the forward-difference estimate of dp/dT in the two boundary
        /// solvers.
        /// </summary>
        const Double dT_step = 0.004765059450041161;
        const Double dv_step = 5.5384358956122066e-08;

        /// <summary>
        /// mh_offset = 2 turns (i + mh_offset - 1) into i + 1 in the enthalpy and entropy divisors.
        /// </summary>
        const int mh_offset = 2;
        /// <summary>
        /// Every volume power is taken of v - mh_b, so terms diverge as v nears mh_b; mh_K scales
        /// T/Tcr inside the exponential factor on mh_C.
        /// </summary>
        const Double mh_b = 0.0007836150174561825;
        const Double mh_K = 5.108610128493509;
        /// <summary>
        /// mh_alpha and mh_cdot matter only to the fifth, extended term, which is gated by
        /// mh_extended; mh_href and mh_sref are fixed additions to h and s.
        /// </summary>
        const Double mh_alpha = 0.0;
        const Double mh_cdot = 0.0;
        const Double mh_href = 0.0;
        const Double mh_sref = -1306.7449553442102;

        /// <summary>
        /// Index i = 0..3 builds the numerator mh_A[i] + mh_B[i]*T + mh_C[i]*exp(-mh_K*T/Tcr) over
        /// (v-b)^(i+2) in p_Tv; index 4 feeds only the extended term.
        /// </summary>
        List<Double> mh_A = new List<Double>()
        {
            -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06,  0.0
        };



        List<Double> mh_B = new List<Double>()
        {
            0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0.0
        };



        List<Double> mh_C = new List<Double>()
        {
            -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0
        };
        /// <summary>
        /// Left false, so index 4 of the three coefficient lists is skipped in every state
        /// function.
        /// </summary>
        bool mh_extended = false;
        /// <summary>
        /// Coefficients of T^0..T^4 (entries 0 to 4), 1/T (entry 5) and T^-2..T^-4 (entries 6 to
        /// 8). h_Tv integrates the series in T, and s_Tv integrates the series divided by T.
        /// </summary>
        List<Double> mh_cp = new List<Double>()
        {
            614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06,  -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0.0
        };


        /// <summary>
        /// 26 coefficients handed by ref to Refrigerant.evaluate_cheb_1d in bnd_p_T_B; the D list
        /// below does the same for bnd_p_T_D.
        /// </summary>
        List<Double> bnd_p_T_B_coeffs = new List<Double>()
        {
            1163609.07978889, 1532198.04785626, 481070.664979957, 66756.5000699423, 1966.20633331149, 1.23800224415639,
            52.2731283464148, -24.6242196097647, -16.7549013028767, -8.596519139359, -4.31645866510618, -1.9689355705061,
            -0.880865219177011, -0.441848090258409, -0.275210937567689, -0.16091893535991, -0.0642448447702042, -0.0134212468108771,
            -0.0067979179701704, 0.000308656348989227, -0.00435078592307253, -0.00665211341784077, -0.000528432387628437, 0.00159777893085238,
            -0.00392008842818464, 0.00268612403186039
        };

        List<Double> bnd_p_T_D_coeffs = new List<Double>()
        {
1042901.95903313, 1422067.88147884, 484903.43957024, 80539.8890286322, 6165.4380096017, 1137.37189170986,
495.622368516131, 152.306768549786, 56.5933776121927, 22.8412803376143, 8.81914401803297, 3.52004387822522,
1.65466469396934, 0.90590716855838, 0.477323507737108, 0.180731928800319, -0.0149769473055894, -0.0415466291473052,
0.044195770541412, 0.065976273078309, -0.00271498706693674, -0.0433107608659747, -0.00660164019034247, 0.0178824903666326,
0.0107216709911497, -0.00822320535650969
        };





        public override string Fluid { get { return "R436B"; } }

        public override double get_const_pcr { get { return pcr; } }
        public override double get_const_Tcr { get { return Tcr; } }
        public override double get_const_vcr { get { return vcr; } }
        public override double get_const_R { get { return R; } }
        public override double get_const_pmin { get { return pmin; } }
        public override double get_const_pmax { get { return pmax; } }
        public override double get_const_Tmin { get { return Tmin; } }
        public override double get_const_Tmax { get { return Tmax; } }
        public override double get_const_vmax { get { return vmax; } }

        /// <summary>
        /// Returns R*T/(v-b) plus, for i = 0..3, (A_i + B_i*T + C_i*exp(-mh_K*T/Tcr))/(v-b)^(i+2).
        /// T and v are not altered, and true is always returned.
        /// </summary>
        public override bool p_Tv(ref Double T, ref Double v, out Double p)
        {
            Double expTerm = Refrigerant.exp(-mh_K * T / Tcr);
            Double vb = v - mh_b;
            p = R * T / vb;
            Double vbPow = vb;
            // Multiplying vbPow before the division makes the powers 2, 3, 4 and 5 for i = 0 to 3.
            for (int i = 0; i < 4; i++)
            {
                vbPow *= vb;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * expTerm) / vbPow;
            }
            Double extArg = mh_alpha * v;
            // The extArg < 50 bound prevents exp(extArg) from overflowing if the extended term is
            // switched on.
            if (mh_extended && extArg < 50.0)
            {
                Double extExp = Refrigerant.exp(extArg);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * expTerm) / (extExp * (1.0 + mh_cdot * extExp));
            }
            return true;
        }

        /// <summary>
        /// Combines p*v - R*T from p_Tv, the integrated mh_A and mh_C volume sums, the ideal-gas
        /// integral and mh_href; p_Tv failure yields NaN and false.
        /// </summary>
        public override bool h_Tv(ref Double T, ref Double v, out Double h)
        {
            Double p;
            if (!p_Tv(ref T, ref v, out p))
            {
                h = Double.NaN;
                return false;
            }
            Double vb = v - mh_b;
            Double sumA = 0.0;
            Double sumC = 0.0;
            Double vbPow = vb;
            // Example: for i = 2 the divisor is 3*(v-b)^3, against (v-b)^4 for the same index in
            // p_Tv.
            for (int i = 0; i < 4; i++)
            {
                Double divisor = (i + mh_offset - 1) * vbPow;
                vbPow *= vb;
                sumA += mh_A[i] / divisor;
                sumC += mh_C[i] / divisor;
            }
            Double extArg = mh_alpha * v;
            if (mh_extended && extArg < 40.0)
            {
                Double extExp = Refrigerant.exp(-extArg);
                Double extFactor = (extExp - mh_cdot * (1.0 + extExp / mh_alpha)) / mh_alpha;
                sumA += mh_A[4] * extFactor;
                sumC += mh_C[4] * extFactor;
            }
            // Scales the mh_C sum by exp(-K*T/Tcr)*(1 + K*T/Tcr), which depends on T only through
            // T/Tcr.
            sumC = Refrigerant.exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * sumC;
            Double ideal = 0.0;
            Double TPow = T;
            for (int i = 0; i < 5; i++)
            {
                // Integrates entries 0 to 4 as cp[i]*T^(i+1)/(i+1); entry 4 becomes cp[4]*T^5/5.
                ideal += mh_cp[i] * TPow / (i + 1);
                TPow *= T;
            }
            ideal += mh_cp[5] * Refrigerant.log(T);
            TPow = T;
            // Entries 6 to 8 become cp[i]/((5-i)*T^(i-5)), for instance -cp[7]/(2T^2) at i = 7.
            for (int i = 6; i < 9; i++)
            {
                ideal += mh_cp[i] / ((5 - i) * TPow);
                TPow *= T;
            }
            Double flowWork = p * v - R * T;
            h = sumA + sumC + ideal + flowWork + mh_href;
            return true;
        }

        /// <summary>
        /// Entropy from the negated mh_B volume sums, the mh_C sums times the derivative size of
        /// the exponential factor, the ideal series integrated after division by T, R*ln((v-b)/T)
        /// and mh_sref; p_Tv failure yields NaN and false.
        /// </summary>
        public override bool s_Tv(ref Double T, ref Double v, out Double s)
        {
            Double p;
            if (!p_Tv(ref T, ref v, out p))
            {
                s = Double.NaN;
                return false;
            }
            Double vb = v - mh_b;
            Double sumB = 0.0;
            Double sumC = 0.0;
            Double vbPow = vb;
            for (int i = 0; i < 4; i++)
            {
                Double divisor = (i + mh_offset - 1) * vbPow;
                vbPow *= vb;
                sumB += mh_B[i] / divisor;
                sumC += mh_C[i] / divisor;
            }
            Double extArg = mh_alpha * v;
            if (mh_extended && extArg < 40.0)
            {
                Double extExp = Refrigerant.exp(-extArg);
                Double extFactor = (extExp - mh_cdot * (1.0 + extExp / mh_alpha)) / mh_alpha;
                sumB += mh_A[4] * extFactor;
                sumC += mh_C[4] * extFactor;
            }
            sumB = -sumB;
            // mh_K/Tcr times exp(-mh_K*T/Tcr) is the magnitude of the derivative of that
            // exponential with respect to T.
            sumC = mh_K * Refrigerant.exp(-mh_K * T / Tcr) / Tcr * sumC;
            Double TPow = T;
            // Dividing the series by T turns entry 0 into cp[0]*ln T and entries 1 to 4 into
            // cp[i]*T^i/i.
            Double ideal = mh_cp[0] * Refrigerant.log(T);
            for (int i = 1; i < 5; i++)
            {
                ideal += mh_cp[i] * TPow / i;
                TPow *= T;
            }
            TPow = T;
            // For i = 5..8 the term is cp[i]/((4-i)*T^(i-4)); at i = 6 that is -cp[6]/(2T^2).
            for (int i = 5; i < 9; i++)
            {
                ideal += mh_cp[i] / ((4 - i) * TPow);
                TPow *= T;
            }
            // A real logarithm needs (v-b)/T > 0, so v has to exceed mh_b.
            Double volumeTerm = R * Refrigerant.log(vb / T);
            s = sumB + sumC + ideal + volumeTerm + mh_sref;
            return true;
        }

        /// <summary>
        /// B boundary pressure at T from Refrigerant.evaluate_cheb_1d with the constants 223.15 and
        /// 75.0; its flag is returned as is.
        /// </summary>
        public override bool bnd_p_T_B(Double T, out Double _out)
        {
            return Refrigerant.evaluate_cheb_1d(223.14999999999998, 75.0, ref bnd_p_T_B_coeffs, ref T, out _out);
        }

        /// <summary>
        /// Uses the same constants as bnd_p_T_B but the D coefficient list.
        /// </summary>
        public override bool bnd_p_T_D(Double T, out Double _out)
        {
            return Refrigerant.evaluate_cheb_1d(223.14999999999998, 75.0, ref bnd_p_T_D_coeffs, ref T, out _out);
        }

        /// <summary>
        /// Newton search for the T where bnd_p_T_B meets p_sat, restarting each call at 286.86 K;
        /// p_sat is only read.
        /// </summary>
        public override bool T_B_p(ref Double p_sat, out Double T)
        {
            Double T_iter = 286.8643217229984;
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                Double p_calc, p_shifted;
                bnd_p_T_B(T_iter, out p_calc);
                Double T_next = T_iter + dT_step;
                bnd_p_T_B(T_next, out p_shifted);
                // Example: a 100 Pa rise across dT_step = 0.00477 K gives a slope of about 20 990
                // Pa/K.
                Double slope = (p_shifted - p_calc) / dT_step;
                Double stab = iter > nstab_default ? 1.0 : stab_default;
                // With p_calc 2000 Pa above p_sat and a slope of 25000 Pa/K, a damped pass lowers
                // T by 0.02 K and a full pass by 0.08 K.
                T_next = T_iter - stab * (p_calc - p_sat) / slope;
                // The pressure check is made at T_iter, before the step, yet the returned value is
                // T_next.
                if (Refrigerant.rel_diff(ref T_iter, ref T_next) < rel_diff_limit && Refrigerant.rel_diff(ref p_calc, ref p_sat) < rel_diff_limit)
                {
                    T = T_next;
                    return true;
                }
                T_iter = T_next;
            }
            T = Double.NaN;
            return false;
        }

        /// <summary>
        /// Identical iteration to T_B_p, with the same start and damping, run on bnd_p_T_D instead.
        /// </summary>
        public override bool T_D_p(ref Double p_sat, out Double T)
        {
            Double T_iter = 286.8643217229984;
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                Double p_calc, p_shifted;
                bnd_p_T_D(T_iter, out p_calc);
                Double T_next = T_iter + dT_step;
                bnd_p_T_D(T_next, out p_shifted);
                Double slope = (p_shifted - p_calc) / dT_step;
                Double stab = iter > nstab_default ? 1.0 : stab_default;
                T_next = T_iter - stab * (p_calc - p_sat) / slope;
                if (Refrigerant.rel_diff(ref T_iter, ref T_next) < rel_diff_limit && Refrigerant.rel_diff(ref p_calc, ref p_sat) < rel_diff_limit)
                {
                    T = T_next;
                    return true;
                }
                T_iter = T_next;
            }
            T = Double.NaN;
            return false;
        }
    }
}

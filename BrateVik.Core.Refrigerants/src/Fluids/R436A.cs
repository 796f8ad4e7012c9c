/*
 * Models the fluid R436A as functions of temperature T and specific volume v. p_Tv evaluates
 * pressure in powers of 1/(v - mh_b) with temperature-weighted coefficients. h_Tv and s_Tv call
 * p_Tv first and build their values from integrated forms of the same coefficient lists plus an
 * ideal-gas series. bnd_p_T_B and bnd_p_T_D give two fitted boundary pressures against T. T_B_p
 * and T_D_p invert those curves by evaluating them twice per pass in a damped Newton iteration.
 * Coefficient fields are read but never written, so the methods hold no changing state between
 * calls.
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
    /// pmax = 3140136.59460070 Pa
    /// vmin = 0.00153099913829665 m**3/kg
    /// </summary>
    [RefrigerantDescriber(Fluid = "R436A")]
    public class R436A : Refrigerant
    {

        /// <summary>
        /// R sets the leading R*T/(v-b) pressure term and Tcr scales the exponent exp(-mh_K*T/Tcr);
        /// pcr and vcr appear only in their getters.
        /// </summary>
        public const Double pcr = 4272774.47349258; // Pa
        public const Double Tcr = 389.0353059772055; // K
        public const Double vcr = 0.004540213964316696; // m**3/kg
        public const Double R = 168.53352887170908; // J/(kg*K)
        /// <summary>
        /// Range limits exposed by the get_const_ getters; p_Tv, h_Tv and s_Tv do not check inputs
        /// against them.
        /// </summary>
        public const Double pmin = 13431.973915852423; // Pa
        public const Double pmax = 3140136.5946007003; // Pa
        public const Double Tmin = 183.14999999999998; // K
        public const Double Tmax = 523.15; // K
        public const Double vmin = 0.0015309991382966462; // m**3/kg
        public const Double vmax = 6.561411992322129; // m**3/kg

        // iteration/convergence settings
        const Double rel_diff_limit = 1e-9;
        const Double eps_limit = Double.Epsilon;
        /// <summary>
        /// Cap on passes in T_B_p and T_D_p; exhausting it without both relative tests passing
        /// below rel_diff_limit returns NaN and false.
        /// </summary>
        const int iter_max_default = 100;
        /// <summary>
        /// Iterations 0 through 5 (iter &lt;= nstab_default) take a quarter of the Newton step
        /// (stab_default); later passes take all of it.
        /// </summary>
        const int nstab_default = 5;
        const Double stab_default = 0.25;
        const int iter_max_default_liq = 1000;
        const int nstab_default_liq = 50;
        const Double stab_default_liq = 0.25;
        const Double delta_default = 1.22e-05;
        /// <summary>
        /// Temperature increment in kelvin for the forward-difference slope of the boundary fits.
        /// </summary>
        const Double dT_step = 0.004746230732921907;
        const Double dv_step = 5.5390610364663696e-08;

        /// <summary>
        /// Because mh_offset is 2, the factor (i + mh_offset - 1) in h_Tv and s_Tv equals i + 1.
        /// </summary>
        const int mh_offset = 2;
        /// <summary>
        /// Every volume term uses v - mh_b, so results grow without bound as v approaches mh_b;
        /// mh_K is the exponent scale in exp(-mh_K*T/Tcr).
        /// </summary>
        const Double mh_b = 0.0007836150174561825;
        const Double mh_K = 5.108610128493509;
        /// <summary>
        /// Only the extended fifth term reads mh_alpha and mh_cdot, and it runs only when
        /// mh_extended is true; mh_href and mh_sref shift h and s by fixed amounts.
        /// </summary>
        const Double mh_alpha = 0.0;
        const Double mh_cdot = 0.0;
        const Double mh_href = 0.0;
        const Double mh_sref = -1306.7449553442102;

        /// <summary>
        /// For i = 0..3 the p_Tv numerator of 1/(v-b)^(i+2) is mh_A[i] + mh_B[i]*T +
        /// mh_C[i]*exp(-mh_K*T/Tcr); entry 4 is reserved for the extended term.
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
        /// False, so index 4 of mh_A, mh_B and mh_C never enters p_Tv, h_Tv or s_Tv.
        /// </summary>
        bool mh_extended = false;
        /// <summary>
        /// Entries 0 to 4 pair with T^0..T^4, entry 5 with 1/T and entries 6 to 8 with T^-2..T^-4.
        /// Enthalpy uses the integral over T, and entropy the integral of the series divided by T.
        /// </summary>
        List<Double> mh_cp = new List<Double>()
        {
            614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06,  -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0.0
        };


        /// <summary>
        /// 26 coefficients that bnd_p_T_B hands by ref to Refrigerant.evaluate_cheb_1d;
        /// bnd_p_T_D_coeffs below serves bnd_p_T_D the same way.
        /// </summary>
        List<Double> bnd_p_T_B_coeffs = new List<Double>()
        {
1128129.81985835, 1571471.10042925, 551120.223612965, 88541.7115266989, 3151.64372889252, -110.713505568535,
109.180967187581, -30.138602054473, -26.0746660694772, -13.810432043518, -7.51319728979654, -3.74784874826284,
-1.80800545106212, -0.916762230146121, -0.534677809346501, -0.329434222438227, -0.174703485950999, -0.0675507449186832,
-0.0166582869807936, -0.00436677475541438, -0.00672228773146497, -0.00733789391577432, -0.00466862823841372,
-0.00202072841269966, -6.64692600798153e-05, 0.000801658120854317
        };

        List<Double> bnd_p_T_D_coeffs = new List<Double>()
        {
1016044.12386861, 1457193.67864879, 551233.767319551, 104473.266524414, 8661.04672614985, 1400.45979334471,
735.063659017613, 236.757247909346, 89.6276747051175, 38.9486296356333, 16.264193829428, 6.94758853753948,
3.27628719183306, 1.76260574151043, 0.940062932165815, 0.423318098620876, 0.150161190673358, 0.0346850041185294,
-0.00949999318417596, 0.0019143501375787, 0.0332551770446253, 0.0421478769998968, -0.00170423547425345,
-0.023684517284074, -0.0119868589695618, 0.0319806921767136
        };





        public override string Fluid { get { return "R436A"; } }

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
        /// Pressure: R*T/(v-b) plus four terms (A_i + B_i*T + C_i*e)/(v-b)^(i+2), with e =
        /// exp(-mh_K*T/Tcr). The ref arguments are not modified, and the method always reports
        /// success.
        /// </summary>
        public override bool p_Tv(ref Double T, ref Double v, out Double p)
        {
            Double expTerm = Refrigerant.exp(-mh_K * T / Tcr);
            Double vb = v - mh_b;
            p = R * T / vb;
            Double vbPow = vb;
            // vbPow starts at v-b and is multiplied first, so i = 0 divides by (v-b)^2 and i = 3
            // by (v-b)^5.
            for (int i = 0; i < 4; i++)
            {
                vbPow *= vb;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * expTerm) / vbPow;
            }
            Double extArg = mh_alpha * v;
            // Limiting extArg to below 50 keeps exp(extArg) from overflowing when the extended
            // term is on.
            if (mh_extended && extArg < 50.0)
            {
                Double extExp = Refrigerant.exp(extArg);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * expTerm) / (extExp * (1.0 + mh_cdot * extExp));
            }
            return true;
        }

        /// <summary>
        /// Enthalpy: flow work p*v - R*T from the p_Tv result, plus integrated mh_A and mh_C volume
        /// sums, the ideal-gas integral and mh_href; a failed p_Tv returns NaN and false.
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
            // Divisors run 1*(v-b), 2*(v-b)^2, 3*(v-b)^3 and 4*(v-b)^4, each one power lower than
            // the p_Tv term with the same index.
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
            // Weights the mh_C sum by exp(-K*T/Tcr)*(1 + K*T/Tcr); at T = 0 the factor would be
            // exactly 1.
            sumC = Refrigerant.exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * sumC;
            Double ideal = 0.0;
            Double TPow = T;
            for (int i = 0; i < 5; i++)
            {
                // Entries 0 to 4 integrate to cp[i]*T^(i+1)/(i+1), so entry 1 adds cp[1]*T^2/2.
                ideal += mh_cp[i] * TPow / (i + 1);
                TPow *= T;
            }
            ideal += mh_cp[5] * Refrigerant.log(T);
            TPow = T;
            // The 1/T entry was integrated to a logarithm above; entries 6 to 8 give -cp[6]/T,
            // -cp[7]/(2T^2) and -cp[8]/(3T^3).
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
        /// Entropy: the mh_B volume sums negated, the mh_C sums scaled by the T-derivative size of
        /// the exponential factor, the ideal series integrated after division by T, R*ln((v-b)/T)
        /// and mh_sref; p_Tv failure gives NaN and false.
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
            // K*exp(-K*T/Tcr)/Tcr is the size of the temperature derivative of exp(-K*T/Tcr).
            sumC = mh_K * Refrigerant.exp(-mh_K * T / Tcr) / Tcr * sumC;
            Double TPow = T;
            // cp[0]/T integrates to cp[0]*ln T; entries 1 to 4 add cp[i]*T^i/i.
            Double ideal = mh_cp[0] * Refrigerant.log(T);
            for (int i = 1; i < 5; i++)
            {
                ideal += mh_cp[i] * TPow / i;
                TPow *= T;
            }
            TPow = T;
            // Denominator (4-i)*T^(i-4) yields -cp[5]/T, -cp[6]/(2T^2), -cp[7]/(3T^3) and
            // -cp[8]/(4T^4).
            for (int i = 5; i < 9; i++)
            {
                ideal += mh_cp[i] / ((4 - i) * TPow);
                TPow *= T;
            }
            // Needs v > mh_b, since (v-b)/T must be positive for a real logarithm.
            Double volumeTerm = R * Refrigerant.log(vb / T);
            s = sumB + sumC + ideal + volumeTerm + mh_sref;
            return true;
        }

        /// <summary>
        /// Evaluates the B boundary pressure at T via Refrigerant.evaluate_cheb_1d with the
        /// constants 208.15 and 82.5, returning that call's flag.
        /// </summary>
        public override bool bnd_p_T_B(Double T, out Double _out)
        {
            return Refrigerant.evaluate_cheb_1d(208.14999999999998, 82.5, ref bnd_p_T_B_coeffs, ref T, out _out);
        }

        /// <summary>
        /// Shares both constants with bnd_p_T_B; only the coefficient list differs.
        /// </summary>
        public override bool bnd_p_T_D(Double T, out Double _out)
        {
            return Refrigerant.evaluate_cheb_1d(208.14999999999998, 82.5, ref bnd_p_T_D_coeffs, ref T, out _out);
        }

        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat from a fixed start of 286.09 K, taking a forward-difference
        /// Newton step each pass.
        /// </summary>
        public override bool T_B_p(ref Double p_sat, out Double T)
        {
            Double T_iter = 286.0926529886027;
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                Double p_calc, p_shifted;
                bnd_p_T_B(T_iter, out p_calc);
                Double T_next = T_iter + dT_step;
                bnd_p_T_B(T_next, out p_shifted);
                // Example: an 85 Pa rise across dT_step = 0.00475 K gives a slope of about 17 910
                // Pa/K.
                Double slope = (p_shifted - p_calc) / dT_step;
                Double stab = iter > nstab_default ? 1.0 : stab_default;
                // If p_calc exceeds p_sat by 600 Pa at a slope of 15000 Pa/K, T falls 0.01 K on a
                // damped pass and 0.04 K on a full pass.
                T_next = T_iter - stab * (p_calc - p_sat) / slope;
                // p_calc belongs to T_iter, the point before the step, whereas the returned
                // temperature is T_next.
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
        /// Mirrors T_B_p step for step, with the same start and damping, but solves against
        /// bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref Double p_sat, out Double T)
        {
            Double T_iter = 286.0926529886027;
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

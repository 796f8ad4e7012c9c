/*
 * Models the fluid R434A from temperature T and specific volume v. p_Tv gives pressure from a
 * closed form in powers of 1/(v - mh_b). h_Tv and s_Tv first call p_Tv, then add integrated forms
 * of the same coefficients plus an ideal-gas series in T. Two boundary curves of pressure against
 * T, bnd_p_T_B and bnd_p_T_D, are evaluated from fitted coefficient lists, and T_B_p and T_D_p
 * invert them by calling them inside a damped Newton loop. The methods only read their coefficient
 * fields, so calls share no changing state and need no set order.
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
    /// Tmax = 503.15 K
    /// pmax = 2723883.64165345 Pa
    /// vmin = 0.000664932667146652 m**3/kg
    /// </summary>
    [RefrigerantDescriber(Fluid = "R434A")]
    public class R434A : Refrigerant
    {

        /// <summary>
        /// Tcr scales the exponent exp(-mh_K*T/Tcr) used by p_Tv, h_Tv and s_Tv, and R carries the
        /// leading R*T/(v-b) term; pcr and vcr are only handed out through the getters below.
        /// </summary>
        public const Double pcr = 3732189.9014015095; // Pa
        public const Double Tcr = 347.28903259440904; // K
        public const Double vcr = 0.0019519546118893243; // m**3/kg
        public const Double R = 78.6333261365982; // J/(kg*K)
        /// <summary>
        /// Limits reported through the get_const_ getters; none of the evaluation methods here
        /// clamps T or v to them, so out-of-range inputs are computed as given.
        /// </summary>
        public const Double pmin = 10171.65610407536; // Pa
        public const Double pmax = 2723883.641653451; // Pa
        public const Double Tmin = 183.14999999999998; // K
        public const Double Tmax = 503.15; // K
        public const Double vmin = 0.0006649326671466521; // m**3/kg
        public const Double vmax = 3.888721172579722; // m**3/kg

        // iteration/convergence settings
        const Double rel_diff_limit = 1e-9;
        const Double eps_limit = Double.Epsilon;
        /// <summary>
        /// Solver budget for T_B_p and T_D_p: at most 100 passes, and a pass returns only when both
        /// Refrigerant.rel_diff tests fall below rel_diff_limit (1e-9); running out yields NaN and
        /// false.
        /// </summary>
        const int iter_max_default = 100;
        /// <summary>
        /// While iter &lt;= nstab_default, that is for iterations 0 to 5, the Newton step is scaled
        /// by stab_default = 0.25; from iteration 6 on the full step is taken.
        /// </summary>
        const int nstab_default = 5;
        const Double stab_default = 0.25;
        const int iter_max_default_liq = 1000;
        const int nstab_default_liq = 50;
        const Double stab_default_liq = 0.25;
        const Double delta_default = 1.22e-05;
        /// <summary>
        /// Forward-difference step in kelvin used to estimate dp/dT of the boundary fits in T_B_p
        /// and T_D_p.
        /// </summary>
        const Double dT_step = 0.00423692619765179;
        const Double dv_step = 2.3813846265049756e-08;

        /// <summary>
        /// With mh_offset = 2 the divisor factor (i + mh_offset - 1) in h_Tv and s_Tv becomes i +
        /// 1, giving 1, 2, 3 and 4 for the four terms.
        /// </summary>
        const int mh_offset = 2;
        /// <summary>
        /// mh_b is subtracted from v before every volume power, so all volume terms grow without
        /// bound as v nears mh_b; mh_K sets the factor exp(-mh_K*T/Tcr) that weights the mh_C
        /// coefficients.
        /// </summary>
        const Double mh_b = 0.0007836150174561825;
        const Double mh_K = 5.108610128493509;
        /// <summary>
        /// mh_alpha and mh_cdot enter only the extra fifth term, which runs only when mh_extended
        /// is true; mh_href and mh_sref are constant offsets added to every h and s result.
        /// </summary>
        const Double mh_alpha = 0.0;
        const Double mh_cdot = 0.0;
        const Double mh_href = 0.0;
        const Double mh_sref = -1306.7449553442102;

        /// <summary>
        /// Entry i (0 to 3) forms the numerator of the 1/(v-b)^(i+2) term of p_Tv: mh_A alone, mh_B
        /// times T, mh_C times the exponential factor; the fifth entries belong to the extended
        /// term.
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
        /// While false, the fifth entries of mh_A, mh_B and mh_C are skipped in p_Tv, h_Tv and
        /// s_Tv.
        /// </summary>
        bool mh_extended = false;
        /// <summary>
        /// Series in T: entries 0 to 4 multiply T^0 to T^4, entry 5 multiplies 1/T and entries 6 to
        /// 8 multiply T^-2 to T^-4. h_Tv adds its integral over T, and s_Tv adds the integral of
        /// the series divided by T.
        /// </summary>
        List<Double> mh_cp = new List<Double>()
        {
            614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06,  -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0.0
        };
        /// <summary>
        /// Twenty-six coefficients, passed by ref to Refrigerant.evaluate_cheb_1d in bnd_p_T_B;
        /// bnd_p_T_D_coeffs below plays the same role for bnd_p_T_D.
        /// </summary>
        List<Double> bnd_p_T_B_coeffs = new List<Double>()
        {
            900534.152346712, 1288872.62821697, 487582.930004806, 92516.6132289916, 6750.26362894439, 411.167512112591,
        293.564673964447, 78.885712661189, 25.9370603917419, 10.4801364057986, 2.81118632450125,
        0.791036361634044, 0.4400950578582, 0.195398753490478, 0.0223451205718602, -0.00909169579310051,
        0.0096976029310606, 0.0144018685930577, 0.00715510665823424, -0.000637133097255418,
        -0.00621696424987854, -0.0068771833150069, -0.00321901873356781, 0.0018186078823814,
        0.00350848741259949, 0.00290729232532046
        };

        List<Double> bnd_p_T_D_coeffs = new List<Double>()
        {
            870145.172073213, 1259621.30680388, 488552.347253044, 96356.177001641, 7840.60640067009, 723.437577288864,
        432.838962777919, 130.16043705421, 47.0576170624043, 21.1233389417449, 7.86158207129776,
        2.91524916011529, 1.3840966544851, 0.718178061563558, 0.306366486454398, 0.113860696232406,
        0.0559656620049072, 0.0325308392542301, 0.0146352741035882, 0.00570919766690162,
        0.00306955672276389, 0.00168517883446786, 0.000478459039472156, 0.000113921277180856,
        0.000147056903464295, 0.000292901994822541
        };





        public override string Fluid { get { return "R434A"; } }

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
        /// p = R*T/(v-b) + sum over i = 0..3 of (A_i + B_i*T + C_i*e)/(v-b)^(i+2), with e =
        /// exp(-mh_K*T/Tcr). T and v are taken by ref but left unchanged, and true is always
        /// returned.
        /// </summary>
        public override bool p_Tv(ref Double T, ref Double v, out Double p)
        {
            Double expTerm = Refrigerant.exp(-mh_K * T / Tcr);
            Double vb = v - mh_b;
            p = R * T / vb;
            Double vbPow = vb;
            // vbPow is multiplied before it is used, so the four terms divide by (v-b)^2, ^3, ^4
            // and ^5 in turn.
            for (int i = 0; i < 4; i++)
            {
                vbPow *= vb;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * expTerm) / vbPow;
            }
            Double extArg = mh_alpha * v;
            // The extArg < 50 guard keeps exp(extArg) finite when the extended term is enabled.
            if (mh_extended && extArg < 50.0)
            {
                Double extExp = Refrigerant.exp(extArg);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * expTerm) / (extExp * (1.0 + mh_cdot * extExp));
            }
            return true;
        }

        /// <summary>
        /// Enthalpy at (T, v): takes p from p_Tv for the flow work p*v - R*T, then adds the
        /// integrated volume sums, the exponential part and the ideal-gas series; a p_Tv failure
        /// becomes NaN and false.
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
            // Divisor is (i+1)*(v-b)^(i+1), one power below the matching p_Tv term: 1*(v-b) for i
            // = 0 up to 4*(v-b)^4 for i = 3.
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
            // Applies exp(-K*T/Tcr)*(1 + K*T/Tcr) to the mh_C sum; at T = Tcr the factor is
            // exp(-mh_K)*(1 + mh_K).
            sumC = Refrigerant.exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * sumC;
            Double ideal = 0.0;
            Double TPow = T;
            for (int i = 0; i < 5; i++)
            {
                // Term-by-term integral of entries 0 to 4: cp[i]*T^(i+1)/(i+1), so entry 0 gives
                // cp[0]*T.
                ideal += mh_cp[i] * TPow / (i + 1);
                TPow *= T;
            }
            ideal += mh_cp[5] * Refrigerant.log(T);
            TPow = T;
            // Entries 6 to 8 integrate to cp[i]/((5-i)*T^(i-5)), that is -cp[6]/T, -cp[7]/(2T^2)
            // and -cp[8]/(3T^3).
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
        /// Entropy at (T, v): negated mh_B sums over the (i+1)*(v-b)^(i+1) divisors, the mh_C sums
        /// times the T-derivative magnitude of the exponential, the ideal series integrated after
        /// division by T, and R*ln((v-b)/T).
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
            // mh_K*exp(-mh_K*T/Tcr)/Tcr is the magnitude of d/dT of exp(-mh_K*T/Tcr).
            sumC = mh_K * Refrigerant.exp(-mh_K * T / Tcr) / Tcr * sumC;
            Double TPow = T;
            // Entry 0 integrates to cp[0]*ln T, and entries 1 to 4 integrate to cp[i]*T^i/i.
            Double ideal = mh_cp[0] * Refrigerant.log(T);
            for (int i = 1; i < 5; i++)
            {
                ideal += mh_cp[i] * TPow / i;
                TPow *= T;
            }
            TPow = T;
            // Entries 5 to 8 give cp[i]/((4-i)*T^(i-4)), running from -cp[5]/T to -cp[8]/(4T^4).
            for (int i = 5; i < 9; i++)
            {
                ideal += mh_cp[i] / ((4 - i) * TPow);
                TPow *= T;
            }
            // (v-b)/T must be positive for a real logarithm, so this term needs v > mh_b.
            Double volumeTerm = R * Refrigerant.log(vb / T);
            s = sumB + sumC + ideal + volumeTerm + mh_sref;
            return true;
        }

        /// <summary>
        /// Boundary pressure at T from Refrigerant.evaluate_cheb_1d with the constants 193.15 and
        /// 70.0; that call's success flag is returned unchanged.
        /// </summary>
        public override bool bnd_p_T_B(Double T, out Double _out)
        {
            return Refrigerant.evaluate_cheb_1d(193.14999999999998, 70.0, ref bnd_p_T_B_coeffs, ref T, out _out);
        }

        /// <summary>
        /// Uses the same two constants as bnd_p_T_B, so the two curves differ only in their
        /// coefficients.
        /// </summary>
        public override bool bnd_p_T_D(Double T, out Double _out)
        {
            return Refrigerant.evaluate_cheb_1d(193.14999999999998, 70.0, ref bnd_p_T_D_coeffs, ref T, out _out);
        }

        /// <summary>
        /// Finds the T at which bnd_p_T_B equals p_sat using Newton steps with a finite-difference
        /// slope, always starting from 265.22 K; p_sat is read but not changed.
        /// </summary>
        public override bool T_B_p(ref Double p_sat, out Double T)
        {
            Double T_iter = 265.2195162972045;
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                Double p_calc, p_shifted;
                bnd_p_T_B(T_iter, out p_calc);
                Double T_next = T_iter + dT_step;
                bnd_p_T_B(T_next, out p_shifted);
                // Example: a 85 Pa rise over dT_step = 0.00424 K gives a slope of about 20 060
                // Pa/K.
                Double slope = (p_shifted - p_calc) / dT_step;
                Double stab = iter > nstab_default ? 1.0 : stab_default;
                // With p_calc 1000 Pa above p_sat and a slope of 20000 Pa/K, T drops 0.0125 K in
                // the six damped passes and 0.05 K afterwards.
                T_next = T_iter - stab * (p_calc - p_sat) / slope;
                // The pressure test uses p_calc from T_iter, before the step, while the value
                // returned is the post-step T_next.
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
        /// Same solver as T_B_p with the same start and damping, applied to bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref Double p_sat, out Double T)
        {
            Double T_iter = 265.2195162972045;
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

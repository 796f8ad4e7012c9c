/*
 * Gives R438A its property functions for the Refrigerant base class. p_Tv evaluates a
 * volume-shifted equation of state: R*T/(v - mh_b) plus four inverse powers of (v - mh_b) with
 * temperature-dependent and exponential coefficients. h_Tv and s_Tv first call p_Tv, then build
 * energy and entropy from the integrals of those same rows plus an ideal-gas heat capacity. Two
 * boundary pressure curves are evaluated through evaluate_cheb_1d, and T_B_p and T_D_p invert them
 * by damped Newton iteration.
 */
using BrateVik.Core.Refrigerants;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Fluid and the attribute both use nameof(R438A), so renaming the class keeps them consistent.
    /// </summary>
    [RefrigerantDescriber(Fluid = nameof(R438A))]
    public class R438A : Refrigerant, IRefrigerant, IDisposable
    {
        public R438A() { }
        public override string Fluid => nameof(R438A);
        /// <summary>
        /// Critical point, gas constant and validity limits, read by callers through the
        /// get_const_* overrides.
        /// </summary>
        public const double pcr  = 4.1785610066208136e+06;
        public const double Tcr  = 356.9701681147144;
        public const double vcr  = +1.97069851904092E-03;
        public const double R    = 83.89968150515818;
        public const double pmin = 9713.502266292098;
        public const double pmax = 3.0285025040103486e+06;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = +4.53150000000000E+02;
        public const double vmin = 0.0006498520343200169;
        public const double vmax = 3.912695048700196;
        const double rel_diff_limit = 1.0E-09; // maximal deviation in %
        const double eps_limit = double.Epsilon;
        const int iter_max_default = 100;          // maximal number of iterations in T-p, T-D search
        const int nstab_default    = 5;            // number of iterations for stabilization scheme
        const double stab_default  = 0.25;         // damping factor for stabilization scheme
        const int iter_max_default_liq = 1000;
        const int nstab_default_liq    = 50;
        const double stab_default_liq  = 0.25;
        const double delta_default = 1.22e-05;
        /// <summary>
        /// Temperature step for the forward-difference slope inside T_B_p and T_D_p.
        /// </summary>
        const double dT_step       = 0.004355036050999516;
        const double dv_step       = 2.4042521932299223e-08;
        /// <summary>
        /// Turns the loop factor (I - 1 + mh_offset) into I + 1, so each integrated term matches
        /// the exponent I + 2 in p_Tv.
        /// </summary>
        const int    mh_offset = 2;
        /// <summary>
        /// Every volume term uses v - mh_b, so v must stay above mh_b. Equality divides by zero,
        /// and lower values make the log in s_Tv NaN.
        /// </summary>
        const double mh_b      = 0.0007836150174561825;
        const double mh_K      = 5.108610128493509;
        const double mh_alpha  = 0;
        const double mh_cdot   = 0;
        const double mh_href   = 0.00000000000000;
        /// <summary>
        /// Reference offsets added at the very end of h_Tv and s_Tv.
        /// </summary>
        const double mh_sref   = -1306.7449553442102;
        List<double> mh_A = new List<double>{ -1.33520640267309E+02, 3.83055242306873E-01, -1.56249994679794E-03, +5.50411766003612E-06, +0.00000000000000E+00 };
        List<double> mh_B = new List<double>{ +1.11606057223498E-01, -4.88291268872771E-04, +2.96243538065019E-06, -1.18851699362356E-08, +0.00000000000000E+00 };
        List<double> mh_C = new List<double>{ -2.14463747723370E+03, +2.52515909031852E+00, +3.02152220603037E-02, -1.47759150488116E-04, +0.00000000000000E+00 };
        bool mh_extended = false;
        /// <summary>
        /// Heat capacity cp0 + cp1*T + ... + cp4*T^4 + cp5/T + cp6/T^2 + cp7/T^3 + cp8/T^4. h_Tv
        /// integrates it over T, and s_Tv integrates it divided by T.
        /// </summary>
        List<double> mh_cp = new List<double>{ +6.14718740701857E+02, +1.02371246778146E+00, -1.48810756794919E-03, +6.34714671409685E-06, -5.96575029017505E-09,
                                                               +2.51428180630971E+04, -2.02992857740616E+07, +1.83358355729903E+09, +0.00000000000000E+00 };
        /// <summary>
        /// Example: with v - mh_b = 0.05, the four power terms divide by 0.0025, 1.25e-4, 6.25e-6
        /// and 3.125e-7 in turn.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double E = exp(-(mh_K * T / Tcr));
            double V = (v - mh_b);
            p = R * T / V;
            double X;
            double Y = V;
            for (int I = 0; I < 4; I++)
            {
                Y *= V;
                p += (mh_A[I] + mh_B[I] * T + mh_C[I] * E) / Y;
            }
            X = mh_alpha * v;
            if (mh_extended && (X < 50))
            {
                double Z = exp(X);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * E) / (Z * (1 + mh_cdot * Z));
            }

            return true;
        }
        /// <summary>
        /// h = C + F + Q + (p*v - R*T) + mh_href: the residual integrals, the exponential
        /// weighting, the cp integral and a work correction.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double pres = -1;
            // p*v needs the pressure, so p_Tv is called first. Its failure leaves h as NaN.
            if (!p_Tv(ref T, ref v, out pres)) { h = double.NaN; return false;  }
            double V = (v - mh_b);
            double C = 0;
            double F = 0;
            double Y = V;
            double U = 0;
            // Sums A_I and C_I over (I+1)*V^(I+1). For example, I = 2 divides by 3*V^3.
            for (int I = 0; I < 4; I++)
            {
                U = (I - 1 + mh_offset) * Y;
                Y *= V;
                C += mh_A[I] / U;
                F += mh_C[I] / U;
            }
            double X = mh_alpha * v;
            if (mh_extended && (X < 40))
            {
                double ZI = exp(-X);
                double ZA = double.PositiveInfinity * (ZI - mh_cdot * (1 + double.PositiveInfinity * ZI));
                C += mh_A[4] * ZA;
                F += mh_C[4] * ZA;
            }
            // With x = mh_K*T/Tcr, the exponential part is weighted by exp(-x)*(1 + x), which
            // falls as T rises.
            F = exp(-(mh_K * T / Tcr)) * (1 + mh_K * T / Tcr) * F;
            double Q = 0;
            U = T;
            for (int I = 0; I < 5; I++)
            {
                Q += mh_cp[I] * U / (I + 1);
                U *= T;
            }
            // The cp5/T term contributes cp5*ln T, so T must be positive.
            Q += mh_cp[5] * log(T);
            U = T;
            // The divisor (5 - I)*U is negative for I = 6 to 8, giving -cp6/T, -cp7/(2*T^2) and
            // -cp8/(3*T^3).
            for (int I = 6; I < 9; I++)
            {
                Q += mh_cp[I] / ((5 - I) * U);
                U *= T;
            }
            // Q integrates cp, so R*T is subtracted before the actual p*v is added.
            double W = pres * v - R * T;
            h = C + F + Q + W + mh_href;
            return true;
        }
        /// <summary>
        /// s = C + F + P + R*ln((v - mh_b)/T) + mh_sref, with C and F the temperature derivatives
        /// of the pressure-term integrals.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double pres = -1;
            if (!p_Tv(ref T, ref v, out pres)) { s = double.NaN; return false; }
            double V = (v - mh_b);
            double C = 0;
            double F = 0;
            double Y = V;
            double J = 0;
            double U = 0;
            // Uses the h_Tv divisors (I+1)*V^(I+1) but sums the B row, the part of each
            // coefficient linear in T.
            for (int I = 0; I < 4; I++)
            {
                U = (I - 1 + mh_offset) * Y;
                Y *= V;
                C += mh_B[I] / U;
                F += mh_C[I] / U;
            }
            J = mh_alpha * v;
            if (mh_extended && (J < 40))
            {
                double Z = exp(-J);
                double ZA = double.PositiveInfinity * (Z - mh_cdot * (1 + double.PositiveInfinity * Z));
                C += mh_A[4] * ZA;
                F += mh_C[4] * ZA;
            }
            // C is negated. F needs no extra sign, because differentiating exp(-mh_K*T/Tcr)
            // already gives -mh_K/Tcr.
            C = -C;
            F = mh_K * exp(-mh_K * T / Tcr) / Tcr * F;
            double Q = T;
            // cp/T integrates to cp0*ln T plus cp_I*T^I/I for I = 1 to 4.
            double P = mh_cp[0] * log(T);
            for (int I = 1; I < 5; I++)
            {
                P += mh_cp[I] * Q / I;
                Q *= T;
            }
            Q = T;
            // The divisor (4 - I)*T^(I-4) gives -cp5/T at I = 5 and -cp8/(4*T^4) at I = 8.
            for (int I = 5; I < 9; I++)
            {
                P += mh_cp[I] / ((4 - I) * Q);
                Q *= T;
            }
            // Needs v > mh_b and T > 0 to avoid NaN.
            double S = R * log(V / T);
            s = C + F + P + S + mh_sref;
            return true;
        }
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Passes 198.14999999999998, not Tmin, as the first range argument and 7.25E+01 as the
            // second. The helper's result is returned as is.
            bool res = evaluate_cheb_1d(198.14999999999998, 7.25E+01, ref bnd_p_T_B_coeffs, ref T, out _out);
            return res;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool res = evaluate_cheb_1d(198.14999999999998, 7.25E+01, ref bnd_p_T_D_coeffs, ref T, out _out);
            return res;
        }
        /// <summary>
        /// Newton search for the temperature where bnd_p_T_B matches p_sat. It starts at
        /// 270.0600840573572 and takes the slope as a forward difference over dT_step.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_iter = 270.0600840573572;
            double p_iter, p_aux, T_aux, stab;
            int I = 0;

            while (I < iter_max_default)
            {
                bnd_p_T_B(T_iter, out p_iter);
                T_aux = T_iter + dT_step;
                bnd_p_T_B(T_aux, out p_aux);
                var d_p_dT_sat = (p_aux - p_iter) / dT_step;
                if (I > nstab_default)
                    stab = 1;
                else
                    stab = stab_default;
                T_aux = T_iter - stab * (p_iter - p_sat) / d_p_dT_sat;
                // Both the change in T and the pressure mismatch must pass the rel_diff test. On
                // success the new iterate T_aux is returned.
                if (rel_diff(ref T_iter, ref T_aux) < rel_diff_limit && rel_diff(ref p_iter, ref p_sat) < rel_diff_limit)
                {
                    T = T_aux;
                    return true;
                }
                T_iter = T_aux;
                I++;
            }
            // No convergence within iter_max_default passes gives NaN and false.
            T = double.NaN;
            return false;            
        }
        /// <summary>
        /// The T_B_p search applied to bnd_p_T_D, with the same start and stopping tests.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_iter = 270.0600840573572;
            double p_iter, p_aux, T_aux, stab;
            int I = 0;

            while (I < iter_max_default)
            {
                bnd_p_T_D(T_iter, out p_iter);
                T_aux = T_iter + dT_step;
                bnd_p_T_D(T_aux, out p_aux);
                var d_p_dT_sat = (p_aux - p_iter) / dT_step;
                if (I > nstab_default)
                    stab = 1;
                else
                    stab = stab_default;
                T_aux = T_iter - stab * (p_iter - p_sat) / d_p_dT_sat;
                if (rel_diff(ref T_iter, ref T_aux) < rel_diff_limit && rel_diff(ref p_iter, ref p_sat) < rel_diff_limit)
                {
                    T = T_aux;
                    return true;
                }
                T_iter = T_aux;
                I++;
            }
            T = double.NaN;
            return false;
        }
        /// <summary>
        /// Constants exposed to callers through the base type.
        /// </summary>
        public override double get_const_pcr => pcr;
        public override double get_const_Tcr => Tcr;
        public override double get_const_vcr => vcr;
        public override double get_const_R => R;
        public override double get_const_pmin => pmin;
        public override double get_const_pmax => pmax;

        public override double get_const_Tmin => Tmin;
        public override double get_const_Tmax => Tmax;
        public override double get_const_vmax => vmax;
        /// <summary>
        /// Twenty-six coefficients for the B boundary, read by bnd_p_T_B.
        /// </summary>
        List<double> bnd_p_T_B_coeffs = new List<double>{
                                               +1.04469665194318E+06,  +1.49132413877657E+06, +5.59411919048131E+05, +1.03491385063730E+05, +6.45408934494309E+03, +8.82402483083290E+01, +2.19033442175402E+02, +3.90257153932857E+01, +1.38162416943567E+00, -3.47031179975327E+00, -4.54593335656585E+00,
                                               -2.83466213853547E+00,  -1.28573658687133E+00, -6.08529111985877E-01, -3.50426791342542E-01, -1.90582908680955E-01, -8.87020835172366E-02, -4.35551257983327E-02, -2.46220350826228E-02, -1.27606528299926E-02, -5.71694003126718E-03, -2.70940535817403E-03,
                                               -1.19002412235103E-03,  -4.59662134442813E-04, -6.67616633549210E-05, -3.70384032363948E-04};
        /// <summary>
        /// Twenty-six coefficients for the D boundary, read by bnd_p_T_D.
        /// </summary>
        List<double> bnd_p_T_D_coeffs = new List<double>{
                                               + +9.52180146474029E+05,  +1.39169950123255E+06, +5.54747940962633E+05, +1.15959211105429E+05, +1.13205372774877E+04, +1.42808160994479E+03, +7.42419673584444E+02, +2.56557960712160E+02, +9.54385433823519E+01, +4.19844359391950E+01, +1.73159572817018E+01,
                                               +7.13184056773530E+00,  +3.23811501882568E+00, +1.58405896194126E+00, +7.52220552573973E-01, +3.35213941732934E-01, +1.59998335620626E-01, +8.16226588978719E-02, +4.06394325632740E-02, +1.96081318384328E-02, +1.00069317642024E-02, +7.23167132509522E-03,
                                               +4.01251419976432E-03,  +3.56797845199279E-03, +1.80256000642356E-03, +1.70838094037231E-03};
    }
}

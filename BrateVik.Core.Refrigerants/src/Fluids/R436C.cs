/*
 * Provides R436C properties for the Refrigerant base class. p_Tv computes pressure from
 * temperature and specific volume as an ideal term R*T/(v - mh_b) plus four power terms in 1/(v -
 * mh_b), each weighted by an exponential in reduced temperature. h_Tv and s_Tv call p_Tv first and
 * reuse the same coefficient rows, and add an integrated ideal-gas heat capacity. Saturation
 * boundary pressures come from coefficient lists handed to evaluate_cheb_1d. T_B_p and T_D_p
 * invert those two boundary curves with a damped Newton search. No method here writes to the
 * coefficient lists, so one instance gives repeatable results.
 */
using BrateVik.Core.Refrigerants;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Registered under its own name through RefrigerantDescriber, and Fluid returns the same
    /// nameof string, so the attribute and the property stay in step if the class is renamed.
    /// </summary>
    [RefrigerantDescriber(Fluid = nameof(R436C))]
    public class R436C : Refrigerant, IRefrigerant, IDisposable
    {
        public R436C() { }
        public override string Fluid => nameof(R436C);
        /// <summary>
        /// Critical point, gas constant and validity limits, kept as compile-time constants and
        /// returned through the get_const_* overrides further down.
        /// </summary>
        public const double pcr  = 4.28628562957457E+06;
        public const double Tcr  = 3.72367412950433E+02;
        public const double vcr  = 0.004548667756325324;
        public const double R    = 186.2800382358784;
        public const double pmin = 29901.946449110554;
        public const double pmax = 3.957309381711113e+06;
        public const double Tmin = 209.14999999999998;
        public const double Tmax = 5.23150000000000E+02;
        public const double vmin = 0.0016366296690076068;
        public const double vmax = 3.2566019885314494;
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
        /// Forward-difference step in temperature that T_B_p and T_D_p use to estimate the slope of
        /// the boundary pressure curve.
        /// </summary>
        const double dT_step       = 0.004542882437995282;
        const double dv_step       = 5.549374662716895e-08;
        /// <summary>
        /// With mh_offset = 2 the loop factor (I - 1 + mh_offset) becomes I + 1 in h_Tv and s_Tv.
        /// This matches the power (v - mh_b)^(I+2) used in p_Tv.
        /// </summary>
        const int    mh_offset = 2;
        /// <summary>
        /// Every volume term divides by v - mh_b, so v must exceed mh_b. At v == mh_b the ideal
        /// term divides by zero, and below it the logarithm in s_Tv gives NaN.
        /// </summary>
        const double mh_b      = 0.0007836150174561825;
        const double mh_K      = 5.108610128493509;
        const double mh_alpha  = 0;
        const double mh_cdot   = 0;
        const double mh_href   = 0.00000000000000;
        /// <summary>
        /// Constant offsets added last to h and s, which fix the reference state of both.
        /// </summary>
        const double mh_sref   = -1306.7449553442102;

        List<double> mh_A = new List<double>{ -1.33520640267309E+02, 3.83055242306873E-01, -1.56249994679794E-03, +5.50411766003612E-06, +0.00000000000000E+00 };
        List<double> mh_B = new List<double>{ +1.11606057223498E-01, -4.88291268872771E-04, +2.96243538065019E-06, -1.18851699362356E-08, +0.00000000000000E+00 };
        List<double> mh_C = new List<double>{ -2.14463747723370E+03, +2.52515909031852E+00, +3.02152220603037E-02, -1.47759150488116E-04, +0.00000000000000E+00 };
        bool mh_extended = false;

        /// <summary>
        /// Ideal-gas heat capacity in the form cp0 + cp1*T + ... + cp4*T^4 + cp5/T + cp6/T^2 +
        /// cp7/T^3 + cp8/T^4. h_Tv integrates cp over T, and s_Tv integrates cp/T.
        /// </summary>
        List<double> mh_cp = new List<double>{ +6.14718740701857E+02, +1.02371246778146E+00, -1.48810756794919E-03, +6.34714671409685E-06, -5.96575029017505E-09,
                                                               +2.51428180630971E+04, -2.02992857740616E+07, +1.83358355729903E+09, +0.00000000000000E+00 };
        /// <summary>
        /// The result is the ideal term plus four power terms. Example: with v - mh_b = 0.01, the I
        /// = 0 term divides by 1e-4 and the I = 3 term by 1e-10, so the later rows grow fastest as
        /// the volume shrinks.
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
        /// h is C + F + Q + (p*v - R*T) + mh_href. These are the volume integrals of the pressure
        /// terms, the weighted exponential part, the integrated cp and a work correction.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double pres = -1;
            // The pressure is needed for the p*v term at the end, so p_Tv runs first. A false
            // result leaves h as NaN.
            if (!p_Tv(ref T, ref v, out pres)) { h = double.NaN; return false;  }
            double V = (v - mh_b);
            double C = 0;
            double F = 0;
            double Y = V;
            double U = 0;
            // C collects A_I/((I+1)*V^(I+1)) and F collects C_I/((I+1)*V^(I+1)). For example, at I
            // = 1 the divisor is 2*V^2.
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
            // The exponential coefficients enter h weighted by exp(-x)*(1 + x), with x =
            // mh_K*T/Tcr. At T = Tcr the weight is exp(-mh_K)*(1 + mh_K).
            F = exp(-(mh_K * T / Tcr)) * (1 + mh_K * T / Tcr) * F;
            double Q = 0;
            U = T;
            // Integrates the polynomial part of cp as cp_I*T^(I+1)/(I+1). U carries the running
            // power of T from one pass to the next.
            for (int I = 0; I < 5; I++)
            {
                Q += mh_cp[I] * U / (I + 1);
                U *= T;
            }
            // The cp5/T term integrates to a logarithm, so T must be positive.
            Q += mh_cp[5] * log(T);
            U = T;
            // For I = 6 the divisor (5 - I)*U is -T, which gives -cp6/T. For I = 8 it is -3*T^3.
            for (int I = 6; I < 9; I++)
            {
                Q += mh_cp[I] / ((5 - I) * U);
                U *= T;
            }
            // Q integrates cp rather than a constant-volume heat capacity, so R*T is taken back
            // off before the real p*v is added.
            double W = pres * v - R * T;
            h = C + F + Q + W + mh_href;
            return true;
        }
        /// <summary>
        /// s is the sum of the temperature derivatives of the pressure-term integrals, the integral
        /// of cp/T, R*ln((v - mh_b)/T) and mh_sref.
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
            // Uses the same divisors as h_Tv, (I+1)*V^(I+1), but sums the B row, which is the part
            // linear in T.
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
            // C changes sign here. F needs no sign change, because differentiating
            // exp(-mh_K*T/Tcr) already brings in the factor -mh_K/Tcr.
            C = -C;
            F = mh_K * exp(-mh_K * T / Tcr) / Tcr * F;
            double Q = T;
            double P = mh_cp[0] * log(T);
            for (int I = 1; I < 5; I++)
            {
                P += mh_cp[I] * Q / I;
                Q *= T;
            }
            Q = T;
            // For I = 5 the divisor (4 - I)*Q is -T, giving -cp5/T. At I = 8 the divisor is
            // -4*T^4.
            for (int I = 5; I < 9; I++)
            {
                P += mh_cp[I] / ((4 - I) * Q);
                Q *= T;
            }
            // Needs v > mh_b and T > 0, otherwise S is NaN.
            double S = R * log(V / T);
            s = C + F + P + S + mh_sref;
            return true;
        }
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Hands the B coefficient list to evaluate_cheb_1d with Tmin and 7.95E+01 as the range
            // arguments, and returns its result unchanged.
            bool res = evaluate_cheb_1d(Tmin, 7.95E+01, ref bnd_p_T_B_coeffs, ref T, out _out);
            return res;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool res = evaluate_cheb_1d(Tmin, 7.95E+01, ref bnd_p_T_D_coeffs, ref T, out _out);
            return res;
        }
        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat by Newton steps from the fixed start 290.7587064752165,
        /// taking the slope as a forward difference over dT_step.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_iter = 290.7587064752165;
            double p_iter, p_aux, T_aux, stab;
            int I = 0;

            while (I < iter_max_default)
            {
                bnd_p_T_B(T_iter, out p_iter);
                T_aux = T_iter + dT_step;
                bnd_p_T_B(T_aux, out p_aux);
                var d_p_dT_sat = (p_aux - p_iter) / dT_step;
                // Passes 0 to 5 take a quarter step, and from pass 6 on the full Newton step is
                // used. Example: a mismatch of 1000 with slope 40000 moves T by 0.25*0.025 =
                // 0.00625 on an early pass.
                if (I > nstab_default)
                    stab = 1;
                else
                    stab = stab_default;
                T_aux = T_iter - stab * (p_iter - p_sat) / d_p_dT_sat;
                // Stops only when both the step in T and the pressure mismatch are below
                // rel_diff_limit as measured by rel_diff. It returns the new iterate T_aux.
                if (rel_diff(ref T_iter, ref T_aux) < rel_diff_limit && rel_diff(ref p_iter, ref p_sat) < rel_diff_limit)
                {
                    T = T_aux;
                    return true;
                }
                T_iter = T_aux;
                I++;
            }
            // After iter_max_default passes without meeting both tests, T is NaN and the method
            // returns false.
            T = double.NaN;
            return false;            
        }
        /// <summary>
        /// Same search as T_B_p, with the same start, damping and stopping tests, applied to the
        /// bnd_p_T_D curve.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_iter = 290.7587064752165;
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
        /// Twenty-six coefficients for the B boundary pressure, read only by bnd_p_T_B through
        /// evaluate_cheb_1d.
        /// </summary>
        List<double> bnd_p_T_B_coeffs = new List<double>{
                                               +1.35846526455528E+06, +1.87001463974843E+06, +6.44061874068004E+05, +1.05434982953211E+05, +7.12331687780436E+03, +1.41072440492933E+03, +6.56443009493750E+02, +1.77475252454704E+02, +5.51350263993540E+01, +1.77384179910943E+01, +4.70614919093519E+00,
                                               +7.74674149960798E-02, -1.86138698874806E+00, -2.46475103764703E+00, -2.25849656723566E+00, -1.68435059521988E+00, -1.10602739153627E+00, -7.08250770956701E-01, -4.89972206941335E-01, -3.75331360451129E-01, -2.87710895388598E-01, -2.10445253943126E-01,
                                               -1.38144829104120E-01, -9.26161734608018E-02, -5.31996758756627E-02, -3.72429687588539E-02
                                               };
        /// <summary>
        /// Twenty-six coefficients for the D boundary pressure, read only by bnd_p_T_D.
        /// </summary>
        List<double> bnd_p_T_D_coeffs = new List<double>{
                                            +1.33403380737674E+06, +1.84972411424917E+06, +6.48731175557014E+05, +1.10948734360959E+05, +9.33040464013820E+03, +2.37798780720874E+03, +1.17970609844859E+03, +4.70468435811615E+02, +2.25291362732917E+02, +1.19704520067359E+02, +6.74966816347739E+01,
                                            +3.97440416980702E+01, +2.35916387312966E+01, +1.39231030627905E+01, +8.27325736950349E+00, +5.11289500521921E+00, +3.34945894117357E+00, +2.27274273299266E+00, +1.52491694603601E+00, +9.95930774732250E-01, +6.32854695907651E-01, +4.07722416975043E-01,
                                            +2.59659838646851E-01, +1.75233363978903E-01, +9.85634282651478E-02, +6.26354990744487E-02
                                           };
    }
}

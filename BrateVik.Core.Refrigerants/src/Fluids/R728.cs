/*
 * Models R728 as a set of constants and a pressure-explicit equation of state. p_Tv gives pressure
 * from temperature and specific volume. h_Tv and s_Tv call p_Tv first, then add volume integrals
 * of its terms to temperature integrals of the mh_cp function. Two boundary curves give pressure
 * from temperature through coefficient lists passed to Refrigerant.evaluate_cheb_1d. T_B_p and
 * T_D_p invert those curves with a damped Newton iteration. Each computing method returns a
 * success flag and writes its value to an out parameter, using NaN where it reports failure.
 */
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The fluid string in the attribute is the same one the Fluid property returns.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R728")]
    public class R728 : Refrigerant
    {
        // Assigning the value of the critical constants here to the public constants defined
        public const double pcr = 3.3958E+06;
        /// <summary>
        /// Tcr also serves as the reducing temperature in exp(−mh_K·T/Tcr) inside p_Tv, h_Tv and
        /// s_Tv.
        /// </summary>
        public const double Tcr = 126.192;
        public const double vcr = 0.0031918293359539545;
        /// <summary>
        /// R is the coefficient of the leading RT/(v−b) term of p_Tv and of the −RT and R·ln terms
        /// in h_Tv and s_Tv.
        /// </summary>
        public const double R = 296.8021055577529;
        // Define minimum and maximum pressures here
        public const double pmin = 5.9841796561483681E+04;
        public const double pmax = 2.9329276440075864E+06;
        // Define minimum and maximum temperature values here?
        public const double Tmin = 73.149999999999977;
        public const double Tmax = 523.14999999999998;
        // Define minimum and maximum specific volume here
        public const double vmin = 1.2030882270596934E-03;
        public const double vmax = 2.5953593529738113;
        // The relative differece limit, used for a tolerance
        private const double rel_diff_limit = 1E-9;
        private const double eps_limit = 5E-324;
        /// <summary>
        /// Caps the Newton passes in T_B_p and T_D_p; once reached, they return false with T set to
        /// NaN.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22E-5;
        /// <summary>
        /// Temperature increment for the forward-difference slope in T_B_p and T_D_p: slope = (p(T0
        /// + dT_step) − p(T0)) / dT_step.
        /// </summary>
        private const double dT_step = 0.0015395424000;
        private const double dv_step = 3.8940317898638246E-8;
        public override string Fluid
        {
            get { return "R728"; }
        }
        public override double get_const_pcr
        {
            get { return R728.pcr; }
        }
        public override double get_const_Tcr
        {
            get { return R728.Tcr; }
        }
        public override double get_const_vcr
        {
            get { return R728.vcr; }
        }
        public override double get_const_R
        {
            get { return R728.R; }
        }
        // Get minimum and maximum pressures?
        public override double get_const_pmin
        {
            get { return R728.pmin; }
        }
        public override double get_const_pmax
        {
            get { return R728.pmax; }
        }
        public override double get_const_Tmin
        {
            get { return R728.Tmin; }
        }
        public override double get_const_Tmax
        {
            get { return R728.Tmax; }
        }
        public override double get_const_vmax
        {
            get { return R728.vmax; }
        }
        // Void state as a function of temperature and specific volume
        private List<double> mh_A = new List<double>() { -1.3352064026730899E+02, 3.8305524230687299E-01, -1.5624999467979400E-03, 5.5041176600361204E-06, 0.0000000000000000E+00 };
        /// <summary>
        /// Together with mh_A above and mh_C below, holds one coefficient per power of 1/(v−mh_b).
        /// Entry n enters p_Tv as (A[n] + B[n]·T + C[n]·exp(−K·T/Tcr)) / (v−b)^(n+2). Entry 4 is
        /// read only on the mh_extended path.
        /// </summary>
        private List<double> mh_B = new List<double>() { 1.1160605722349800E-01, -4.8829126887277083E-04, 2.9624353806501899E-06, -1.1885169936235600E-08, 0.0000000000000000E+00 };
        private List<double> mh_C = new List<double>() { -2.1446374772336999E+03, 2.5251590903185199E+00, 3.0215222060303698E-02, -1.4775915048811600E-04, 0.0000000000000000E+00 };
        /// <summary>
        /// While this is false, the fifth-term branches in p_Tv, h_Tv and s_Tv are skipped, so only
        /// the four leading volume terms contribute.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Coefficients of a function of T: entries 0–4 multiply T^0..T^4 and entries 5–8 multiply
        /// T^−1..T^−4. h_Tv adds its T integral, and s_Tv adds the T integral of it divided by T.
        /// </summary>
        private List<double> mh_cp = new List<double>() { 6.1471874070185703E+02, 1.0237124677814601E+00, -1.4881075679491900E-03, 6.3471467140968495E-06, -5.9657502901750503E-09, 2.5142818063097098E+04, -2.0299285774061600E+07, 1.8335835572990299E+09, 0.0000000000000000E+00 };
        /// <summary>
        /// Subtracted from v in every term, so v must exceed mh_b. At v = mh_b every volume term
        /// divides by zero, and below it the signs flip.
        /// </summary>
        private const double mh_b = 7.8361501745618253E-04;
        /// <summary>
        /// Scales the reduced temperature in the exponential. At T = 100 the exponent is
        /// −5.1086·100/126.192 ≈ −4.048, giving a factor of about 0.0175.
        /// </summary>
        private const double mh_K = 5.1086101284935093E+00;
        /// <summary>
        /// In h_Tv and s_Tv the divisor for entry n is (n − 1 + mh_offset)·(v−b)^(n+1). With 2 this
        /// becomes (n+1)·(v−b)^(n+1), the factor that integrating 1/(v−b)^(n+2) over volume
        /// produces.
        /// </summary>
        private const int mh_offset = 2;
        private const double mh_alpha = 0.0000000000000000E+00;
        private const double mh_cdot = 0.0000000000000000E+00;
        private const double mh_href = 0.0000000000000000E+00;
        /// <summary>
        /// Constant added at the end of s_Tv, setting where entropy is zero.
        /// </summary>
        private const double mh_sref = -1.3067449553442102E+03;

        /// <summary>
        /// T and v are taken by ref but only read. The method returns true for every input, so
        /// values at or below mh_b produce infinite or sign-flipped pressure rather than a false
        /// result.
        /// </summary>
        public override bool p_Tv(
            ref double T,
            ref double v,
            out double p
            )
        {
            double reduce = 1.0;
            // Falls back to the unreduced T only if Tcr were zero, which keeps the division
            // defined.
            if (R728.Tcr != 0) reduce = R728.Tcr;
            double exp_T = Refrigerant.exp(-R728.mh_K * T / reduce);
            double vmb = v - R728.mh_b;
            p = R728.R * T / vmb;
            double vmbn = vmb;
            // vmbn is multiplied before its first use, so pass n divides by (v−b)^(n+2): n = 0
            // uses (v−b)² and n = 3 uses (v−b)⁵.
            for (int n = 0; n < 4; n++)
            {
                vmbn *= vmb;
                p = p + (this.mh_A[n] + this.mh_B[n] * T + this.mh_C[n] * exp_T) / vmbn;
            }
            double a1v = 0.0000000000000000E+00 * v, a1v_k;
            if (this.mh_extended && a1v < 50.0)
            {
                a1v_k = Refrigerant.exp(a1v);
                p = p + (this.mh_A[4] + this.mh_B[4] * T +
                    this.mh_C[4] * exp_T) / (a1v_k * (1.0 + 0.0000000000000000E+00 * a1v_k));
            }
            return true;
        } // void p_Tv
        /// <summary>
        /// Pressure is computed first because the closing pv − RT term needs it. If p_Tv fails, h
        /// is NaN and the result is false.
        /// </summary>
        public override bool h_Tv(
            ref double T,
            ref double v,
            out double h
            )
        {
            double p = -1.0;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }
            double vmb = v - R728.mh_b;
            double sumab = 0.0, sumcd = 0.0;
            double vmbn = vmb, Bn = 0.0;
            for (int n = 0; n < 4; n++)
            {
                // With mh_offset 2, Bn = (n+1)·(v−b)^(n+1): n = 0 gives 1·(v−b) and n = 2 gives
                // 3·(v−b)³. A[n]/Bn is the integral of A[n]/(v−b)^(n+2) from v to infinity. mh_B
                // is absent here because the B·T term loses its B·T when T·∂p/∂T is subtracted.
                Bn = (n - 1 + R728.mh_offset) * vmbn;
                vmbn = vmb * vmbn;
                sumab += this.mh_A[n] / Bn;
                sumcd += this.mh_C[n] / Bn;
            }
            double a1v = 0.0000000000000000E+00 * v, b1v;
            if (this.mh_extended && a1v < 40.0)
            {
                b1v = Refrigerant.exp(-a1v);
                double Cs = double.PositiveInfinity * (b1v - 0.0000000000000000E+00 *
                    (1.0 + double.PositiveInfinity * b1v));
                sumab += this.mh_A[4] * Cs;
                sumcd += this.mh_C[4] * Cs;
            }
            double reduce = 1.0;
            if (R728.Tcr != 0) reduce = R728.Tcr;
            // Multiplies the C sum by exp(−KT/Tcr)·(1 + KT/Tcr). That is f − T·f′ for f =
            // exp(−KT/Tcr), the temperature part left in the energy integral.
            sumcd = Refrigerant.exp(-R728.mh_K * T / reduce) * (1.0 + R728.mh_K * T / reduce) * sumcd;
            double sumef = 0.0, Tn = T;
            // Integrates the first five mh_cp entries as cp[n]·T^(n+1)/(n+1); for example, n = 1
            // gives cp[1]·T²/2.
            for (int n = 0; n < 5; n++)
            {
                sumef += this.mh_cp[n] * Tn / (1 + n);
                Tn *= T;
            }
            // The cp[5]/T term integrates to cp[5]·ln T.
            sumef += this.mh_cp[5] * Refrigerant.log(T);
            Tn = T;
            // For n = 6..8, cp[n]/T^(n−4) integrates to cp[n]/((5−n)·T^(n−5)). Tn starts at T, so
            // n = 6 gives −cp[6]/T and n = 7 gives −cp[7]/(2T²).
            for (int n = 6; n < 9; n++)
            {
                sumef += this.mh_cp[n] / ((5 - n) * Tn);
                Tn *= T;
            }
            // Turns the energy sums into enthalpy by adding pv. RT is subtracted because the
            // temperature integral already counts it.
            double sumgh = p * v - R728.R * T;
            h = sumab + sumcd + sumef + sumgh + 0.0000000000000000E+00;
            return true;
        } // bool h_Tv
        /// <summary>
        /// Returns NaN and false when p_Tv reports failure.
        /// </summary>
        public override bool s_Tv(
            ref double T,
            ref double v,
            out double s
            )
        {
            double p = -1.0;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }
            double vmb = v - R728.mh_b;
            double sumab = 0.0, sumcd = 0.0;
            double vmbn = vmb, Bn = 0.0;
            for (int n = 0; n < 4; n++)
            {
                Bn = (n - 1 + R728.mh_offset) * vmbn;
                vmbn = vmb * vmbn;
                // Only the B·T and C·exp terms depend on T, so entropy, which integrates ∂p/∂T at
                // constant v, draws on mh_B and mh_C and not mh_A.
                sumab += this.mh_B[n] / Bn;
                sumcd += this.mh_C[n] / Bn;
            }
            double a1v = 0.0000000000000000E+00 * v, b1v;
            if (this.mh_extended && a1v < 40.0)
            {
                b1v = Refrigerant.exp(-a1v);
                double Cs = double.PositiveInfinity * (b1v - 0.0000000000000000E+00 *
                    (1.0 + double.PositiveInfinity * b1v));
                sumab += this.mh_A[4] * Cs;
                sumcd += this.mh_C[4] * Cs;
            }
            // Negated because the integral of B/(v−b)^(n+2) from infinity to v is
            // −B/((n+1)·(v−b)^(n+1)).
            sumab = -sumab;
            double reduce = 1.0;
            if (R728.Tcr != 0) reduce = R728.Tcr;
            // The T-derivative of exp(−KT/Tcr) is −(K/Tcr)·exp(−KT/Tcr). That minus sign cancels
            // the one from the volume integral, so the C sum stays positive.
            sumcd = R728.mh_K * Refrigerant.exp(-R728.mh_K * T / reduce) / reduce * sumcd;
            double sumef = 0.0, Tn = T;
            // Integrates cp/T: cp[0] gives cp[0]·ln T, and cp[n]·T^(n−1) gives cp[n]·T^n/n for n =
            // 1..4.
            sumef += this.mh_cp[0] * Refrigerant.log(T);
            for (int n = 1; n < 5; n++)
            {
                sumef += this.mh_cp[n] * Tn / n;
                Tn *= T;
            }
            Tn = T;
            // For n = 5..8, cp[n]·T^−(n−3) integrates to cp[n]/((4−n)·T^(n−4)); for example, n = 5
            // gives −cp[5]/T.
            for (int n = 5; n < 9; n++)
            {
                sumef += this.mh_cp[n] / ((4 - n) * Tn);
                Tn *= T;
            }
            // Comes from the leading RT/(v−b) term. v must exceed mh_b for the logarithm's
            // argument to be positive.
            double sumgh = R728.R * Refrigerant.log(vmb / T);
            s = sumab + sumcd + sumef + sumgh + R728.mh_sref;

            return true;
        } // bool s_Tv
        // Pressure fits
        private List<double> bnd_p_T_B_coeffs = new List<double>() { 1.0869567228763201E+06, 1.38298905358882E+06, 406409.42658442198, 52750.4051699480, 2692.3393321734599, 698.29390934720495, 283.96544530118801, 87.643276656735599, 34.917440705505700, 14.396217519293300, 5.9625090034691897, 2.46477950461243, 1.04854492231891, 0.50375569368537001, 0.265795075641278, 0.13065880675968201, 0.0536199389292359, 0.020794019998587502, 0.011546360880898399, 0.00842450854686918, 0.0051887766142204202, 0.0023911042871126002, 0.00089674183332067604, 0.00045237199838285498, 0.00029311662662712902, 0.00022271006272492701 };
        /// <summary>
        /// The D curve's list is evaluated with the same bound arguments as the B list.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double>() { 1.0869567228763401E+06, 1.38298905358876E+06, 406409.42658447497, 52750.405169905101, 2692.3393322067801, 698.29390932416098, 283.96544532153002, 87.643276644279702, 34.917440719255502, 14.396217530502101, 5.9625089908766601, 2.4647795167017902, 1.04854492462735, 0.50375570584702699, 0.265795052775703, 0.13065883543388101, 0.0536199034599363, 0.020794043082827699, 0.0115463477347302, 0.00842451782448934, 0.0051887799706606, 0.0023910967524070602, 0.00089674492496486301, 0.00045238216979217701, 0.00029310654084830599, 0.00022271580730863399 };
        /// <summary>
        /// Delegates to Refrigerant.evaluate_cheb_1d with Tmin and 25.0 as bound arguments, and
        /// returns its flag and value unchanged. T is a by-value parameter, so passing it by ref
        /// never changes the caller's variable.
        /// </summary>
        public override bool bnd_p_T_B(
            double T,
            out double _out
            )
        {
            bool _ret = Refrigerant.evaluate_cheb_1d(
                R728.Tmin, // Minimum boundary temperature
                25.0,
                ref this.bnd_p_T_B_coeffs, // pass by reference for kernals
                ref T, // pass temperature by reference for kernal
                out _out
                );
            return _ret;
        } // bool bnd_p_T_B
        /// <summary>
        /// Same evaluation as bnd_p_T_B, applied to the D coefficient list.
        /// </summary>
        public override bool bnd_p_T_D(
            double T,
            out double _out
            )
        {
            bool _ret = Refrigerant.evaluate_cheb_1d(
                R728.Tmin, // Minimum boundary temperature
                25.0,
                ref this.bnd_p_T_D_coeffs, // pass by reference for kernals
                ref T, // pass temperature by reference for kernal
                out _out
                );
            return _ret;
        } // bool bnd_p_T_D
        /// <summary>
        /// Finds the T at which bnd_p_T_B equals p_sat, using Newton steps from a fixed starting
        /// temperature and a forward-difference slope.
        /// </summary>
        public override bool T_B_p(
            ref double p_sat,
            out double T
            )
        {
            double T0 = 99.670999999999992, Tk, pk, pd, pdk;
            int _iter_no = 0;
            while (_iter_no < R728.iter_max_default)
            {
                this.bnd_p_T_B(T0, out pk);
                Tk = T0 + R728.dT_step;
                this.bnd_p_T_B(Tk, out pd);
                pdk = (pd - pk) / R728.dT_step;
                double stab = R728.stab_default;
                // The first six passes (_iter_no 0–5) take a quarter step, and later ones take the
                // full step. With pk − p_sat = 1000 and a slope of 10000 per kelvin, the step is
                // 0.025 K early and 0.1 K afterwards.
                if (_iter_no > 5)
                { 
                    stab = 1.0;
                }
                else
                { 
                    stab = 0.25;
                }
                Tk = T0 - stab * (pk - p_sat) / pdk;
                // Both the relative step and the relative pressure mismatch must fall below 1e-9.
                // pk belongs to T0, so success returns the following iterate Tk.
                if (Refrigerant.rel_diff(ref T0, ref Tk) < R728.rel_diff_limit &&
                    Refrigerant.rel_diff(ref pk, ref p_sat) < R728.rel_diff_limit)
                {
                    T = Tk;
                    return true;
                }
                T0 = Tk;
                _iter_no++;
            }
            // Reached only after iter_max_default passes without meeting both tests.
            T = double.NaN;
            return false;
        } // bool T_B_p
        /// <summary>
        /// The same damped Newton search as T_B_p, applied to the D curve from the same starting
        /// temperature.
        /// </summary>
        public override bool T_D_p(
            ref double p_sat,
            out double T
            )
        {
            double T0 = 99.670999999999992, Tk, pk, pd, pdk;
            int _iter_no = 0;
            while (_iter_no < R728.iter_max_default)
            {
                this.bnd_p_T_D(T0, out pk);
                Tk = T0 + R728.dT_step;
                this.bnd_p_T_D(Tk, out pd);
                pdk = (pd - pk) / R728.dT_step;
                double stab = R728.stab_default;
                if (_iter_no > 5)
                {
                    stab = 1.0;
                }
                else
                {
                    stab = 0.25;
                }
                Tk = T0 - stab * (pk - p_sat) / pdk;
                if (Refrigerant.rel_diff(ref T0, ref Tk) < R728.rel_diff_limit
                    && Refrigerant.rel_diff(ref pk, ref p_sat) < R728.rel_diff_limit)
                {
                    T = Tk;
                    return true;
                }
                T0 = Tk;
                _iter_no++;
            }
            T = double.NaN;
            return false;
        } // bool T_D_p
    }
}

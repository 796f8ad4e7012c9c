/*
 * Represents R732 as fixed critical, range and tuning constants plus an equation of state where
 * pressure is explicit in temperature and specific volume. p_Tv builds pressure from RT/(v−b) and
 * four inverse powers of (v−b). h_Tv and s_Tv call it, then add volume integrals of those terms
 * and temperature integrals of mh_cp. Two boundary pressure fits are evaluated by
 * Refrigerant.evaluate_cheb_1d over their own temperature bounds. T_B_p and T_D_p recover
 * temperature from a pressure on those fits by damped Newton iteration.
 */
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute's fluid string matches the Fluid property.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R732")]
    public class R732 : Refrigerant
    {
        // Assigning the value of the critical constants here to the public constants defined
        public const double pcr = 5.0429999999999999E+06;
        /// <summary>
        /// Divides T in the exponential factor exp(−mh_K·T/Tcr) of every state method.
        /// </summary>
        public const double Tcr = 154.58099999999999;
        public const double vcr = 0.0022928225912653673;
        /// <summary>
        /// Appears in RT/(v−b) in p_Tv, in −RT in h_Tv and in R·ln((v−b)/T) in s_Tv.
        /// </summary>
        public const double R = 259.8366141230296;
        // Define minimum and maximum pressures here
        public const double pmin = 44977.717998728374;
        public const double pmax = 4.7581102742811917E+06;
        // Define minimum and maximum temperature values here?
        public const double Tmin = 73.149999999999977;
        public const double Tmax = 573.14999999999998;
        // Define minimum and maximum specific volume here
        public const double vmin = 8.1324897786986280E-04;
        public const double vmax = 1.6972320350715773;
        // The relative differece limit, used for a tolerance
        private const double rel_diff_limit = 1E-9;
        private const double eps_limit = 5E-324;
        /// <summary>
        /// Newton pass limit in T_B_p and T_D_p; exceeding it yields NaN and false.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22E-5;
        /// <summary>
        /// Forward-difference offset used to estimate the boundary slope, (p(T0 + dT_step) − p(T0))
        /// / dT_step.
        /// </summary>
        private const double dT_step = 0.0018858882;
        private const double dv_step = 2.7972435613437481E-8;
        public override string Fluid
        {
            get { return "R732"; }
        }
        public override double get_const_pcr
        {
            get { return R732.pcr; }
        }
        public override double get_const_Tcr
        {
            get { return R732.Tcr; }
        }
        public override double get_const_vcr
        {
            get { return R732.vcr; }
        }
        public override double get_const_R
        {
            get { return R732.R; }
        }
        // Get minimum and maximum pressures?
        public override double get_const_pmin
        {
            get { return R732.pmin; }
        }
        public override double get_const_pmax
        {
            get { return R732.pmax; }
        }
        public override double get_const_Tmin
        {
            get { return R732.Tmin; }
        }
        public override double get_const_Tmax
        {
            get { return R732.Tmax; }
        }
        public override double get_const_vmax
        {
            get { return R732.vmax; }
        }
        // Void state as a function of temperature and specific volume
        private List<double> mh_A = new List<double>() { -1.3352064026730899E+02, 3.8305524230687299E-01, -1.5624999467979400E-03, 5.5041176600361204E-06, 0.0000000000000000E+00 };
        /// <summary>
        /// Alongside mh_A and mh_C, index n forms the numerator A[n] + B[n]·T + C[n]·exp(−K·T/Tcr)
        /// over (v−b)^(n+2). Only indices 0–3 take part while mh_extended is false.
        /// </summary>
        private List<double> mh_B = new List<double>() { 1.1160605722349800E-01, -4.8829126887277083E-04, 2.9624353806501899E-06, -1.1885169936235600E-08, 0.0000000000000000E+00 };
        private List<double> mh_C = new List<double>() { -2.1446374772336999E+03, 2.5251590903185199E+00, 3.0215222060303698E-02, -1.4775915048811600E-04, 0.0000000000000000E+00 };
        /// <summary>
        /// Gates the fifth-term blocks in the state methods. At false they are skipped.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Holds a function of T: entries 0–4 for T^0..T^4 and entries 5–8 for T^−1..T^−4. Its
        /// integral feeds h_Tv, and its integral over T divided by T feeds s_Tv.
        /// </summary>
        private List<double> mh_cp = new List<double>() { 6.1471874070185703E+02, 1.0237124677814601E+00, -1.4881075679491900E-03, 6.3471467140968495E-06, -5.9657502901750503E-09, 2.5142818063097098E+04, -2.0299285774061600E+07, 1.8335835572990299E+09, 0.0000000000000000E+00 };
        /// <summary>
        /// All volume terms divide by powers of v − mh_b, so v has to stay above it.
        /// </summary>
        private const double mh_b = 7.8361501745618253E-04;
        /// <summary>
        /// With this Tcr and T = 100 the exponent is −5.1086·100/154.581 ≈ −3.305, so the
        /// exponential factor is about 0.0367.
        /// </summary>
        private const double mh_K = 5.1086101284935093E+00;
        /// <summary>
        /// Makes the h_Tv and s_Tv divisor (n+1)·(v−b)^(n+1) for entry n.
        /// </summary>
        private const int mh_offset = 2;
        private const double mh_alpha = 0.0000000000000000E+00;
        private const double mh_cdot = 0.0000000000000000E+00;
        private const double mh_href = 0.0000000000000000E+00;
        /// <summary>
        /// Final additive term of s_Tv that fixes the entropy zero.
        /// </summary>
        private const double mh_sref = -1.3067449553442102E+03;

        /// <summary>
        /// T and v are passed by ref but not written. The result is true for every input, so v at
        /// or below mh_b shows up only in the pressure value.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double reduce = 1.0;
            // The unreduced T would be used only if Tcr were zero.
            if (R732.Tcr != 0) reduce = R732.Tcr;
            double exp_T = Refrigerant.exp(-R732.mh_K * T / reduce);
            double vmb = v - R732.mh_b;
            p = R732.R * T / vmb;
            double vmbn = vmb;
            // vmbn is raised before each add, giving divisors (v−b)² through (v−b)⁵ for n = 0..3.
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
        }
        /// <summary>
        /// Requires the pressure from p_Tv for the final pv term. A failed call yields NaN and
        /// false.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p = -1.0;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }
            double vmb = v - R732.mh_b;
            double sumab = 0.0, sumcd = 0.0;
            double vmbn = vmb, Bn = 0.0;
            for (int n = 0; n < 4; n++)
            {
                // For n = 3 this is 4·(v−b)⁴. A[n]/Bn equals the integral of A[n]/(v−b)^(n+2) from
                // v to infinity.
                Bn = (n - 1 + R732.mh_offset) * vmbn;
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
            if (R732.Tcr != 0) reduce = R732.Tcr;
            // exp(−KT/Tcr)·(1 + KT/Tcr) is f − T·f′ for the exponential. The B terms cancel in the
            // same combination, which is why mh_B is absent from h_Tv.
            sumcd = Refrigerant.exp(-R732.mh_K * T / reduce) * (1.0 + R732.mh_K * T / reduce) * sumcd;
            double sumef = 0.0, Tn = T;
            // Each pass adds cp[n]·T^(n+1)/(n+1); for example, cp[4] adds cp[4]·T⁵/5.
            for (int n = 0; n < 5; n++)
            {
                sumef += this.mh_cp[n] * Tn / (1 + n);
                Tn *= T;
            }
            // Integral of the cp[5]·T^−1 term.
            sumef += this.mh_cp[5] * Refrigerant.log(T);
            Tn = T;
            // For n = 6..8 the integral of cp[n]·T^−(n−4) is cp[n]/((5−n)·T^(n−5)); for example, n
            // = 7 gives −cp[7]/(2T²).
            for (int n = 6; n < 9; n++)
            {
                sumef += this.mh_cp[n] / ((5 - n) * Tn);
                Tn *= T;
            }
            // pv − RT turns the energy sums into enthalpy, since the temperature integral already
            // carries RT.
            double sumgh = p * v - R732.R * T;
            h = sumab + sumcd + sumef + sumgh + 0.0000000000000000E+00;
            return true;
        }
        /// <summary>
        /// If p_Tv fails, s is NaN and the result false.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p = -1.0;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }
            double vmb = v - R732.mh_b;
            double sumab = 0.0, sumcd = 0.0;
            double vmbn = vmb, Bn = 0.0;
            for (int n = 0; n < 4; n++)
            {
                Bn = (n - 1 + R732.mh_offset) * vmbn;
                vmbn = vmb * vmbn;
                // ∂p/∂T at constant v involves only B[n] and the C exponential, so those are the
                // sums integrated here.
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
            // The integral of B/(v−b)^(n+2) from infinity to v is negative, hence the sign change.
            sumab = -sumab;
            double reduce = 1.0;
            if (R732.Tcr != 0) reduce = R732.Tcr;
            // Uses (K/Tcr)·exp(−KT/Tcr). The derivative's minus sign cancels the integral's, so
            // this sum is added as is.
            sumcd = R732.mh_K * Refrigerant.exp(-R732.mh_K * T / reduce) / reduce * sumcd;
            double sumef = 0.0, Tn = T;
            // ln T term from cp[0]/T. The next loop adds cp[n]·T^n/n for n = 1..4.
            sumef += this.mh_cp[0] * Refrigerant.log(T);
            for (int n = 1; n < 5; n++)
            {
                sumef += this.mh_cp[n] * Tn / n;
                Tn *= T;
            }
            Tn = T;
            // cp[n]·T^−(n−3) integrates to cp[n]/((4−n)·T^(n−4)); for example, n = 8 gives
            // −cp[8]/(4T⁴).
            for (int n = 5; n < 9; n++)
            {
                sumef += this.mh_cp[n] / ((4 - n) * Tn);
                Tn *= T;
            }
            // From the leading RT/(v−b) term. v − mh_b must be positive for the logarithm.
            double sumgh = R732.R * Refrigerant.log(vmb / T);
            s = sumab + sumcd + sumef + sumgh + R732.mh_sref;

            return true;
        }
        // Pressure fits
        private List<double> bnd_p_T_B_coeffs = new List<double>() { 1.6503593336945300E+06, 2.2418508312446199E+06, 743343.90003069805, 112416.032318427, 6729.8639679917397, 1875.3473122885701, 907.38302200501201, 320.475141656452, 149.66217834850101, 74.972303886233503, 38.491630288274298, 20.259167290801899, 10.7239874785425, 5.7261528694697302, 3.1072192564061500, 1.7265451134223500, 0.98602054926793497, 0.57792750178484199, 0.345133004200313, 0.209040018298653, 0.126710989027101, 0.077456513620709497, 0.046067396748605797, 0.028105242208683099, 0.0149063274555125, 0.0090461955624613397 };
        /// <summary>
        /// Evaluated with the same bounds as the B list.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double>() { 1.65035933369453E+06, 2.24185083124462E+06, 743343.900030706, 112416.032318423, 6729.8639679973799, 1875.34731229828, 907.38302199484396, 320.47514166365298, 149.66217835057101, 74.972303880914107, 38.491630297854203, 20.259167281590399, 10.7239874863302, 5.7261528648562202, 3.1072192530554202, 1.7265451162566401, 0.986020554440553, 0.57792748591249197, 0.345133018767102, 0.209040008891099, 0.12671099395931199, 0.077456517699706299, 0.0460673911505003, 0.0281052482745456, 0.014906322996199, 0.00904620225620495 };
        /// <summary>
        /// Unlike Tmin, the bound arguments here are 83.08 and 35.0. The flag and value from
        /// Refrigerant.evaluate_cheb_1d pass straight through, and the caller's T is never changed.
        /// </summary>
        public override bool bnd_p_T_B(
            double T,
            out double _out
            )
        {
            bool _ret = Refrigerant.evaluate_cheb_1d(
                83.079999999999984, // Minimum boundary temperature
                35.0,
                ref this.bnd_p_T_B_coeffs, // pass by reference for kernals
                ref T, // pass temperature by reference for kernal
                out _out
                );
            return _ret;
        }
        /// <summary>
        /// Same call as bnd_p_T_B, using the D list.
        /// </summary>
        public override bool bnd_p_T_D(
            double T,
            out double _out
            )
        {
            bool _ret = Refrigerant.evaluate_cheb_1d(
                83.079999999999984, // Minimum boundary temperature
                35.0,
                ref this.bnd_p_T_D_coeffs, // pass by reference for kernals
                ref T, // pass temperature by reference for kernal
                out _out
                );
            return _ret;
        }
        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat for T by Newton steps from a fixed start, with a
        /// forward-difference slope over dT_step.
        /// </summary>
        public override bool T_B_p(
            ref double p_sat,
            out double T
            )
        {
            double T0 = 113.86549999999998, Tk, pk, pd, pdk;
            int _iter_no = 0;
            while (_iter_no < R732.iter_max_default)
            {
                this.bnd_p_T_B(T0, out pk);
                Tk = T0 + R732.dT_step;
                this.bnd_p_T_B(Tk, out pd);
                pdk = (pd - pk) / R732.dT_step;
                double stab = R732.stab_default;
                // Passes 0–5 move a quarter of the Newton step, then full steps. With pk − p_sat =
                // 500 and a slope of 20000 per kelvin, T drops by 0.00625 K early and 0.025 K
                // later.
                if (_iter_no > 5)
                {
                    stab = 1.0;
                }
                else
                {
                    stab = 0.25;
                }
                Tk = T0 - stab * (pk - p_sat) / pdk;
                // Both relative tests must be below 1e-9. pk was evaluated at T0, and the newer Tk
                // is what is returned.
                if (Refrigerant.rel_diff(ref T0, ref Tk) < R732.rel_diff_limit &&
                    Refrigerant.rel_diff(ref pk, ref p_sat) < R732.rel_diff_limit)
                {
                    T = Tk;
                    return true;
                }
                T0 = Tk;
                _iter_no++;
            }
            // Reached after iter_max_default passes without meeting the tolerance.
            T = double.NaN;
            return false;
        }
        /// <summary>
        /// Runs the T_B_p iteration against the D curve from the same starting temperature.
        /// </summary>
        public override bool T_D_p(
            ref double p_sat,
            out double T
            )
        {
            double T0 = 113.86549999999998, Tk, pk, pd, pdk;
            int _iter_no = 0;
            while (_iter_no < R732.iter_max_default)
            {
                this.bnd_p_T_D(T0, out pk);
                Tk = T0 + R732.dT_step;
                this.bnd_p_T_D(Tk, out pd);
                pdk = (pd - pk) / R732.dT_step;
                double stab = R732.stab_default;
                if (_iter_no > 5)
                {
                    stab = 1.0;
                }
                else
                {
                    stab = 0.25;
                }
                Tk = T0 - stab * (pk - p_sat) / pdk;
                if (Refrigerant.rel_diff(ref T0, ref Tk) < R732.rel_diff_limit
                    && Refrigerant.rel_diff(ref pk, ref p_sat) < R732.rel_diff_limit)
                {
                    T = Tk;
                    return true;
                }
                T0 = Tk;
                _iter_no++;
            }
            T = double.NaN;
            return false;
        }
    }
}

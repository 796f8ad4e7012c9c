/*
 * Supplies R729 to the refrigerant framework as critical and range constants plus a
 * pressure-explicit equation of state in temperature and specific volume. p_Tv sums a leading
 * RT/(v−b) term and four inverse powers of (v−b). h_Tv and s_Tv reuse p_Tv, then add volume
 * integrals of those terms and temperature integrals of mh_cp. Two temperature-to-pressure
 * boundary fits go through Refrigerant.evaluate_cheb_1d. T_B_p and T_D_p solve them backwards for
 * temperature with a damped Newton loop, returning NaN and false if it does not settle.
 */
using BrateVik.Core.Refrigerants;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Carries the same fluid string that the Fluid property returns.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R729")]
    public class R729 : Refrigerant
    {
        // Assigning the value of the critical constants here to the public constants defined
        public const double pcr = 3.7850199999999999E+06;
        /// <summary>
        /// Used as the divisor that reduces T inside exp(−mh_K·T/Tcr) in the three state methods.
        /// </summary>
        public const double Tcr = 132.63119999999998;
        public const double vcr = 0.003304447653509187;
        /// <summary>
        /// Multiplies T in the leading RT/(v−b) pressure term, in h_Tv's −RT and in s_Tv's
        /// logarithm.
        /// </summary>
        public const double R = 287.0473953460432;
        // Define minimum and maximum pressures here
        public const double pmin = 3.2072774818197388E+04;
        public const double pmax = 2.3642123704318961E+06;
        // Define minimum and maximum temperature values here?
        public const double Tmin = 73.149999999999977;
        public const double Tmax = 573.14999999999998;
        // Define minimum and maximum specific volume here
        public const double vmin = 1.1041467225869258E-03;
        public const double vmax = 5.1302127433406944;
        // The relative differece limit, used for a tolerance
        private const double rel_diff_limit = 1E-9;
        private const double eps_limit = 5E-324;
        /// <summary>
        /// Maximum Newton passes in T_B_p and T_D_p before they give up with NaN.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22E-5;
        /// <summary>
        /// Offset for the forward difference in the Newton solvers; the boundary slope is (p(T0 +
        /// dT_step) − p(T0)) / dT_step.
        /// </summary>
        private const double dT_step = 0.0016181006400000002;
        private const double dv_step = 4.0314261372812077E-8;
        public override string Fluid
        {
            get { return "R729"; }
        }
        public override double get_const_pcr
        {
            get { return R729.pcr; }
        }
        public override double get_const_Tcr
        {
            get { return R729.Tcr; }
        }
        public override double get_const_vcr
        {
            get { return R729.vcr; }
        }
        public override double get_const_R
        {
            get { return R729.R; }
        }
        // Get minimum and maximum pressures?
        public override double get_const_pmin
        {
            get { return R729.pmin; }
        }
        public override double get_const_pmax
        {
            get { return R729.pmax; }
        }
        public override double get_const_Tmin
        {
            get { return R729.Tmin; }
        }
        public override double get_const_Tmax
        {
            get { return R729.Tmax; }
        }
        public override double get_const_vmax
        {
            get { return R729.vmax; }
        }
        // Void state as a function of temperature and specific volume
        // Added the defined const values from R728 for these
        private List<double> mh_A = new List<double>() { -1.3352064026730899E+02, 3.8305524230687299E-01, -1.5624999467979400E-03, 5.5041176600361204E-06, 0.0000000000000000E+00 };
        /// <summary>
        /// With mh_A and mh_C, entry n shapes the term (A[n] + B[n]·T + C[n]·exp(−K·T/Tcr)) /
        /// (v−b)^(n+2) of p_Tv. Index 4 is touched only when mh_extended is set.
        /// </summary>
        private List<double> mh_B = new List<double>() { 1.1160605722349800E-01, -4.8829126887277083E-04, 2.9624353806501899E-06, -1.1885169936235600E-08, 0.0000000000000000E+00 };
        private List<double> mh_C = new List<double>() { -2.1446374772336999E+03, 2.5251590903185199E+00, 3.0215222060303698E-02, -1.4775915048811600E-04, 0.0000000000000000E+00 };
        /// <summary>
        /// Left false, so the fifth-term blocks in all three state methods do not run.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Function of T with entries 0–4 on T^0..T^4 and entries 5–8 on T^−1..T^−4. h_Tv
        /// integrates it over T, and s_Tv integrates it divided by T.
        /// </summary>
        private List<double> mh_cp = new List<double>() { 6.1471874070185703E+02, 1.0237124677814601E+00, -1.4881075679491900E-03, 6.3471467140968495E-06, -5.9657502901750503E-09, 2.5142818063097098E+04, -2.0299285774061600E+07, 1.8335835572990299E+09, 0.0000000000000000E+00 };
        /// <summary>
        /// Every volume term uses v − mh_b, so inputs must keep v above this value to avoid a zero
        /// or negative divisor.
        /// </summary>
        private const double mh_b = 7.8361501745618253E-04;
        /// <summary>
        /// For T = 100 with this Tcr the exponent is −5.1086·100/132.6312 ≈ −3.852, making
        /// exp(−KT/Tcr) about 0.0212.
        /// </summary>
        private const double mh_K = 5.1086101284935093E+00;
        /// <summary>
        /// Offsets the counter in the h_Tv and s_Tv divisors so entry n is divided by
        /// (n+1)·(v−b)^(n+1).
        /// </summary>
        private const int mh_offset = 2;
        private const double mh_alpha = 0.0000000000000000E+00;
        private const double mh_cdot = 0.0000000000000000E+00;
        private const double mh_href = 0.0000000000000000E+00;
        /// <summary>
        /// Added last in s_Tv to place the entropy zero.
        /// </summary>
        private const double mh_sref = -1.3067449553442102E+03;

        /// <summary>
        /// Reads T and v through ref without changing them, and reports success for every input,
        /// including v at or below mh_b.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double reduce = 1.0;
            // A zero Tcr would leave T unreduced instead of dividing by zero.
            if (R729.Tcr != 0) reduce = R729.Tcr;
            double exp_T = Refrigerant.exp(-R729.mh_K * T / reduce);
            double vmb = v - R729.mh_b;
            p = R729.R * T / vmb;
            double vmbn = vmb;
            // Squaring vmbn before the first add makes pass n divide by (v−b)^(n+2), from (v−b)²
            // up to (v−b)⁵.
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
        /// Needs p from p_Tv for the pv term at the end, and returns NaN with false if that call
        /// fails.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p = -1.0;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }
            double vmb = v - R729.mh_b;
            double sumab = 0.0, sumcd = 0.0;
            double vmbn = vmb, Bn = 0.0;
            for (int n = 0; n < 4; n++)
            {
                // Bn = (n+1)·(v−b)^(n+1), since n − 1 + 2 = n + 1. For n = 1 that is 2·(v−b)².
                // Dividing by it integrates A[n]/(v−b)^(n+2) from v out to infinity.
                Bn = (n - 1 + R729.mh_offset) * vmbn;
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
            if (R729.Tcr != 0) reduce = R729.Tcr;
            // Scales the C sum by exp(−KT/Tcr)·(1 + KT/Tcr), which equals f − T·df/dT for that
            // exponential. B drops out of enthalpy for the same reason.
            sumcd = Refrigerant.exp(-R729.mh_K * T / reduce) * (1.0 + R729.mh_K * T / reduce) * sumcd;
            double sumef = 0.0, Tn = T;
            // Terms cp[n]·T^(n+1)/(n+1); for example, cp[3] contributes cp[3]·T⁴/4.
            for (int n = 0; n < 5; n++)
            {
                sumef += this.mh_cp[n] * Tn / (1 + n);
                Tn *= T;
            }
            // Integral of cp[5]/T.
            sumef += this.mh_cp[5] * Refrigerant.log(T);
            Tn = T;
            // Tn starts at T, so n = 6 adds cp[6]/(−T) and n = 8 adds cp[8]/(−3T³), the integrals
            // of cp[n]·T^−(n−4).
            for (int n = 6; n < 9; n++)
            {
                sumef += this.mh_cp[n] / ((5 - n) * Tn);
                Tn *= T;
            }
            // Adding pv and removing RT converts the internal-energy sums and the temperature
            // integral into enthalpy.
            double sumgh = p * v - R729.R * T;
            h = sumab + sumcd + sumef + sumgh + 0.0000000000000000E+00;
            return true;
        }
        /// <summary>
        /// Stops with NaN and false if p_Tv fails.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p = -1.0;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }
            double vmb = v - R729.mh_b;
            double sumab = 0.0, sumcd = 0.0;
            double vmbn = vmb, Bn = 0.0;
            for (int n = 0; n < 4; n++)
            {
                Bn = (n - 1 + R729.mh_offset) * vmbn;
                vmbn = vmb * vmbn;
                // Entropy integrates ∂p/∂T at fixed v, and only the B·T and C·exp parts carry T,
                // so mh_A is not summed here.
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
            // Flips the B sum: integrating B/(v−b)^(n+2) from infinity to v gives
            // −B/((n+1)·(v−b)^(n+1)).
            sumab = -sumab;
            double reduce = 1.0;
            if (R729.Tcr != 0) reduce = R729.Tcr;
            // Applies (K/Tcr)·exp(−KT/Tcr). The minus sign of the exponential's derivative cancels
            // the integral's, leaving this sum positive.
            sumcd = R729.mh_K * Refrigerant.exp(-R729.mh_K * T / reduce) / reduce * sumcd;
            double sumef = 0.0, Tn = T;
            // cp[0]/T integrates to cp[0]·ln T. The loop below adds cp[n]·T^n/n for n = 1..4.
            sumef += this.mh_cp[0] * Refrigerant.log(T);
            for (int n = 1; n < 5; n++)
            {
                sumef += this.mh_cp[n] * Tn / n;
                Tn *= T;
            }
            Tn = T;
            // Here cp[n]·T^−(n−3) integrates to cp[n]/((4−n)·T^(n−4)). For example, n = 6 gives
            // −cp[6]/(2T²).
            for (int n = 5; n < 9; n++)
            {
                sumef += this.mh_cp[n] / ((4 - n) * Tn);
                Tn *= T;
            }
            // Arises from the RT/(v−b) term, and requires v > mh_b for a positive logarithm
            // argument.
            double sumgh = R729.R * Refrigerant.log(vmb / T);
            s = sumab + sumcd + sumef + sumgh + R729.mh_sref;
            return true;
        }

        // Pressure fits
        private List<double> bnd_p_T_B_coeffs = new List<double>() { 930597.5812509622, 1188088.551598990, 350354.68456313246, 44145.54170517923, 916.16420558541386, -94.820628663559816, -13.802816093617200, -13.1385953835373, -2.3703518120512501, -0.88873488437244198, -0.47312869583478899, -0.20391347480820399, -0.088342241554120402, -0.037443222053730699, -0.015557524562800200, -0.0064223248089320304, -0.0026362321085419798, -0.0010787366971149899, -0.00044069337133175799, -0.00017990970547914201, -0.000073392796582628, -0.000029968933851739401, -0.0000121701414950193, -0.0000049665801985178697, -0.0000019107793144350101, -7.78611402623427E-7 };
        /// <summary>
        /// Evaluated with the same bound arguments as the B list above it.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double>() { 843291.58627677497, 1116377.408780170000, 353063.07684449103, 49487.45947618880, 1734.13286692314, 134.25292096955600, 92.637063219035604, 17.9236802489755, 8.6920307215055403, 3.39811149062857, 1.1281698536339, 0.42197791298182098, 0.157120313891473, 0.058721010263474697, 0.0223736861256197, 0.0085777801242155296, 0.0033150028795569501, 0.0012904722927507701, 0.00050524621456991603, 0.00019889360763708799, 0.0000786258197906637, 0.0000312310867701818, 0.0000123827005360013, 0.0000049544917625482402, 0.0000018668710310904901, 7.5126540975562998E-7 };
        /// <summary>
        /// Hands Tmin, 25.0, the B list and a by-ref copy of T to Refrigerant.evaluate_cheb_1d, and
        /// returns its flag and result untouched.
        /// </summary>
        public override bool bnd_p_T_B(
            double T,
            out double _out
            )
        {
            bool _ret = Refrigerant.evaluate_cheb_1d(
                R729.Tmin, // Minimum boundary temperature
                25.0,
                ref this.bnd_p_T_B_coeffs, // pass by reference for kernals
                ref T, // pass temperature by reference for kernal
                out _out
                );
            return _ret;
        }
        /// <summary>
        /// Mirror of bnd_p_T_B for the D list.
        /// </summary>
        public override bool bnd_p_T_D(
            double T,
            out double _out
            )
        {
            bool _ret = Refrigerant.evaluate_cheb_1d(
                R729.Tmin, // Minimum boundary temperature
                25.0,
                ref this.bnd_p_T_D_coeffs, // pass by reference for kernals
                ref T, // pass temperature by reference for kernal
                out _out
                );
            return _ret;
        }
        /// <summary>
        /// Searches for the T where bnd_p_T_B matches p_sat. It starts from a fixed temperature and
        /// estimates the slope from two fit evaluations dT_step apart.
        /// </summary>
        public override bool T_B_p(
            ref double p_sat,
            out double T
            )
        {
            double T0 = 102.89059999999999, Tk, pk, pd, pdk;
            int _iter_no = 0;
            while (_iter_no < R729.iter_max_default)
            {
                this.bnd_p_T_B(T0, out pk);
                Tk = T0 + R729.dT_step;
                this.bnd_p_T_B(Tk, out pd);
                pdk = (pd - pk) / R729.dT_step;
                double stab = R729.stab_default;
                // Quarter steps for passes 0 through 5, full Newton steps after. If pk − p_sat =
                // −2000 and the slope is 4000 per kelvin, T rises by 0.125 K early and 0.5 K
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
                // Requires both a relative change in T and a relative pressure gap under 1e-9. The
                // returned Tk is one step past the T0 whose pressure was tested.
                if (Refrigerant.rel_diff(ref T0, ref Tk) < R729.rel_diff_limit &&
                    Refrigerant.rel_diff(ref pk, ref p_sat) < R729.rel_diff_limit)
                {
                    T = Tk;
                    return true;
                }
                T0 = Tk;
                _iter_no++;
            }
            // After iter_max_default passes without convergence.
            T = double.NaN;
            return false;
        }
        /// <summary>
        /// Identical damped Newton loop to T_B_p, driven by the D curve instead.
        /// </summary>
        public override bool T_D_p(
            ref double p_sat,
            out double T
            )
        {
            double T0 = 102.89059999999999, Tk, pk, pd, pdk;
            int _iter_no = 0;
            while (_iter_no < R729.iter_max_default)
            {
                this.bnd_p_T_D(T0, out pk);
                Tk = T0 + R729.dT_step;
                this.bnd_p_T_D(Tk, out pd);
                pdk = (pd - pk) / R729.dT_step;
                double stab = R729.stab_default;
                if (_iter_no > 5)
                {
                    stab = 1.0;
                }
                else
                {
                    stab = 0.25;
                }
                Tk = T0 - stab * (pk - p_sat) / pdk;
                if (Refrigerant.rel_diff(ref T0, ref Tk) < R729.rel_diff_limit
                    && Refrigerant.rel_diff(ref pk, ref p_sat) < R729.rel_diff_limit)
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

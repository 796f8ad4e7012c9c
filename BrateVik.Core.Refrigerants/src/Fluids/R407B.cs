/*
 * Supplies the R407B fluid constants and property routines behind the Refrigerant base class
 * overrides. p_Tv turns temperature and specific volume into pressure, and h_Tv and s_Tv each call
 * it first and then add their own sums over the same mh_A, mh_B, mh_C and mh_cp lists. bnd_p_T_B
 * and bnd_p_T_D turn a temperature into bubble and dew pressures by handing a stored coefficient
 * list to evaluate_cheb_1d. T_B_p and T_D_p invert those two curves with a damped Newton search
 * that calls them repeatedly. The property methods need no call order beyond the p_Tv call that
 * h_Tv and s_Tv make themselves.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

using BrateVik.Core;

#pragma warning disable CS1591, IDE1006, CA1823

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Tagged with the same fluid string that the Fluid property returns.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R407B")]
    public class R407B : Refrigerant, IRefrigerant
    {
        
        public override string Fluid { get { return "R407B"; } }

        /// <summary>
        /// Each get_const_ accessor returns the matching public constant below, so callers holding
        /// a Refrigerant reference see this fluid's values through virtual dispatch.
        /// </summary>
        public override double get_const_pcr { get { return pcr; } }
        public override double get_const_Tcr { get { return Tcr; } }
        public override double get_const_vcr { get { return vcr; } }
        public override double get_const_R { get { return R; } }
        public override double get_const_pmin { get { return pmin; } }
        public override double get_const_pmax { get { return pmax; } }
        public override double get_const_Tmin { get { return Tmin; } }
        public override double get_const_Tmax { get { return Tmax; } }
        public override double get_const_vmax { get { return vmax; } }

        #region Constants
        /// <summary>
        /// R scales the R*T/(v - mh_b) term in p_Tv, the R*T term in h_Tv and the log term in s_Tv,
        /// while Tcr sets the ratio inside exp(-mh_K*T/Tcr), so changing either shifts every
        /// derived property.
        /// </summary>
        public const double pcr = 4111221.826478293;
        public const double Tcr = 347.9046893261441;
        public const double vcr = 0.001887682126231976;
        public const double R = 80.77208696990022;
        /// <summary>
        /// Range limits exposed through the get_const_ accessors; none of the property or boundary
        /// methods in this class clamps or checks its inputs against them.
        /// </summary>
        public const double pmin = 9728.587126744547;
        public const double pmax = 3272735.1480265423;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 463.15;
        public const double vmin = 0.0006234460420598002;
        public const double vmax = 3.844209734707995;
        #endregion Constants

        #region Limits
        /// <summary>
        /// Tolerance for both rel_diff tests in T_B_p and T_D_p: the step between temperature
        /// estimates and the pressure mismatch must each fall below it.
        /// </summary>
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit = double.Epsilon;
        /// <summary>
        /// Caps the Newton loop in T_B_p and T_D_p; after this many passes without meeting the
        /// tolerance they return NaN and false.
        /// </summary>
        private const int iter_max_default = 100;
        /// <summary>
        /// Damping schedule: while the loop index is at most nstab_default (passes 0 to 5) each
        /// Newton step is scaled by stab_default, and from pass 6 on the full step is taken.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        #endregion Limits

        #region Finite Differences

        private const double delta_default = 12.2e-6;

        /// <summary>
        /// Forward-difference increment for the slope in T_B_p and T_D_p: dpdT = (p(T + dT_step) -
        /// p(T)) / dT_step.
        /// </summary>
        private const double dT_step = 0.0042444372097789574;
        private const double dv_step = 2.3029721940030106e-08;
        #endregion Finite Differences

        #region Equation of State Parameters
        /// <summary>
        /// Sets the divisor in the h_Tv and s_Tv loops: porj = (i - 1 + mh_offset)*(v -
        /// mh_b)^(i+1), which with 2 becomes (i + 1)*(v - mh_b)^(i+1), giving factors 1, 2, 3, 4
        /// for i = 0 to 3.
        /// </summary>
        private const int mh_offset = 2;

        /// <summary>
        /// Subtracted from v in every formula, so v must stay above it: at v == mh_b p_Tv divides
        /// by zero, and below it s_Tv takes the log of a negative ratio.
        /// </summary>
        private const double mh_b = 7.836150174561825E-4;
        /// <summary>
        /// Factor in exp(-mh_K*T/Tcr), the temperature weight applied to every mh_C term.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        /// <summary>
        /// With mh_alpha at 0 the products compared against 50 and 40 are 0 for any finite v, so
        /// only mh_extended decides whether the fifth term is used.
        /// </summary>
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        /// <summary>
        /// Constant offsets added last to h and s; they move the reference point of the results
        /// without changing differences between two states.
        /// </summary>
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;

        /// <summary>
        /// Five entries: indices 0 to 3 feed the loops over powers of (v - mh_b), and index 4 is
        /// read only inside the mh_extended branches.
        /// </summary>
        private List<double> mh_A = new List<double>() {-133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0.0};

        /// <summary>
        /// Enter p_Tv as mh_B[i]*T; s_Tv sums these where h_Tv sums mh_A.
        /// </summary>
        private List<double> mh_B = new List<double>() {0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0.0
        };

        /// <summary>
        /// Weighted by exp(-mh_K*T/Tcr) in p_Tv; h_Tv and s_Tv each multiply their mh_C sum by a
        /// different factor built from that exponential.
        /// </summary>
        private List<double> mh_C = new List<double>() {-2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0};
        /// <summary>
        /// Gates the fifth term in p_Tv, h_Tv and s_Tv; it starts false and none of these methods
        /// sets it, so only indices 0 to 3 contribute.
        /// </summary>
        private bool mh_extended = false;

        /// <summary>
        /// Read by index: h_Tv integrates mh_cp[0..4] as mh_cp[i]*T^(i+1)/(i+1), mh_cp[5] as a
        /// log(T) term and mh_cp[6..8] as inverse powers of T, while s_Tv applies log(T) to
        /// mh_cp[0] and shifts every other index down one power.
        /// </summary>
        private List<double> mh_cp = new List<double>() {614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0
        };
        #endregion Equation of State Parameters

        #region Boundary Curve Parameters
        /// <summary>
        /// Series coefficients for the bubble curve, read only by bnd_p_T_B through
        /// evaluate_cheb_1d; the order of the entries matters, since each position is a separate
        /// term.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>() {
            1090426.57304167, 1570191.09108842, 600621.452198167, 114746.052697297, 8003.757325379950, 387.193840536683, 358.61526873235, 86.9418191472632, 18.3357421929839, 1.08653576257616, -5.29264492782106, -4.32775867437821, -2.18126707903671, -1.12345490058278, -0.725815275180998, -0.434633132413933, -0.213429119956131, -0.10122127581103, -0.0437948076756566, -0.00157364010768676, 0.012064421477596, 0.0157680819379147, 0.0210120504469526, 0.0208552807351531, 0.00789657120271602, 0.0117770150174383
        };

        /// <summary>
        /// Dew-curve counterpart of bnd_p_T_B_coeffs, read only by bnd_p_T_D.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double>() {
            1027164.08406878, 1503957.08134074, 600712.235476532, 125389.842389757, 12235.9514226776, 1716.64186128855, 930.987427021882, 350.899876961206, 148.589947438594, 70.2465999862046, 30.595522463487, 13.5395012140149, 6.79922821574943, 3.68206945864127, 1.93074317091245, 0.991284933242945, 0.514322774223836, 0.242108060368298, 0.0913027146907568, 0.0589463696957387, 0.0814080740122178, 0.0775337907814073, 0.00938222072675818, -0.0545475154348107, -0.0684865726171587, -0.01056319425959
        };
        #endregion Boundary Curve Parameters

        /// <summary>
        /// Calculates the pressure as a function of temperature and specific volume:
        ///   p(T,v)
        /// </summary>
        /// <param name="T">Temperature [K] (input)</param>
        /// <param name="v">Specific volume [m&#179;/kg] (input)</param>
        /// <param name="p">Returned value for pressure [Pa]</param>
        /// <returns>True if calculation succeeded</returns>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            // Computed once and shared by every mh_C term in the loop.
            var exptau = exp(-mh_K * T / Tcr);
            var bv = v - mh_b;
            // Starts from the leading R*T/bv term; the loop then adds one correction per power of
            // bv.
            p = R * T / bv;
            double vr1, exptauvr;

            vr1 = bv;
            // vr1 is multiplied before its first use, so the terms divide by bv^2, bv^3, bv^4 and
            // bv^5; with bv = 0.01 those are 1e-4, 1e-6, 1e-8 and 1e-10, so the higher terms grow
            // fastest as v nears mh_b.
            for (var i = 0; i <= 3; ++i)
            {
                vr1 = vr1 * bv;
                p = p + (mh_A[i] + mh_B[i] * T + mh_C[i] * exptau) / vr1;
            }

            var prod_alpha_v = mh_alpha * v;
            // Fifth term only when mh_extended is set and prod_alpha_v is under 50, which bounds
            // the argument passed to exp.
            if (mh_extended && prod_alpha_v < 50.0)
            {
                exptauvr = exp(prod_alpha_v);
                p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * exptau) / (exptauvr * (1.0 + mh_alpha * exptauvr));
            }

            // Returns true for every input, including one that left p infinite or NaN.
            return true;
        }

        /// <summary>
        /// Calculates specific enthalpy as a function of temperature and specific volume:
        ///   h(T,v)
        /// </summary>
        /// <param name="T">Temperature [K] (input)</param>
        /// <param name="v">Specific volume [m&#179;/kg] (input)</param>
        /// <param name="h">Returned value for specific enthalpy [J/kg]</param>
        /// <returns>True if calculation succeeded</returns>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            // h_dep below needs p at the same state, so a failed p_Tv ends the call with NaN.
            if (!p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }

            var bv = v - mh_b;
            var sumv = 0.0;
            var sumvT = 0.0;
            double iTc, T_i;
            var vr1 = bv;
            double prod_slv0;
            var porj = 0.0;

            // porj is built from vr1 before vr1 advances, giving divisors 1*bv, 2*bv^2, 3*bv^3 and
            // 4*bv^4; with bv = 0.1, mh_A[1] is divided by 2*0.01 = 0.02.
            for (var i = 0; i <= 3; ++i)
            {
                porj = (i - 1 + mh_offset) * vr1;
                vr1 = bv * vr1;
                sumv = sumv + mh_A[i] / porj;
                sumvT = sumvT + mh_C[i] / porj;
            }

            prod_slv0 = mh_alpha * v;
            // Same mh_extended gate as in p_Tv, with a bound of 40 on prod_slv0; while mh_extended
            // is false the block is skipped.
            if (mh_extended && prod_slv0 < 40.0)
            {
                var exp_neg_av = exp(-prod_slv0);
                var dT1dalpha = double.PositiveInfinity * (exp_neg_av - mh_alpha * (1.0 + double.PositiveInfinity * exp_neg_av));
                sumv = sumv + mh_A[4] * dT1dalpha;
                sumvT = sumvT + mh_C[4] * dT1dalpha;
            }

            // Scales the whole mh_C sum by e^(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr); when mh_K*T/Tcr = 1
            // the factor is e^-1*2 ≈ 0.736.
            iTc = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr);
            sumvT = iTc * sumvT;

            var sumT = 0.0;
            T_i = T;

            // Integrates the mh_cp[0..4] polynomial term by term: term i is
            // mh_cp[i]*T^(i+1)/(i+1), so at T = 300 the i = 1 term is mh_cp[1]*90000/2.
            for (var i = 0; i <= 4; ++i)
            {
                sumT = sumT + mh_cp[i] * T_i / (1.0 + i);
                T_i = T_i * T;
            }

            // mh_cp[5] integrates to a log(T) term, so T must be positive.
            sumT = sumT + mh_cp[5] * log(T);
            T_i = T;

            // Divisor (5 - i)*T^(i-5) gives -T, -2*T^2 and -3*T^3 for i = 6, 7, 8.
            for (var i = 6; i <= 8; ++i)
            {
                sumT = sumT + mh_cp[i] / ((5 - i) * T_i);
                T_i = T_i * T;
            }

            // Difference between p*v and the R*T of the leading pressure term.
            var h_dep = p * v - R * T;
            // mh_href is 0 for this fluid, so h is the plain sum of the parts.
            h = sumv + sumvT + sumT + h_dep + mh_href;
            return true;
        }

        /// <summary>
        /// Calculates specific entropy as a function of temperature and specific volume:
        ///   s(T,v)
        /// </summary>
        /// <param name="T">Temperature [K] (input)</param>
        /// <param name="v">Specific volume [m&#179;/kg] (input)</param>
        /// <param name="s">Returned value for specific entropy [J/(kg&#8729;K)]</param>
        /// <returns>True if calculation succeeded</returns>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            // A failed p_Tv gives NaN and false, as in h_Tv.
            if (!p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }

            var bv = v - mh_b;
            var sumv = 0.0;
            var sumvT = 0.0;
            var vr1 = bv;
            var porj = 0.0;
            double T_i, h_integral, h_dep;

            // Same divisors as in h_Tv, (i + 1)*bv^(i+1), but summing mh_B in place of mh_A.
            for (var i = 0; i <= 3; ++i)
            {
                porj = (i - 1 + mh_offset) * vr1;
                vr1 = bv * vr1;
                sumv = sumv + mh_B[i] / porj;
                sumvT = sumvT + mh_C[i] / porj;
            }

            var prod_alpha_v = mh_alpha * v;
            if (mh_extended && prod_alpha_v < 40.0)
            {
                var exp_alpha_v = exp(-prod_alpha_v);
                var dT1dalpha = double.PositiveInfinity * (exp_alpha_v - mh_alpha * (1.0 + double.PositiveInfinity * exp_alpha_v));
                sumv = sumv + mh_A[4] * dT1dalpha;
                sumvT = sumvT + mh_C[4] * dT1dalpha;
            }

            // The mh_B sum enters the entropy with a negative sign.
            sumv = -sumv;
            // Weights the mh_C sum by (mh_K/Tcr)*e^(-mh_K*T/Tcr), the magnitude of the temperature
            // derivative of e^(-mh_K*T/Tcr).
            sumvT = mh_K * exp(-mh_K * T / Tcr) / Tcr * sumvT;
            T_i = T;
            // Integral of mh_cp/T: mh_cp[0] gives log(T) and the loop adds mh_cp[i]*T^i/i, so i =
            // 2 at T = 300 contributes mh_cp[2]*90000/2.
            h_integral = mh_cp[0] * log(T);
            for (var i = 1; i <= 4; ++i)
            {
                h_integral = h_integral + mh_cp[i] * T_i / i;
                T_i = T_i * T;
            }

            T_i = T;
            // Divisor (4 - i)*T^(i-4) gives -T, -2*T^2, -3*T^3 and -4*T^4 for i = 5 to 8.
            for (var i = 5; i <= 8; ++i)
            {
                h_integral = h_integral + mh_cp[i] / ((4 - i) * T_i);
                T_i = T_i * T;
            }

            // log(bv/T) needs bv and T both positive; at T = 300 and bv = 0.03 the ratio is 1e-4.
            h_dep = R * log(bv / T);
            s = sumv + sumvT + h_integral + h_dep + mh_sref;
            return true;
        }

        /// <summary>
        /// Bubble-point boundary pressure [Pa] as a function of temperature:
        ///   p_(sat,T)(T)
        /// </summary>
        /// <param name="_out">Returned value for pressure [Pa]</param>
        /// <param name="T">Temperature [K] (input)</param>
        /// <returns>True if calculation succeeded</returns>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Returns evaluate_cheb_1d's flag and value unchanged; bnd_p_T_D passes the same two
            // leading arguments with its own list.
            var ok = evaluate_cheb_1d(193.14999999999998, 72.500000, ref bnd_p_T_B_coeffs, ref T, out _out);

            return ok;
        }

        /// <summary>
        /// Dew-point boundary pressure [Pa] as a function of temperature:
        ///   p_(sat,T)(T)
        /// </summary>
        /// <param name="_out">Returned value for pressure [Pa]</param>
        /// <param name="T">Temperature [K] (input)</param>
        /// <returns>True if calculation succeeded</returns>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            // Differs from bnd_p_T_B only in the coefficient list.
            var ok = evaluate_cheb_1d(193.14999999999998, 72.500000, ref bnd_p_T_D_coeffs, ref T, out _out);
            return ok;
        }

        /// <summary>
        /// Bubble-point boundary temperature [K] as a function of pressure
        ///   T(p_sat )
        /// </summary>
        /// <param name="T">Returned value for temperature [K]</param>
        /// <param name="p_sat">Saturation pressure [Pa] (input)</param>
        /// <returns>True if calculation succeeded</returns>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // Fixed starting temperature, the same one T_D_p uses.
            var Test = 265.52734466307203;
            double p_sat_test, p_sat_test_step, dpdT;

            for (var i = 0; i < iter_max_default; ++i)
            {
                bnd_p_T_B(Test, out p_sat_test);
                p_sat_test_step = Test + dT_step;
                bnd_p_T_B(p_sat_test_step, out var p_sat_test_next);
                // The slope comes from the curve at Test and at Test + dT_step, so each pass costs
                // two boundary evaluations.
                dpdT = (p_sat_test_next - p_sat_test) / dT_step;

                double nfactor;

                // Passes 0 to 5 take a quarter step, later passes the full Newton step: if p at
                // Test is 10,000 Pa above p_sat and dpdT is 20,000 Pa/K, Test drops by 0.125 K
                // damped or 0.5 K undamped.
                if (i > nstab_default)
                    nfactor = 1.0;
                else
                    nfactor = stab_default;


                // p_sat_test_step now holds the next temperature estimate, no longer the probe
                // temperature; a zero dpdT makes the step infinite.
                p_sat_test_step = Test - nfactor * (p_sat_test - p_sat) / dpdT;

                // Requires both a small relative temperature step and a small pressure mismatch at
                // the old Test, then returns the newer estimate.
                if (rel_diff(ref Test, ref p_sat_test_step) < rel_diff_limit && rel_diff(ref p_sat_test, ref p_sat) < rel_diff_limit)
                {
                    T = p_sat_test_step;
                    return true;
                }

                Test = p_sat_test_step;
            }

            // No convergence within iter_max_default passes leaves T as NaN and returns false.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Dew-point boundary temperature [K] as a function of pressure
        ///   T(p_sat )
        /// </summary>
        /// <param name="T">Returned value for temperature [K]</param>
        /// <param name="p_sat">Saturation pressure [Pa] (input)</param>
        /// <returns>True if calculation succeeded</returns>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            // Same damped Newton search as T_B_p, run against the dew curve.
            var Test = 265.52734466307203;
            double p_sat_test, p_sat_test_step, dpdT;

            for (var i = 0; i < iter_max_default; ++i)
            {
                bnd_p_T_D(Test, out p_sat_test);
                p_sat_test_step = Test + dT_step;
                bnd_p_T_D(p_sat_test_step, out var p_sat_test_next);
                // Forward-difference slope of the dew curve at Test.
                dpdT = (p_sat_test_next - p_sat_test) / dT_step;

                double nfactor;

                if (i > nstab_default)
                    nfactor = 1.0;
                else
                    nfactor = stab_default;


                // The 0.25 factor applies on passes 0 to 5, the full step afterwards.
                p_sat_test_step = Test - nfactor * (p_sat_test - p_sat) / dpdT;

                // Both the temperature step and the dew-pressure mismatch must meet
                // rel_diff_limit.
                if (rel_diff(ref Test, ref p_sat_test_step) < rel_diff_limit && rel_diff(ref p_sat_test, ref p_sat) < rel_diff_limit)
                {
                    T = p_sat_test_step;
                    return true;
                }

                Test = p_sat_test_step;
            }

            // NaN and false once iter_max_default passes fail to converge.
            T = double.NaN;
            return false;
        }

    #pragma warning disable CS1591
        /// <summary>
        /// Empty; all data come from the constants and field initializers.
        /// </summary>
        public R407B()
        {

        }

    }
}

/*
 * Computes this fluid's pressure, enthalpy and entropy from temperature and specific volume. It
 * also gives two temperature-dependent boundary pressures and the temperatures at which they reach
 * a target. p_Tv sums RT/(v−b) with four terms that depend on temperature and on powers of (v−b).
 * h_Tv and s_Tv call p_Tv first, add volume sums built from the same A, B and C lists, and add an
 * ideal-gas part integrated from mh_cp. bnd_p_T_B and bnd_p_T_D evaluate Chebyshev series through
 * the base class, and T_B_p and T_D_p invert them by a damped finite-difference Newton search.
 */
using BrateVik.Core.Units;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Registers the fluid under the same name that Fluid returns, and exposes its constants to
    /// base-class callers through the get_const_ overrides.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R421A")]
    public class R421A : BrateVik.Core.Refrigerants.Refrigerant, BrateVik.Core.Refrigerants.IRefrigerant, IDisposable
    {
        /// <summary>
        /// Tcr sets the exponential temperature factor exp(−K·T/Tcr) that p_Tv, h_Tv and s_Tv all
        /// share.
        /// </summary>
        public const double pcr = 3918472.773886751;
        public const double Tcr = 355.9169843989692;
        public const double vcr = 0.00181747994664641;

        /// <summary>
        /// R sets the RT/(v−b) pressure term, the −R·T part of the enthalpy flow work and the
        /// entropy volume term R·ln((v−b)/T).
        /// </summary>
        public const double R = 74.40466440536584;
        /// <summary>
        /// These limits are reported through the get_const_ properties, but p_Tv, h_Tv and s_Tv do
        /// not check T or v against them.
        /// </summary>
        public const double pmin = 13331.395140101287;
        public const double pmax = 2926550.3344915113;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 463.15;
        public const double vmin = 0.0006406643217641044;
        public const double vmax = 2.5837289513092374;

        public override string Fluid => "R421A";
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
        /// Convergence needs rel_diff of the temperature update and rel_diff of boundary pressure
        /// against p_sat both below 1e-9 in the same pass.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;

        /// <summary>
        /// The boundary solvers stop after 100 passes. Because the test is iter &gt; 5, passes 0
        /// through 5 take a quarter step and later passes take the full Newton step.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;

        private const double delta_default = 1.22e-05;

        /// <summary>
        /// This is the forward-difference temperature increment that T_B_p and T_D_p use to
        /// estimate the slope of the boundary pressure.
        /// </summary>
        private const double dT_step = 0.004342187209667424;
        private const double dv_step = 2.21732553490862e-08;

        /// <summary>
        /// Index i from 0 to 3 pairs with 1/(v−b)^(i+2) in p_Tv. Index 4 is read only by the
        /// extended-term branches.
        /// </summary>
        private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0 };
        private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0 };
        private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
        /// <summary>
        /// Because this is false, the extended-term branches in p_Tv, h_Tv and s_Tv are skipped,
        /// and only the four power terms count.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Entries 0–4 multiply T^0 to T^4 and entries 5–8 multiply T^−1 to T^−4 of the
        /// heat-capacity polynomial that h_Tv and s_Tv integrate.
        /// </summary>
        private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0 };
        /// <summary>
        /// With offset 2, the divisor (i − 1 + mh_offset) becomes i + 1, so the h and s sums divide
        /// by 1, 2, 3 and 4 times (v−b)^1 to (v−b)^4.
        /// </summary>
        private const int mh_offset = 2;
        private const double mh_b = 0.0007836150174561825;
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0;
        private const double mh_cdot = 0;
        /// <summary>
        /// These constants are added last: mh_href to enthalpy and mh_sref to entropy.
        /// </summary>
        private const double mh_href = 0;
        private const double mh_sref = -1306.7449553442102;

        /// <summary>
        /// Each boundary has 26 Chebyshev coefficients, which are passed by ref to the base
        /// evaluator.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1.00812063894538e+06, 1.41698673926281e+06, 515523.070679551, 92683.5598313084, 6327.40217916135, 409.447740093337, 261.880557696458, 62.8999014567444, 17.0293432868469, 4.18668152877652, -0.237547066365643, -0.383553858672357, -0.111529039012085, -0.179672277671997, -0.261234161528775, -0.190666344295696, -0.0653043130309674, -0.0186814863242632, -0.0303662224429864, 0.00363804881216303, 0.0618016841533747, 0.0548303824687752, -0.0297153237261313, -0.108245860410659, -0.117128567037134, -0.0536114011270384 };
        private List<double> bnd_p_T_D_coeffs = new List<double> { 941510.672255952, 1.3531315178201e+06, 518714.206780516, 102115.94534624, 9028.3933424914, 1119.32430918694, 592.890263323576, 200.773388713546, 77.0248883480098, 34.1802557498796, 13.9676914250786, 5.8909360404147, 2.86680673116075, 1.46866953820926, 0.691730579530299, 0.28722033304756, 0.0881538133368225, 0.009156672616896, 0.0227749522921413, 0.0795588822172926, 0.0835364100947864, 0.023596024108113, -0.0577413095256443, -0.0656768053298977, -0.0283187721122907, 0.0297907628302145 };

        /// <summary>
        /// Pressure is RT/(v−b) + Σ (A_i + B_i·T + C_i·e^(−K·T/Tcr))/(v−b)^(i+2). Every path
        /// returns true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double temperatureFactor = Refrigerant.exp(-mh_K * T / Tcr);
            double reducedVolume = v - mh_b;
            p = R * T / reducedVolume;
            double volumePower = reducedVolume;
            for (int i = 0; i < 4; i++)
            {
                // volumePower starts at (v−b) and is multiplied before use, so i = 0 divides by
                // (v−b)^2 and i = 3 by (v−b)^5.
                volumePower *= reducedVolume;
                p = p + (mh_A[i] + mh_B[i] * T + mh_C[i] * temperatureFactor) / volumePower;
            }
            double exponent = mh_alpha * v;
            // The extended term is added only while mh_extended is set and alpha·v stays under 50,
            // which keeps exp bounded.
            if (mh_extended && exponent < 50.0)
            {
                double expTerm = Refrigerant.exp(exponent);
                p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * temperatureFactor) / (expTerm * (1.0 + mh_cdot * expTerm));
            }
            return true;
        }

        /// <summary>
        /// Enthalpy is the sum of the A and C volume sums, the ideal-gas integral of cp, p·v − R·T
        /// and mh_href. p comes from p_Tv at the same T and v, and the B coefficients do not enter.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double pressure = -1.0;
            if (!p_Tv(ref T, ref v, out pressure))
            {
                h = double.NaN;
                return false;
            }

            double reducedVolume = v - mh_b;
            double sumA = 0.0;
            double sumC = 0.0;
            double volumePower = reducedVolume;
            double divisor = 0.0;
            for (int i = 0; i < 4; i++)
            {
                // For i = 0 the divisor is 1·(v−b), and for i = 3 it is 4·(v−b)^4. Each term is
                // the integral from v to infinity of the matching pressure term's volume part.
                divisor = (i - 1 + mh_offset) * volumePower;
                volumePower = reducedVolume * volumePower;
                sumA += mh_A[i] / divisor;
                sumC += mh_C[i] / divisor;
            }
            double exponent = mh_alpha * v;
            if (mh_extended && exponent < 40.0)
            {
                double expTerm = Refrigerant.exp(-exponent);
                double extension = (1.0 / mh_alpha) * (expTerm - mh_cdot * (1.0 + (1.0 / mh_alpha) * expTerm));
                sumA += mh_A[4] * extension;
                sumC += mh_C[4] * extension;
            }
            // The C sum is scaled by f − T·df/dT, with f = e^(−K·T/Tcr), which gives
            // e^(−K·T/Tcr)·(1 + K·T/Tcr).
            sumC = Refrigerant.exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * sumC;

            double idealPart = 0.0;
            double temperaturePower = T;
            // This loop adds cp[k]·T^(k+1)/(k+1) for k = 0–4. After cp[5]·ln T, temperaturePower
            // restarts at T so that k = 6–8 yield −cp[6]/T, −cp[7]/(2T²) and −cp[8]/(3T³).
            for (int k = 0; k < 5; k++)
            {
                idealPart += mh_cp[k] * temperaturePower / (1 + k);
                temperaturePower *= T;
            }
            idealPart += mh_cp[5] * Refrigerant.log(T);
            temperaturePower = T;
            for (int k = 6; k < 9; k++)
            {
                idealPart += mh_cp[k] / ((5 - k) * temperaturePower);
                temperaturePower *= T;
            }
            double flowWork = pressure * v - R * T;
            h = sumA + sumC + idealPart + flowWork + mh_href;
            return true;
        }

        /// <summary>
        /// Entropy is the negated B sum, the C sum scaled by (K/Tcr)·e^(−K·T/Tcr), the integral of
        /// cp/T, R·ln((v−b)/T) and mh_sref. p_Tv is called first only for its success flag.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double pressure = -1.0;
            if (!p_Tv(ref T, ref v, out pressure))
            {
                s = double.NaN;
                return false;
            }

            double reducedVolume = v - mh_b;
            double sumB = 0.0;
            double sumC = 0.0;
            double volumePower = reducedVolume;
            double divisor = 0.0;
            for (int i = 0; i < 4; i++)
            {
                divisor = (i - 1 + mh_offset) * volumePower;
                volumePower = reducedVolume * volumePower;
                sumB += mh_B[i] / divisor;
                sumC += mh_C[i] / divisor;
            }
            double exponent = mh_alpha * v;
            if (mh_extended && exponent < 40.0)
            {
                double expTerm = Refrigerant.exp(-exponent);
                double extension = (1.0 / mh_alpha) * (expTerm - mh_cdot * (1.0 + (1.0 / mh_alpha) * expTerm));
                sumB += mh_A[4] * extension;
                sumC += mh_C[4] * extension;
            }
            sumB = -sumB;
            sumC = mh_K * Refrigerant.exp(-mh_K * T / Tcr) / Tcr * sumC;

            double temperaturePower = T;
            double idealPart = mh_cp[0] * Refrigerant.log(T);
            // This loop gives cp[0]·ln T plus cp[k]·T^k/k for k = 1–4. The next loop gives
            // cp[k]/((4−k)·T^(k−4)), so for example k = 5 yields −cp[5]/T.
            for (int k = 1; k < 5; k++)
            {
                idealPart += mh_cp[k] * temperaturePower / k;
                temperaturePower *= T;
            }
            temperaturePower = T;
            for (int k = 5; k < 9; k++)
            {
                idealPart += mh_cp[k] / ((4 - k) * temperaturePower);
                temperaturePower *= T;
            }
            double volumePart = R * Refrigerant.log(reducedVolume / T);
            s = sumB + sumC + idealPart + volumePart + mh_sref;
            return true;
        }

        /// <summary>
        /// Passes Tmin, 70.0 and the 26 B coefficients to evaluate_cheb_1d. The value arrives in
        /// _out, and the evaluator's flag is returned.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            return Refrigerant.evaluate_cheb_1d(Tmin, 70.0, ref bnd_p_T_B_coeffs, ref T, out _out);
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            return Refrigerant.evaluate_cheb_1d(Tmin, 70.0, ref bnd_p_T_D_coeffs, ref T, out _out);
        }

        /// <summary>
        /// Finds T where bnd_p_T_B equals p_sat, starting from a fixed temperature. Each pass takes
        /// the slope from a forward difference over dT_step. For example, if pressure is 1000 above
        /// p_sat and the slope is 20000 per K, the first damped step lowers T by 0.25·1000/20000 =
        /// 0.0125 K.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double temperature = 279.5334921994846;
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                double pressure;
                double pressureStep;
                bnd_p_T_B(temperature, out pressure);
                double next = temperature + dT_step;
                bnd_p_T_B(next, out pressureStep);
                double slope = (pressureStep - pressure) / dT_step;
                double damping = iter > nstab_default ? 1.0 : stab_default;
                next = temperature - damping * (pressure - p_sat) / slope;
                // On success it returns next, the step just computed, rather than the temperature
                // whose pressure was tested.
                if (Refrigerant.rel_diff(ref temperature, ref next) < rel_diff_limit && Refrigerant.rel_diff(ref pressure, ref p_sat) < rel_diff_limit)
                {
                    T = next;
                    return true;
                }
                temperature = next;
            }
            // If 100 passes run without meeting both tolerances, T is NaN and the method returns
            // false.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Works the same way as T_B_p, from the same starting temperature, but searches the D
        /// series.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double temperature = 279.5334921994846;
            for (int iter = 0; iter < iter_max_default; iter++)
            {
                double pressure;
                double pressureStep;
                bnd_p_T_D(temperature, out pressure);
                double next = temperature + dT_step;
                bnd_p_T_D(next, out pressureStep);
                double slope = (pressureStep - pressure) / dT_step;
                double damping = iter > nstab_default ? 1.0 : stab_default;
                next = temperature - damping * (pressure - p_sat) / slope;
                if (Refrigerant.rel_diff(ref temperature, ref next) < rel_diff_limit && Refrigerant.rel_diff(ref pressure, ref p_sat) < rel_diff_limit)
                {
                    T = next;
                    return true;
                }
                temperature = next;
            }
            T = double.NaN;
            return false;
        }
    }
}

/*
 * Evaluates pressure, enthalpy and entropy of this fluid at a given temperature and specific
 * volume, and locates boundary temperatures for a given pressure. p_Tv is the base relation. h_Tv
 * and s_Tv rerun it at the same T and v and add volume sums over the same A, B and C coefficients
 * plus an integrated ideal-gas part. The B and D boundary pressures come from 26-term Chebyshev
 * series evaluated by the base class with Tmin and 70.0. T_B_p and T_D_p iterate on these series
 * to solve for temperature.
 */
using BrateVik.Core.Units;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Ties the name returned by Fluid to the attribute and routes the constants through the
    /// get_const_ overrides.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R422B")]
    public class R422B : BrateVik.Core.Refrigerants.Refrigerant, BrateVik.Core.Refrigerants.IRefrigerant, IDisposable
    {
        public const double pcr = 3856951.5355831482;
        /// <summary>
        /// Tcr scales temperature inside e^(−K·T/Tcr), which p_Tv, h_Tv and s_Tv all use.
        /// </summary>
        public const double Tcr = 355.12737472343673;
        public const double vcr = 0.0018972886717564567;
        /// <summary>
        /// R appears in RT/(v−b), in the enthalpy flow work and in the entropy volume term.
        /// </summary>
        public const double R = 76.61796091099383;
        /// <summary>
        /// These are range limits reported to callers. None of the shown methods clamp or reject
        /// inputs against them.
        /// </summary>
        public const double pmin = 13756.25060737922;
        public const double pmax = 2938566.2931660824;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 463.15;
        public const double vmin = 0.0006704028672227131;
        public const double vmax = 2.5783673565587333;

        public override string Fluid => "R422B";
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
        /// Stopping rule: rel_diff of successive temperatures and rel_diff of pressure to p_sat
        /// must each be below 1e-9 in one pass.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;

        /// <summary>
        /// The solvers allow 100 passes. Steps are scaled by 0.25 while iter ≤ 5, which gives six
        /// damped passes, and then run at full size.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;

        private const double delta_default = 1.22e-05;

        /// <summary>
        /// This is the forward-difference step for the boundary-pressure slope.
        /// </summary>
        private const double dT_step = 0.004332553971625928;
        private const double dv_step = 2.3146921795428772e-08;

        /// <summary>
        /// A_i, B_i and C_i for i = 0–3 divide by (v−b)^(i+2) in pressure. Index 4 belongs to the
        /// extended term only.
        /// </summary>
        private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0 };
        private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0 };
        private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
        /// <summary>
        /// This stays false here, which disables every extended branch.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// These coefficients define cp as a polynomial with 0–4 giving T^0 to T^4 and 5–8 giving
        /// T^−1 to T^−4.
        /// </summary>
        private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971, -2.02992857740616e+07, 1.83358355729903e+09, 0 };
        /// <summary>
        /// The offset of 2 turns the divisor expression into (i+1)·(v−b)^(i+1).
        /// </summary>
        private const int mh_offset = 2;
        private const double mh_b = 0.0007836150174561825;
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0;
        private const double mh_cdot = 0;
        /// <summary>
        /// Added unchanged as the last term of enthalpy and entropy respectively.
        /// </summary>
        private const double mh_href = 0;
        private const double mh_sref = -1306.7449553442102;

        /// <summary>
        /// Both boundary series hold 26 coefficients, passed by ref to evaluate_cheb_1d.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1.01152585995157e+06, 1.41750571237394e+06, 512847.844518666, 91700.0884236337, 6320.55644403538, 457.518293644733, 275.966624216536, 68.4288657620196, 18.8808231361589, 4.69332092982361, -0.0898553842580043, -0.44070915984626, -0.255568025380133, -0.225536826025351, -0.165022988307166, -0.0890220513652741, -0.0554466384584192, -0.0482735653071968, -0.0387655686196814, -0.0238606167750134, -0.010374544810349, 0.00175410093331952, 0.00792593609574222, 0.0092506928525558, 0.00679540685402525, 0.00392559394359079 };
        private List<double> bnd_p_T_D_coeffs = new List<double> { 948830.625366249, 1.3604761913442e+06, 517944.649295014, 100530.221606254, 8673.58846095794, 1147.17575120439, 612.526633895, 206.74327476438, 80.7177374657764, 36.1166443735427, 14.9948155432612, 6.51075489261848, 3.18774603561081, 1.5912394895096, 0.74177658594069, 0.347584626170999, 0.179200946758788, 0.0928600872114616, 0.0444577074999851, 0.0214818727014479, 0.0115105529685463, 0.0064337462147531, 0.00388996987151189, 0.00228720041213062, 0.00119729334395209, 0.000257647653316766 };

        /// <summary>
        /// p = RT/(v−b) + four terms of (A_i + B_i·T + C_i·e^(−K·T/Tcr)) over (v−b)^2 through
        /// (v−b)^5. The method returns true on every path.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double temperatureFactor = Refrigerant.exp(-mh_K * T / Tcr);
            double reducedVolume = v - mh_b;
            p = R * T / reducedVolume;
            double volumePower = reducedVolume;
            for (int i = 0; i < 4; i++)
            {
                volumePower *= reducedVolume;
                p = p + (mh_A[i] + mh_B[i] * T + mh_C[i] * temperatureFactor) / volumePower;
            }
            double exponent = mh_alpha * v;
            // An extended term would be added only with mh_extended set and alpha·v below 50.
            if (mh_extended && exponent < 50.0)
            {
                double expTerm = Refrigerant.exp(exponent);
                p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * temperatureFactor) / (expTerm * (1.0 + mh_cdot * expTerm));
            }
            return true;
        }

        /// <summary>
        /// Calls p_Tv for p, then sums the A and C departure terms, the integral of cp, p·v − R·T
        /// and mh_href. The B coefficients are not used.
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
                // For i = 2 the divisor is 3·(v−b)^3, which is the integral from v to infinity of
                // 1/(v−b)^4.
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
            // Scales the C sum by e^(−K·T/Tcr)·(1 + K·T/Tcr), which is f − T·df/dT for the
            // exponential factor f.
            sumC = Refrigerant.exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * sumC;

            double idealPart = 0.0;
            double temperaturePower = T;
            // Adds cp[k]·T^(k+1)/(k+1) for k = 0–4 and then cp[5]·ln T. temperaturePower restarts
            // at T so that k = 6–8 divide by −1·T, −2·T² and −3·T³.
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
        /// Entropy is built from the negated B sum, the C sum times (K/Tcr)·e^(−K·T/Tcr), the
        /// integral of cp/T, R·ln((v−b)/T) and mh_sref. If p_Tv fails, it returns NaN.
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
            // cp[0]/T integrates to cp[0]·ln T. The loops give cp[k]·T^k/k for k = 1–4 and
            // cp[k]/((4−k)·T^(k−4)) for k = 5–8.
            double idealPart = mh_cp[0] * Refrigerant.log(T);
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
        /// Evaluates the B boundary pressure at T from 26 Chebyshev coefficients, with Tmin and
        /// 70.0 passed to the base evaluator.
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
        /// Solves bnd_p_T_B(T) = p_sat from a fixed start. Each pass compares pressure at T and T +
        /// dT_step for the slope. For example, a 2000 excess with slope 40000 per K gives a damped
        /// step of 0.25·2000/40000 = 0.0125 K down.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double temperature = 279.1386873617183;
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
                // After both tolerances pass, it returns the new temperature next, not the one
                // just evaluated.
                if (Refrigerant.rel_diff(ref temperature, ref next) < rel_diff_limit && Refrigerant.rel_diff(ref pressure, ref p_sat) < rel_diff_limit)
                {
                    T = next;
                    return true;
                }
                temperature = next;
            }
            // T is NaN after 100 passes without convergence.
            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Uses the same iteration, damping and start as T_B_p, but targets the D series.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double temperature = 279.1386873617183;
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

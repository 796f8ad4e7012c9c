/*
 * Defines the constants and property functions for the fluid R408A. Pressure comes from p_Tv as
 * R·T/(v − mh_b) plus terms in higher inverse powers of v − mh_b, weighted by the rows mh_A, mh_B
 * and mh_C. Enthalpy and entropy reuse those rows and the mh_cp ideal-gas coefficients, and each
 * first calls p_Tv so its failure flag propagates. Two boundary pressure curves come from
 * Refrigerant.evaluate_cheb_1d over fixed coefficient lists. T_B_p and T_D_p solve those curves
 * backwards for temperature by damped Newton iteration.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute's Fluid string and the Fluid property below return the same name; renaming
    /// means changing both.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R408A")]
    public class R408A : Refrigerant, IRefrigerant
    {
        #region Parameters

        //Constant parameters  
        public const double pcr = 4286276.026349718;
        public const double Tcr = 356.1961006694679;
        public const double vcr = 0.002059985480576215;
        public const double R = 95.55214259166526;
        public const double pmin = 12763.811511792685;
        public const double pmax = 3286659.4846031265;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 523.15;
        public const double vmin = 0.0007044985192883661;
        public const double vmax = 3.9154075583054793;
        private const double rel_diff_limit = 1E-09;
        private const double eps_limit = 5E-324;
        /// <summary>
        /// Caps T_B_p and T_D_p at 100 passes; hitting the cap yields NaN and false.
        /// </summary>
        private const int iter_max_default = 100;
        /// <summary>
        /// Passes with index up to nstab_default (0 to 5, six passes) take only stab_default of the
        /// Newton step.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22E-05;
        /// <summary>
        /// Temperature increment used for the forward-difference slope of the boundary pressure.
        /// </summary>
        private const double dT_step = 0.004345592428167509;
        private const double dv_step = 2.5131822863029822E-08;
        private const int mh_offset = 2;
        /// <summary>
        /// At v = vcr the shifted volume is 0.0020600 − 0.0007836 ≈ 0.0012764; every volume term
        /// divides by a power of it.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// The exponents in p_Tv, h_Tv and s_Tv spell this value out as a literal. Only the
        /// remaining K factors read this constant.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Added at the end of s_Tv as a constant entropy offset.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;

        #region Property Overrides

        public override string Fluid { get { return "R408A"; } }
        public override double get_const_pcr { get { return pcr; } }
        public override double get_const_Tcr { get { return Tcr; } }
        public override double get_const_vcr { get { return vcr; } }
        public override double get_const_R { get { return R; } }
        public override double get_const_pmin { get { return pmin; } }
        public override double get_const_pmax { get { return pmax; } }
        public override double get_const_Tmin { get { return Tmin; } }
        public override double get_const_Tmax { get { return Tmax; } }
        public override double get_const_vmax { get { return vmax; } }

        #endregion

        //Modified Helmholtz parametes
        private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0 };
        /// <summary>
        /// Entries 0 to 3 of each row, including mh_A above, enter the loops over powers of 1/vb.
        /// Entry 4 is only read when mh_extended is true.
        /// </summary>
        private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0 };
        private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
        /// <summary>
        /// While false, the extra exponential term in p_Tv, h_Tv and s_Tv is not added.
        /// </summary>
        private bool mh_extended = false;

        //MH Ideal gas parameters
        private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };

        //Saturation line paramters
        private List<double> bnd_p_T_B_coeffs = new List<double> { 1060518.996657, 1528890.81605579, 586476.519604858, 112992.834571186, 8459.19955807814, 678.202366809934, 466.443683721999, 127.270323743761, 36.8534909478547, 14.9956259689834, 5.7783756909826, 2.38548454017356, 1.02193541810711, 0.381874437134724, 0.0948044951488736, 0.0135507419968024, 0.0282296819353738, 0.0591290271201591, 0.0598141243427342, 0.0308646302753045, -0.0144338818556315, -0.0392567072859625, -0.0442774953384259, -0.0197194816190869, -0.00274264029528198, 0.0229957479685392 };
        /// <summary>
        /// bnd_p_T_B reads the list above and bnd_p_T_D this one, each handed to
        /// Refrigerant.evaluate_cheb_1d.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double> { 1054310.9911318, 1522411.97288313, 586172.376972809, 113610.303716964, 8665.35509798695, 758.213113163921, 509.387245008885, 144.702317532746, 44.1647565579297, 18.5870752467565, 7.56071845828478, 3.27886508647518, 1.51260743589374, 0.684530384742437, 0.262200008791267, 0.0559156715585458, -0.016157622808713, -0.00730001574450653, 0.0365030255507381, 0.0703432020044713, 0.0653955473746467, 0.0199356117223322, -0.0363381743293143, -0.0714288384561999, -0.065278745034947, -0.0328053417987771 };

        #endregion

        #region P-T-Functions

        //--------------P-T Functions-------------//

        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double texp = Refrigerant.exp(-5.108610128493509 * T / Tcr);

            // base pressure
            double vb = v - mh_b;
            // Base term R·T/vb; the loop below adds the corrections.
            p = R * T / vb;

            double mx;
            double vbExp = vb;

            // j = 0 to 3 divide by vb² through vb⁵, because vbExp is multiplied before each use.
            for (int j = 0; j < 4; j++)
            {
                vbExp *= vb;
                p += (mh_A[j] + mh_B[j] * T + mh_C[j] * texp) / vbExp;
            }

            mx = 0.0 * v;
            if (mh_extended && mx < 50)
            {
                double exmx;
                exmx = Refrigerant.exp(mx);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * texp) / (exmx * (1 + 0.0 * exmx));
            }

            // Success is reported for any T and v.
            return true;
        }

        /// <summary>
        /// Enthalpy combines volume sums of mh_A and mh_C, an ideal-gas integral of mh_cp and the
        /// term p·v − R·T. p_Tv therefore runs first, and its failure returns NaN and false.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            // pressure
            double p = -1.0;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }

            // base enthalpy
            double vb = v - mh_b;

            // summation
            double sum1 = 0.0;
            double sum2 = 0.0;
            double vbExp = vb;
            double temp = 0.0;

            for (int j = 0; j < 4; j++)
            {
                // Divisor (j + 1)·vb^(j+1), from mh_offset = 2 and vbExp read before raising:
                // 1·vb, 2·vb², 3·vb³, 4·vb⁴.
                temp = (j - 1 + mh_offset) * vbExp;
                vbExp = vb * vbExp;

                sum1 += mh_A[j] / temp;
                sum2 += mh_C[j] / temp;
            }

            double mx;
            mx = 0.0 * v;

            if (mh_extended && mx < 40.0)
            {
                double exmx;
                double fex;
                exmx = Refrigerant.exp(-mx);
                fex = Double.PositiveInfinity * (exmx - 0.0 * (1 + Double.PositiveInfinity * exmx));

                sum1 += mh_A[4] * fex;
                sum2 += mh_C[4] * fex;
            }

            // Scales only the C sum by exp(−K·T/Tcr)·(1 + K·T/Tcr), about 0.0369 at T = Tcr.
            sum2 = Refrigerant.exp(-5.108610128493509 * T / Tcr) * (1 + (mh_K * T / Tcr)) * sum2;

            // ideal gas summation
            double sumCP = 0.0;
            double TExp = T;

            // mh_cp[j]·T^(j+1)/(j+1) for j = 0 to 4, the integral of the polynomial part of mh_cp.
            for (int j = 0; j < 5; j++)
            {
                sumCP += mh_cp[j] * TExp / (1 + j);
                TExp *= T;
            }
            sumCP += mh_cp[5] * Refrigerant.log(T);
            TExp = T;
            // Entries 6 to 8 get divisors −T, −2T² and −3T³, the integrals of their negative
            // powers of T.
            for (int j = 6; j < 9; j++)
            {
                sumCP += mh_cp[j] / ((5 - j) * TExp);
                TExp *= T;
            }

            // reference state for calorific values
            double ref_calorific = p * v - R * T;

            // combine terms
            h = sum1 + sum2 + sumCP + ref_calorific + mh_cdot * mh_alpha;

            return true;
        }

        /// <summary>
        /// Entropy uses the same denominators as h_Tv with mh_B instead of mh_A. The ideal-gas part
        /// is cp/T integrated, and R·ln(vb/T) and mh_sref are added at the end.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            // pressure
            double p = -1.0;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }

            // base entropy
            double vb = v - mh_b;

            // summation
            double sum1 = 0.0;
            double sum2 = 0.0;
            double vbExp = vb;
            double temp = 0.0;

            for (int j = 0; j < 4; j++)
            {

                temp = (j - 1 + mh_offset) * vbExp;

                vbExp = vb * vbExp;

                sum1 += mh_B[j] / temp;

                sum2 += mh_C[j] / temp;
            }

            double mx;
            mx = 0.0 * v;

            if (mh_extended && mx < 40.0)
            {
                double exmx;
                double fex;
                exmx = Refrigerant.exp(-mx);
                fex = Double.PositiveInfinity * (exmx - 0.0 * (1 + Double.PositiveInfinity * exmx));

                sum1 += mh_A[4] * fex;

                sum2 += mh_C[4] * fex;
            }

            // The mh_B volume sum enters entropy negated.
            sum1 = -sum1;

            // The C sum is scaled by K·exp(−K·T/Tcr)/Tcr, the negated temperature derivative of
            // the exponential.
            sum2 = mh_K * Refrigerant.exp(-5.108610128493509 * T / Tcr) / Tcr * sum2;

            // ideal gas summation
            double sumCP = 0.0;
            double TExp = T;

            sumCP += mh_cp[0] * Refrigerant.log(T);

            for (int j = 1; j < 5; j++)
            {

                sumCP += mh_cp[j] * TExp / j;

                TExp *= T;
            }
            TExp = T;

            for (int j = 5; j < 9; j++)
            {

                // Divisors −T, −2T², −3T³ and −4T⁴ for entries 5 to 8.
                sumCP += mh_cp[j] / ((4 - j) * TExp);

                TExp *= T;
            }

            // reference state for calorific values
            double ref_calorific = R * Refrigerant.log(vb / T);

            // combine terms
            s = sum1 + sum2 + sumCP + ref_calorific + mh_sref;

            return true;
        }

        #endregion

        #region Vapour & Liquid Densities & Temperature Functions

        //--------------Vapour & Liquid Satruation Curves-------------//
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // Boundary pressure at T from bnd_p_T_B_coeffs; the flag comes straight from
            // evaluate_cheb_1d.
            bool ret = Refrigerant.evaluate_cheb_1d(193.14999999999998, 75, ref bnd_p_T_B_coeffs, ref T, out _out);
            return (ret);
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool ret = Refrigerant.evaluate_cheb_1d(193.14999999999998, 75, ref bnd_p_T_D_coeffs, ref T, out _out);
            return (ret);
        }


        //--------------Liquid Temperature Calculation-------------//
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // Starting guess midway between Tmin and Tcr: 183.15 + 0.5 × (356.196 − 183.15) ≈
            // 269.67.
            double TGuess = Tmin + 0.5 * (Tcr - Tmin);

            const int maxiter = iter_max_default;

            double pGuess, pDash, denDash, TNext, sf;

            for (int i = 0; i < maxiter; i++)
            {
                bnd_p_T_B(TGuess, out pGuess);

                TNext = TGuess + dT_step;

                bnd_p_T_B(TNext, out pDash);

                // Forward-difference slope; the success flags of the two boundary calls are not
                // checked.
                denDash = (pDash - pGuess) / dT_step;

                sf = (i > nstab_default) ? 1.0 : stab_default;

                // Newton step toward p_sat, scaled by sf (0.25 for the first six passes, then 1).
                TNext = TGuess - sf * (pGuess - p_sat) / denDash;

                // Stops only when both the step and the pressure mismatch are below
                // rel_diff_limit, then returns TNext rather than TGuess.
                if ((rel_diff(ref TGuess, ref TNext) < rel_diff_limit) && rel_diff(ref pGuess, ref p_sat) < rel_diff_limit)
                {
                    T = TNext;
                    return (true);
                }
                else
                {
                    TGuess = TNext;
                }
            }
            //no solution found
            T = double.NaN;
            return (false);
        }

        /// <summary>
        /// Mirrors T_B_p on the bnd_p_T_D curve, with the same start, step, damping and cap.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double TGuess = Tmin + 0.5 * (Tcr - Tmin);

            const int maxiter = iter_max_default;

            double pGuess, pDash, denDash, TNext, sf;

            for (int i = 0; i < maxiter; i++)
            {
                bnd_p_T_D(TGuess, out pGuess);

                TNext = TGuess + dT_step;

                bnd_p_T_D(TNext, out pDash);

                denDash = (pDash - pGuess) / dT_step;

                sf = (i > nstab_default) ? 1.0 : stab_default;

                TNext = TGuess - sf * (pGuess - p_sat) / denDash;

                if ((rel_diff(ref TGuess, ref TNext) < rel_diff_limit) && rel_diff(ref pGuess, ref p_sat) < rel_diff_limit)
                {
                    T = TNext;
                    return (true);
                }
                else
                {
                    TGuess = TNext;
                }
            }
            //no solution found
            T = double.NaN;
            return (false);
        }

        #endregion
    }
}

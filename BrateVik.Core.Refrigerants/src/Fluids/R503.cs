/*
 * Models the refrigerant R503 as a set of fixed limits plus formulas in temperature T and specific
 * volume v. p_Tv gives pressure from the coefficient lists at the end of the class. h_Tv and s_Tv
 * each call p_Tv first, then add volume terms from the same lists, an integrated heat-capacity
 * polynomial in mh_cp and, for entropy, the offset mh_sref. Two boundary curves give pressure from
 * temperature through Refrigerant.evaluate_cheb_1d, and T_B_p and T_D_p invert those curves with a
 * damped finite-difference Newton iteration. The methods only read the coefficient lists and never
 * write them, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVik.Core.Units;
using Newtonsoft.Json;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute and the Fluid property below carry the same fluid string.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R503")]
    public class R503 :
        Refrigerant,
        IRefrigerant
    {
        // Overrides
        public override string Fluid
        {
            get
            {
                return "R503";
            }
        }
        // Fluid-specific constants
        public const double pcr = 4279247.794282807;
        /// <summary>
        /// Tcr scales temperature in the factor exp(-mh_K*T/Tcr) used by p_Tv, h_Tv and s_Tv. It
        /// also sets the inversion start (Tcr + Tmin)/2 = 212.353.
        /// </summary>
        public const double Tcr = 291.5553919478222;
        public const double vcr = 0.0017681134722322925;
        /// <summary>
        /// R multiplies T in the leading R*T/(v - mh_b) pressure term, in the p*v - R*T enthalpy
        /// term and in the R*ln((v - mh_b)/T) entropy term.
        /// </summary>
        public const double R = 95.29822236670732;
        public const double pmin = 1127.2806193273325;
        public const double pmax = 3563835.6500602784;
        /// <summary>
        /// Tmin is half of the inversion start guess and is also the first argument that both
        /// boundary curves pass to evaluate_cheb_1d.
        /// </summary>
        public const double Tmin = 133.14999999999998;
        public const double Tmax = 403.15;
        public const double vmin = 0.000583811659405491;
        public const double vmax = 34.0805558668836;
        // Solver settings
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;
        /// <summary>
        /// Both inversions give up after this many iterations, leaving T as NaN and returning
        /// false.
        /// </summary>
        private const int iter_max_default = 100;
        /// <summary>
        /// The test is _iter &gt; nstab_default, so iterations 0 through 5 (six in all) use the
        /// damping stab_default = 0.25. From iteration 6 on, the full Newton step is taken.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        /// <summary>
        /// This is the temperature increment for the forward-difference slope dp_dT in T_B_p and
        /// T_D_p.
        /// </summary>
        private const double dT_step = 0.003556975781763431;
        private const double dv_step = 2.157098436123397e-08;
        // Specific functions
        public override double get_const_pcr
        {
            get
            {
                return pcr;
            }
        }
        public override double get_const_Tcr
        {
            get
            {
                return Tcr;
            }
        }
        public override double get_const_vcr
        {
            get
            {
                return vcr;
            }
        }
        public override double get_const_R
        {
            get
            {
                return R;
            }
        }
        public override double get_const_pmin
        {
            get
            {
                return pmin;
            }
        }
        public override double get_const_pmax
        {
            get
            {
                return pmax;
            }
        }
        public override double get_const_Tmin
        {
            get
            {
                return Tmin;
            }
        }
        public override double get_const_Tmax
        {
            get
            {
                return Tmax;
            }
        }
        public override double get_const_vmax
        {
            get
            {
                return vmax;
            }
        }
        // Specific equation of states
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            // This temperature factor is shared by all four volume terms. At T = Tcr its exponent
            // is -mh_K, about -5.109.
            double alpha_v = Refrigerant.exp(-mh_K * T / Tcr);
            // If v equals mh_b, _b is zero and the divisions below yield infinities. If v is below
            // mh_b, _b is negative.
            double _b = v - mh_b;
            p = R * T / _b;
            double c_b = _b;
            // c_b is multiplied before it is used, so term i is divided by _b^(i+2). With _b =
            // 0.01 the four denominators are 1e-4, 1e-6, 1e-8 and 1e-10.
            for (int i = 0; i < 4; i++)
            {
                c_b *= _b;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * alpha_v) / (c_b);
            }
            // mh_extended is false in this class, so the block below is skipped and only the four
            // terms above contribute. The index-4 entries of mh_A, mh_B and mh_C are also 0.
            double alpha = 0.0 * v;
            if (mh_extended && alpha < 50)
            {
                double exp_alpha = Refrigerant.exp(alpha);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * alpha_v) / (
                    exp_alpha * (1.0 + 0.0 * exp_alpha));
            }
            return true; // Since all inputs were given, we are sure nothing changed.
        }
        /// <summary>
        /// Enthalpy at (T, v) is the sum of volume terms from mh_A and mh_C, an integrated heat
        /// capacity and p*v - R*T. The pressure comes from p_Tv, which in this class always returns
        /// true, so the NaN path is reached only if p_Tv is overridden.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p_;
            if (!this.p_Tv(ref T, ref v, out p_))
            {
                h = Double.NaN;
                return false;
            }
            double _b = v - mh_b;

            double part1 = 0.0;
            double part2 = 0.0;
            double c_b = _b;
            double c_exp = 0;
            // With mh_offset = 2 the divisor is (i + 1)*_b^(i + 1), and it is set before c_b
            // advances. For example, i = 0 gives 1*_b and i = 3 gives 4*_b^4, one power lower than
            // the matching p_Tv term.
            for (int i = 0; i < 4; i++)
            {
                c_exp = (i - 1 + mh_offset) * c_b;
                c_b = _b * c_b;
                part1 += mh_A[i] / c_exp;
                part2 += mh_C[i] / c_exp;
            }
            double alpha = 0.0 * v;
            if (mh_extended && alpha < 40)
            {
                double exp_alpha = Refrigerant.exp(-alpha);
                double DclogexpPK3_dalpha = Double.PositiveInfinity * (
                    exp_alpha - 0.0 * (1 + Double.PositiveInfinity * exp_alpha)
                );
                part1 += mh_A[4] * DclogexpPK3_dalpha;
                part2 += mh_C[4] * DclogexpPK3_dalpha;
            }
            // The C sum takes the factor exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr). At T = Tcr the bracket
            // is 1 + 5.109 = 6.109.
            part2 = Refrigerant.exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * part2;

            // ideal gas part
            double idealgas = 0;
            // This integrates the heat-capacity polynomial: entries 0 to 4 add
            // mh_cp[i]*T^(i+1)/(i+1), and entry 5 then adds mh_cp[5]*ln T.
            c_exp = T;
            for (int i = 0; i < 5; i++)
            {
                idealgas += mh_cp[i] * c_exp / (1 + i);
                c_exp *= T;
            }
            idealgas += mh_cp[5] * Refrigerant.log(T);
            c_exp = T;
            // Entries 6 to 8 come from negative powers: i = 6 adds -mh_cp[6]/T, i = 7 adds
            // -mh_cp[7]/(2T^2) and i = 8 adds -mh_cp[8]/(3T^3). mh_cp[8] is 0 here.
            for (int i = 6; i < 9; i++)
            {
                idealgas += mh_cp[i] / ((5 - i) * c_exp);
                c_exp *= T;
            }

            // The pressure from p_Tv enters the enthalpy only through this p*v - R*T term.
            double residual = p_ * v - R * T;

            h = part1 + part2 + idealgas + residual + 0.0;

            return true;
        }
        /// <summary>
        /// Entropy uses the same _b divisors as h_Tv, with the mh_B sum in place of the mh_A sum, a
        /// heat-capacity integral divided by T, a log volume term and the fixed offset mh_sref.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p_;
            if (!this.p_Tv(ref T, ref v, out p_))
            {
                s = Double.NaN;
                return false;
            }
            double _b = v - mh_b;

            double part1 = 0.0;
            double part2 = 0.0;
            double c_b = _b;
            double c_exp = 0;
            // The divisors are the same as in h_Tv, (i + 1)*_b^(i + 1), but part1 now sums mh_B,
            // the T-linear coefficients of the pressure terms.
            for (int i = 0; i < 4; i++)
            {
                c_exp = (i - 1 + mh_offset) * c_b;
                c_b = _b * c_b;
                part1 += mh_B[i] / c_exp;
                part2 += mh_C[i] / c_exp;
            }
            double alpha = 0.0 * v;
            if (mh_extended && alpha < 40)
            {
                double exp_alpha = Refrigerant.exp(-alpha);
                double DclogexpPK3_dalpha = Double.PositiveInfinity * (
                    exp_alpha - 0.0 * (1 + Double.PositiveInfinity * exp_alpha)
                );
                part1 += mh_A[4] * DclogexpPK3_dalpha;
                part2 += mh_C[4] * DclogexpPK3_dalpha;
            }
            // part1 enters with a minus sign. The C sum is scaled by mh_K/Tcr*exp(-mh_K*T/Tcr)
            // instead of the enthalpy factor.
            part1 = -part1;
            part2 = mh_K * Refrigerant.exp(-mh_K * T / Tcr) / Tcr * part2;

            // ideal gas part
            double idealgas = mh_cp[0] * Refrigerant.log(T);
            // This integrates heat capacity over T: mh_cp[0]*ln T first, then mh_cp[i]*T^i/i for i
            // = 1 to 4.
            c_exp = T;
            for (int i = 1; i < 5; i++)
            {
                idealgas += mh_cp[i] * c_exp / i;
                c_exp *= T;
            }
            c_exp = T;
            // Here i = 5 adds -mh_cp[5]/T and i = 6 adds -mh_cp[6]/(2T^2), up to i = 8 with
            // divisor -4T^4. Each index maps to one power lower than in h_Tv.
            for (int i = 5; i < 9; i++)
            {
                idealgas += mh_cp[i] / ((4 - i) * c_exp);
                c_exp *= T;
            }

            // The log argument (v - mh_b)/T is positive only when v exceeds mh_b.
            double resid_vol = R * Refrigerant.log((_b) / T);

            // mh_sref is a fixed offset, so entropy differences between states do not depend on
            // it.
            s = part1 + part2 + idealgas + resid_vol + mh_sref;

            return true;
        }

        // Boundaries
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // This evaluates the boundary pressure at T from the 26 coefficients in
            // bnd_p_T_B_coeffs. The reliability flag from evaluate_cheb_1d is returned unchanged,
            // while the loops in T_B_p ignore it.
            bool reliable = Refrigerant.evaluate_cheb_1d(Tmin, 75.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return reliable;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            // This is the same evaluation as bnd_p_T_B, but from the 26 coefficients of
            // bnd_p_T_D_coeffs.
            bool reliable = Refrigerant.evaluate_cheb_1d(Tmin, 75.5, ref bnd_p_T_D_coeffs, ref T, out _out);
            return reliable;
        }

        // Inverts
        public override bool T_B_p(ref double p_sat, out double T)
        {
            // The search starts halfway between Tmin and Tcr: (133.15 + 291.555)/2 = 212.353.
            double T0 = (Tcr + Tmin) / 2.0;
            double T1 = T0,
                   p0, p1, 
                   dp_dT, 
                   stabilizing_factor;
            // Each pass calls bnd_p_T_B twice, at T0 and at T0 + dT_step, to form a slope, then
            // moves T0 by a damped Newton step.
            for (int _iter = 0; _iter < iter_max_default; _iter++)
            {
                // Define our x and y that will be compared
                bnd_p_T_B(T0, out p0);

                T1 = T0 + dT_step;
                bnd_p_T_B(T1, out p1);
                dp_dT = (p1 - p0) / dT_step;

                // After investigating this, the stability issues are from the start of the curve fit
                // TTherefore, the stabilizing factor will be reduced after about 5 iterations have occured
                if (_iter > nstab_default)
                    stabilizing_factor = 1.0;
                else
                    stabilizing_factor = stab_default;

                // If p0 is above p_sat and dp_dT is positive, T1 falls below T0. With factor 0.25,
                // only a quarter of the full Newton correction is applied.
                T1 = T0 - stabilizing_factor * (p0 - p_sat) / dp_dT;

                // Success requires both the step and the pressure mismatch to be below 1e-9 by
                // rel_diff, so a result is accepted only once the update has settled and the curve
                // matches p_sat.
                if (rel_diff(ref T0, ref T1) < rel_diff_limit && rel_diff(ref p0, ref p_sat) < rel_diff_limit)
                {
                    T = T1;
                    return true;
                }

                T0 = T1;
            }
            // This point is reached after 100 passes in which the two tests never held together.
            T = Double.NaN;
            return false;
        }
        /// <summary>
        /// This uses the same damped Newton scheme and starting point as T_B_p, applied to the
        /// curve from bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T0 = (Tcr + Tmin) / 2.0;
            double T1 = T0,
                   p0, p1,
                   dp_dT,
                   stabilizing_factor;
            for (int _iter = 0; _iter < iter_max_default; _iter++)
            {
                // Define our x and y that will be compared
                bnd_p_T_D(T0, out p0);

                T1 = T0 + dT_step;
                bnd_p_T_D(T1, out p1);
                dp_dT = (p1 - p0) / dT_step;

                // After investigating this, the stability issues are from the start of the curve fit
                // TTherefore, the stabilizing factor will be reduced after about 5 iterations have occured
                if (_iter > nstab_default)
                    stabilizing_factor = 1.0;
                else
                    stabilizing_factor = stab_default;

                T1 = T0 - stabilizing_factor * (p0 - p_sat) / dp_dT;

                // As in T_B_p, both the step size and the pressure mismatch must be below 1e-9 for
                // T1 to be returned.
                if (rel_diff(ref T0, ref T1) < rel_diff_limit && rel_diff(ref p0, ref p_sat) < rel_diff_limit)
                {
                    T = T1;
                    return true;
                }

                T0 = T1;
            }
            T = Double.NaN;
            return false;
        }

        // Equation-Specific Constants
        List<double> mh_A = new List<double>
        {
            -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0
        };
        /// <summary>
        /// mh_A, mh_B and mh_C hold the constant, T-linear and exp(-mh_K*T/Tcr) coefficients of
        /// each pressure term. Index 4 is read only inside the mh_extended branches.
        /// </summary>
        List<double> mh_B = new List<double>
        {
            0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0
        };
        List<double> mh_C = new List<double>
        {
            -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0
        };
        bool mh_extended = false;
        /// <summary>
        /// These nine heat-capacity coefficients map as follows: indices 0 to 4 multiply T^0 to
        /// T^4, and indices 5 to 8 multiply 1/T to 1/T^4, which is how the integrals in h_Tv and
        /// s_Tv treat them.
        /// </summary>
        List<double> mh_cp = new List<double>
        {
            614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.77406160
            , 1833583557.29903, 0
        };
        /// <summary>
        /// Every volume formula divides by powers of v - mh_b.
        /// </summary>
        const double mh_b = 7.836150174561825E-04;
        /// <summary>
        /// mh_K sets how fast the factor exp(-mh_K*T/Tcr) decays with T.
        /// </summary>
        const double mh_K = 5.108610128493509;
        const double mh_alpha = 0;
        const double mh_cdot = 0;
        const double mh_href = 0;
        /// <summary>
        /// This is the constant added to every entropy value from s_Tv.
        /// </summary>
        const double mh_sref = -1306.7449553442102;
        /// <summary>
        /// This is added to i - 1 in the h_Tv and s_Tv divisors; the value 2 makes them i + 1.
        /// </summary>
        const int mh_offset = 2;

        // Boundaries
        List<double> bnd_p_T_B_coeffs = new List<double>
        {
            1043529.85065596, 1614696.90847353, 735520.037077157, 180420.875325296, 17039.9740378577, 324.581875660163, 934.484800470761, 345.832577906637
            , 87.6060535871892, 45.8017511717789, 20.9739024652549, 9.23441538962445, 4.54697749037751, 2.20277473637349, 1.03706466868296, 0.436750209356346
            , 0.117316927737279, -0.0446054097316909, -0.104263692179711, -0.107407135443901, -0.0688413212506846, -0.029803757953207, 0.00805330318399065
            , 0.00620581606094579, 0.00377024093946593, -0.0325629325381727
        };
        /// <summary>
        /// Each boundary list has 26 coefficients, read only through evaluate_cheb_1d together with
        /// Tmin and 75.5.
        /// </summary>
        List<double> bnd_p_T_D_coeffs = new List<double>
        {
            1033611.79345869, 1599223.34505387, 728592.209017684, 180156.557569743, 18717.8275539775, 1360.65773446462, 1341.24147571247
            , 492.812290307035, 163.098889557519, 90.1882160622737, 38.4505208612397, 23.202116836058, 11.1264701446178, 5.06094367755233, 4.47261965606443, 1.14556633215006
            , 1.03235805738925, 0.814737315422551, -0.114772722276799, 0.355821877676689, 0.116150284410949, 0.0054629830591707
            , 0.281037798439393, 0.0554340712711783, 0.100332540512717, 0.0804275182194862
        };
    }
}

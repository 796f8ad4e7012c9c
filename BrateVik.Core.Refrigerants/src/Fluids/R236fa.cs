/*
 * Models R236fa with an equation of state that gives pressure from temperature T and specific
 * volume v, together with two fitted temperature-to-pressure curves and their inverses. p_Tv
 * builds pressure from a term R*T/(v - mh_b) plus four terms in powers of (v - mh_b). h_Tv and
 * s_Tv call p_Tv first and return NaN and false if it fails. Otherwise they add residual terms,
 * integrated from the same coefficients, to ideal parts integrated from the mh_cp polynomial.
 * bnd_p_T_B and bnd_p_T_D evaluate coefficient series through the base class, and T_B_p and T_D_p
 * invert them with a damped finite-difference Newton iteration.
 */
using BrateVik.Core.Refrigerants;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Refrigerant model for R236fa
    /// </summary>
    [RefrigerantDescriber(Fluid = "R236fa")]
    public class R236fa : Refrigerant, IRefrigerant, IDisposable
    {
        /// <summary>
        /// Entry i sits in the pressure term over (v - mh_b)^(i+2) in p_Tv and is integrated into
        /// hR1 in h_Tv; entry 4 is read only inside the mh_extended branches.
        /// </summary>
        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0.0
        };
        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0.0
        };
        /// <summary>
        /// These coefficients are multiplied by exp(-mh_K*T/Tcr), so h_Tv and s_Tv sum them apart
        /// from the others (hR2, sR2) and apply the T-dependent factor once afterwards.
        /// </summary>
        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0
        };
        /// <summary>
        /// While false, the fifth-coefficient blocks in p_Tv, h_Tv and s_Tv are skipped, and only
        /// entries 0 to 3 of mh_A, mh_B and mh_C take part.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Entries 0 to 4 multiply T^0 to T^4, entry 5 multiplies 1/T and entries 6 to 8 multiply
        /// 1/T^2 to 1/T^4. That is why h_Tv turns entry 5 into a logarithm and s_Tv turns entry 0
        /// into one.
        /// </summary>
        private List<double> mh_cp = new List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0
        };
        private List<double> bnd_p_T_B_coeffs = new List<double>() { 696360.046917034, 1068605.94258859, 479353.147669637, 117925.016160453, 12824.324820487, 686.469152280018, 515.412261951683, 181.764261050021, 44.8980137476389, 18.1467333248324, 6.31851641227056, 2.22097208449451, 1.16040450458792, 0.601564431634254, 0.244466703553836, 0.0923887094439564, 0.0511484531311126, 0.031096521484745, 0.0125694524460995, 0.00342685079502305, 0.00201884531138908, 0.00182738007290505, 0.000896111893172079, 0.000233282326356239, 8.04573684481902E-05, 9.90054144433468E-05
        };
        private List<double> bnd_p_T_D_coeffs = new List<double>() { 696360.046917016, 1068605.94258861, 479353.147669605, 117925.016160489, 12824.3248204546, 686.469152291274, 515.41226195736, 181.764261037148, 44.8980137617901, 18.1467333012274, 6.31851642644529, 2.22097207927353, 1.16040450517399, 0.601564426201076, 0.24446671584182, 0.0923887090240271, 0.0511484501859184, 0.0310965160518731, 0.0125694492115305, 0.00342686736615606, 0.00201881898375375, 0.00182739163554757, 0.000896105787981244, 0.00023328630208808, 8.04580877610886E-05, 9.90063932312368E-05
        };
        public override string Fluid
        {
            get { return "R236fa"; }
        }
        #region Constants

        public const double pcr = 3200000.0;
        public const double Tcr = 398.07;
        public const double vcr = 0.0018139232593325394;
        public const double R = 54.68657818024921;
        public const double pmin = 1685.329345766664;
        public const double pmax = 2376525.9104105826;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 383.15;
        public const double vmin = 0.0006067516795719831;
        public const double vmax = 12.430051356281842;

        /// <summary>
        /// T_B_p and T_D_p stop only when both the relative step in T and the relative mismatch
        /// between p_eval and p_sat fall below this value in the same pass.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = double.Epsilon;
        private const int iter_max_default = 100;
        /// <summary>
        /// Passes n = 0 to 5 of T_B_p and T_D_p take quarter steps, and from n = 6 on they take the
        /// full Newton step.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        private const double dT_step = 0.004856454;
        private const double dv_step = 2.212986376385698e-08;
        /// <summary>
        /// With mh_offset = 2, the divisor (i - 1 + mh_offset) in h_Tv and s_Tv is i + 1, that is
        /// 1, 2, 3 and 4.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Every residual term works with b = v - mh_b, so v has to stay above this value for b and
        /// the 1/b powers to stay positive.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;

        #endregion Constants

        public override double get_const_pcr
        {
            get { return pcr; }
        }

        public override double get_const_Tcr
        {
            get { return Tcr; }
        }

        public override double get_const_vcr
        {
            get { return vcr; }
        }

        public override double get_const_R
        {
            get { return R; }
        }

        public override double get_const_pmin
        {
            get { return pmin; }
        }

        public override double get_const_pmax
        {
            get { return pmax; }
        }

        public override double get_const_Tmin
        {
            get { return Tmin; }
        }

        public override double get_const_Tmax
        {
            get { return Tmax; }
        }

        public override double get_const_vmax
        {
            get { return vmax; }
        }



 
        
        /// <summary>
        /// p = R*T/b + sum over i = 0..3 of (mh_A[i] + mh_B[i]*T +
        /// mh_C[i]*exp(-mh_K*T/Tcr))/b^(i+2), with b = v - mh_b. T and v are not modified here.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exparg = -mh_K * T / Tcr;

            double b = v - mh_b;
            p = R * T / b;
           
            double tmpb1 = b;

            // tmpb1 is multiplied before use, so the divisors run b^2 to b^5; for b = 0.5 they are
            // 0.25, 0.125, 0.0625 and 0.03125.
            for (int i = 0; i < 4; ++i)
            {
                tmpb1 *= b;

                p = p + (mh_A[i] + mh_B[i] * T + mh_C[i] * exp(exparg)) / tmpb1;
    
            }

            exparg = 0.0 * v; //Note that this is always 0
            double eterm;
            if ((mh_extended) && (exparg < 50.0))
            {
                eterm = exp(exparg);
                p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * exp(-mh_K * T / Tcr)) / (eterm * (1 + mh_alpha * eterm));

            }

            return true;
       
        }
        /// <summary>
        /// Enthalpy is the sum of hR1 and hR2 from the pressure coefficients, hO from mh_cp, the
        /// departure p*v - R*T (using p from p_Tv) and mh_href.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p = -1.0; 

            if (!p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;                
                return false;
            }

            var b = v - mh_b;
            double hR1 = 0.0, hR2 = 0.0;

            double b_pow, term;
            term = b; 
            b_pow = 0.0; 
            // The divisors are (i+1)*b^(i+1), from 1*b up to 4*b^4. This is one power below each
            // pressure term, as integrating 1/b^(i+2) over v gives.
            for (int i = 0; i < 4; i++)
            {
                b_pow = (i - 1 + mh_offset) * term;
                term = b * term;

                hR1 += mh_A[i] / b_pow;
                hR2 += mh_C[i] / b_pow;
            }

            
            double epsilon = 0.0 * v;

            if ((mh_extended) && (epsilon < 40.0))
            {
                double etmp = -epsilon;
                double eterm = exp(etmp);
                double dterm = (1.0 / mh_alpha) * (eterm - mh_alpha * (1.0 + (1.0 / mh_alpha) * eterm));

                hR1 += mh_A[4] * dterm;
                hR2 += mh_C[4] * dterm;

            }
            // The factor exp(-x)*(1 + x), with x = mh_K*T/Tcr, equals f - T*df/dT for f = exp(-x).
            // The same combination applied to mh_B[i]*T cancels, so mh_B has no part in h.
            hR2 = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * hR2;

            double hO = 0.0;
            b_pow = T; 
            for (int i = 0; i < 5; ++i)
            {
                hO += mh_cp[i] * b_pow / (1.0 + i);
                b_pow *= T;
            }
            hO += mh_cp[5] * log(T);

            // Entries 6 to 8 integrate to cp6/(-1*T), cp7/(-2*T^2) and cp8/(-3*T^3), so the
            // divisor (5 - i) is negative for each of them.
            b_pow = T; 
            for (int i = 6; i < 9; i++)
            {
                hO += mh_cp[i] / ((5 - i) * b_pow);
                b_pow *= T;
            }

            double hdR = p * v - R * T;


            h = hR1 + hR2 + hO + hdR + mh_href;

            return true;
        }

        /// <summary>
        /// Entropy sums sR1, sR2, the ideal part s0 from mh_cp divided by T, R*log(b/T) and
        /// mh_sref. p_Tv is called only for its success flag; its pressure is not used afterwards.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p = -1.0;

            if (!p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }

            double b = v - mh_b;

            double sR1 = 0.0, sR2 = 0.0, term, b_pow;

            term = b; b_pow = 0.0;
            for (int i = 0; i < 4; i++)
            {
                b_pow = (i - 1 + mh_offset) * term;
                term = b * term;

                sR1 += mh_B[i] / b_pow;
                sR2 += mh_C[i] / b_pow;

            }

            double epsilon = 0.0 * v;

            if ((mh_extended) && (epsilon < 40))
            {
                double etmp = -epsilon;
                double eterm = exp(etmp);
                double dterm = (1.0 / mh_alpha) * (eterm - mh_alpha * (1.0 + (1.0 / mh_alpha) * eterm));

                sR1 += mh_A[4] * dterm;
                sR2 += mh_C[4] * dterm;

            }
            // Integrating each T-derivative of the pressure terms over v brings a minus sign. The
            // mh_C part gets a second minus from differentiating exp(-mh_K*T/Tcr), so only sR1 is
            // negated.
            sR1 = -sR1;

            sR2 = mh_K * exp(-mh_K * T / Tcr) / Tcr * sR2;

            double s0 = 0.0;
            term = T;
            s0 = mh_cp[0] * log(T);
            for (int i = 1; i < 5; i++)
            {
                s0 += mh_cp[i] * term / i;
                term = term * T;
            }

            term = T;
            for (int i = 5; i < 9; i++)
            {
                s0 += mh_cp[i] / ((4 - i) * term);
                term *= T;
            }

            double sdR = R * log(b / T);
            s = sR1 + sR2 + s0 + sdR + mh_sref;

            return true;
        }

        /// <summary>
        /// Passes Tmin, tbnd_lim and the B coefficient list to the base-class evaluate_cheb_1d, and
        /// returns its flag unchanged, with the value in _out.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            const double tbnd_lim=90.0      ;

            bool chk = evaluate_cheb_1d(Tmin, tbnd_lim, ref bnd_p_T_B_coeffs, ref T, out _out);

            return chk;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            const double tbnd_lim=90.0      ;

           bool chk = evaluate_cheb_1d(Tmin, tbnd_lim, ref bnd_p_T_D_coeffs, ref T, out _out);

            return chk;
        }

        /// <summary>
        /// Starts at T = 300.61 and iterates up to iter_max_default times. It returns the converged
        /// T with true, or NaN with false.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_init = 300.61;

            double T_old, p_eval, diff, p_new, dTdp, delta;

            for (int n = 0; n < iter_max_default; ++n)
            {
                bnd_p_T_B(T_init, out p_eval);

                T_old = T_init + dT_step;

                bnd_p_T_B(T_old, out p_new);

                // Despite its name, this is the pressure change per unit T: (p(T + dT_step) -
                // p(T))/dT_step.
                dTdp = (p_new - p_eval) / dT_step;

                // Worked case: with p_eval - p_sat = 10000 and a slope of 4000, passes 0 to 5 move
                // T by 0.25*2.5 = 0.625, and later passes move it by the full 2.5.
                if(n > nstab_default)
                {
                    delta = 1.0;
                }
                else
                {
                    delta = 0.25;
                }


                T_old = T_init - delta * (p_eval - p_sat) / dTdp;
                diff = rel_diff(ref T_init, ref T_old);

                // On success the returned value is the new iterate T_old, one step past the T that
                // p_eval was computed at.
                if ((diff < rel_diff_limit) && (rel_diff(ref p_eval, ref p_sat) < rel_diff_limit))
                {
                    T = T_old;
                    return true;
                }

                T_init = T_old;
            }


            T = double.NaN; //'can not converge
            return false;
        }

        /// <summary>
        /// Same iteration as T_B_p, run on the D curve, with the same start, damping and
        /// tolerances.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_init = 300.61;

            double T_old, p_eval, diff, p_new, dTdp, delta;

            for (int n = 0; n < iter_max_default; ++n)
            {
                bnd_p_T_D(T_init, out p_eval);

                T_old = T_init + dT_step;

                bnd_p_T_D(T_old, out p_new);

                dTdp = (p_new - p_eval) / dT_step;

                if (n > nstab_default)
                {
                    delta = 1.0;
                }
                else
                {
                    delta = 0.25;
                }


                T_old = T_init - delta * (p_eval - p_sat) / dTdp;
                diff = rel_diff(ref T_init, ref T_old);

                if ((diff < rel_diff_limit) && (rel_diff(ref p_eval, ref p_sat) < rel_diff_limit))
                {
                    T = T_old;
                    return true;
                }

                T_init = T_old;
            }


            T = double.NaN; //'can not converge
            return false;
        }



        
        
    }
}

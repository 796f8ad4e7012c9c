/*
 * Models R245fa with an equation of state that gives pressure from temperature T and specific
 * volume v, plus two fitted temperature-to-pressure curves and their inverses. p_Tv sums a term
 * R*T/(v - mh_b) and four terms in inverse powers of (v - mh_b), with coefficients mh_A, mh_B and
 * mh_C. h_Tv and s_Tv call p_Tv first, give NaN and false on failure, and then add residual terms
 * integrated from those coefficients to ideal parts integrated from mh_cp. bnd_p_T_B and bnd_p_T_D
 * evaluate coefficient series through the base-class evaluate_cheb_1d, and T_B_p and T_D_p invert
 * them with a damped Newton loop using a forward-difference slope.
 */
using BrateVik.Core.Refrigerants;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Refrigerant model for R245fa
    /// </summary>
    [RefrigerantDescriber(Fluid = "R245fa")]
    public class R245fa : Refrigerant, IRefrigerant, IDisposable
    {
        /// <summary>
        /// mh_A[i] is the constant part of the pressure term over (v - mh_b)^(i+2); h_Tv integrates
        /// it into hR1. Entry 4 is read only when mh_extended is true.
        /// </summary>
        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0.0
        };
        /// <summary>
        /// mh_B[i]*T is the T-linear part of each pressure term. Only s_Tv integrates it, into sR1,
        /// because in enthalpy the mh_B contribution cancels.
        /// </summary>
        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0.0
        };
        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0
        };
        /// <summary>
        /// While false, the extra fifth-coefficient term in p_Tv, h_Tv and s_Tv is skipped.
        /// </summary>
        private bool mh_extended = false;
        /// <summary>
        /// Heat-capacity polynomial in T: entries 0 to 4 multiply T^0 to T^4, entry 5 multiplies
        /// 1/T and entries 6 to 8 multiply 1/T^2 to 1/T^4.
        /// </summary>
        private List<double> mh_cp = new List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0
        };
        private List<double> bnd_p_T_B_coeffs = new List<double>() { 660904.431956187, 1039408.79668938, 498159.912381772, 135022.393081059, 15626.3393632313, -138.718432332436, 312.315930139032, 185.365838667297, 24.3429845594129, 7.85139886002391, 4.21659918331826, 1.20082443623774, 0.411350015229737, 0.168483818530325, 0.0615718371812943, 0.0235501694947251, 0.00938218151448064, 0.00376130129470793, 0.00154293009350741, 0.000646117036764169, 0.000276863556076185, 0.000121464943997733, 5.39091200392951E-05, 2.47121224586015E-05, 1.05427347463679E-05, 5.03083648204395E-06
        };
        private List<double> bnd_p_T_D_coeffs = new List<double>() { 660904.431956187, 1039408.79668938, 498159.912381744, 135022.393081083, 15626.3393632038, -138.718432318751, 312.315930143162, 185.365838668625, 24.3429845381339, 7.85139886686318, 4.21659918967955, 1.20082443011921, 0.411350018000407, 0.168483797273709, 0.0615718765495451, 0.0235501267542943, 0.00938223871612401, 0.00376124523814524, 0.00154295524856995, 0.000646105900901593, 0.000276858494116848, 0.000121474512067748, 5.3908107742417E-05, 2.46972258450173E-05, 1.05645680605297E-05, 4.99722469397408E-06
        };
        public override string Fluid
        {
            get { return "R245fa"; }
        }
        #region Constants

        public const double pcr = 3651000.0;
        public const double Tcr = 427.01;
        public const double vcr = 0.0019251658483452432;
        public const double R = 62.0260173188786;
        public const double pmin = 544.9574133249619;
        public const double pmax = 2349519.1294024396;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 423.15;
        public const double vmin = 0.0006353514266716036;
        public const double vmax = 48.159664840150405;

        /// <summary>
        /// Relative tolerance that T_B_p and T_D_p require both of the T step and of the pressure
        /// mismatch before they accept a result.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = double.Epsilon;
        private const int iter_max_default = 100;
        /// <summary>
        /// The first six passes (n = 0 to 5) of T_B_p and T_D_p use a damping factor of 0.25; later
        /// passes use 1.0.
        /// </summary>
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        /// <summary>
        /// Forward-difference step in T for the slope estimate in T_B_p and T_D_p.
        /// </summary>
        private const double dT_step = 0.005209522;
        private const double dv_step = 2.3487023349811966e-08;
        /// <summary>
        /// Makes the divisor (i - 1 + mh_offset) in h_Tv and s_Tv equal to i + 1.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// All residual terms use b = v - mh_b, so callers need v above this value for b to be
        /// positive.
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
        /// Returns p = R*T/b + sum over i = 0..3 of (mh_A[i] + mh_B[i]*T +
        /// mh_C[i]*exp(-mh_K*T/Tcr))/b^(i+2), with b = v - mh_b; the result is always true.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exparg = -mh_K * T / Tcr;

            double b = v - mh_b;
            p = R * T / b;
           
            double tmpb1 = b;

            // tmpb1 is squared on the first pass, so i = 0 divides by b^2 and i = 3 by b^5; with b
            // = 0.1 these are 0.01 and 0.00001.
            for (int i = 0; i < 4; ++i)
            {
                tmpb1 *= b;

                p = p + (mh_A[i] + mh_B[i] * T + mh_C[i] * exp(exparg)) / tmpb1;
    
            }

            exparg = 0.0 * v; //Note that this is always 0
            double eterm;
            // The term from entry 4 of each coefficient list, added only when mh_extended is true,
            // with exparg kept below 50 before exp is taken.
            if ((mh_extended) && (exparg < 50.0))
            {
                eterm = exp(exparg);
                p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * exp(-mh_K * T / Tcr)) / (eterm * (1 + mh_alpha * eterm));

            }

            return true;
       
        }
        /// <summary>
        /// Adds hR1 and hR2 (residual), hO (integral of mh_cp over T), the departure p*v - R*T and
        /// mh_href. The pressure comes from p_Tv, and its failure leaves h as NaN.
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
            // b_pow takes the values 1*b, 2*b^2, 3*b^3 and 4*b^4, so each sum term is
            // coefficient/((i+1)*b^(i+1)).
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
            // exp(-x)*(1 + x), with x = mh_K*T/Tcr, is f - T*df/dT for f = exp(-x). It depends
            // only on T, so it is applied once to the summed mh_C terms.
            hR2 = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * hR2;

            double hO = 0.0;
            b_pow = T; 
            for (int i = 0; i < 5; ++i)
            {
                hO += mh_cp[i] * b_pow / (1.0 + i);
                b_pow *= T;
            }
            hO += mh_cp[5] * log(T);

            // Entries 6 to 8 give cp_i/((5 - i)*T^(i-5)): cp6/(-T), cp7/(-2*T^2) and cp8/(-3*T^3).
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
        /// Adds sR1 and sR2 (residual), s0 (integral of mh_cp/T), R*log(b/T) and mh_sref. p_Tv is
        /// called only to check that it succeeds.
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
            // Uses the same divisors as h_Tv but sums mh_B and mh_C, the coefficients whose terms
            // depend on T.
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
            // The v-integral of the T-derivative of each pressure term carries a minus sign. For
            // mh_C it is cancelled by the minus from differentiating exp(-mh_K*T/Tcr), so only sR1
            // is negated.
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
        /// Unlike the other fluids, the first argument here is the local constant tmax, which
        /// equals Tmin up to round-off. tbnd_lim and the B coefficients follow, and
        /// evaluate_cheb_1d's flag is returned with the value in _out.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            const double tbnd_lim=99.99999999999987      ;
            const double tmax=203.15000000000023   ;

            bool chk = evaluate_cheb_1d(tmax, tbnd_lim, ref bnd_p_T_B_coeffs, ref T, out _out);

            return chk;
        }
        /// <summary>
        /// Same evaluation as bnd_p_T_B, using the D coefficient list.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            const double tbnd_lim=99.99999999999987      ;
            const double tmax=203.15000000000023   ;

           bool chk = evaluate_cheb_1d(tmax, tbnd_lim, ref bnd_p_T_D_coeffs, ref T, out _out);

            return chk;
        }

        /// <summary>
        /// Newton solve for the T at which bnd_p_T_B equals p_sat, starting at 315.08. It returns
        /// NaN and false if iter_max_default passes do not converge.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_init = 315.08;

            double T_old, p_eval, diff, p_new, dTdp, delta;

            for (int n = 0; n < iter_max_default; ++n)
            {
                bnd_p_T_B(T_init, out p_eval);

                T_old = T_init + dT_step;

                bnd_p_T_B(T_old, out p_new);

                // Pressure change per unit T over one dT_step, used as the Newton slope.
                dTdp = (p_new - p_eval) / dT_step;

                // Example: a pressure error of 5000 with a slope of 5000 moves T by 0.25 in passes
                // 0 to 5, and by 1.0 from pass 6 on.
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

                // Both the T step and the pressure mismatch must pass the tolerance; the accepted
                // T is the freshly computed T_old.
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
        /// Same scheme as T_B_p, applied to bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_init = 315.08;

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

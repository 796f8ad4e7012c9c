/*
 * Models R290 with an equation of state that gives pressure from temperature T and specific volume
 * v, and provides two fitted temperature-to-pressure curves with their inverses. p_Tv combines
 * R*T/(v - mh_b) with four inverse-power terms in (v - mh_b). h_Tv and s_Tv each call p_Tv first
 * and stop with NaN and false if it fails. Otherwise they build residual parts from the same
 * coefficients and ideal parts from the mh_cp polynomial. bnd_p_T_B and bnd_p_T_D delegate to the
 * base-class evaluate_cheb_1d, and T_B_p and T_D_p find the temperature for a given pressure on
 * those curves with a damped Newton iteration.
 */
using BrateVik.Core.Refrigerants;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R290")]
    public class R290 : Refrigerant, IRefrigerant, IDisposable
    {
        /// <summary>
        /// Constant parts of the four pressure terms, dividing by (v - mh_b)^2 to (v - mh_b)^5.
        /// Entry 4 is read only inside the mh_extended branches.
        /// </summary>
        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0.0
        };
        /// <summary>
        /// T-linear parts of the pressure terms. s_Tv integrates them into sR1, and h_Tv leaves
        /// them out because they cancel there.
        /// </summary>
        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0.0
        };
        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0
        };
        private bool mh_extended = false;
        /// <summary>
        /// Entries 0 to 4 multiply T^0 to T^4, entry 5 multiplies 1/T and entries 6 to 8 multiply
        /// 1/T^2 to 1/T^4. h_Tv integrates this over T, and s_Tv integrates it after dividing by T.
        /// </summary>
        private List<double> mh_cp = new List<double>() { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0
        };
        private List<double> bnd_p_T_B_coeffs = new List<double>() { 1209482.02066979, 1795081.55572257, 731459.8398279, 150818.353706523, 12173.0998803206, 1678.09600135453, 1216.85201367626, 415.19782319236, 162.797806700545, 79.8444887637362, 39.9747664683789, 22.1428845400279, 12.6881488759645, 7.05474286431431, 3.71662269520473, 1.88442745137711, 1.00885744300031, 0.64451083283389, 0.477354604504997, 0.352415547275309, 0.228547275893526, 0.126004402364915, 0.0570770256152142, 0.0278152369840104, 0.0146692300342811, 0.0146853521382677
        };
        private List<double> bnd_p_T_D_coeffs = new List<double>() { 1209482.02066975, 1795081.55572263, 731459.839827843, 150818.353706588, 12173.0998802665, 1678.09600139515, 1216.8520136642, 415.197823190762, 162.797806681848, 79.8444887669659, 39.9747664768643, 22.1428845441837, 12.6881488787573, 7.05474282296294, 3.71662275779464, 1.884427401496, 1.00885747465699, 0.644510773425552, 0.47735468420037, 0.352415469417447, 0.228547324855112, 0.126004364025233, 0.0570770382118511, 0.0278152286962704, 0.0146692317877928, 0.014685304681714
        };

        public override string Fluid
        {
            get { return "R290"; }
        }
        #region Constants

        public const double pcr = 4251200.0;
        public const double Tcr = 369.89;
        public const double vcr = 0.004535597866636188;
        public const double R = 188.5552317441052;
        public const double pmin = 407.7376974774613;
        public const double pmax = 3902658.1165501457;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 523.15;
        public const double vmin = 0.0015723381941425267;
        public const double vmax = 241.92434014313562;

        /// <summary>
        /// A result from T_B_p or T_D_p is accepted only when both the relative T step and the
        /// relative pressure mismatch are below this value.
        /// </summary>
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = double.Epsilon;
        /// <summary>
        /// Number of passes after which T_B_p and T_D_p give up and return NaN and false.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        /// <summary>
        /// T increment used to estimate the slope of the fitted pressure curve by forward
        /// difference.
        /// </summary>
        private const double dT_step = 0.004512658;
        private const double dv_step = 5.533429397296149e-08;
        private const int mh_offset = 2;
        /// <summary>
        /// The residual terms use b = v - mh_b; v must exceed it for b to be positive.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Used only as exp(-mh_K*T/Tcr), the T-dependent factor on the mh_C terms.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        /// <summary>
        /// Constant offsets added last to h and s respectively.
        /// </summary>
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
        /// mh_C[i]*exp(-mh_K*T/Tcr))/b^(i+2), with b = v - mh_b. The ref arguments are only read.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double exparg = -mh_K * T / Tcr;

            double b = v - mh_b;
            p = R * T / b;
           
            double tmpb1 = b;

            // Since tmpb1 is multiplied before use, b = 0.2 gives divisors 0.04, 0.008, 0.0016 and
            // 0.00032.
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
        /// Enthalpy is hR1 + hR2 + hO + (p*v - R*T) + mh_href, where p comes from p_Tv. If p_Tv
        /// fails, h is NaN.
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
            // Each term is divided by (i+1)*b^(i+1), which for b = 0.2 is 0.2, 0.08, 0.024 and
            // 0.0064.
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
            // The factor exp(-x)*(1 + x), with x = mh_K*T/Tcr, is f - T*df/dT for f = exp(-x),
            // applied once to the summed mh_C terms.
            hR2 = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * hR2;

            double hO = 0.0;
            b_pow = T; 
            for (int i = 0; i < 5; ++i)
            {
                // Adds cp_i*T^(i+1)/(i+1): T*cp0, T^2*cp1/2 and so on up to T^5*cp4/5.
                hO += mh_cp[i] * b_pow / (1.0 + i);
                b_pow *= T;
            }
            hO += mh_cp[5] * log(T);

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
        /// Entropy is sR1 + sR2 + s0 + R*log(b/T) + mh_sref. p_Tv is called only to check that it
        /// succeeds, and its pressure is not used.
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
            // The v-integral brings a minus sign. The mh_C part gets another minus from the
            // T-derivative of exp(-mh_K*T/Tcr), so only sR1 flips.
            sR1 = -sR1;

            sR2 = mh_K * exp(-mh_K * T / Tcr) / Tcr * sR2;

            double s0 = 0.0;
            term = T;
            // cp0/T integrates to cp0*log(T), and entries 1 to 4 give cp_i*T^i/i, with term
            // holding T^i.
            s0 = mh_cp[0] * log(T);
            for (int i = 1; i < 5; i++)
            {
                s0 += mh_cp[i] * term / i;
                term = term * T;
            }

            term = T;
            // Entries 5 to 8 give cp_i/((4 - i)*T^(i-4)), running from cp5/(-T) to cp8/(-4*T^4).
            for (int i = 5; i < 9; i++)
            {
                s0 += mh_cp[i] / ((4 - i) * term);
                term *= T;
            }

            // log(b/T) needs b > 0, which is why v has to stay above mh_b.
            double sdR = R * log(b / T);
            s = sR1 + sR2 + s0 + sdR + mh_sref;

            return true;
        }

        /// <summary>
        /// Passes Tmin, tbnd_lim and the B coefficients to evaluate_cheb_1d and returns its flag,
        /// with the value in _out.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            const double tbnd_lim=91.0      ;

            bool chk =  evaluate_cheb_1d(Tmin, tbnd_lim, ref bnd_p_T_B_coeffs, ref T, out _out);

            return chk;
        }
        public override bool bnd_p_T_D(double T, out double _out)
        {
            const double tbnd_lim=91.0      ;

           bool chk = evaluate_cheb_1d(Tmin, tbnd_lim, ref bnd_p_T_D_coeffs, ref T, out _out);

            return chk;
        }

        /// <summary>
        /// Newton iteration from T = 276.52 for the T at which bnd_p_T_B equals p_sat. It returns
        /// NaN and false after iter_max_default passes without convergence.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double T_init = 276.52;

            double T_old, p_eval, diff, p_new, dTdp, delta;

            for (int n = 0; n < iter_max_default; ++n)
            {
                bnd_p_T_B(T_init, out p_eval);

                T_old = T_init + dT_step;

                bnd_p_T_B(T_old, out p_new);

                // Forward-difference pressure slope per unit T, despite the name dTdp.
                dTdp = (p_new - p_eval) / dT_step;

                // Quarter steps for passes 0 to 5, then full steps. For a pressure error of 8000
                // and a slope of 2000, the step is 1.0 early on and 4.0 later.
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

                // The accepted T is T_old, the step beyond the T at which p_eval was computed.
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
        /// Identical to T_B_p except that it evaluates bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double T_init = 276.52;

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

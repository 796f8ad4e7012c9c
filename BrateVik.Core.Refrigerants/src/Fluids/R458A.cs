/*
 * Computes properties of the fluid from temperature and specific volume, plus two boundary
 * pressure curves of temperature, using constant tables held in the class. p_Tv sums inverse
 * powers of (v - mh_b) whose numerators depend on temperature. h_Tv and s_Tv call p_Tv first, then
 * combine residual terms from the same coefficients with ideal-gas terms integrated from mh_cp.
 * bnd_p_T_B and bnd_p_T_D evaluate the boundary curves via evaluate_cheb_1d, and T_B_p and T_D_p
 * invert them by a damped finite-difference Newton iteration that calls those methods each pass.
 */
using BrateVik.Core.Units;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Carries the same fluid string that the Fluid property below returns.
    /// </summary>
    [RefrigerantDescriberAttribute(Fluid = "R458A")]
    public class R458A : Refrigerant
    {
        #region Constants
        public override string Fluid { get { return "R458A"; } }
        //         Critical Properties 
        public const double pcr              = 4.5266820100351770e6     ;
        /// <summary>
        /// Tcr scales temperature in each exp(-mh_K*T/Tcr) term and, with Tmin, fixes the
        /// inversions' starting guess; pcr and vcr are only exposed through the getters here.
        /// </summary>
        public const double Tcr              = 365.22070862054994       ;
        public const double vcr              = 0.0020938374608188573    ;
        public const double R                = 92.497778864567115;
        //         Property Limits 
        public const double pmin             = 7623.0498845138781       ;
        /// <summary>
        /// These limits are exposed through the get_const_ overrides; the methods in this class
        /// evaluate T and v without comparing them against these bounds.
        /// </summary>
        public const double pmax             = 3409864.7852062243       ;
        public const double Tmin             = 183.14999999999998       ;
        public const double Tmax             = 433.15                   ;
        public const double vmin             = 0.00065315523775998327   ;
        public const double vmax             = 5.2540819628145440       ;
        #endregion
        #region Fields


        //          Local Variables 
        private const double rel_diff_limit = 1e-9;
        private const double eps_limit      = 5e-324;

        //         Algorithm Parameters 
        private const int    iter_max_default = 100  ;
        /// <summary>
        /// The inversions give up after iter_max_default (100) passes. With k counted from 0,
        /// passes 0 to nstab_default (5) use the step factor stab_default (0.25), and later passes
        /// use the full Newton step.
        /// </summary>
        private const int    nstab_default = 5  ;
        private const double stab_default = 0.25;

        private const int    iter_max_default_liq = 1000  ;
        private const int    nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;

        /// <summary>
        /// Relative step that sizes the increments below: dT_step equals delta_default times Tcr,
        /// 1.22e-5 × 365.2207 ≈ 0.0044557.
        /// </summary>
        private const double delta_default = 1.22e-5;

        //          Property calculation steps 
        private const double dT_step = 0.0044556926451707093  ;
        /// <summary>
        /// dv_step applies the same factor to vcr: 1.22e-5 × 0.0020938 ≈ 2.554e-8. dT_step is the
        /// forward-difference increment in T_B_p and T_D_p.
        /// </summary>
        private const double dv_step = 2.5544817021990060e-8  ;

        //          Equation of State Coefficients
        private List<double> mh_A = new List<double> {-1.3352064026730900E2, 0.38305524230687300, -1.5624999467979400e-3, 5.5041176600361200e-6, 0};
        /// <summary>
        /// Entries 0 to 3 of mh_A, mh_B and mh_C feed the four inverse-power terms of p_Tv, h_Tv
        /// and s_Tv; entry 4 is read only when mh_extended is true. mh_offset (2) yields the
        /// divisor multipliers 1 to 4 in h_Tv and s_Tv. mh_b is subtracted from v, and mh_K appears
        /// in exp(-mh_K*T/Tcr).
        /// </summary>
        private List<double> mh_B = new List<double> {0.11160605722349800, -4.8829126887277100e-4, 2.9624353806501900e-6, -1.1885169936235600e-8, 0};
        private const int mh_offset = 2;
        private const double mh_b = 7.8361501745618250E-4;
        private const double mh_K = 5.1086101284935090;
        private List<double> mh_C = new List<double> {-2144.6374772337000, 2.5251590903185200, 3.0215222060303700e-2, -1.4775915048811600e-4, 0};
        private bool mh_extended = false;

        // Ideal Gas Equation Coefficients
        private List<double> mh_cp = new List<double> {614.71874070185700, 1.0237124677814600, -1.4881075679491900e-3, 6.3471467140968500e-6, -5.9657502901750500e-9, 25142.818063097100, -20299285.77406160,1.833583557299030e9, 0};
        /// <summary>
        /// mh_cp's nine entries go with T^0 to T^4 (indices 0 to 4) and T^-1 to T^-4 (indices 5 to
        /// 8), matching the integration loops in h_Tv and s_Tv. mh_href and mh_sref are added last
        /// to h and s, and mh_alpha appears only in the mh_extended terms.
        /// </summary>
        private const double mh_alpha = 0;
        private const double mh_cdot = 0;
        private const double mh_href = 0;
        private const double mh_sref = -1306.7449553442102;

        //         Ancillary Equation Coefficients 
        private List<double> bnd_p_T_B_coeffs = new List<double> {1170238.10932072, 1692225.1976591, 652793.290462526, 125026.68950702, 7709.13740425099, -175.448251178377, 187.197217520459, 5.9197412634994, -25.3116413245904, -17.3002720825019, -11.382336604158, -6.56779849017391, -3.5340034906519, -1.87418693247674, -0.994743894129498, -0.528733789043623, -0.281372716405336, -0.151691765949705, -0.0830793742289093, -0.0455388454160015, -0.02474478683809, -0.0137552208741001, -0.007551417026167149, -0.00407947722523805, -0.00189355948248493, -0.00118914088320388};
        /// <summary>
        /// Each list holds 26 boundary-curve coefficients in T and is passed by ref, as the field
        /// variable itself, to evaluate_cheb_1d.
        /// </summary>
        private List<double> bnd_p_T_D_coeffs = new List<double> {1047425.45700025, 1554621.94230488, 643795.135998091, 143567.809665481, 16113.0946966223, 2388.07161287863, 1194.61075573885, 445.88811617035, 171.28318895888, 76.2386828006806, 34.0933308087692, 15.7814086496972, 7.62559141772921, 3.78708893211498, 1.91446397490725, 0.979845862702404, 0.5084733024369391, 0.26665307067521, 0.140201105406788, 0.0738608787706751, 0.0389085639063837, 0.0204769790940369, 0.0105592103324849, 0.005466671741993280, 0.00252009725376143, 0.00123012959827652};
        #endregion
        #region Properties
        /// <summary>
        /// These return the class constants to callers that hold a Refrigerant reference.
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
        #endregion
        #region Methods
        #region Public Methods
        /// <summary>
        /// Pressure is R*T/(v - mh_b) plus, for i = 0 to 3, (mh_A[i] + mh_B[i]*T +
        /// mh_C[i]*exp(-mh_K*T/Tcr)) / (v - mh_b)^(i+2). T and v are only read, and true is
        /// returned on every path.
        /// </summary>
        public override bool p_Tv( ref double T, ref double v, out double p)
        {
            // Local Variables
            double ex1, ex2, x;
            double vb, vb_power;

            //         Calculation Code 
            ex1 = exp(-mh_K * T / Tcr);
            // vb is zero when v equals mh_b (7.836e-4), which makes the first term divide by zero;
            // v below mh_b makes vb negative and changes the sign of the odd-power terms.
            vb = v - mh_b;
            p = R * T / vb;
            vb_power = vb;
            int i;
            // vb_power is multiplied before each use, so the divisors are vb^2 to vb^5; for
            // example, vb = 0.1 gives 1e-2, 1e-3, 1e-4 and 1e-5.
            for (i = 0; i < 4; i++)
            {
                vb_power = vb_power * vb;
                p = p + (mh_A[i] + mh_B[i] * T + mh_C[i] * ex1) / vb_power;
            }
            x = mh_alpha * v;
            if (mh_extended && x < 50.0)
            {
                ex2 = exp(x);
                p = p + (mh_A[4] + mh_B[4] * T + mh_C[4] * ex1) / (ex2 * (1.0 + mh_alpha * ex2));
            }
            return true;
        }
        /// <summary>
        /// Enthalpy combines the A residual sum, the temperature-weighted C sum, the ideal-gas
        /// integral of mh_cp, p*v - R*T and mh_href. It relies on p from p_Tv, so the two methods
        /// must use the same coefficients and vb.
        /// </summary>
        public override bool h_Tv( ref double T, ref double v, out double h)
        {
            // Local Variables
            double p;
            double Hr, Hr1, Hr2, Hr1b;
            double Hrt, Hrt2, Hrt1;
            double ut;
            double vb, x;
            double b_over_v, b_over_v_2, b_over_v_3, b_over_v_4, b_over_v_9;
            double vb_to_minus_1, vb_to_minus_0, vb_to_minus_2, vb_to_minus_3, vb_to_minus_4, vb_to_minus_5, vb_to_minus_6, ex1;

            p = -1.0;
            if ( ! p_Tv( ref T,  ref v, out p))
            {
                h = double.NaN; return false;
            }
            vb = v - mh_b;
            Hr1 = 0.0;
            Hr2 = 0.0;
            vb_to_minus_0 = vb;
            vb_to_minus_1 = 0.0;
            int i;
            // Since vb_to_minus_1 is taken from vb_to_minus_0 before that is multiplied by vb, it
            // runs 1*vb, 2*vb^2, 3*vb^3 and 4*vb^4. Hr1 sums mh_A[i]/((i+1)*vb^(i+1)), and Hr2
            // does the same with mh_C.
            for (i = 0; i < 4; i++)
            {
                vb_to_minus_1 = (i + mh_offset - 1) * vb_to_minus_0;
                vb_to_minus_0 = vb * vb_to_minus_0;
                Hr1 = Hr1 + mh_A[i] / (vb_to_minus_1);
                Hr2 = Hr2 + mh_C[i] / (vb_to_minus_1);
            }
            if (mh_extended)
            {
                x = mh_alpha * v;
                if (x < 40.0)
                {
                    double q = exp(-x);
                    double ret = double.PositiveInfinity * (q - mh_alpha * (1.0 + double.PositiveInfinity * q));
                    Hr1 = Hr1 + mh_A[4] * ret;
                    Hr2 = Hr2 + mh_C[4] * ret;
                }
            }
            // The C sum is weighted by exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr); at T = 300 the ratio
            // mh_K*T/Tcr is 4.1963, so the factor is about 0.01505 × 5.1963 ≈ 0.0782.
            Hr1b = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * Hr2;
            Hrt1 = T;
            Hrt = 0.0;
            int j;
            // Adds mh_cp[j]*T^(j+1)/(j+1) for j = 0 to 4, then mh_cp[5]*ln T, which are the
            // integrals of the T^0 to T^4 and T^-1 terms.
            for(j = 0; j < 5; j++)
            {
                Hrt = Hrt + mh_cp[j] * Hrt1 / (1 + j);
                Hrt1 = T * Hrt1;
            }
            Hrt = Hrt + mh_cp[5] * log(T);
            Hrt1 = T;
            // For j = 6 to 8 the divisors are -T, -2T^2 and -3T^3, from (5 - j)*T^(j-5), which
            // integrates the T^-2 to T^-4 terms.
            for(j = 6; j < 9; j++)
            {
                Hrt = Hrt + mh_cp[j] / (((5) - j) * Hrt1);
                Hrt1 = T * Hrt1;
            }
            // p is the value p_Tv just returned; mh_href is 0, so h gets no offset.
            ut = p * v - R * T;
            h = Hr1 + Hr1b + Hrt + ut + mh_href;
            return true;
        }
        /// <summary>
        /// Entropy adds the negated B sum, the C sum scaled by mh_K*exp(-mh_K*T/Tcr)/Tcr, the
        /// ideal-gas integral of mh_cp/T, R*ln(vb/T), and mh_sref.
        /// </summary>
        public override bool s_Tv( ref double T, ref double v, out double s)
        {
            // Local Variables
            double p;
            double Sr, Sr1, Sr1b;
            double Srt, Srt1, Srt2;
            double ut;
            double vb, x;
            double b_over_v, b_over_v_2, b_over_v_3, b_over_v_4, b_over_v_9;
            double vb_to_minus_1, vb_to_minus_0, vb_to_minus_2, vb_to_minus_3, vb_to_minus_4, vb_to_minus_5, vb_to_minus_6, ex1;

            p = -1;
            if ( !p_Tv(ref T, ref v, out p))
            {
                s = double.NaN; return false;
            }
            vb = v - mh_b;
            Sr1 = 0.0;
            Sr = 0.0;
            vb_to_minus_0 = vb;
            vb_to_minus_1 = 0;
            int i;
            // These use the same (i+1)*vb^(i+1) divisors as h_Tv, here with mh_B and mh_C.
            for(i = 0; i < 4; i++)
            {
                vb_to_minus_1 = (i + mh_offset - 1) * vb_to_minus_0;
                vb_to_minus_0 = vb * vb_to_minus_0;
                Sr1 = Sr1 + mh_B[i] / (vb_to_minus_1);
                Sr = Sr + mh_C[i] / (vb_to_minus_1);
            }
            if (mh_extended)
            {
                x = mh_alpha * v;
                if (x < 40.0)
                {
                    double q = exp(-x);
                    double ret = double.PositiveInfinity * (q - mh_alpha * (1.0 + double.PositiveInfinity * q));
                    Sr1 = Sr1 + mh_A[4] * ret;
                    Sr = Sr + mh_C[4] * ret;
                }
            }
            Sr1 = -Sr1;
            Sr = mh_K * exp(-mh_K * T / Tcr) / Tcr * Sr;
            Srt2 = T;
            // Srt1 starts at mh_cp[0]*ln T and then adds mh_cp[i1]*T^i1/i1 for i1 = 1 to 4.
            Srt1 = mh_cp[0] * log(T);
            int i1;
            for(i1 = 1; i1 < 5; i1++)
            {
                Srt1 += mh_cp[i1] * Srt2 / i1;
                Srt2 = T * Srt2;
            }
            Srt2 = T;
            int i2;
            // The divisor (4 - i2)*T^(i2-4) turns entries 5 to 8 into -c5/T, -c6/(2T^2),
            // -c7/(3T^3) and -c8/(4T^4); the last is zero because mh_cp[8] is 0.
            for(i2 = 5; i2 < 9; i2++)
            {
                Srt1 = Srt1 + mh_cp[i2] / (((4) - i2) * Srt2);
                Srt2 = T * Srt2;
            }
            // A real logarithm needs vb/T above zero, so v must be larger than mh_b.
            ut = R * log(vb / T);
            s = Sr1 + Sr + Srt1 + ut + mh_sref;
            return true;
        }
        /// <summary>
        /// Passes 198.15, 77.5 and the 26 B coefficients to evaluate_cheb_1d and returns that
        /// call's flag; bnd_p_T_D does likewise with its own list.
        /// </summary>
        public override bool bnd_p_T_B( double T, out double _out)
        {
            bool retflag;
            retflag = evaluate_cheb_1d(198.14999999999998, 77.5, ref bnd_p_T_B_coeffs, ref T, out _out);
            return retflag;
        }
        public override bool bnd_p_T_D( double T, out double _out)
        {
            bool retflag;
            retflag = evaluate_cheb_1d(198.14999999999998, 77.5, ref bnd_p_T_D_coeffs, ref T, out _out);
            return retflag;
        }
        #endregion
        #region Private Methods
         /// <summary>
         /// Solves bnd_p_T_B(T) = p_sat by Newton steps using a forward-difference slope; p_sat is
         /// only read.
         /// </summary>
         public override bool T_B_p( ref double p_sat,  out double T)
        {
            double dp_dT, T_new, dp, dp_dT_p, theta;
            int k;

            // Each call starts at 0.5 × (183.15 + 365.2207) ≈ 274.19, the midpoint of Tmin and
            // Tcr.
            T = 0.5 * (Tmin + Tcr);
            k = 0;
            while(k < iter_max_default)
            {
                bnd_p_T_B(T, out dp);
                T_new = T + dT_step;
                bnd_p_T_B(T_new, out dp_dT_p);
                // The slope comes from curve values dT_step (≈0.0044557) apart.
                dp_dT = (dp_dT_p - dp) / dT_step;
                // Passes 0 to 5 use theta 0.25 and later passes use 1; for example, a residual of
                // 500 over a slope of 4000 moves T by 0.03125 damped or by 0.125 at full step.
                if(k > nstab_default)
                {
                    theta = 1;
                }else
                {
                    theta = stab_default;
                }
                T_new = T - theta * (dp - p_sat) / dp_dT;
                // Both the relative change in T and the relative gap between the old-T curve value
                // and p_sat must drop below 1e-9 under rel_diff before the new T is returned.
                if(rel_diff(ref T, ref T_new) < rel_diff_limit && rel_diff(ref dp, ref p_sat) < rel_diff_limit)
                {
                    T = T_new;
                    return true;
                }
                T = T_new;
                k++;
            }
            // If 100 passes end without meeting both tests, T becomes NaN and false is returned.
            T = double.NaN;
            return false;
        }
         /// <summary>
         /// Runs the same damped iteration as T_B_p, applied to bnd_p_T_D, with the same start and
         /// limits.
         /// </summary>
         public override bool T_D_p( ref double p_sat,  out double T)
        {
            double dp_dT, T_new, dp, dp_dT_p, theta;
            int k;

            T = 0.5 * (Tmin + Tcr);
            k = 0;
            while(k < iter_max_default)
            {
                bnd_p_T_D(T, out dp);
                T_new = T + dT_step;
                bnd_p_T_D(T_new, out dp_dT_p);
                dp_dT = (dp_dT_p - dp) / dT_step;
                if(k > nstab_default)
                {
                    theta = 1;
                }else
                {
                    theta = stab_default;
                }
                T_new = T - theta * (dp - p_sat) / dp_dT;
                if(rel_diff(ref T, ref T_new) < rel_diff_limit && rel_diff(ref dp, ref p_sat) < rel_diff_limit)
                {
                    T = T_new;
                    return true;
                }
                T = T_new;
                k++;
            }
            T = double.NaN;
            return false;
        }
        #endregion
        #endregion
    }
}

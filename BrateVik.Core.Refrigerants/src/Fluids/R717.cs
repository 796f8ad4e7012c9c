using BrateVik.Core.Units;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Refrigerant R717 - Ammonia CAS# 7664-41-7
    /// 
    /// Reference
    /// 
    /// R. Span and E. W. Lemmon, 
    /// (auto)matically (generated) (sub)routines for R717 (NH3) utilizing the 
    /// helmholtz energy equation of state coded in FORTRAN for use with TGen and TPTD, 
    /// Technical report, 2015.
    /// 
    /// </summary>
    [RefrigerantDescriber(Fluid = "R717")]
    public class R717 : Refrigerant, IRefrigerant
    {
        /// <summary>
        /// critical pressure
        /// </summary>
        public const double pcr = 1.13634E+7; // [Pa] 

        /// <summary>
        /// critical temperature
        /// </summary>
        public const double Tcr = 405.56; // [K] 

        /// <summary>
        /// critical specific volume
        /// </summary>
        public const double vcr = 0.0042872454095112065; // [m3/kg] 

        /// <summary>
        /// specific gas constant
        /// </summary>
        public const double R = 488.2093939586108; // [J/kg/K] 

        /// <summary>
        /// minimum pressure
        /// </summary>
        public const double pmin = 12910.341713084195; // [Pa] 

        /// <summary>
        /// maximum pressure
        /// </summary>
        public const double pmax = 9963834.77449867; // [Pa] 

        /// <summary>
        /// minimum temperature
        /// </summary>
        public const double Tmin = 205.48999999999998; // [K]

        /// <summary>
        /// maximum temperature
        /// </summary>
        public const double Tmax = 523.15; // [K] 

        /// <summary>
        /// minimum specific volume
        /// </summary>
        public const double vmin = 0.0013772282903766536; // [m3/kg] 

        /// <summary>
        /// maximum specific volume
        /// </summary>
        public const double vmax = 19.77986055104812; // [m3/kg] 

        private const double rel_diff_limit = 1e-09;

        private const double eps_limit = 5e-324;

        private const int iter_max_default = 100;

        private const int nstab_default = 5;

        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;

        private const int nstab_default_liq = 50;

        private const double stab_default_liq = 0.25;

        private const double delta_default = 1.22e-05;

        private const double dT_step = 0.004947832; // [K]

        private const double dv_step = 5.230439399603672e-08; // [m3/kg]

        private const int mh_offset = 2;

        private const double mh_b = 0.0007836150174561825;

        private const double mh_K = 5.108610128493509;

        private const double mh_alpha = 0.0;

        private const double mh_cdot = 0.0;

        private const double mh_href = 0.0;

        private const double mh_sref = -1306.7449553442102;

        private List<double> mh_A = new List<double>() { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0 };

        private List<double> mh_B = new List<double>() { 0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0 };

        private List<double> mh_C = new List<double>() { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };

        private bool mh_extended = false; // false=subroutines are extended with log(v) term, =true extended with exp(v - 1)

        private List<double> mh_cp = new List<double>() { 614.71874070185698, 1.02371246778146, -0.0014881075679491901, 6.3471467140968504E-06, -5.9657502901750498E-09, 25142.818063097099, -20299285.774061602, 1833583557.2990301, 0 };

        //constants for boundary value function normalized temperatures
        private List<double> bnd_p_T_B_coeffs = new List<double>() { 3013006.35137892, 4535947.85446416, 1931045.56562357, 435131.866029403, 41375.6662390104, 3244.65897519109, 2512.93435442221, 932.609724577629, 333.22408166743, 154.939958562818, 72.4817780590582, 36.4154977207925, 18.8846394501958, 9.78900104320161, 5.1754335157217, 2.80343426762457, 1.56168101191482, 0.891120499310072, 0.509749016837912, 0.284670077912869, 0.150731408052913, 0.0751640520134161, 0.0347962138310375, 0.0168404078425663, 0.00790412792406911, 0.00552394747070801 };

        //constants for boundary value function normalized temperatures
        private List<double> bnd_p_T_D_coeffs = new List<double>() { 3013006.35137892, 4535947.85446418, 1931045.56562351, 435131.86602941, 41375.6662390149, 3244.65897521723, 2512.9343543949, 932.609724600596, 333.224081695409, 154.939958569088, 72.4817780317491, 36.4154977344244, 18.8846395338789, 9.78900103645652, 5.17543361285807, 2.80343426893325, 1.56168107379809, 0.891120509968094, 0.50974899734608, 0.284670101643147, 0.150731405223156, 0.0751640240784032, 0.0347962434277486, 0.0168404268391684, 0.00790411318688811, 0.00552392172304379 };

        #region IRefrigerant interface methods

        public override string Fluid
        {
            get { return "R717"; }
        }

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
        /// 
        /// p_Tv: Evaluation subroutine for p(T,v) 
        /// 
        /// </summary>
        /// <param name="T">(Kelvin in [K]) (real(kind=cp), intent(in) )</param>
        /// <param name="v">(cubic meter per kilogram in [m3/kg])(real(kind=cp), intent(In)]</param>
        /// <param name="p">(Pascal in [Pa])(real(kind=cp), intent(Out])</param> 
        /// <returns>Returns true if result can calculated; otherwise false.</returns>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            //Generated by fluprodia TGen Module
            double a = exp(-mh_K * T / Tcr);
            // The covolume mh_b is subtracted once here and reused as the base for every power
            // below; v at or below mh_b gives a zero or negative base, so the ideal and virial
            // terms change sign or divide by zero.
            double b = v - mh_b;
            // The first term is the ideal-gas part R*T/(v-b). The loop then adds the terms (A_i +
            // B_i*T + C_i*exp(-K*T/Tcr)) / (v-b)^(i+2) for i = 0..3.
            p = R * T / b;
            for (int i = 0; i < 4; i++)
            {
                double c = this.mh_A[i];
                double d = this.mh_B[i];
                double e = this.mh_C[i];
                double f = b;
                // The inner loop multiplies the base i+1 more times, so f = b^(i+2). For example,
                // i = 0 gives b^2 and i = 3 gives b^5.
                for (int j = 1; j < i + 2; j++)
                {
                    f *= b;
                }
                p += (c + (d * T) + (e * a)) / f;
            }
            // g is always 0, so with mh_extended false this block never runs and index 4 of the
            // lists is never read here.
            double g = 0.0 * v;
            if (this.mh_extended && g < 50)
            {
                double c = this.mh_A[4];
                double d = this.mh_B[4];
                double e = this.mh_C[4];
                double h = exp(g);
                p += (c + d * T + e * a) / (h * (1 + 0.0 * h));
            }
            return true;

        }

        /// <summary>
        /// 
        /// Evaluation subroutine for h(T,v) 
        /// 
        /// </summary>
        /// <param name="T">real(kind=cp),intent(in) :: T, ! [K]</param>
        /// <param name="v">real(kind=cp),intent(in) :: v</param>
        /// <param name="h">real(kind=cp),intent(out)::h</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            //generated with fluprodia TGen Module
            double p;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                h = Double.NaN;
                return false;
            }


            // This loop holds the integrals over v of the pressure series. The divisor
            // (i+1)*b^(i+1) comes from integrating b^-(i+2). For example, i = 0 gives 1*b and i =
            // 1 gives 2*b^2.
            double b = v - mh_b;
            double c = 0.0;
            double d = 0.0;
            double e = b;
            double f = 0.0;
            for (int i = 0; i < 4; i++)
            {
                // mh_offset = 2, so (i - 1 + mh_offset) = i + 1 and this factor is never zero for
                // i in 0..3.
                f = (i - 1 + mh_offset) * e;
                e = b * e;
                // Only A and C go into the enthalpy. The B*T part drops out because the residual
                // enthalpy combines A - T*dA/dT.
                c += this.mh_A[i] / f;
                d += this.mh_C[i] / f;
            }
            double g = 0.0 * v;
            if (this.mh_extended && g < 40)
            {
                double p1 = Double.PositiveInfinity;
                double pp1 = exp(-g);
                double ar = p1 * (pp1 - 0.0 * (1 + p1 * pp1));
                c += this.mh_A[4] * ar;
                d += this.mh_C[4] * ar;
            }

            // Applying (1 + K*T/Tcr)*exp(-K*T/Tcr) turns the C sum into the enthalpy form of the
            // exponential temperature term.
            d = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * d;
            double cp0 = 0.0;
            double cp1 = T;
            // The ideal-gas enthalpy is the integral of the cp polynomial. It uses cp[0..4] on
            // T^1..T^5 divided by 1..5, then cp[5] with log(T), then cp[6..8] on negative powers
            // of T.
            for (int i = 0; i < 5; i++)
            {
                cp0 += this.mh_cp[i] * cp1 / (1 + i);
                cp1 *= T;
            }

            cp0 += this.mh_cp[5] * log(T);
            cp1 = T;
            for (int i = 6; i < 9; i++)
            {
                // For i = 6..8 the factor (5 - i) is -1, -2 or -3, which integrates cp[i]*T^(4-i).
                // No division by zero occurs in this loop.
                cp0 += this.mh_cp[i] / ((5 - i) * cp1);
                cp1 *= T;
            }
            // p*v - R*T adds the residual flow work. Because of this, the call to p_Tv must
            // succeed before h is assembled.
            double h0 = p * v - R * T;
            h = c + d + cp0 + h0 + 0.0;
            return true;

        }

        /// <summary>
        /// 
        /// Evaluation subroutine for s(T,v) 
        /// 
        /// </summary>
        /// <param name="T">real(kind=cp),intent(in) :: T, ! [K]</param>
        /// <param name="v">real(kind=cp),intent(in) :: v</param>
        /// <param name="s">real(kind=cp),intent(out)  :: s! [J/kg/K]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            //generated with fluprodia TGen Module
            double p;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                s = Double.NaN;
                return false;
            }

            double b = v - mh_b;
            double c = 0.0;
            double d = 0.0;
            double e = b;
            double f = 0.0;
            // This has the same series shape as h_Tv, but it sums B and C because entropy uses the
            // temperature derivative of the coefficients.
            for (int i = 0; i < 4; i++)
            {
                f = (i - 1 + mh_offset) * e;
                e = b * e;
                c += this.mh_B[i] / f;
                d += this.mh_C[i] / f;
            }
            double g = 0.0 * v;
            if (this.mh_extended && g < 40)
            {
                double p1 = Double.PositiveInfinity;
                double pp1 = exp(-g);
                double ar = p1 * (pp1 - 0.0 * (1 + p1 * pp1));
                c += this.mh_A[4] * ar;
                d += this.mh_C[4] * ar;
            }
            // The sign is flipped because the entropy term is minus the integral of dp/dT over v.
            c = -c;
            // K/Tcr*exp(-K*T/Tcr) is the temperature derivative factor of the exponential term,
            // applied to the C sum.
            d = mh_K * exp(-mh_K * T / Tcr) / Tcr * d;
            double cp0 = T;
            // The ideal-gas entropy is the integral of cp/T. cp[0] gives log(T), cp[1..4] give
            // T^i/i, and cp[5..8] give negative powers through (4 - i).
            double cp1 = this.mh_cp[0] * log(T);
            for (int i = 1; i < 5; i++)
            {
                cp1 += this.mh_cp[i] * cp0 / i;
                cp0 *= T;
            }
            cp0 = T;
            for (int i = 5; i < 9; i++)
            {
                cp1 += this.mh_cp[i] / ((4 - i) * cp0);
                cp0 *= T;
            }
            // R*log((v-b)/T) needs v > mh_b, otherwise log returns NaN. mh_sref then shifts the
            // entropy to its reference value.
            double s0 = R * log(b / T);
            s = c + d + cp1 + s0 + mh_sref;
            return true;
        }

        /// <summary>
        /// p=p(T), boundary for liquid phase 
        /// 
        /// Evaluation subroutine for the saturation pressure as a function of
        /// temperature, by means of a chebyshev expansion 
        /// </summary>
        /// <param name="T"> skalar, absolute temperature in [K]</param>
        /// <param name="_out"> skalar, saturation pressure for liquid phase in [Pa]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // The Chebyshev fit spans Tmin to Tmin + 96.330 K, which is 205.49 to 301.82 K. The
            // result depends on evaluate_cheb_1d's own range handling.
            bool result = evaluate_cheb_1d(Tmin, 96.330, ref bnd_p_T_B_coeffs, ref T, out _out);

            return result;
        }

        /// <summary>
        /// p=p(T), boundary for vapor phase 
        /// 
        /// Evaluation subroutine for the saturation pressure as a function of
        /// temperature, by means of a chebyshev expansion 
        /// </summary>
        /// <param name="T"> skalar, absolute temperature in [K]</param>
        /// <param name="_out">skalar, saturation pressure for gaseous phase in [Pa]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool result = evaluate_cheb_1d(Tmin, 96.330, ref bnd_p_T_D_coeffs, ref T, out _out);

            return result;
        }

        /// <summary>
        /// T_B_p is the inverse routine for bnd_p_T_B
        /// 
        /// Iteration subroutine for the saturation boundary as a function of
        /// pressure (by means of a chebyshev interpolation formula) 
        /// </summary>
        /// <param name="p_sat"> skalar, saturation pressure for liquid phase in [Pa]</param>
        /// <param name="T"> skalar, absolute temperature in [K]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            //calculated by the iteration fitted pressure = input pressure
            double _out;
            // The Newton iteration starts from a fixed guess. The slope is a forward difference
            // over dT_step, so the names dT and drho_dp hold a temperature and dp/dT.
            double Tin = 305.525; // guess temperature
            int Count = 0; //Counter
            int iter_maxx = iter_max_default;
            while (Count < iter_maxx)
            {
                // The return values of bnd_p_T_B are ignored. A failed evaluation feeds its out
                // value straight into the update.
                this.bnd_p_T_B(Tin, out _out);
                double dT = Tin + dT_step;
                double Pout;
                this.bnd_p_T_B(dT, out Pout);
                double drho_dp = (Pout - _out) / dT_step;
                double Stab;
                // The first six steps (Count 0..5) are damped to a quarter step to limit overshoot
                // far from the root. After that a full Newton step is taken.
                if (Count > 5)
                    Stab = 1.0;
                else
                    Stab = 0.25;
                dT = Tin - Stab * (_out - p_sat) / drho_dp;
                double diffT = rel_diff(ref Tin, ref dT);
                double diffP = rel_diff(ref _out, ref p_sat);
                // Both the temperature step and the pressure residual must fall below 1e-9
                // relative. Otherwise T is NaN and false after 100 iterations.
                if (diffT < rel_diff_limit && diffP < rel_diff_limit)
                {
                    T = dT;
                    return true;
                }

                Tin = dT;
                Count++;
            }
            T = double.NaN;
            return false;

        }

        /// <summary>
        /// T_D_p is the inverse routine for bnd_p_T_D
        /// 
        /// Iteration subroutine for the saturation boundary as a function of
        /// pressure (by means of a chebyshev interpolation formula) 
        /// </summary>
        /// <param name="p_sat"> skalar, saturation pressure for liquid phase in [Pa]</param>
        /// <param name="T"> skalar, absolute temperature in [K]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            //calculated by the iteration fitted pressure = input pressure
            double _out;
            double Tin = 305.525; // guess temperature
            int Count = 0; //Counter
            int iter_maxx = iter_max_default;
            while (Count < iter_maxx)
            {
                this.bnd_p_T_D(Tin, out _out);
                double dT = Tin + dT_step;
                double Pout;
                this.bnd_p_T_D(dT, out Pout);
                double drho_dp = (Pout - _out) / dT_step;
                double Stab;
                if (Count > 5)
                    Stab = 1.0;
                else
                    Stab = 0.25;
                // This is the same damped Newton update as T_B_p, but on the vapour-side fit
                // bnd_p_T_D.
                dT = Tin - Stab * (_out - p_sat) / drho_dp;
                double diffT = rel_diff(ref Tin, ref dT);
                double diffP = rel_diff(ref _out, ref p_sat);
                if (diffT < rel_diff_limit && diffP < rel_diff_limit)
                {
                    T = dT;
                    return true;
                }

                Tin = dT;
                Count++;
            }
            T = double.NaN;
            return false;

        }

        #endregion
    }
}

using BrateVik.Core.Units;
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Refrigerant R723 -  Ammonia CAS# 7664-41-7 - 0.6 ...
    /// 
    /// Reference
    /// 
    /// R. Span and E. W. Lemmon, 
    /// (auto)matically (generated) (sub)routines for R717 (NH3) utilizing the 
    /// helmholtz energy equation of state coded in FORTRAN for use with TGen and TPTD, 
    /// Technical report, 2015.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R723")]
    public class R723 : Refrigerant, IRefrigerant
    {
        /// <summary>
        /// critical pressure
        /// </summary>
        public const double pcr = 11000000;  // [Pa] 

        /// <summary>
        /// critical temperature
        /// </summary>
        public const double Tcr = 404.3999938964844; // [K] 

        /// <summary>
        /// critical specific volume
        /// </summary>
        public const double vcr = 0.004097000230103731; // [m3/kg] 

        /// <summary>
        /// specific gas constant
        /// </summary>
        public const double R = 365.1444072961476;  // [J/kg/K] 

        /// <summary>
        /// minimum pressure
        /// </summary>
        public const double pmin = 9811.934482085968; // [Pa] 

        /// <summary>
        /// maximum pressure
        /// </summary>
        public const double pmax = 9578034.040943598;  // [Pa] 

        /// <summary>
        /// minimum temperature
        /// </summary>
        public const double Tmin = 198.14999999999998;  // [K]

        /// <summary>
        /// maximum temperature
        /// </summary>
        public const double Tmax = 513.15;  // [K] 

        /// <summary>
        /// minimum specific volume
        /// </summary>
        public const double vmin = 0.0013772282903766536; // [m3/kg] 

        /// <summary>
        /// maximum specific volume
        /// </summary>
        public const double vmax = 19.093519024188943;  // [m3/kg] 

        private const double rel_diff_limit = 1e-09;

        private const double eps_limit = 5e-324;

        private const int iter_max_default = 100;

        private const int nstab_default = 5;

        private const double stab_default = 0.25;

        private const int iter_max_default_liq = 1000;

        private const int nstab_default_liq = 50;

        private const double stab_default_liq = 0.25;

        private const double delta_default = 1.22e-05;

        private const double dT_step = 0.0049336799255371095; // [K]

        private const double dv_step = 4.998340280726552e-08; // [m3/kg]

        private const int mh_offset = 2;

        private const double mh_b = 0.0007836150174561825;

        private const double mh_K = 5.108610128493509;

        private const double mh_alpha = 0.0;

        private const double mh_cdot = 0.0;

        private const double mh_href = 0.0;

        private const double mh_sref = -1306.7449553442102;


        #region IRefrigerant interface methods

        public override string Fluid
        {
            get { return "R723"; }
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
        /// Evaluation subroutine for p(T,v) 
        /// 
        /// </summary>
        /// <param name="T"> (Kelvin in [K]) (real(kind=cp), intent(in)]</param>
        /// <param name="v"> (cubic meter per kilogram in [m3/kg])(real(kind=cp), intent(In)]</param>
        /// <param name="p">  (Pascal in [Pa])(real(kind=cp), intent(Out)]</param> 
        /// <returns>Returns true if result can calculated; otherwise false.</returns>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            //generated with fluprodia TGen Module
            double exp_v = exp(-mh_K * T / Tcr);
            // The covolume mh_b is subtracted once here and reused as the base for every power
            // below. v must stay above mh_b for the series to be finite and positive.
            double _v = v - mh_b;
            p = R * T / _v;
            for (int i = 0; i < 4; i++)
            {
                double A = this.mh_A[i];
                double B = this.mh_B[i];
                double C = this.mh_C[i];
                double __v = _v;
                // The inner loop raises _v to the power i+2. For example, i = 0 gives _v^2 and i =
                // 3 gives _v^5.
                for (int j = 1; j < i + 2; j++)
                {
                    __v *= _v;
                }
                // Each term is (A_i + B_i*T + C_i*exp(-K*T/Tcr)) / (v-b)^(i+2), added to the
                // ideal-gas part R*T/(v-b).
                p += (A + B * T + C * exp_v) / __v;
            }
            // a0 is always 0, and with mh_extended false this block never runs. Index 4 of each
            // list is not used in this method.
            double a0 = 0.0 * v;
            if (this.mh_extended && a0 < 50)
            {
                double A = this.mh_A[4];
                double B = this.mh_B[4];
                double C = this.mh_C[4];
                double exp_a0 = exp(a0);
                p += (A + B * T + C * exp_v) / (exp_a0 * (1 + 0.0 * exp_a0));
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
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            //Generated with fluprodia TGen Module
            double p;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                h = Double.NaN;
                return false;
            }
            double _v = v - mh_b;
            double a0 = 0.0;
            double b0 = 0.0;
            double z = _v;
            double dz = 0.0;
            // The divisor (i+1)*_v^(i+1) integrates _v^-(i+2). With mh_offset = 2 the factor is i
            // + 1, so it is never zero.
            for (int i = 0; i < 4; i++)
            {
                dz = (i - 1 + mh_offset) * z;
                z = _v * z;
                // Only A and C are summed for enthalpy, because the B*T term cancels in A -
                // T*dA/dT.
                a0 += this.mh_A[i] / dz;
                b0 += this.mh_C[i] / dz;
            }
            double a1 = 0.0 * v;
            if (this.mh_extended && a1 < 40)
            {
                double oo = Double.PositiveInfinity;
                double exp_a1 = exp(-a1);
                double ar = oo * (exp_a1 - 0.0 * (1 + oo * exp_a1));
                a0 += this.mh_A[4] * ar;
                b0 += this.mh_C[4] * ar;
            }
            // The factor (1 + K*T/Tcr)*exp(-K*T/Tcr) converts the C sum into the enthalpy
            // contribution of the exponential term.
            b0 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * b0;
            double c0 = 0.0;
            double c1 = T;
            // The ideal-gas enthalpy integrates cp. It uses cp[0..4] on T^1..T^5 divided by 1..5,
            // then cp[5]*log(T), then cp[6..8] through the divisors -1, -2 and -3.
            for (int i = 0; i < 5; i++)
            {
                c0 += this.mh_cp[i] * c1 / (1 + i);
                c1 = c1 * T;
            }
            c0 += this.mh_cp[5] * log(T);
            c1 = T;
            for (int i = 6; i < 9; i++)
            {
                c0 += this.mh_cp[i] / ((5 - i) * c1);
                c1 = c1 * T;
            }
            // p*v - R*T is the residual flow work. It needs the pressure from p_Tv evaluated at
            // the same T and v.
            double d0 = p * v - R * T;
            h = a0 + b0 + c0 + d0 + 0.0;
            return true;

        }

        /// <summary>
        /// 
        /// Evaluation subroutine for s(T,v) 
        /// 
        /// The code is Generated with fluprodia TGen Module 
        /// </summary>
        /// <param name="T">real(kind=cp),intent(in) :: T, ! [K]</param>
        /// <param name="v">real(kind=cp),intent(in) :: v</param>
        /// <param name="s">real(kind=cp),intent(out)  :: s! [J/kg/K]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            //Generated with fluprodia TGen Module
            double p;
            if (!this.p_Tv(ref T, ref v, out p))
            {
                s = Double.NaN;
                return false;
            }

            double _v = v - mh_b;
            double a0 = 0.0;
            double b0 = 0.0;
            double z = _v;
            double dz = 0.0;
            // This is the same series as h_Tv, but it sums B and C, the coefficients that carry
            // temperature dependence into the entropy.
            for (int i = 0; i < 4; i++)
            {
                dz = (i - 1 + mh_offset) * z;
                z = _v * z;
                a0 += this.mh_B[i] / dz;
                b0 += this.mh_C[i] / dz;
            }
            double a1 = 0.0 * v;
            if (this.mh_extended && a1 < 40)
            {
                double oo = Double.PositiveInfinity;
                double exp_a1 = exp(-a1);
                double ar = oo * (exp_a1 - 0.0 * (1 + oo * exp_a1));
                a0 += this.mh_A[4] * ar;
                b0 += this.mh_C[4] * ar;
            }
            // The sign is flipped because the entropy term is minus the integral of dp/dT over v.
            a0 = -a0;
            // K/Tcr*exp(-K*T/Tcr) is the temperature derivative factor applied to the C sum.
            b0 = mh_K * exp(-mh_K * T / Tcr) / Tcr * b0;
            double c0 = T;
            // The ideal-gas entropy integrates cp/T. cp[0] gives log(T), cp[1..4] give T^i/i, and
            // cp[5..8] give negative powers with (4 - i) as -1..-4.
            double c1 = this.mh_cp[0] * log(T);
            for (int i = 1; i < 5; i++)
            {
                c1 += this.mh_cp[i] * c0 / i;
                c0 = c0 * T;
            }
            c0 = T;
            for (int i = 5; i < 9; i++)
            {
                c1 += this.mh_cp[i] / ((4 - i) * c0);
                c0 = c0 * T;
            }
            // log((v-b)/T) is NaN for v <= mh_b. mh_sref shifts the entropy to its reference
            // value.
            double d0 = R * log(_v / T);
            s = a0 + b0 + c1 + d0 + mh_sref;
            return true;

        }

        /// <summary>
        /// p=p(T), boundary for liquid phase 
        /// 
        /// Evaluation subroutine for the saturation pressure as a function of
        /// temperature, by means of a chebyshev expansion 
        /// </summary>
        /// <param name="T"> scalar, absolute temperature in [K]</param>
        /// <param name="_out">scalar, saturation pressure for liquid phase in [Pa]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            // The Chebyshev fit spans Tmin to Tmin + 99 K, which is 198.15 to 297.15 K. Handling
            // outside that span is left to evaluate_cheb_1d.
            bool result = evaluate_cheb_1d(Tmin, 99.000, ref bnd_p_T_B_coeffs, ref T, out _out);

            return result;
        }

        /// <summary>
        /// p=p(T), boundary for vapor phase 
        /// 
        /// Evaluation subroutine for the saturation pressure as a function of
        /// temperature, by means of a chebyshev expansion 
        /// </summary>
        /// <param name="T"> scalar, absolute temperature in [K]</param>
        /// <param name="_out">scalar, saturation pressure for gaseous phase in [Pa]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool result = evaluate_cheb_1d(Tmin, 99.000, ref bnd_p_T_D_coeffs, ref T, out _out);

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
            // The Newton iteration starts from a fixed guess. dT holds a temperature and drho_dp
            // holds the forward-difference slope dp/dT.
            double Tin = 301.2749969482422; // guess temperature
            int Count = 0; //Counter
            int iter_maxx = iter_max_default;
            while (Count < iter_maxx)
            {
                // The success flag of bnd_p_T_B is not checked, so a failed evaluation flows into
                // the update.
                this.bnd_p_T_B(Tin, out _out);
                double dT = Tin + dT_step;
                double Pout;
                this.bnd_p_T_B(dT, out Pout);
                double drho_dp = (Pout - _out) / dT_step;
                double Stab;
                // The first six iterations take a quarter step to damp overshoot. Later iterations
                // take the full Newton step.
                if (Count > 5)
                    Stab = 1.0;
                else
                    Stab = 0.25;
                dT = Tin - Stab * (_out - p_sat) / drho_dp;
                double diffT = rel_diff(ref Tin, ref dT);
                double diffP = rel_diff(ref _out, ref p_sat);
                // Convergence needs both the relative temperature change and the pressure residual
                // below 1e-9. After 100 iterations the method gives NaN and false.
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
            double Tin = 301.2749969482422; // guess temperature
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
                // This is the same damped Newton update as T_B_p, applied to the vapour-side fit.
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

        private List<double> mh_A = new List<double>() { 
            -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0.0 
        };

        private List<double> mh_B = new List<double>() { 
            0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0.0 
        };

        private List<double> mh_C = new List<double>() { 
            -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 
        };

        private bool mh_extended = false;// false=subroutines are extended with log(v) term, =true extended with exp(v - 1)

        private List<double> mh_cp = new List<double>() { 
            614.71874070185698, 1.02371246778146, -0.0014881075679491901, 6.3471467140968504e-06, -5.9657502901750498e-09, 
            25142.818063097099, -20299285.774061602, 1833583557.2990301, 0.0 
        };

        /// <summary>
        /// The liquid and vapour coefficient lists are identical, so bnd_p_T_B and bnd_p_T_D return
        /// the same pressure for R723.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>() {
            2884233.03772329, 4363873.71486679, 1875556.15931008, 421332.348539289, 33573.0630055618, 
            -1194.79791728773, 587.4748669003, 98.0515348219226, -27.45113029668, 1.94710698548567, 
            0.683902394408836, -0.214228786414525, 0.0215793199820513, 0.00307384438463302, -0.00153755692359613, 
            0.000262742632598113, -9.16016456563404e-06, -7.33722990538322e-06, 2.25519868200103e-06, -3.35168419090163e-07, 
            7.45445699958146e-09, 1.00174297996002e-08, -4.31038448800148e-09, 7.30589097048483e-11, -1.02529400907785e-09, 
            6.55148017236438e-11 
        };

        private List<double> bnd_p_T_D_coeffs = new List<double>() {
            2884233.03772329, 4363873.71486679, 1875556.15931008, 421332.348539289, 33573.0630055618, 
            -1194.79791728773, 587.4748669003, 98.0515348219226, -27.45113029668, 1.94710698548567, 
            0.683902394408836, -0.214228786414525, 0.0215793199820513, 0.00307384438463302, -0.00153755692359613, 
            0.000262742632598113, -9.16016456563404e-06, -7.33722990538322e-06, 2.25519868200103e-06, -3.35168419090163e-07, 
            7.45445699958146e-09, 1.00174297996002e-08, -4.31038448800148e-09, 7.30589097048483e-11, -1.02529400907785e-09, 
            6.55148017236438e-11 
        };

    }
}

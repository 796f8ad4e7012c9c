using BrateVik.Core.Units;
using System;
using System.Linq;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Refrigerant R718 - CAS# 7732-18-5 for shared library version 1.0.0
    ///
    /// Reference
    ///
    /// W. Wagner, A. Pruss,
    /// The IAPWS Formulation 1995 for the Thermodynamic Properties of 
    /// Ordinary Water Substance for General and Scientific Use,
    /// J. Phys. Chem. Ref. Data, Vol. 31, No. 2, pp. 387-535.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R718")]
    public class R718 : Refrigerant, IRefrigerant
    {
        /// <summary>
        /// critical pressure
        /// </summary>
        public const double pcr = 2.2064E+7; // [Pa] 

        /// <summary>
        /// critical temperature
        /// </summary>
        public const double Tcr = 647.1; // [K] 


        /// <summary>
        /// minimum pressure
        /// </summary>
        public const double pmin = 0.00140510210; // [Pa] 

        /// <summary>
        /// maximum pressure
        /// </summary>
        public const double pmax = 1555073.746; // [Pa] 

        /// <summary>
        /// minimum temperature
        /// </summary>
        public const double Tmin = 173.15; // [K]

        /// <summary>
        /// maximum temperature
        /// </summary>
        public const double Tmax = 473.15; // [K]


        /// <summary>
        /// This is the iteration cap for the stepping search in T_D_p_Eq. It is shared across both
        /// of its phases.
        /// </summary>
        private const int iter_max_default = 10000;

        /// <summary>
        /// Below this temperature the Eq1 curve is used, and Eq2 is used at or above it.
        /// Eq1_P_Limit is the matching pressure for choosing the branch in T_D_p.
        /// </summary>
        private const double Eq1_T_Limit = 273.16;

        private const double Eq1_P_Limit = 611.65702439;

        private const double C1 = -5674.5359;

        private const double C2 = 6.3925247; 

        private const double C3 = -0.009677843; 

        private const double C4 = 6.2215701E-7; 

        private const double C5 = 2.0747825E-9; 

        private const double C6 = -9.484024E-13;

        private const double C7 = 4.1635019;

        private const double C8 = -5800.2206; 

        private const double C9 = 1.3914993;

        private const double C10 = -0.048640239; 

        private const double C11 = 4.1764768E-5; 

        private const double C12 = -1.4452093E-8; 

        private const double C13 = 6.5459673; 

        #region IRefrigerant interface methods

        public override string Fluid
        {
            get { return "R718"; }
        }

        /// <summary>
        /// The start of the field is because of the different equation below the triple point.
        /// </summary>
        public override double HintMinPressureInPascal
        {
            get
            {
                // This is the lower pressure limit offered to callers. It lies above pmin, which
                // the code itself accepts.
                return 3.938;
            }
        }

        /// <summary>
        /// The end of the field is because of the gui.
        /// </summary>
        public override double HintMaxTemperatureInKelvin
        {
            get
            {
                return 373.15;
            }
        }

        /// <summary>
        /// No margin to the critical temperature.
        /// </summary>
        public override double HintCriticalTemperatureMargin
        {
            get
            {
                return 0;
            }
        }

        public override bool HintUseActualMinAndMaxPressureAndTempreture
        {
            get
            {
                return true;
            }
        }

        public override double get_const_pcr
        {
            get { return pcr; }
        }
        public override double get_const_Tcr
        {
            get { return Tcr; }
        }
        // Set on purpose to NaN :-)
        public override double get_const_vcr
        {
            // R718 has no volume-based equation of state here, so vcr, R and vmax are reported as
            // NaN.
            get { return double.NaN; }
        }
        public override double get_const_R
        {
            get { return double.NaN; }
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
            get { return double.NaN; }
        }

        /// <summary>
        /// p_Tv: Evaluation subroutine for p(T,v) 
        /// Returns always false because not defined for this refrigerant.
        /// </summary>
        /// <param name="T">(Kelvin in [K]) (real(kind=cp), intent(in) )</param>
        /// <param name="v">(cubic meter per kilogram in [m3/kg]) (real(kind=cp), intent(in]</param>
        /// <param name="p">(Pascal in [Pa]) (real(kind=cp), intent(Out]</param>
        /// <returns>Returns always false.</returns>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            p = Double.NaN;
            return false;
        }

        /// <summary>
        /// Evaluation subroutine for h(T,v)
        /// Returns always false because not defined for this refrigerant.
        /// 
        /// </summary>
        /// <param name="T">real(kind=cp),intent(in) :: T, ! [K]</param>
        /// <param name="v">real(kind=cp),intent(in) :: v</param>
        /// <param name="h">real(kind=cp),intent(out)  :: h</param>
        /// <returns>Returns always false.</returns>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            h = Double.NaN;
            return false;
        }

        /// <summary>
        /// Evaluation subroutine for s(T,v) 
        /// 
        /// Returns always false because not defined for this refrigerant.
        /// </summary>
        /// <param name="T">real(kind=cp),intent(in) :: T, ! [K]</param>
        /// <param name="v">real(kind=cp),intent(in) :: v</param>
        /// <param name="s">real(kind=cp),intent(out)  :: s! [J/kg/K]</param>
        /// <returns>Returns always false.</returns>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            s = Double.NaN;
            return false;
        }

        // Boundary below 0.01°C.
        // Original found with :
        //   * NIST Standard Reference Data -- REFPROP 9.1." 
        //   Gaithersburg, MD (2013). 
        //   * sat_liquid - parameter is intent in
        // C1/T + C2 + C3*T + C4*T^2 + C5*T^3 + C6*T^4 + C7*log(T)
        private double bnd_p_T_D_Eq1(double T) => Math.Exp(
                                                    C1 / T + C2 + C3 * T + C4 *  Math.Pow(T, 2) +
                                                    C5 * Math.Pow(T, 3) + C6 * Math.Pow(T, 4) +
                                                    C7 * Math.Log(T)
                                                 );

        // See Eq1
        // C8/T + C9 + C10*T + C11*T^2 + C12*T^3 + C13*log(T)
        private double bnd_p_T_D_Eq2(double T) => Math.Exp(
                                                    C8 / T + C9 + C10 * T + C11 * Math.Pow(T, 2) +
                                                    C12 * Math.Pow(T, 3) + C13 * Math.Log(T)
                                                  );

        /// <summary>
        /// 
        /// Inverse Evaluation subroutine for T(p), boundary for liquid phase 
        /// 
        /// Same as the vapor phase for this refrigerant.
        /// </summary>
        /// <param name="p_input">scalar, pressure in [Pa]</param>
        /// <param name="T">scalar, absolute temperature in [K]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool T_B_p(ref double p_input, out double T) => T_D_p(ref p_input, out T);
            
        /// <summary>
        /// Inverse Evaluation subroutine for T(p) 
        /// </summary>
        /// <param name="p_input">scalar, pressure in [Pa]</param>
        /// <param name="T">scalar, absolute temperature in [K]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool T_D_p(ref double p_input, out double T)
        {
            // The pressure selects the same branch as the temperature split in bnd_p_T_D. This way
            // the stepping search only walks along one continuous curve.
            if(p_input < Eq1_P_Limit)
            {
                // If the lookup finds no entry below p, the start is 172 K, which is under Tmin.
                // There bnd_p_T_D_Eq1 is evaluated directly without the range check.
                double T_start = GetStartTemp(p_input, 172);
                // The coarse step climbs until within 90% of the target pressure, and the fine
                // step finishes the climb. The resolution of T is therefore about step_second.
                double step_first = 0.05;
                double step_second = 0.001;
                return T_D_p_Eq(ref p_input,
                                T_start,
                                step_first,
                                step_second,
                                bnd_p_T_D_Eq1,
                                out T
                               );
            }
            else
            {
                double T_start = GetStartTemp(p_input, Eq1_T_Limit);
                double step_first = 0.7;
                double step_second = 0.004;
                return T_D_p_Eq(ref p_input, 
                                T_start,
                                step_first,
                                step_second,
                                bnd_p_T_D_Eq2,
                                out T
                               );
            }

        }

        private bool T_D_p_Eq(
                               ref double p_input,
                               double T_start,
                               double s1,
                               double s2,
                               Func<double, double> bnd_p_T_D,
                               out double T
                              )
        {
            // Only the pressure range is checked. The temperatures reached while stepping are not
            // limited to Tmin..Tmax.
            if (p_input < pmin || p_input > pmax)
            {
                //Out of valid scope
                T = double.NaN;
                return false;
            }

            T = T_start;

            double p_hat = bnd_p_T_D(T);
            int count = 1;
            double m = p_hat / p_input;
            // The coarse phase stops once p_hat exceeds 0.9*p_input or the shared iteration cap is
            // reached.
            while (iter_max_default > count && m <= 0.9)
            {
                count++;
                T = T + s1;
                p_hat = bnd_p_T_D(T);
                m = p_hat / p_input;
            }

            // The fine phase stops at the first T where p_hat >= p_input, so the result overshoots
            // by at most one step s2. When the cap is reached first, the method still returns true
            // with the last T.
            while (iter_max_default > count && p_hat < p_input)
            {
                count++;
                T = T + s2;
                p_hat = bnd_p_T_D(T);
            }

            return true;
        }

        /// <summary>
        /// 
        /// p=p(T), boundary for liquid phase 
        /// 
        /// Same as the vapor phase for this refrigerant.
        /// </summary>
        /// <param name="T"> scalar, absolute temperature in [K]</param>
        /// <param name="_out">scalar, saturation pressure for liquid phase in [Pa]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool bnd_p_T_B(double T, out double _out) => bnd_p_T_D(T, out _out);

        /// <summary>
        ///  
        /// p=p(T), boundary for vapor phase 
        /// </summary>
        /// <param name="T"> scalar, absolute temperature in [K]</param>
        /// <param name="_out"> scalar, saturation pressure for gaseous phase in [Pa]</param>
        /// <returns>Returns true if result can be calculated; otherwise false.</returns>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            // Original found with:
            //   * NIST Standard Reference Data -- REFPROP 9.1." 
            //   Gaithersburg, MD (2013).
            //   * sat_vapor - parameter is intent in
            if (T < Tmin || T > Tmax)
            {
                _out = Double.NaN;
                return false;
            }

            // The split is at the triple-point temperature, 273.16 K.
            if(T < Eq1_T_Limit)
            {
                _out = bnd_p_T_D_Eq1(T);
            }
            else
            {
                _out = bnd_p_T_D_Eq2(T);
            }
            return true;
        }

        private double[,] _Lookup = null;

        private double[,] Lookup
        {
            get
            {
                // The table is built lazily on first use. Dispose clears it, so a later call
                // rebuilds it.
                if(_Lookup == null)
                {
                    _Lookup = GetLookup();
                }

                return _Lookup;
            }
        }

        public override void Dispose()
        {
            this._Lookup = null;
        }

        private double GetStartTemp(double p, double def)
        {
            // The rows are in ascending pressure because the temperature rises along the
            // saturation curve. The scan keeps the last tabulated T whose pressure is below p,
            // which keeps the start temperature under the root.
            int dim = Lookup.GetLength(0);
            double result = def;
            for(int i = 0; i < dim; i ++)
            {
                if (p > Lookup[i, 0] )
                {
                    result = Lookup[i, 1];
                }
                else
                {
                    break;
                }
            }

            return result;
        }

        public int countIt = 0;

        private double[,] GetLookup() 
        {
            double start = 220; // [K]
            // With end = ceil(373.15) = 374, start 220 and step 0.5, count = (374 - 220) * 2 = 308
            // rows covering 220 K to 373.5 K.
            double end = Math.Ceiling(HintMaxTemperatureInKelvin);
            double step = 0.5;
            int count = (int)((end - start) * (1/step));
            double[,] result = new double[count, 2];
            double p;
            double T = start;
            for (int i = 0; i < count; i ++)
            {
                // Every T in the table lies within Tmin..Tmax, so bnd_p_T_D succeeds for each row.
                bnd_p_T_D(T, out p);
                result[i, 0] = p;
                result[i, 1] = T;
                T = T + step;
            }

            return result;
        }
 
        #endregion
    }
}

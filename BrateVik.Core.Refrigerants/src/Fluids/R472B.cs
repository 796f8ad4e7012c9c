/*
 * Models the refrigerant tagged "R472B" by delegating saturation properties to four static
 * correlation objects. EQ7208 objects give bubble and dew temperature from pressure, and EQ7909
 * objects give bubble and dew pressure from temperature. Each saturation override returns exactly
 * what Calculate returns, and the three T-v property methods return through NaN rather than
 * computing a value. The constants are exposed only through the get_const_ getters.
 */
using System;
using BrateVik.Core.Refrigerants.Equations;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Registers the class as "R472B", matching the Fluid property.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R472B")]
    public class R472B : Refrigerant, IRefrigerant, IDisposable
    {
        #region Equations
        /// <summary>
        /// Shared, read-only dew-temperature correlation that T_D_p calls.
        /// </summary>
        private static readonly EQ7208 T_From_P_D = new EQ7208
        {
           a = 122.850028848945,
           b = -0.249829213614342,
           c = -26.4368778656304,
           d = 0.0247155191629871,
           e = 2.13864753860384,
           f = -0.00120840598232003,
           g = -0.0774011726620694,
           h = 2.91127224450067e-05,
           i = 0.00106322784277719,
           j = -2.7485947901105e-07
        };         
        /// <summary>
        /// Bubble-temperature correlation used by T_B_p. Its initializer sets members a through i.
        /// </summary>
        private static readonly EQ7208 T_From_P_B = new EQ7208
        {
           a = 101.476200700923,
           b = -0.224772226124593,
           c = -19.2543620070088,
           d = 0.0193198704214338,
           e = 1.32607236316382,
           f = -0.000750390645437774,
           g = -0.0368235745772031,
           h = 1.10471004947773e-05,
           i = 0.000273442138106627,
         
        };         
        /// <summary>
        /// Dew-pressure correlation of the EQ7909 form used by bnd_p_T_D. Its initializer sets
        /// members a through i.
        /// </summary>
        private static readonly EQ7909 P_From_T_D = new EQ7909
        {
           a = -187158.588401703,
           b = -0.0113571350074248,
           c = 4083.33584237534,
           d = 5.02241813044254e-05,
           e = -32.6007395665149,
           f = -1.01781108756323e-07,
           g = 0.11207793951283,
           h = 7.89732256767299e-11,
           i = -0.000137872640174114,
         
         
        };         
        /// <summary>
        /// Bubble-pressure correlation for bnd_p_T_B, with all eleven members a to k set.
        /// </summary>
        private static readonly EQ7909 P_From_T_B = new EQ7909
        {
           a = -239783.650005309,
           b = -0.0132715905715262,
           c = 5316.64099908968,
           d = 7.59306690998266e-05,
           e = -41.7066716318663,
           f = -2.26953432887193e-07,
           g = 0.123569010486364,
           h = 3.47254745685025e-10,
           i = -3.18842675153054e-05,
           j = -2.17085846428098e-13,
           k = -2.61050645129087e-07
        };         
        #endregion

        #region Constants
		/// <summary>
		/// No method in this class reads these values for a calculation; callers see them through
		/// the getters below.
		/// </summary>
		public const double pcr = 7705003.2764543;
		public const double Tcr = 331;
		public const double vcr = 0.0021329021249716;
	    public const double R = 92.66297709036452;
		public const double pmin = 3000;
		public const double pmax = 6004302.865;
		public const double Tmin = 173.48866962546;
		public const double Tmax = 326.08439951583;
		public const double vmin = 0.000712675971398571;
		public const double vmax = 1.591;
        #endregion

        #region Abstract Implementation of IRefrigerant
        public override string Fluid { get => "R472B"; }
        public override double get_const_pcr { get => pcr; }
        public override double get_const_Tcr { get => Tcr; }
        public override double get_const_vcr { get => vcr; }
        public override double get_const_R { get => R; }
        public override double get_const_pmin { get => pmin; }
        public override double get_const_pmax { get => pmax; }
        public override double get_const_Tmin { get => Tmin; }
        public override double get_const_Tmax { get => Tmax; }
        public override double get_const_vmax { get => vmax; }
        /// <summary>
        /// Like h_Tv and s_Tv, this override sets its result through NaN instead of evaluating an
        /// equation of state.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p) => NaN(out p);
        public override bool h_Tv(ref double T, ref double v, out double h) => NaN(out h);
        public override bool s_Tv(ref double T, ref double v, out double s) => NaN(out s);
        /// <summary>
        /// Passes p_input by value to the correlation, so the ref argument is left as it was.
        /// </summary>
        public override bool T_B_p(ref double p_input, out double T) => T_From_P_B.Calculate(p_input, out T);
        public override bool T_D_p(ref double p_input, out double T) => T_From_P_D.Calculate(p_input, out T);
        public override bool bnd_p_T_B(double T, out double _out) => P_From_T_B.Calculate(T, out _out);
        /// <summary>
        /// The returned flag and value come unchanged from the dew-pressure correlation's
        /// Calculate.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out) => P_From_T_D.Calculate(T, out _out);
        #endregion

    }
}

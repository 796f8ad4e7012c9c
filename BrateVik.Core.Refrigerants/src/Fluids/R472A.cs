/*
 * Describes the refrigerant tagged "R472A" through four static, fixed-coefficient correlation
 * objects. Two of them map pressure to bubble and dew temperature, and two map temperature to
 * bubble and dew pressure. T_B_p, T_D_p, bnd_p_T_B and bnd_p_T_D pass their input straight to
 * Calculate and return its flag and value. p_Tv, h_Tv and s_Tv hand their output to NaN instead of
 * computing anything from T and v.
 */
using System;
using BrateVik.Core.Refrigerants.Equations;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Tags the class with "R472A", the same string the Fluid property returns.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R472A")]
    public class R472A : Refrigerant, IRefrigerant, IDisposable
    {
        #region Equations
        /// <summary>
        /// Static and readonly, so every R472A instance shares these coefficients. T_D_p is its
        /// only user.
        /// </summary>
        private static readonly EQ7208 T_From_P_D = new EQ7208
        {
           a = 120.412921997741,
           b = -0.246122759014352,
           c = -25.5506038429497,
           d = 0.0240279721515504,
           e = 2.04356404914269,
           f = -0.00116269870304881,
           g = -0.0734454362583182,
           h = 2.78516863042243e-05,
           i = 0.00100823152922887,
           j = -2.63285631528639e-07
        };         
        /// <summary>
        /// Serves T_B_p with a different coefficient set of the same EQ7208 form as the dew
        /// correlation.
        /// </summary>
        private static readonly EQ7208 T_From_P_B = new EQ7208
        {
           a = 100.249124720748,
           b = -0.243351202072836,
           c = -20.6721559507227,
           d = 0.0234365895617114,
           e = 1.59859858641196,
           f = -0.00111370903370327,
           g = -0.0550570679836926,
           h = 2.59977793579669e-05,
           i = 0.000713665602894133,
           j = -2.36709399570791e-07
        };         
        /// <summary>
        /// Dew pressure uses the ten-coefficient EQ7208 form, while bubble pressure below uses
        /// EQ7909, which has an extra member k.
        /// </summary>
        private static readonly EQ7208 P_From_T_D = new EQ7208
        {
           a = -2.94929231617968e+07,
           b = 7.17781068144758,
           c = 2.23960846331401e+07,
           d = -5.22979930099783,
           e = -6.37299889019003e+06,
           f = 1.37506097479175,
           g = 805358.784959499,
           h = -0.159331476837159,
           i = -38131.9664250778,
           j = 0.00690411566148915
        };         
        /// <summary>
        /// Read only by bnd_p_T_B.
        /// </summary>
        private static readonly EQ7909 P_From_T_B = new EQ7909
        {
           a = -131442.545577445,
           b = -0.0132988369884422,
           c = 2185.86653907279,
           d = 7.66245645172547e-05,
           e = -5.34742049882805,
           f = -2.30434379275672e-07,
           g = -0.0876517343222216,
           h = 3.53262401529142e-10,
           i = 0.000577057647378781,
           j = -2.20987361496501e-13,
           k = -9.47687655676165e-07
        };         
        #endregion

        #region Constants
		/// <summary>
		/// None of these constants is read by the calculations in this class; they are only
		/// returned by the get_const_ properties.
		/// </summary>
		public const double pcr = 7749888.4935237;
		public const double Tcr = 323;
		public const double vcr = 0.002170241306096;
		public const double R = 92.66297709036452;
		public const double pmin = 3000;
		public const double pmax = 6264532.827;
		public const double Tmin = 168.77786970649;
		public const double Tmax = 318.37604787194;
		public const double vmin = 0.000723564834058067;
		public const double vmax = 1.315;
        #endregion

        #region Abstract Implementation of IRefrigerant
        public override string Fluid { get => "R472A"; }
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
        /// None of p, h or s is computed for this fluid; each out value is set by the inherited NaN
        /// helper, and its flag is returned.
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p) => NaN(out p);
        public override bool h_Tv(ref double T, ref double v, out double h) => NaN(out h);
        public override bool s_Tv(ref double T, ref double v, out double s) => NaN(out s);
        /// <summary>
        /// p_input is a ref parameter but is handed to Calculate without ref, so the caller's
        /// variable is not reassigned.
        /// </summary>
        public override bool T_B_p(ref double p_input, out double T) => T_From_P_B.Calculate(p_input, out T);
        public override bool T_D_p(ref double p_input, out double T) => T_From_P_D.Calculate(p_input, out T);
        /// <summary>
        /// Temperature is passed straight through to the bubble-pressure correlation, with no
        /// clamping to Tmin or Tmax here.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out) => P_From_T_B.Calculate(T, out _out);
        public override bool bnd_p_T_D(double T, out double _out) => P_From_T_D.Calculate(T, out _out);
        #endregion

    }
}

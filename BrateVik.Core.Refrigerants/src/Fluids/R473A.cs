/*
 * Supplies the refrigerant tagged "R473A" through four static EQ6705 correlations: pressure to
 * bubble and dew temperature, and temperature to bubble and dew pressure. The saturation overrides
 * forward their argument to Calculate and return its result unchanged. h_Tv, p_Tv and s_Tv produce
 * no value from T and v; they return through NaN. The critical volume is not defined for this
 * fluid, so both vcr and its getter give NaN.
 */
using System;
using BrateVik.Core.Refrigerants.Equations;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// Tags the class with "R473A", the same text the Fluid property returns.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R473A")]
    public class R473A : Refrigerant, IRefrigerant, IDisposable
    {
        #region Equations
        /// <summary>
        /// All four correlations share the ten-member EQ6705 form, a to j. This one serves T_D_p.
        /// </summary>
        private static readonly EQ6705 T_From_P_D = new EQ6705
        {
           a = 121.335439662813,
           b = 0.408263407045398,
           c = -0.00105451707447442,
           d = 1.96903051033703e-06,
           e = -2.36260054099372e-09,
           f = 1.83435618256216e-12,
           g = -9.1510665649805e-16,
           h = 2.82628880757103e-19,
           i = -4.91109516522435e-23,
           j = 3.66653209752768e-27
        };         
        /// <summary>
        /// Bubble-temperature correlation for T_B_p, shared by every instance because it is static.
        /// </summary>
        private static readonly EQ6705 T_From_P_B = new EQ6705
        {
           a = 112.041139824084,
           b = 0.442337168293348,
           c = -0.00113184674173038,
           d = 2.04608625157921e-06,
           e = -2.37031996391175e-09,
           f = 1.77820518179214e-12,
           g = -8.58612654434779e-16,
           h = 2.5720267297289e-19,
           i = -4.34467294686746e-23,
           j = 3.16098968802494e-27
        };         
        /// <summary>
        /// Dew-pressure correlation used by bnd_p_T_D.
        /// </summary>
        private static readonly EQ6705 P_From_T_D = new EQ6705
        {
           a = -5.78903991718335e+10,
           b = 1.82935798470547e+10,
           c = -1.74047860819028e+09,
           d = -3.43568131983944e+07,
           e = 1.67236409217281e+07,
           f = -923777.626394121,
           g = -12185.5281324595,
           h = 3060.18378921607,
           i = -114.620312507656,
           j = 1.44648057430839
        };         
        /// <summary>
        /// Bubble-pressure correlation used by bnd_p_T_B.
        /// </summary>
        private static readonly EQ6705 P_From_T_B = new EQ6705
        {
           a = 2.63903987304574e+10,
           b = -8.65709217329097e+09,
           c = 8.6826406336609e+08,
           d = 1.1852198541314e+07,
           e = -7.95669388654134e+06,
           f = 448812.553164846,
           g = 7236.6756566765,
           h = -1643.12422942286,
           i = 61.9512048915011,
           j = -0.789851701538187
        };         
        #endregion

        #region Constants
		/// <summary>
		/// This class only exposes these values through the getters and does not read them itself.
		/// </summary>
		public const double pcr = 6.287e+6;
		public const double Tcr = 302.85;
		/// <summary>
		/// No critical volume is set; the constant holds NaN.
		/// </summary>
		public const double vcr = double.NaN;
		public const double R = 92.66297709036452;
		public const double pmin = 171000;
		public const double pmax = 6101000;
		public const double Tmin = 198.15;
		public const double Tmax = 297.85;
		public const double vmin = 0.0031037586517272;
		public const double vmax = 0.17574692442882;
        #endregion

        #region Abstract Implementation of IRefrigerant
        public override string Fluid { get => "R473A"; }
        public override double get_const_pcr { get => pcr; }
        public override double get_const_Tcr { get => Tcr; }
        /// <summary>
        /// Returns double.NaN directly, the same value the vcr constant holds.
        /// </summary>
        public override double get_const_vcr { get => double.NaN; }
        public override double get_const_R { get => R; }
        public override double get_const_pmin { get => pmin; }
        public override double get_const_pmax { get => pmax; }
        public override double get_const_Tmin { get => Tmin; }
        public override double get_const_Tmax { get => Tmax; }
        public override double get_const_vmax { get => vmax; }
        /// <summary>
        /// Each of the three T-v properties is set through the inherited NaN helper rather than
        /// calculated.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h) => NaN(out h);
        public override bool p_Tv(ref double T, ref double v, out double p) => NaN(out p);
        public override bool s_Tv(ref double T, ref double v, out double s) => NaN(out s);
        /// <summary>
        /// p_input is passed to Calculate by value, so the caller's variable is not reassigned even
        /// though the parameter is ref.
        /// </summary>
        public override bool T_B_p(ref double p_input, out double T) => T_From_P_B.Calculate(p_input, out T);
        public override bool T_D_p(ref double p_input, out double T) => T_From_P_D.Calculate(p_input, out T);
        public override bool bnd_p_T_B(double T, out double _out) => P_From_T_B.Calculate(T, out _out);
        public override bool bnd_p_T_D(double T, out double _out) => P_From_T_D.Calculate(T, out _out);
        #endregion

    }
}

/*
 * Contract for one refrigerant: fixed constants and limits, properties as functions of temperature
 * and volume, and saturation conversions between pressure and temperature. Most calls report
 * success as a bool and put the value in an out parameter. Implementations are disposable, so
 * holders should dispose them.
 */
using BrateVik.Core.Refrigerants.Models;
using BrateVik.Core.Units;
using System;

namespace BrateVik.Core.Refrigerants
{
    public interface IRefrigerant : IDisposable
    {
        string Fluid { get; }
        double Tcr_margin { get; }
        double pcr_margin { get; }

        double get_const_molar_mass { get; }
        double get_const_pcr { get; }
        double get_const_Tcr { get; }
        double get_const_vcr { get; }
        double get_const_R { get; }
        double get_const_pmin { get; }
        double get_const_pmax { get; }
        double get_const_Tmin { get; }
        double get_const_Tmax { get; }
        double get_const_vmax { get; }

        /// <summary>
        /// Nullable, so an implementation may supply no value.
        /// </summary>
        double? ptrip { get; }
        double? ttrip { get; }

        double Tcr_aserep_limit { get; }
        double pcr_aserep_limit { get; }

        /// <summary>
        /// T and v are passed by ref, so an implementation may change them. Callers should not
        /// assume the inputs come back untouched.
        /// </summary>
        bool p_Tv(ref double T, ref double v, out double p);
        bool h_Tv(ref double T, ref double v, out double h);
        bool s_Tv(ref double T, ref double v, out double s);

        bool BubbleCalculationPointEnabled { get; }
        double BoilTemperature { get; }

        bool HintUseActualMinAndMaxPressureAndTempreture { get; }
        double HintCriticalTemperature { get; }
        double HintCriticalPressure { get; }
        double HintCriticalTemperatureMargin { get; }
        double HintMaxTemperatureInKelvin { get; }
        double HintMinPressureInPascal { get; }

        double GetBoilTemperature();
        /// <summary>
        /// When not given, the conversion uses the Dew calculation point and the Atmospheric
        /// reference point. The bool reports whether a value was produced.
        /// </summary>
        bool GetTemperature(double pressureInPascal, out double temperatureInKelvin, PressureCalculationPoint pressureCalculationPoint = PressureCalculationPoint.Dew, PressureReferencePoint pressureReferencePoint = PressureReferencePoint.Atmospheric);
        bool GetPressure(double temperatureInKelvin, out double pressureInPascal, PressureCalculationPoint pressureCalculationPoint = PressureCalculationPoint.Dew, PressureReferencePoint pressureReferencePoint = PressureReferencePoint.Atmospheric);
        bool GetTemperature(TemperatureQuery query, out double temperature);
        bool GetPressure(PressureQuery query, out double pressure);


        bool bnd_p_T_B(double T, out double _out);

        bool bnd_p_T_D(double T, out double _out);
        /// <summary>
        /// The pressure is passed by ref, so the caller's value may be changed by the call.
        /// </summary>
        bool T_B_p(ref double p_sat, out double T);
        bool T_D_p(ref double p_sat, out double T);
    }
}

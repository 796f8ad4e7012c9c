/*
 * Computes pressure, enthalpy and entropy from temperature and specific volume for the fluid named
 * by Fluid, and finds the temperature at which one of two boundary pressure curves reaches a given
 * pressure. p_Tv evaluates an equation of state built from the mh_ constants and the mh_A, mh_B
 * and mh_C lists. h_Tv and s_Tv first call p_Tv, then add terms from the same lists plus an
 * ideal-gas part integrated from mh_cp. bnd_p_T_B and bnd_p_T_D each evaluate a stored Chebyshev
 * series through the base class, and T_B_p and T_D_p invert them by damped Newton iteration with a
 * forward-difference slope.
 */
namespace BrateVik.Core.Refrigerants.Fluids
{
  using System;
  using System.Collections.Generic;

  [RefrigerantDescriberAttribute(Fluid = "R12")]
  public class R12 : Refrigerant, IRefrigerant, IDisposable
  {
    /// <summary>
    /// Returns the same text that the attribute on the class carries as Fluid.
    /// </summary>
    public override string Fluid
    {
      get { return "R12"; }
    }

    /* Constants */
    public const double pcr = 4.1361000000000005e6;
    public const double Tcr = 385.12;
    public const double vcr = 0.0017699116013689458;
    public const double R = 68.76398607263074;
    /// <summary>
    /// Both Newton solvers stop only when the relative temperature change and the relative pressure
    /// residual are each below this limit.
    /// </summary>
    private const double rel_diff_limit = 1e-09;
    private const double eps_limit = Double.Epsilon;
    private const int iter_max_default = 100;
    private const int nstab_default = 5;
    /// <summary>
    /// Damping factor for the first six Newton steps (i from 0 to 5); later steps use the full step
    /// of 1.0.
    /// </summary>
    private const double stab_default = 0.25;
    private const int iter_max_default_liq = 1000;
    private const int nstab_default_liq = 50;
    private const double stab_default_liq = 0.25;
    private const double delta_default = 1.22e-05;
    public const double pmin = 12277.994828173376;
    public const double pmax = 3.3398640023843935e6;
    public const double Tmin = 203.14999999999998;
    public const double Tmax = 513.15;
    public const double vmin = 0.0039635369380237465;
    public const double vmax = 2.8728659894129978;
    /// <summary>
    /// Forward-difference step, in the units of T, that T_B_p and T_D_p use to estimate the slope
    /// dp/dT from two boundary evaluations.
    /// </summary>
    private const double dT_step = 0.004698464;
    private const double dv_step = 2.159292153670114e-08;
    /* Constants */

    public override double get_const_pcr
    {
      get { return R12.pcr; }
    }
    public override double get_const_Tcr
    {
      get { return R12.Tcr; }
    }
    public override double get_const_vcr
    {
      get { return R12.vcr; }
    }
    public override double get_const_R
    {
      get { return R12.R; }
    }
    public override double get_const_pmin
    {
      get { return R12.pmin; }
    }
    public override double get_const_pmax
    {
      get { return R12.pmax; }
    }
    public override double get_const_Tmin
    {
      get { return R12.Tmin; }
    }
    public override double get_const_Tmax
    {
      get { return R12.Tmax; }
    }
    public override double get_const_vmax
    {
      get { return R12.vmax; }
    }

    private const int mh_offset = 2;
    /// <summary>
    /// Subtracted from v in every volume term, so v must stay above mh_b for the powers of v - mh_b
    /// used as divisors to stay positive.
    /// </summary>
    private const double mh_b = 0.0007836150174561825;
    private const double mh_K = 5.108610128493509;
    private const double mh_alpha = 0.0;
    private const double mh_cdot = 0.0;
    private const double mh_href = 0.0;
    private const double mh_sref = -1306.7449553442102;

    /// <summary>
    /// Entry i is divided by (v - mh_b)^(i+2) in p_Tv; the main loops of p_Tv, h_Tv and s_Tv read
    /// entries 0 to 3.
    /// </summary>
    private List<double> mh_A = new List<double>{-133.520640267309,0.383055242306873,-0.00156249994679794,5.50411766003612e-06,0.0};
    private List<double> mh_B = new List<double>{0.111606057223498,-0.000488291268872771,2.96243538065019e-06,-1.18851699362356e-08,0.0};
    private List<double> mh_C = new List<double>{-2144.6374772337,2.52515909031852,0.0302152220603037,-0.000147759150488116,0.0};

    private bool mh_extended = false;

    /// <summary>
    /// h_Tv and s_Tv treat these as cp(T) = cp[0] + cp[1]*T + ... + cp[4]*T^4 + cp[5]/T + cp[6]/T^2
    /// + cp[7]/T^3 + cp[8]/T^4, integrating cp over T for enthalpy and cp/T over T for entropy.
    /// </summary>
    private List<double> mh_cp = new List<double>{614.718740701857,1.02371246778146,-0.00148810756794919,6.34714671409685e-06,-5.96575029017505e-09,25142.8180630971,
-20299285.7740616,1833583557.29903,0.0};

    public override bool p_Tv(ref double T, ref double v, out double p)
    {
      // Pressure is R*T/(v-b) plus, for i from 0 to 3, (A[i] + B[i]*T + C[i]*exp(-K*T/Tcr)) /
      // (v-b)^(i+2); the exponential is computed once and shared by all four terms.
      double exponential = Refrigerant.exp(-mh_K*T / R12.Tcr);
      double c_vinv = v - mh_b;
      p = (R*T) / c_vinv;
      double t4;
      double t5 = c_vinv;
      // t5 is multiplied before it is used, so the first pass divides by (v-b)^2 and the fourth by
      // (v-b)^5.
      for (int i = 0; i < 4; ++i)
      {
        t5 *= c_vinv;
        p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exponential) / t5;
      }
      double t7 = 0.0 * v;
      if (mh_extended && t7 < 50.0)
      {
        t4 = Refrigerant.exp(t7);
        p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exponential) / (t4 * (1.0 + 0.0 * t4));
      }
      return true;
    }

    public override bool h_Tv(ref double T, ref double v, out double h)
    {
      double pressure;
      if (!p_Tv(ref T, ref v, out pressure))
      {
        h = Double.NaN;
        return false;
      }
      double c_vinv = v - mh_b;
      double t5 = 0.0, t6 = 0.0, t7 = c_vinv, t12 = 0.0;
      // Because mh_offset is 2, t12 is (i+1)*(v-b)^(i+1): 1*(v-b) for i = 0, up to 4*(v-b)^4 for i
      // = 3; t5 sums A[i] over these divisors and t6 sums C[i].
      for (int i = 0; i < 4; ++i)
      {
        t12 = (double)((i - 1 + mh_offset)) * t7;
        t7 = c_vinv * t7;
        t5 += mh_A[i] / t12;
        t6 += mh_C[i] / t12;
      }
      double t16 = 0.0 * v;
      if (mh_extended && t16 < 40.0)
      {
        double t17 = Refrigerant.exp(-t16);
        double t21 = 1.0 / 0.0 * (t17 - 0.0 * (1.0 + 1.0 / 0.0 * t17));
        t5 += mh_A[4] * t21;
        t6 += mh_C[4] * t21;
      }
      // The C sum is scaled by exp(-K*T/Tcr)*(1 + K*T/Tcr); the B coefficients do not enter the
      // enthalpy.
      t6 = Refrigerant.exp(-mh_K*T / R12.Tcr) * (1.0 + mh_K * T / R12.Tcr) * t6;
      double t23 = 0.0, t25 = T;
      for (int j = 0; j < 5; ++j)
      {
        t23 += mh_cp[j] * t25 / (double)(1 + j);
        t25 = T * t25;
      }
      t23 += mh_cp[5] * Refrigerant.log(T);
      t25 = T;
      // For k = 6, 7 and 8 the divisor (5-k)*T^(k-5) is -T, -2*T^2 and -3*T^3, which are the
      // integrals of cp[k]/T^(k-4).
      for (int k = 6; k < 9; ++k)
      {
        t23 += mh_cp[k] / ((double)(5 - k) * t25);
        t25 = T * t25;
      }
      // Adds p*v and subtracts R*T, using the pressure p_Tv gave for the same T and v.
      double t26 = pressure * v - R * T;
      h = t5 + t6 + t23 + t26 + 0.0;
      return true;
    }

    public override bool s_Tv(ref double T, ref double v, out double s)
    {
      double pressure;
      if (!p_Tv(ref T, ref v, out pressure))
      {
        s = Double.NaN;
        return false;
      }
      double c_vinv = v - mh_b;
      double t5 = 0.0, t6 = 0.0, t7 = c_vinv, t12 = 0.0;
      for (int i = 0; i < 4; ++i)
      {
        t12 = (double)((i - 1 + mh_offset)) * t7;
        t7 = c_vinv * t7;
        t5 += mh_B[i] / t12;
        t6 += mh_C[i] / t12;
      }
      double t16 = 0.0 * v;
      if (mh_extended && t16 < 40.0)
      {
        double t17 = Refrigerant.exp(-t16);
        double t21 = 1.0 / 0.0 * (t17 - 0.0 * (1.0 + 1.0 / 0.0 * t17));
        t5 += mh_A[4] * t21;
        t6 += mh_C[4] * t21;
      }
      t5 = -t5;
      t6 = mh_K * Refrigerant.exp(-mh_K*T / R12.Tcr) / R12.Tcr * t6;
      // Integrates cp/T: cp[0] contributes cp[0]*log(T), and entry j from 1 to 4 contributes
      // cp[j]*T^j/j.
      double t24 = T, t26 = mh_cp[0] * Refrigerant.log(T);
      for (int j = 1; j < 5; ++j)
      {
        t26 += mh_cp[j] * t24 / (double)(j);
        t24 = T * t24;
      }
      t24 = T;
      for (int k = 5; k < 9; ++k)
      {
        t26 += mh_cp[k] / ((double)(4 - k) * t24);
        t24 = T * t24;
      }
      // log((v-b)/T) is finite only while v exceeds mh_b and T is positive.
      double t27 = R * Refrigerant.log(c_vinv / T);
      s = t5 + t6 + t26 + t27 + mh_sref;
      return true;
    }
    private List<double> bnd_p_T_B_coeffs = new List<double>{1075482.9899497,1551251.0594585,592079.950393457,111412.473633036,7790.26259764109,
893.731539661823,627.20002679112,194.197626428329,71.7340501192531,32.5576312504565,
14.5160264246005,6.89382240655298,3.34985554808917,1.62273517978559,0.779337029244979,
0.367914857701022,0.170699576882721,0.0781684200435047,0.0355844414900751,0.0162919923783351,
0.00757953683387832,0.00364396229948376,0.00178984013394778,0.000929253189449998,0.000444661906311104,
0.000243734906464974};
    public override bool bnd_p_T_B(double T, out double _out)
    {
      // The base-class helper receives two fixed bounds arguments, the coefficient list and T, and
      // its success flag is passed back unchanged.
      bool _ret = Refrigerant.evaluate_cheb_1d(203.1500000000001, 84.99999999999994, ref bnd_p_T_B_coeffs, ref T, out _out);
      return _ret;
    }
    private List<double> bnd_p_T_D_coeffs = new List<double>{1075482.9899497,1551251.0594585,592079.950393465,111412.473633032,7790.26259764222,
893.731539658733,627.200026799981,194.197626420746,71.7340501251854,32.5576312469894,
14.5160264247468,6.89382240552804,3.34985555301528,1.62273517987496,0.77933703614493,
0.367914843908718,0.170699587551754,0.0781684191228853,0.0355844339291103,0.0162919989764164,
0.0075795312032039,0.00364397384627896,0.00178982115243237,0.000929272602411206,0.000444652084569662,
0.000243748028564952};
    public override bool bnd_p_T_D(double T, out double _out)
    {
      bool _ret = Refrigerant.evaluate_cheb_1d(203.1500000000001, 84.99999999999994, ref bnd_p_T_D_coeffs, ref T, out _out);
      return _ret;
    }
    public override bool T_B_p(ref double p_sat, out double T)
    {
      double T_k = 294.135, dT, p_, step, T_0;
      const int iter_max = 100;
      for (int i = 0; i < iter_max; ++i)
      {
        T_0 = T_k;
        this.bnd_p_T_B(T_0, out p_);
        T_k = T_0 + R12.dT_step;
        this.bnd_p_T_B(T_k, out dT);
        T_k = (dT - p_) / R12.dT_step;
        if (i > 5)
        {
          step = 1.0;
        }
        else
        {
          step = R12.stab_default;
        }
        // Example: a residual p_ - p_sat of 1000 with a slope of 5000 lowers T by 0.2 on a full
        // step, or by 0.05 during the damped first six passes.
        T_k = T_0 - step * (p_ - p_sat) / T_k;
        if (Refrigerant.rel_diff(ref T_0, ref T_k) < R12.rel_diff_limit && Refrigerant.rel_diff(ref p_, ref p_sat) < R12.rel_diff_limit)
        {
          T = T_k;
          return true;
        }
      }
      // After 100 passes without meeting both tests, T is set to NaN and false is returned.
      T = Double.NaN;
      return false;
    }
    public override bool T_D_p(ref double p_sat, out double T)
    {
      double T_k = 294.135, dT, p_, step, T_0;
      const int iter_max = 100;
      for (int i = 0; i < iter_max; ++i)
      {
        T_0 = T_k;
        this.bnd_p_T_D(T_0, out p_);
        T_k = T_0 + R12.dT_step;
        this.bnd_p_T_D(T_k, out dT);
        T_k = (dT - p_) / R12.dT_step;
        if (i > 5)
        {
          step = 1.0;
        }
        else
        {
          step = R12.stab_default;
        }
        T_k = T_0 - step * (p_ - p_sat) / T_k;
        if (Refrigerant.rel_diff(ref T_0, ref T_k) < R12.rel_diff_limit && Refrigerant.rel_diff(ref p_, ref p_sat) < R12.rel_diff_limit)
        {
          T = T_k;
          return true;
        }
      }
      T = Double.NaN;
      return false;
    }
  }

}

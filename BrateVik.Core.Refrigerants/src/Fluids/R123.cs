/*
 * Supplies one fluid's critical values and range limits, and computes its pressure, enthalpy and
 * entropy from temperature and specific volume. p_Tv sums an ideal term and four inverse powers of
 * v - mh_b whose coefficients depend on temperature. h_Tv and s_Tv take the pressure from p_Tv
 * before adding residual terms and an ideal-gas part built from mh_cp. Two Chebyshev series give
 * boundary pressure as a function of temperature. T_B_p and T_D_p solve those series for the
 * temperature at a given pressure by Newton iteration from a fixed starting temperature.
 */
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
  using System;
  using System.Collections.Generic;

  [RefrigerantDescriberAttribute(Fluid = "R123")]
  public class R123 : Refrigerant, IRefrigerant, IDisposable
  {
    public override string Fluid
    {
      get { return "R123"; }
    }

    /* Constants */
    public const double pcr = 3.6618e6;
    /// <summary>
    /// Temperature scale of the factor exp(-mh_K*T/Tcr) used by p_Tv, h_Tv and s_Tv.
    /// </summary>
    public const double Tcr = 456.831;
    public const double vcr = 0.0018181697580072693;
    /// <summary>
    /// Appears in the ideal term R*T/(v-mh_b) of p_Tv, in the p*v - R*T term of h_Tv and in
    /// R*log((v-mh_b)/T) in s_Tv.
    /// </summary>
    public const double R = 54.367393451948914;
    private const double rel_diff_limit = 1e-09;
    private const double eps_limit = Double.Epsilon;
    private const int iter_max_default = 100;
    private const int nstab_default = 5;
    /// <summary>
    /// The first six Newton passes move by only this fraction of the computed step.
    /// </summary>
    private const double stab_default = 0.25;
    private const int iter_max_default_liq = 1000;
    private const int nstab_default_liq = 50;
    private const double stab_default_liq = 0.25;
    private const double delta_default = 1.22e-05;
    public const double pmin = 11996.796712329015;
    public const double pmax = 1.4577421954993196e6;
    public const double Tmin = 243.14999999999998;
    public const double Tmax = 523.15;
    public const double vmin = 0.0006252039769390485;
    public const double vmax = 2.369198090103404;
    /// <summary>
    /// Temperature offset for the forward difference that estimates the boundary curve's slope.
    /// </summary>
    private const double dT_step = 0.005573338200000001;
    private const double dv_step = 2.2181671047688687e-08;
    /* Constants */

    public override double get_const_pcr
    {
      get { return R123.pcr; }
    }
    public override double get_const_Tcr
    {
      get { return R123.Tcr; }
    }
    public override double get_const_vcr
    {
      get { return R123.vcr; }
    }
    public override double get_const_R
    {
      get { return R123.R; }
    }
    public override double get_const_pmin
    {
      get { return R123.pmin; }
    }
    public override double get_const_pmax
    {
      get { return R123.pmax; }
    }
    public override double get_const_Tmin
    {
      get { return R123.Tmin; }
    }
    public override double get_const_Tmax
    {
      get { return R123.Tmax; }
    }
    public override double get_const_vmax
    {
      get { return R123.vmax; }
    }

    private const int mh_offset = 2;
    /// <summary>
    /// Every volume term divides by a power of v - mh_b, so inputs must have v greater than this.
    /// </summary>
    private const double mh_b = 0.0007836150174561825;
    private const double mh_K = 5.108610128493509;
    private const double mh_alpha = 0.0;
    private const double mh_cdot = 0.0;
    private const double mh_href = 0.0;
    /// <summary>
    /// Added as the last term of s_Tv, setting the entropy reference.
    /// </summary>
    private const double mh_sref = -1306.7449553442102;

    private List<double> mh_A = new List<double>{-133.520640267309,0.383055242306873,-0.00156249994679794,5.50411766003612e-06,0.0};
    private List<double> mh_B = new List<double>{0.111606057223498,-0.000488291268872771,2.96243538065019e-06,-1.18851699362356e-08,0.0};
    private List<double> mh_C = new List<double>{-2144.6374772337,2.52515909031852,0.0302152220603037,-0.000147759150488116,0.0};

    private bool mh_extended = false;

    /// <summary>
    /// Nine heat-capacity coefficients: entries 0 to 4 multiply T^0 to T^4, and entries 5 to 8
    /// multiply 1/T to 1/T^4.
    /// </summary>
    private List<double> mh_cp = new List<double>{614.718740701857,1.02371246778146,-0.00148810756794919,6.34714671409685e-06,-5.96575029017505e-09,25142.8180630971,
-20299285.7740616,1833583557.29903,0.0};

    public override bool p_Tv(ref double T, ref double v, out double p)
    {
      // The temperature factor shared by all the C terms.
      double exponential = Refrigerant.exp(-mh_K * T / R123.Tcr);
      double c_vinv = v - mh_b;
      p = (R * T) / c_vinv;
      double t4;
      double t5 = c_vinv;
      for (int i = 0; i < 4; i++)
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
      // Returns true without checking the range of T or v.
      return true;
    }

    public override bool h_Tv(ref double T, ref double v, out double h)
    {
      double pressure;
      // If the pressure call reports failure, h becomes NaN and false is passed on.
      if (!p_Tv(ref T, ref v, out pressure))
      {
        h = Double.NaN;
        return false;
      }
      double c_vinv = v - mh_b;
      double t5 = 0.0, t6 = 0.0, t7 = c_vinv, t12 = 0.0;
      for (int i = 0; i < 4; i++)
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
      // Scales the C sum by exp(-K*T/Tcr)*(1 + K*T/Tcr), while the A sum in t5 is used as it is.
      t6 = Refrigerant.exp(-mh_K * T / R123.Tcr) * (1.0 + mh_K * T / R123.Tcr) * t6;
      double t23 = 0.0, t25 = T;
      for (int j = 0; j < 5; j++)
      {
        // Integral of the polynomial part of cp: entry j adds cp[j]*T^(j+1)/(j+1), so for j = 2 it
        // adds cp[2]*T^3/3.
        t23 += mh_cp[j] * t25 / (double)(1 + j);
        t25 = T * t25;
      }
      t23 += mh_cp[5] * Refrigerant.log(T);
      t25 = T;
      for (int k = 6; k < 9; k++)
      {
        t23 += mh_cp[k] / ((double)(5 - k) * t25);
        t25 = T * t25;
      }
      double t26 = pressure * v - R * T;
      h = t5 + t6 + t23 + t26 + 0.0;
      return true;
    }

    /// <summary>
    /// Builds entropy from -sum B[i]/((i+1)*(v-b)^(i+1)), the C sum times (K/Tcr)*exp(-K*T/Tcr),
    /// the integral of cp/T, R*log((v-b)/T) and mh_sref.
    /// </summary>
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
      for (int i = 0; i < 4; i++)
      {
        // As in h_Tv, t12 grows from 1*(v-b) at i = 0 to 4*(v-b)^4 at i = 3, but t5 collects B
        // rather than A.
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
      // The B sum enters the entropy with a negative sign.
      t5 = -t5;
      t6 = mh_K * Refrigerant.exp(-mh_K * T / R123.Tcr) / R123.Tcr * t6;
      double t24 = T, t26 = mh_cp[0] * Refrigerant.log(T);
      for (int j = 1; j < 5; j++)
      {
        t26 += mh_cp[j] * t24 / (double)(j);
        t24 = T * t24;
      }
      t24 = T;
      // For k = 5 to 8 the divisor (4-k)*T^(k-4) runs from -T to -4*T^4, so cp[5]/T^2 integrates
      // to -cp[5]/T.
      for (int k = 5; k < 9; k++)
      {
        t26 += mh_cp[k] / ((double)(4 - k) * t24);
        t24 = T * t24;
      }
      double t27 = R * Refrigerant.log(c_vinv / T);
      s = t5 + t6 + t26 + t27 + mh_sref;
      return true;
    }

    /// <summary>
    /// Chebyshev coefficients read by bnd_p_T_B; bnd_p_T_D has its own list with nearly equal
    /// leading terms.
    /// </summary>
    private List<double> bnd_p_T_B_coeffs = new List<double>{488430.461719104,679765.638703468,243848.035135125,43162.5862896896,2547.11512156262,
-64.8055838987178,43.1508244859745,8.93246665777475,0.658549938265686,0.334830506155954,
0.0707396719902412,0.0116928876160486,0.00376755725927574,0.000926263458044609,0.00022826465737049,
6.45189720798481e-05,1.7110729876516e-05,4.84142470063821e-06,1.14566563112092e-06,9.28665512705855e-07,
-1.02053074762811e-06,1.44195267338133e-06,-1.00158883711211e-06,7.76873205186538e-07,-3.35492488386471e-07,
2.70826732208932e-07};

    public override bool bnd_p_T_B(double T, out double _out)
    {
      bool _ret = Refrigerant.evaluate_cheb_1d(253.15000000000967, 74.99999999999515, ref bnd_p_T_B_coeffs, ref T, out _out);
      return _ret;
    }

    private List<double> bnd_p_T_D_coeffs = new List<double>{488430.461719198,679765.638703787,243848.035134633,43162.5862901669,2547.11512118131,
-64.8055833952939,43.1508244232033,8.93246623871311,0.658550400420342,0.334829957470666,
0.070740425475141,0.0116916912073167,0.00376849381275044,0.00092550783194891,0.000228533600782012,
6.44847043548022e-05,1.71182274526772e-05,4.68398520750241e-06,1.31423386728711e-06,3.70107488330636e-07,
1.08098821933727e-07,3.13993104577585e-08,1.12004224290666e-08,-2.51730146148964e-09,6.85517229685772e-10,
2.83791315558123e-09};

    public override bool bnd_p_T_D(double T, out double _out)
    {
      bool _ret = Refrigerant.evaluate_cheb_1d(253.15000000000967, 74.99999999999515, ref bnd_p_T_D_coeffs, ref T, out _out);
      return _ret;
    }

    /// <summary>
    /// Finds T with bnd_p_T_B(T) = p_sat, starting from a fixed T_k and taking the slope as (p(T +
    /// dT_step) - p(T)) / dT_step.
    /// </summary>
    public override bool T_B_p(ref double p_sat, out double T)
    {
      double T_k = 349.9905, dT, p_, step, T_0;
      const int iter_max = 100;
      for (int i = 0; i < iter_max; i++)
      {
        T_0 = T_k;
        this.bnd_p_T_B(T_0, out p_);
        T_k = T_0 + R123.dT_step;
        this.bnd_p_T_B(T_k, out dT);
        // T_k briefly holds the slope rather than a temperature; the next update puts the new
        // estimate back in it.
        T_k = (dT - p_) / R123.dT_step;
        if (i > 5)
        {
          step = 1.0;
        }
        else
        {
          step = R123.stab_default;
        }
        // Newton update: step is 0.25 while i is 5 or less and 1.0 afterwards.
        T_k = T_0 - step * (p_ - p_sat) / T_k;
        // p_ was evaluated at T_0, so success requires a pressure match at the old estimate and a
        // tiny change from T_0 to the new T_k.
        if (Refrigerant.rel_diff(ref T_0, ref T_k) < R123.rel_diff_limit && Refrigerant.rel_diff(ref p_, ref p_sat) < R123.rel_diff_limit)
        {
          T = T_k;
          return true;
        }
      }
      T = Double.NaN;
      return false;
    }

    /// <summary>
    /// The same damped Newton scheme, start value and stopping rule as T_B_p, applied to the
    /// bnd_p_T_D curve.
    /// </summary>
    public override bool T_D_p(ref double p_sat, out double T)
    {
      double T_k = 349.9905, dT, p_, step, T_0;
      const int iter_max = 100;
      for (int i = 0; i < iter_max; i++)
      {
        T_0 = T_k;
        this.bnd_p_T_D(T_0, out p_);
        T_k = T_0 + R123.dT_step;
        this.bnd_p_T_D(T_k, out dT);
        T_k = (dT - p_) / R123.dT_step;
        if (i > 5)
        {
          step = 1.0;
        }
        else
        {
          step = R123.stab_default;
        }
        T_k = T_0 - step * (p_ - p_sat) / T_k;
        if (Refrigerant.rel_diff(ref T_0, ref T_k) < R123.rel_diff_limit && Refrigerant.rel_diff(ref p_, ref p_sat) < R123.rel_diff_limit)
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

/*
 * Computes state properties for the fluid named by Fluid: pressure from temperature and specific
 * volume, then enthalpy and entropy, which both reuse that pressure. The equation of state
 * combines R*T/(v-mh_b) with four inverse powers of v - mh_b whose coefficients come from mh_A,
 * mh_B and mh_C. Integrals of the mh_cp heat-capacity form give the ideal-gas part. Two Chebyshev
 * series map temperature to boundary pressure, and T_B_p and T_D_p invert them with a damped,
 * forward-difference Newton iteration.
 */
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
  using System;
  using System.Collections.Generic;

  [RefrigerantDescriberAttribute(Fluid = "R1233zd(E)")]
  public class R1233zde : Refrigerant, IRefrigerant, IDisposable
  {
    public override string Fluid
    {
      get { return "R1233zd(E)"; }
    }

    public const double pcr = 3.6237e6;
    public const double Tcr = 439.6;
    public const double vcr = 0.0020823528228008374;
    public const double R = 63.71419127913305;
    /// <summary>
    /// Relative tolerance applied to both the temperature change and the pressure residual in T_B_p
    /// and T_D_p.
    /// </summary>
    private const double rel_diff_limit = 1e-09;
    private const double eps_limit = Double.Epsilon;
    private const int iter_max_default = 100;
    private const int nstab_default = 5;
    private const double stab_default = 0.25;
    private const int iter_max_default_liq = 1000;
    private const int nstab_default_liq = 50;
    private const double stab_default_liq = 0.25;
    private const double delta_default = 1.22e-05;
    public const double pmin = 693.5216443079057;
    public const double pmax = 2.736393203130075e6;
    public const double Tmin = 205.14999999999998;
    public const double Tmax = 523.15;
    public const double vmin = 0.0006798998156086258;
    public const double vmax = 48.06025875221942;
    private const double dT_step = 0.005363120000000001;
    private const double dv_step = 2.5404704438170216e-08;

    /// <summary>
    /// The getters return the class constants, so a caller holding only the base type can read this
    /// fluid's limits.
    /// </summary>
    public override double get_const_pcr { get { return R1233zde.pcr; } }
    public override double get_const_Tcr { get { return R1233zde.Tcr; } }
    public override double get_const_vcr { get { return R1233zde.vcr; } }
    public override double get_const_R { get { return R1233zde.R; } }
    public override double get_const_pmin { get { return R1233zde.pmin; } }
    public override double get_const_pmax { get { return R1233zde.pmax; } }
    public override double get_const_Tmin { get { return R1233zde.Tmin; } }
    public override double get_const_Tmax { get { return R1233zde.Tmax; } }
    public override double get_const_vmax { get { return R1233zde.vmax; } }

    private const int mh_offset = 2;
    /// <summary>
    /// v must exceed this value, because p_Tv, h_Tv and s_Tv divide by powers of v - mh_b.
    /// </summary>
    private const double mh_b = 0.0007836150174561825;
    private const double mh_K = 5.108610128493509;
    private const double mh_alpha = 0.0;
    private const double mh_cdot = 0.0;
    private const double mh_href = 0.0;
    private const double mh_sref = -1306.7449553442102;

    /// <summary>
    /// Each list has five entries, and the main loops read indices 0 to 3.
    /// </summary>
    private List<double> mh_A = new List<double> { -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612e-06, 0.0 };
    private List<double> mh_B = new List<double> { 0.111606057223498, -0.000488291268872771, 2.96243538065019e-06, -1.18851699362356e-08, 0.0 };
    private List<double> mh_C = new List<double> { -2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0 };
    private bool mh_extended = false;
    /// <summary>
    /// Read by h_Tv as cp itself and by s_Tv as cp/T; entries 5 to 8 are the coefficients of 1/T to
    /// 1/T^4.
    /// </summary>
    private List<double> mh_cp = new List<double> { 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685e-06, -5.96575029017505e-09, 25142.8180630971,
-20299285.7740616, 1833583557.29903, 0.0 };

    public override bool p_Tv(ref double T, ref double v, out double p)
    {
      double exponential = Refrigerant.exp(-mh_K*T/R1233zde.Tcr);
      double c_vinv = v - mh_b;
      // The ideal term, to which four terms falling off as (v-b)^-2 to (v-b)^-5 are added.
      p = (R*T)/c_vinv;
      double t4;
      double t5 = c_vinv;
      for (int i = 0; i < 4; ++i)
      {
        t5 *= c_vinv;
        p += (mh_A[i] + mh_B[i]*T + mh_C[i]*exponential)/t5;
      }
      double t7 = 0.0*v;
      if (mh_extended && t7 < 50.0)
      {
        t4 = Refrigerant.exp(t7);
        p += (mh_A[4] + mh_B[4]*T + mh_C[4]*exponential)/(t4*(1.0 + 0.0*t4));
      }
      return true;
    }

    public override bool h_Tv(ref double T, ref double v, out double h)
    {
      double pressure;
      if (!p_Tv(ref T, ref v, out pressure)) { h = Double.NaN; return false; }
      double c_vinv = v - mh_b;
      double t5 = 0.0, t6 = 0.0, t7 = c_vinv, t12 = 0.0;
      for (int i = 0; i < 4; ++i)
      {
        // The divisor (i+1)*(v-b)^(i+1) gives 3*(v-b)^3 at i = 2.
        t12 = (double)((i - 1 + mh_offset))*t7;
        t7 = c_vinv*t7;
        t5 += mh_A[i]/t12;
        t6 += mh_C[i]/t12;
      }
      double t16 = 0.0*v;
      if (mh_extended && t16 < 40.0)
      {
        double t17 = Refrigerant.exp(-t16);
        double t21 = 1.0/0.0*(t17 - 0.0*(1.0 + 1.0/0.0*t17));
        t5 += mh_A[4]*t21;
        t6 += mh_C[4]*t21;
      }
      t6 = Refrigerant.exp(-mh_K*T/R1233zde.Tcr)*(1.0 + mh_K*T/R1233zde.Tcr)*t6;
      double t23 = 0.0, t25 = T;
      for (int j = 0; j < 5; ++j)
      {
        t23 += mh_cp[j]*t25/(double)(1 + j);
        t25 = T*t25;
      }
      // Integral of cp[5]/T, so T must be positive.
      t23 += mh_cp[5]*Refrigerant.log(T);
      t25 = T;
      for (int k = 6; k < 9; ++k)
      {
        t23 += mh_cp[k]/((double)(5 - k)*t25);
        t25 = T*t25;
      }
      // Uses the pressure from p_Tv at the same state.
      double t26 = pressure*v - R*T;
      h = t5 + t6 + t23 + t26 + 0.0;
      return true;
    }

    public override bool s_Tv(ref double T, ref double v, out double s)
    {
      double pressure;
      if (!p_Tv(ref T, ref v, out pressure)) { s = Double.NaN; return false; }
      double c_vinv = v - mh_b;
      double t5 = 0.0, t6 = 0.0, t7 = c_vinv, t12 = 0.0;
      for (int i = 0; i < 4; ++i)
      {
        t12 = (double)((i - 1 + mh_offset))*t7;
        t7 = c_vinv*t7;
        // Same divisors as in h_Tv, but B instead of A enters t5, and t5 is negated below.
        t5 += mh_B[i]/t12;
        t6 += mh_C[i]/t12;
      }
      double t16 = 0.0*v;
      if (mh_extended && t16 < 40.0)
      {
        double t17 = Refrigerant.exp(-t16);
        double t21 = 1.0/0.0*(t17 - 0.0*(1.0 + 1.0/0.0*t17));
        t5 += mh_A[4]*t21;
        t6 += mh_C[4]*t21;
      }
      t5 = -t5;
      // The C sum is multiplied by (K/Tcr)*exp(-K*T/Tcr), the temperature derivative of the
      // exponential with its sign flipped.
      t6 = mh_K*Refrigerant.exp(-mh_K*T/R1233zde.Tcr)/R1233zde.Tcr*t6;
      double t24 = T, t26 = mh_cp[0]*Refrigerant.log(T);
      for (int j = 1; j < 5; ++j)
      {
        t26 += mh_cp[j]*t24/(double)(j);
        t24 = T*t24;
      }
      t24 = T;
      for (int k = 5; k < 9; ++k)
      {
        t26 += mh_cp[k]/((double)(4 - k)*t24);
        t24 = T*t24;
      }
      // Stays finite only while v exceeds mh_b and T is positive.
      double t27 = R*Refrigerant.log(c_vinv/T);
      s = t5 + t6 + t26 + t27 + mh_sref;
      return true;
    }

    private List<double> bnd_p_T_B_coeffs = new List<double>{778617.865300809,1217132.23258527,572257.430916909,149796.773910813,16859.0282905381,
610.599229783142,745.246221787099,283.955219596472,52.3945098747396,22.0383121810532,
9.53829863541546,3.38891281754572,1.45882023457389,0.657505987378226,0.303533708364156,
0.146548157081473,0.0719001508054276,0.0359794207899761,0.0181925425608741,0.00925259664562234,
0.0047229876187268,0.00242416263923788,0.00122914684706352,0.000634142466189224,0.000295990645823597,
0.000153338786544108};
    public override bool bnd_p_T_B(double T, out double _out)
    {
      // Passes Tmin and 109.0 as the two bounds arguments of the base-class Chebyshev helper.
      bool _ret = Refrigerant.evaluate_cheb_1d(Tmin, 109.0, ref bnd_p_T_B_coeffs, ref T, out _out);
      return _ret;
    }

    private List<double> bnd_p_T_D_coeffs = new List<double>{778617.865300816,1217132.23258528,572257.430916911,149796.773910801,16859.0282905533,
610.599229779963,745.246221784979,283.955219593188,52.3945098727824,22.0383121995287,
9.53829862749365,3.38891282944994,1.45882022598705,0.657506003363713,0.30353368185013,
0.146548199353218,0.0719001040996523,0.0359794640887454,0.0181925248880303,0.00925261648423348,
0.00472295859112013,0.00242418374229278,0.00122914505979677,0.000634139985695991,0.000295991767392064,
0.000153332748022134};
    public override bool bnd_p_T_D(double T, out double _out)
    {
      bool _ret = Refrigerant.evaluate_cheb_1d(Tmin, 109.0, ref bnd_p_T_D_coeffs, ref T, out _out);
      return _ret;
    }

    public override bool T_B_p(ref double p_sat, out double T)
    {
      // Starts the Newton iteration from a fixed temperature rather than from one derived from
      // p_sat.
      double T_k = 322.375, dT, p_, step, T_0;
      const int iter_max = 100;
      for (int i = 0; i < iter_max; ++i)
      {
        T_0 = T_k;
        this.bnd_p_T_B(T_0, out p_);
        T_k = T_0 + R1233zde.dT_step;
        this.bnd_p_T_B(T_k, out dT);
        T_k = (dT - p_)/R1233zde.dT_step;
        // Damping the first six passes to a quarter step limits overshoot far from the root; later
        // passes take full Newton steps.
        if (i > 5) step = 1.0; else step = R1233zde.stab_default;
        T_k = T_0 - step*(p_ - p_sat)/T_k;
        // Both relative tests must pass in the same pass, and each is checked against 1e-9.
        if (Refrigerant.rel_diff(ref T_0, ref T_k) < R1233zde.rel_diff_limit && Refrigerant.rel_diff(ref p_, ref p_sat) < R1233zde.rel_diff_limit)
        {
          T = T_k;
          return true;
        }
      }
      // Not converging within 100 passes yields NaN and false.
      T = Double.NaN;
      return false;
    }

    public override bool T_D_p(ref double p_sat, out double T)
    {
      // Mirrors T_B_p but solves the bnd_p_T_D curve.
      double T_k = 322.375, dT, p_, step, T_0;
      const int iter_max = 100;
      for (int i = 0; i < iter_max; ++i)
      {
        T_0 = T_k;
        this.bnd_p_T_D(T_0, out p_);
        T_k = T_0 + R1233zde.dT_step;
        this.bnd_p_T_D(T_k, out dT);
        T_k = (dT - p_)/R1233zde.dT_step;
        if (i > 5) step = 1.0; else step = R1233zde.stab_default;
        T_k = T_0 - step*(p_ - p_sat)/T_k;
        if (Refrigerant.rel_diff(ref T_0, ref T_k) < R1233zde.rel_diff_limit && Refrigerant.rel_diff(ref p_, ref p_sat) < R1233zde.rel_diff_limit)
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

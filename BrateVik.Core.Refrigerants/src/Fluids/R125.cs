/*
 * Supplies the constants and property formulas for the fluid registered as "R125" on top of the
 * shared Refrigerant base. p_Tv computes pressure from T and v with closed-form terms in v − mh_b.
 * h_Tv and s_Tv each call p_Tv first, then add volume terms, a T series from mh_cp, and constants,
 * all taken from the same mh_ lists. bnd_p_T_B and bnd_p_T_D give a boundary pressure at T by
 * passing their own coefficient list to evaluate_cheb_1d. T_B_p and T_D_p invert those two with a
 * damped Newton search whose slope comes from a finite difference.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids {
    [RefrigerantDescriberAttribute(
        Fluid = "R125"
    )]
    public class R125 : Refrigerant, IRefrigerant {

      /// <summary>
      /// The get_const_ overrides below return these values; R and Tcr also enter p_Tv, h_Tv and
      /// s_Tv directly, and Tmin is the first argument of both boundary fits.
      /// </summary>
      public const double pcr = 3617700;
      public const double Tcr = 339.173;
      public const double vcr = 0.0017434290619790995;
      public const double R = 69.27481139196844;
      public const double pmin = 30076.193075366078;
      public const double pmax = 2838906.51890661;
      public const double Tmin = 203.14999999999998;
      public const double Tmax = 483.15;
      public const double vmin = 0.0006262464260625621;
      public const double vmax = 1.1119811142873224;

      /// <summary>
      /// Used by T_B_p and T_D_p, where the T step and the pressure mismatch, each as measured by
      /// rel_diff, must both fall below this value in the same pass.
      /// </summary>
      private const double rel_diff_limit = 1E-9;
      private const double eps_limit = 5E-324;
      private const int iter_max_default = 100;
      private const int nstab_default = 5;
      private const double stab_default = 0.25;
      private const int iter_max_default_liq = 1000;
      private const int nstab_default_liq = 50;
      private const double stab_default_liq = 0.25;
      private const double delta_default = 1.22E-5;
      private const double dT_step = 0.0041379106;
      private const double dv_step = 2.1269834556145013E-8;

      /// <summary>
      /// Entry i (0 to 3) of mh_A, mh_B and mh_C forms A + B·T + C·exp(−mh_K·T/Tcr) over (v −
      /// mh_b)^(i+2) in p_Tv; entry 4 is read only inside the mh_extended branches.
      /// </summary>
      List<double> mh_A = new List<double>(){ -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-6, 0 };
      List<double> mh_B = new List<double>(){ 0.111606057223498, -0.000488291268872771, 2.96243538065019E-6, -1.18851699362356E-8, 0 };
      List<double> mh_C = new List<double>(){ -2144.63747723370, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
      bool mh_extended = false;
      /// <summary>
      /// With this value, the divisor in h_Tv and s_Tv becomes (i + 1)·(v − mh_b)^(i+1), which is
      /// the antiderivative in v of each 1/(v − mh_b)^(i+2) pressure term.
      /// </summary>
      const int mh_offset = 2;
      const double mh_b = 0.0007836150174561825;
      List<double> mh_cp = new List<double>(){ 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-6, -5.96575029017505E-9, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };
      const double mh_K = 5.108610128493509;
      const double mh_alpha = 0;
      const double mh_cdot = 0;
      const double mh_href = 0;
      const double mh_sref = -1306.7449553442102;
      public override string Fluid { get { return "R125"; } }
      public override double get_const_pcr { get { return pcr; } }
      public override double get_const_Tcr { get { return Tcr; } }
      public override double get_const_vcr { get { return vcr; } }
      public override double get_const_R { get { return R; } }
      public override double get_const_pmin { get { return pmin; } }
      public override double get_const_pmax { get { return pmax; } }
      public override double get_const_Tmin { get { return Tmin; } }
      public override double get_const_Tmax { get { return Tmax; } }
      public override double get_const_vmax { get { return vmax; } }
      /// <summary>
      /// Starts from R·T/(v − mh_b) and adds the four coefficient terms, computing exp(−mh_K·T/Tcr)
      /// once for all of them. It always returns true; if v equals mh_b, the divisor is zero and p
      /// is not finite.
      /// </summary>
      public override bool p_Tv(ref double T, ref double v, out double p) {
        double exp_K_T_Tcr = exp(-mh_K * T / Tcr);
        double v_b = v - mh_b;
        p = R * T / v_b;
        double emax, eterm;
        double ei = v_b;
        {
          for (int i = 0; i < 4; i++) {
            // ei is multiplied before the division, so i = 0..3 divide by v_b^2 through v_b^5;
            // with v_b = 0.01, the i = 0 term is divided by 1E-4.
            ei *= v_b;
            p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_K_T_Tcr) / ei;
            }
          }
        emax = mh_alpha * v;
        if (mh_extended && emax < 50) {
          eterm = exp(emax);
          p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_K_T_Tcr) / (eterm * (1.0 + mh_alpha * eterm));
          }
        return true;
        }
      /// <summary>
      /// Needs the pressure from p_Tv for the p·v − R·T part, so that call comes first; if it
      /// fails, h is NaN and false is returned.
      /// </summary>
      public override bool h_Tv(ref double T, ref double v, out double h) {
        double p_dummy = -1;
        if (!p_Tv(ref T, ref v, out p_dummy)) {
          h = double.NaN;
          return false;
          }
        double v_b = v - mh_b;
        double term1 = 0;
        double term2 = 0;
        double ei = v_b;
        double f3 = 0;
        {
          for(int i = 0; i < 4; i++) {
            // With mh_offset = 2, f3 is (i + 1)·v_b^(i+1), taken before ei advances: i = 0 gives
            // v_b, and i = 3 gives 4·v_b^4.
            f3 = (i - 1 + mh_offset) * ei;
            ei = v_b * ei;
            term1 += mh_A[i] / f3;
            term2 += mh_C[i] / f3;
            }
          }
        double emax = mh_alpha * v;
        if (mh_extended && emax < 40) {
          double t0 = exp(-emax), u0 = 1.0 / mh_alpha * (t0 - mh_alpha * (1.0 + 1.0 / mh_alpha * t0));
          term1 += mh_A[4] * u0;
          term2 += mh_C[4] * u0;
          }
        // The whole C sum is scaled once, after the loop, by exp(−K·T/Tcr)·(1 + K·T/Tcr).
        term2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * term2;
        double t12 = 0;
        t12 = 0.0;
        double t10 = T;
        {
          for(int i = 0; i < 5; i++) {
            t12 += mh_cp[i] * t10 / (1 + i);
            t10 *= T;
            }
          }
        t12 += mh_cp[5] * log(T);
        t10 = T;
        {
          // For i = 6, 7 and 8, the divisor (5 − i)·T^(i−5) is −T, −2·T^2 and −3·T^3; these are
          // the antiderivatives of the inverse-power mh_cp terms, after mh_cp[5] has gone to ln T.
          for(int i = 6; i < 9; i++) {
            t12 += mh_cp[i] / ((5 - i) * t10);
            t10 *= T;
            }
          }
        double t14 = p_dummy * v - R * T;
        h = term1 + term2 + t12 + t14 + mh_cdot + mh_href;
        return true;
        }
      /// <summary>
      /// Mirrors h_Tv. It sums mh_B over the same volume divisors and negates the result, scales
      /// the C sum by mh_K·exp(−mh_K·T/Tcr)/Tcr, adds the antiderivative of the mh_cp series
      /// divided by T, then adds R·ln(v_b/T) and mh_sref. Only the success flag from p_Tv is used.
      /// </summary>
      public override bool s_Tv(ref double T, ref double v, out double s) {
        double p_dummy = -1;
        if (!p_Tv(ref T, ref v, out p_dummy)) {
          s = double.NaN;
          return false;
          }
        double v_b = v - mh_b;
        double sum1 = 0.0;
        double sum2 = 0.0;
        double ei = v_b;
        double f3 = 0;
        {
          for(int i = 0; i < 4; i++) {
            f3 = (i - 1 + mh_offset) * ei;
            ei *= v_b;
            sum1 += mh_B[i] / f3;
            sum2 += mh_C[i] / f3;
            }
          }
        double emax = mh_alpha * v;
        if (mh_extended && emax < 40) {
          double t0 = exp(-emax), u0 = 1.0 / mh_alpha * (t0 - mh_alpha * (1.0 + 1.0 / mh_alpha * t0));
          sum1 += mh_A[4] * u0;
          sum2 += mh_C[4] * u0;
          }
        sum1 = -sum1;
        sum2 = mh_K * exp(-mh_K * T / Tcr) / Tcr * sum2;
        double term1 = mh_cp[0] * log(T);
        double ei2 = T;
        {  
          for(int i = 1; i < mh_offset + 3; i++) {
            term1 += mh_cp[i] * ei2 / i;
            ei2 *= T;
            }
          }
        {
          ei2 = T;
          // For i = 5..8, the divisor (4 − i)·T^(i−4) is −T, −2·T^2, −3·T^3 and −4·T^4; ei2 is
          // reset to T so the powers start again.
          for (int i = mh_offset + 3; i < 9; i++) {
            term1 += mh_cp[i] / ((mh_offset + 2.0 - i) * ei2);
            ei2 *= T;
            }
          }          
        double term2 = R * log(v_b / T);
        s = sum1 + sum2 + term1 + term2 + mh_sref;
        return true;
        }


      /// <summary>
      /// Each list goes by ref to evaluate_cheb_1d, with Tmin and 62.5 as the first two arguments.
      /// </summary>
      List<double> bnd_p_T_B_coeffs = new List<double>(){974512.29987361900000, 1327630.50324523000000, 454321.14887679100000, 76038.96437801960000, 5300.36421818436000, 623.07465497074200, 307.99903963528600, 103.25646869703300, 42.44884671425210, 16.24428239958730, 5.61619517316509, 2.51329859842731, 1.23720921833181, 0.487298319734648, 0.18183644883044600, 0.09372770555962020, 0.04849299516105670, 0.01955656332830480, 0.00848333727456488, 0.00470709028648882, 0.00227431439193924, 0.00096367938810690500, 0.00048440785105102100, 0.00025870372610755800, 0.00010802281632002500, 0.00005151826075711610};
      List<double> bnd_p_T_D_coeffs = new List<double>(){974512.29987361200000, 1327630.50324524000000, 454321.14887677900000, 76038.96437803250000, 5300.36421818364000, 623.07465498001200, 307.99903965235300, 103.25646869694300, 42.44884672868670, 16.24428239179810, 5.61619517846435, 2.51329859504975, 1.23720924055209, 0.48729831060976200, 0.1818364715792700, 0.09372769367732150, 0.04849301828671710, 0.01955656264517580, 0.00848334202158891, 0.00470708675115163, 0.00227431803297902, 0.00096367690102245500, 0.00048440602619206000, 0.00025872144899602600, 0.00010801461563849600, 0.00005152458375038480};
      public override bool bnd_p_T_B(double T, out double _out) {
        bool retval = evaluate_cheb_1d(Tmin, 62.5, ref bnd_p_T_B_coeffs, ref T, out _out);
        return retval;
        }
      public override bool bnd_p_T_D(double T, out double _out) {
        bool retval = evaluate_cheb_1d(Tmin, 62.5, ref bnd_p_T_D_coeffs, ref T, out _out);
        return retval;
        }
      /// <summary>
      /// Newton search for the T at which bnd_p_T_B equals p_sat, starting at 271.1615, with slope
      /// = (p(T0 + dT_step) − p(T0))/dT_step. For i = 0..5 the step is scaled by 0.25, and from i =
      /// 6 it is taken in full. For example, a mismatch of 1000 with a slope of 10000 moves T by
      /// 0.025 rather than 0.1. If iter_max_default passes end without convergence, T is NaN and
      /// the method returns false.
      /// </summary>
      public override bool T_B_p(ref double p_sat, out double T) {
        double T0 = 271.1615;
        double term1;
        for (int i = 0; i < iter_max_default; i++) {
          double pp_sat;
          double pp_sat1;
          bnd_p_T_B(T0, out pp_sat);
          term1 = T0 + dT_step;
          bnd_p_T_B(term1, out pp_sat1);
          double conv = (pp_sat1 - pp_sat) / dT_step;
          double lambda_N;
          if (i > 5) lambda_N = 1; else lambda_N = 0.25;
          term1 = T0 - lambda_N * (pp_sat - p_sat) / conv;
          // The mismatch tested here is the one at T0, so the returned term1 is one step beyond
          // the point whose pressure was checked.
          if(rel_diff(ref T0, ref term1) < rel_diff_limit && rel_diff(ref pp_sat, ref p_sat) < rel_diff_limit) {
            T = term1;
            return true;
            }
          T0 = term1;
          }
        T = double.NaN;
        return false;
        }
      /// <summary>
      /// Same start, damping and stopping rule as T_B_p, but applied to bnd_p_T_D.
      /// </summary>
      public override bool T_D_p(ref double p_sat, out double T) {
        double T0 = 271.1615;
        double term1;
        for(int i = 0; i < iter_max_default; i++) {
          double pp_sat;
          double pp_sat1;
          bnd_p_T_D(T0, out pp_sat);
          term1 = T0 + dT_step;
          bnd_p_T_D(term1, out pp_sat1);
          double conv = (pp_sat1 - pp_sat) / dT_step;
          double lambda_N;
          if (i > 5) lambda_N = 1; else lambda_N = 0.25;
          term1 = T0 - lambda_N * (pp_sat - p_sat) / conv;
          if (rel_diff(ref T0, ref term1) < rel_diff_limit && rel_diff(ref pp_sat, ref p_sat) < rel_diff_limit) {
            T = term1;
            return true;
            }
          T0 = term1;
          }
        T = double.NaN;
        return false;
        }
      }
    }

/*
 * Defines the fluid registered as "R1270" as a set of constants plus closed-form property methods
 * on top of the Refrigerant base. p_Tv gives pressure from T and v. h_Tv and s_Tv call p_Tv first
 * and then combine volume sums over v − mh_b, a T series from mh_cp, and fixed constants. Two
 * boundary-pressure fits are evaluated through evaluate_cheb_1d. T_B_p and T_D_p solve each fit
 * for T at a given pressure by damped finite-difference Newton iteration.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids {
    [RefrigerantDescriberAttribute(
        Fluid = "R1270"
    )]
    public class R1270 : Refrigerant, IRefrigerant {

      /// <summary>
      /// The get_const_ properties hand these values out; R and Tcr are also used directly in the
      /// property formulas.
      /// </summary>
      public const double pcr = 4555000;
      public const double Tcr = 364.211;
      public const double vcr = 0.00435484797295883;
      public const double R = 197.58819441374874;
      public const double pmin = 8767.45899810881;
      public const double pmax = 4078761.9216074916;
      public const double Tmin = 183.14999999999998;
      public const double Tmax = 523.15;
      public const double vmin = 0.0015078737171124266;
      public const double vmax = 11.787654600834097;

      private const double rel_diff_limit = 1E-9;
      private const double eps_limit = 5E-324;
      /// <summary>
      /// Limits the passes in T_B_p and T_D_p; when it is reached, the result is NaN and false.
      /// </summary>
      private const int iter_max_default = 100;
      private const int nstab_default = 5;
      private const double stab_default = 0.25;
      private const int iter_max_default_liq = 1000;
      private const int nstab_default_liq = 50;
      private const double stab_default_liq = 0.25;
      private const double delta_default = 1.22E-5;
      /// <summary>
      /// Forward-difference step in T used to estimate the slope of the boundary fit during the
      /// Newton search.
      /// </summary>
      private const double dT_step = 0.0044433742;
      private const double dv_step = 5.3129145270097726E-8;

      List<double> mh_A = new List<double>(){ -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-6, 0 };
      List<double> mh_B = new List<double>(){ 0.111606057223498, -0.000488291268872771, 2.96243538065019E-6, -1.18851699362356E-8, 0 };
      List<double> mh_C = new List<double>(){ -2144.63747723370, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
      /// <summary>
      /// When false, the fifth, exponential term in p_Tv, h_Tv and s_Tv is skipped whatever
      /// mh_alpha is.
      /// </summary>
      bool mh_extended = false;
      const int mh_offset = 2;
      const double mh_b = 0.0007836150174561825;
      /// <summary>
      /// h_Tv adds the T-antiderivative of this series and s_Tv adds the antiderivative of the
      /// series divided by T. Both treat entries 0 to 4 as coefficients of T^0..T^4 and entries 5
      /// to 8 as coefficients of T^-1..T^-4.
      /// </summary>
      List<double> mh_cp = new List<double>(){ 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-6, -5.96575029017505E-9, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };
      const double mh_K = 5.108610128493509;
      const double mh_alpha = 0;
      const double mh_cdot = 0;
      const double mh_href = 0;
      const double mh_sref = -1306.7449553442102;
      public override string Fluid { get { return "R1270"; } }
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
      /// Pressure is R·T/(v − mh_b) plus, for i = 0..3, (mh_A[i] + mh_B[i]·T +
      /// mh_C[i]·exp(−mh_K·T/Tcr))/(v − mh_b)^(i+2). It always reports success.
      /// </summary>
      public override bool p_Tv(ref double T, ref double v, out double p) {
        double exp_K_T_Tcr = exp(-mh_K * T / Tcr);
        double v_b = v - mh_b;
        p = R * T / v_b;
        double emax, eterm;
        double ei = v_b;
        {
          for (int i = 0; i < 4; i++) {
            ei *= v_b;
            p += (mh_A[i] + mh_B[i] * T + mh_C[i] * exp_K_T_Tcr) / ei;
          }
        }
        emax = mh_alpha * v;
        // The extended term needs mh_extended set and mh_alpha·v below 50 before exp is taken.
        if (mh_extended && emax < 50) {
          eterm = exp(emax);
          p += (mh_A[4] + mh_B[4] * T + mh_C[4] * exp_K_T_Tcr) / (eterm * (1.0 + mh_alpha * eterm));
          }
        return true;
        }
      /// <summary>
      /// Adds volume sums of mh_A and mh_C, the T series, p·v − R·T, mh_cdot and mh_href. p_Tv
      /// supplies p and must succeed; otherwise h is NaN and false is returned.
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
            // f3 is (i + 1)·v_b^(i+1): v_b, 2·v_b^2, 3·v_b^3 and 4·v_b^4 for i = 0..3.
            f3 = (i - 1 + mh_offset) * ei;
            ei = v_b * ei;
            term1 += mh_A[i] / f3;
            term2 += mh_C[i] / f3;
            }
          }
        double emax = mh_alpha * v;
        // Same gate as in p_Tv, but with a limit of 40 on mh_alpha·v.
        if (mh_extended && emax < 40) {
          double t0 = exp(-emax), u0 = 1.0 / mh_alpha * (t0 - mh_alpha * (1.0 + 1.0 / mh_alpha * t0));
          term1 += mh_A[4] * u0;
          term2 += mh_C[4] * u0;
          }
        term2 = exp(-mh_K * T / Tcr) * (1 + mh_K * T / Tcr) * term2;
        double t12 = 0;
        t12 = 0.0;
        double t10 = T;
        {
          // Adds mh_cp[i]·T^(i+1)/(i+1); t10 starts at T, so i = 0 contributes mh_cp[0]·T and i =
          // 4 contributes mh_cp[4]·T^5/5.
          for(int i = 0; i < 5; i++) {
            t12 += mh_cp[i] * t10 / (1 + i);
            t10 *= T;
            }
          }
        // mh_cp[5] is handled on its own because its antiderivative is a logarithm, not a power.
        t12 += mh_cp[5] * log(T);
        t10 = T;
        {
          for(int i = 6; i < 9; i++) {
            t12 += mh_cp[i] / ((5 - i) * t10);
            t10 *= T;
            }
          }
        // p_dummy holds the pressure returned by p_Tv, so this is p·v − R·T.
        double t14 = p_dummy * v - R * T;
        h = term1 + term2 + t12 + t14 + mh_cdot + mh_href;
        return true;
        }
      /// <summary>
      /// Same layout as h_Tv, but the mh_B sum is negated, the C sum is scaled by
      /// mh_K·exp(−mh_K·T/Tcr)/Tcr, and the T series is integrated after dividing by T. It then
      /// adds R·ln(v_b/T) and mh_sref.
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
          // The loop bound mh_offset + 3 = 5 gives i = 1..4, adding mh_cp[i]·T^i/i after the
          // mh_cp[0]·ln T term.
          for(int i = 1; i < mh_offset + 3; i++) {
            term1 += mh_cp[i] * ei2 / i;
            ei2 *= T;
            }
          }
        {
          ei2 = T;
          // For i = 5..8, the divisor (4 − i)·T^(i−4) runs −T, −2·T^2, −3·T^3, −4·T^4.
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
      /// Each list is passed by ref to evaluate_cheb_1d, with 183.15000000000032 and
      /// 87.49999999999983 as the first two arguments.
      /// </summary>
      List<double> bnd_p_T_B_coeffs = new List<double>(){1281331.42511982000000, 1884083.52994563000000, 749965.39423017900000, 149003.69386049900000, 11258.19922107920000, 1496.94432830913000, 1037.02085517115000, 326.08070516205500, 129.46697235005200, 64.51151509737640, 31.32683641826780, 16.12426406712490, 8.36960611308239, 4.40167840312698, 2.38354697753934, 1.29792293266452, 0.71998518699387900, 0.42079525503952800, 0.25279892221208300, 0.14922753628118800, 0.08535330368861710, 0.04905322791106880, 0.02812820477071550, 0.01743764176366130, 0.00966346759682066, 0.00613532365113570};
      List<double> bnd_p_T_D_coeffs = new List<double>(){1281331.42511983000000, 1884083.52994561000000, 749965.39423019800000, 149003.69386046800000, 11258.19922110740000, 1496.94432829403000, 1037.02085516184000, 326.08070516724000, 129.46697235292200, 64.51151510321820, 31.32683640569700, 16.12426407001720, 8.36960611301957, 4.40167839152084, 2.38354698505806, 1.29792292827183, 0.719985191817399, 0.42079525795196700, 0.25279891964798900, 0.14922754182155100, 0.08535329193728880, 0.04905325820211500, 0.02812817364744170, 0.01743766837124620, 0.00966345580279230, 0.00613533295388678};
      public override bool bnd_p_T_B(double T, out double _out) {
        bool retval = evaluate_cheb_1d(183.15000000000032, 87.49999999999983, ref bnd_p_T_B_coeffs, ref T, out _out);
        return retval;
        }
      public override bool bnd_p_T_D(double T, out double _out) {
        bool retval = evaluate_cheb_1d(183.15000000000032, 87.49999999999983, ref bnd_p_T_D_coeffs, ref T, out _out);
        return retval;
        }
      /// <summary>
      /// Solves bnd_p_T_B(T) = p_sat from T0 = 273.6805. Each pass evaluates the fit at T0 and at
      /// T0 + dT_step, divides the difference by dT_step to get the slope, and steps T0 by the
      /// mismatch over that slope. The step is a quarter of that for the first six passes and the
      /// full amount afterwards.
      /// </summary>
      public override bool T_B_p(ref double p_sat, out double T) {
        double T0 = 273.6805;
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
          // If conv is zero, term1 becomes infinite or NaN.
          term1 = T0 - lambda_N * (pp_sat - p_sat) / conv;
          // Convergence needs a small T change and a small mismatch at T0; the returned value is
          // the newly computed term1.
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
      /// Mirrors T_B_p on bnd_p_T_D with the same start, damping and limits.
      /// </summary>
      public override bool T_D_p(ref double p_sat, out double T) {
        double T0 = 273.6805;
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

/*
 * Holds constants and property formulas for the fluid registered as "R13" on top of the
 * Refrigerant base. p_Tv gives pressure from T and v; h_Tv and s_Tv depend on it and build their
 * results from the same mh_ coefficient lists. bnd_p_T_B and bnd_p_T_D evaluate two coefficient
 * lists with evaluate_cheb_1d. T_B_p and T_D_p invert those fits for T with a damped Newton
 * iteration whose slope is a finite difference over dT_step.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids {
    [RefrigerantDescriberAttribute(
        Fluid = "R13"
    )]
    public class R13 : Refrigerant, IRefrigerant {

      /// <summary>
      /// The get_const_ overrides return these values; Tmin is also the first argument of both
      /// boundary fits, and R and Tcr enter every property formula.
      /// </summary>
      public const double pcr = 3879000;
      public const double Tcr = 302;
      public const double vcr = 0.001715615404455817;
      public const double R = 79.5954379038666;
      public const double pmin = 16107.221118072985;
      public const double pmax = 2829871.219499357;
      public const double Tmin = 163.14999999999998;
      public const double Tmax = 383.15;
      public const double vmin = 0.0006124232513264132;
      public const double vmax = 1.8921762075639748;

      /// <summary>
      /// Threshold for T_B_p and T_D_p, applied to both the T step and the pressure mismatch via
      /// rel_diff.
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
      /// <summary>
      /// Forward-difference step in T for the slope estimate in T_B_p and T_D_p.
      /// </summary>
      private const double dT_step = 0.0036844;
      private const double dv_step = 2.0930507934360968E-8;

      /// <summary>
      /// For i = 0..3, entry i of mh_A, mh_B and mh_C divides by (v − mh_b)^(i+2) in p_Tv; entry 4
      /// is used only when mh_extended is set.
      /// </summary>
      List<double> mh_A = new List<double>(){ -133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-6, 0 };
      List<double> mh_B = new List<double>(){ 0.111606057223498, -0.000488291268872771, 2.96243538065019E-6, -1.18851699362356E-8, 0 };
      List<double> mh_C = new List<double>(){ -2144.63747723370, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0 };
      bool mh_extended = false;
      const int mh_offset = 2;
      /// <summary>
      /// Subtracted from v in p_Tv, h_Tv and s_Tv; every volume term is a power of v − mh_b.
      /// </summary>
      const double mh_b = 0.0007836150174561825;
      List<double> mh_cp = new List<double>(){ 614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-6, -5.96575029017505E-9, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0 };
      const double mh_K = 5.108610128493509;
      const double mh_alpha = 0;
      const double mh_cdot = 0;
      const double mh_href = 0;
      const double mh_sref = -1306.7449553442102;
      public override string Fluid { get { return "R13"; } }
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
      /// Adds four terms to R·T/(v − mh_b), sharing one exp(−mh_K·T/Tcr) value. It returns true in
      /// every case, even when v equals mh_b and the result is not finite.
      /// </summary>
      public override bool p_Tv(ref double T, ref double v, out double p) {
        double exp_K_T_Tcr = exp(-mh_K * T / Tcr);
        double v_b = v - mh_b;
        p = R * T / v_b;
        double emax, eterm;
        double ei = v_b;
        {
          for (int i = 0; i < 4; i++) {
            // ei is advanced before use, so the divisors are v_b^2 through v_b^5.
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
      /// Calls p_Tv for the p used in p·v − R·T; if that call fails, h is NaN and false is
      /// returned. It then adds the volume antiderivatives of the mh_A and mh_C terms, the T series
      /// from mh_cp, and constants.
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
            // With mh_offset = 2, this is (i + 1)·v_b^(i+1); for example, i = 1 gives 2·v_b^2.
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
        // Scales the whole C sum once by exp(−K·T/Tcr)·(1 + K·T/Tcr).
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
        // The mh_cp[5] term integrates to ln T, so it sits between the power loop and the
        // inverse-power loop.
        t12 += mh_cp[5] * log(T);
        t10 = T;
        {
          // Divisors for i = 6, 7, 8 are −T, −2·T^2 and −3·T^3.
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
      /// Sums mh_B and mh_C over the same (i + 1)·v_b^(i+1) divisors as h_Tv, negates the B sum,
      /// and scales the C sum by mh_K·exp(−mh_K·T/Tcr)/Tcr. It then adds the T series divided by T
      /// and integrated, R·ln(v_b/T) and mh_sref. Only the success flag from p_Tv is used.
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
          // Covers i = 1..4, adding mh_cp[i]·T^i/i; mh_cp[0] has already been added as mh_cp[0]·ln
          // T.
          for(int i = 1; i < mh_offset + 3; i++) {
            term1 += mh_cp[i] * ei2 / i;
            ei2 *= T;
            }
          }
        {
          ei2 = T;
          // ei2 restarts at T, giving divisors (4 − i)·T^(i−4): −T for i = 5 through −4·T^4 for i
          // = 8.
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
      /// Handed by ref to evaluate_cheb_1d, with Tmin and 62.5 as the first two arguments.
      /// </summary>
      List<double> bnd_p_T_B_coeffs = new List<double>(){936938.878098585, 1322278.95767870000, 480588.54574473200, 83961.44698736930, 5068.88384348382, 545.099677081722, 363.25477645124200, 84.18100401277170, 24.9840331401581, 10.43283059544980, 3.88491443524281, 1.54701454438221, 0.644943359262661, 0.27117259258527900, 0.11626666979276300, 0.0505038528447852, 0.02215933711707310, 0.00982421465477137, 0.00438907905223354, 0.00198071254518873, 0.000896153828081360, 0.00041211388336645100, 0.00018504304557877600, 0.0000881262738486370, 0.00003619824766039200, 0.0000173803841562912};
      List<double> bnd_p_T_D_coeffs = new List<double>(){936938.878098322, 1322278.95767901000000, 480588.54574488300000, 83961.44698737150000, 5068.88384291783000, 545.099678358911, 363.25477497044400, 84.18100517895650, 24.9840322882168, 10.43283144831650, 3.88491365604454, 1.54701473855251, 0.644944002792010, 0.27117106211308800, 0.11626880585894600, 0.0505014968436151, 0.02216156454140170, 0.00982220095997810, 0.00439095591709597, 0.00197919171133229, 0.000897659115795032, 0.000410409560852414, 0.00018693697150297000, 0.0000864756019882729, 0.0000369666629057734, 0.0000172574444078898};
      public override bool bnd_p_T_B(double T, out double _out) {
        bool retval = evaluate_cheb_1d(Tmin, 62.5, ref bnd_p_T_B_coeffs, ref T, out _out);
        return retval;
        }
      public override bool bnd_p_T_D(double T, out double _out) {
        bool retval = evaluate_cheb_1d(Tmin, 62.5, ref bnd_p_T_D_coeffs, ref T, out _out);
        return retval;
        }
      /// <summary>
      /// Newton search for the T at which bnd_p_T_B equals p_sat, starting from 232.575. Passes i =
      /// 0..5 move by a quarter of the full step, and later passes take it whole. After
      /// iter_max_default passes without convergence, T is NaN and false is returned.
      /// </summary>
      public override bool T_B_p(ref double p_sat, out double T) {
        double T0 = 232.575;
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
          // Worked step: a mismatch of 400 with slope 2000 gives a full step of 0.2, so T0 =
          // 232.575 becomes 232.525 while the damping of 0.25 applies.
          term1 = T0 - lambda_N * (pp_sat - p_sat) / conv;
          // Success needs both a small T change and a small mismatch at T0; term1, one step past
          // the checked point, is returned.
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
      /// Same start, damping and stopping rule as T_B_p, applied to bnd_p_T_D.
      /// </summary>
      public override bool T_D_p(ref double p_sat, out double T) {
        double T0 = 232.575;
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
          if(rel_diff(ref T0, ref term1) <rel_diff_limit && rel_diff(ref pp_sat, ref p_sat) < rel_diff_limit) {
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

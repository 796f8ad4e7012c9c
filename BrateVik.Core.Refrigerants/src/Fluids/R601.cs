/*
 * Supplies the R601 fluid's fixed limits and property functions. p_Tv evaluates a
 * pressure-explicit equation of state: RT/(v−b) plus four terms (A + B·T + C·e^(−K·T/Tcr))/(v−b)^n
 * for n = 2..5. h_Tv and s_Tv call p_Tv, then add closed-form volume integrals of that equation to
 * integrals of an ideal-gas cp(T). bnd_p_T_B and bnd_p_T_D turn a temperature into a boundary
 * pressure through the inherited evaluate_cheb_1d, and T_B_p and T_D_p invert them by damped
 * Newton iteration. No method writes a field, so calls may come in any order.
 */
using System;
using System.Collections.Generic;
using BrateVik.Core.Refrigerants;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R601")]
    public class R601 : Refrigerant
    {
        public R601() : base() { }
        public override string Fluid { get { return "R601"; } }
        // Refrigerant-specific constants:
        public const double  pcr    =  3.3675e+06;    //[Pa]
        public const double  Tcr    =  469.7;    //[K]
        public const double  vcr    =  0.004317834338304526;    //[m3/kg]
        public const double  R      =  115.24047735803711;    //[J/kg K]
        public const double  pmin   =  264.6515410643517;    //[Pa]
        public const double  pmax   =  1104440.0552243611;    //[Pa]
        public const double  Tmin   =  203.14999999999998;    //[K]
        public const double  Tmax   =  523.15;    //[K]
        public const double  vmin   =  0.0014077259196551741;    //[m3/kg]
        public const double  vmax   =  227.79740279683136;    //[m3/kg]
        private const double rel_diff_limit = 1e-09;
        private const double eps_limit = 5e-324;
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        private const double stab_default = 0.25;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 0.25;
        private const double delta_default = 1.22e-05;
        /// <summary>
        /// Forward-difference step for the Newton slope, equal to Tcr × delta_default: 469.7 ×
        /// 1.22e-05 = 0.00573034 K.
        /// </summary>
        private const double dT_step = 0.0057303399999999996;
        private const double dv_step = 5.267757892731522e-08;
        /// <summary>
        /// Loop counters in h_Tv and s_Tv run 2..5; counter i reads coefficient i − 2 and is that
        /// term's power of (v−b).
        /// </summary>
        private const int mh_offset = 2;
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
        /// Entry n of mh_A, mh_B and mh_C belongs to the 1/(v−b)^(n+2) pressure term for n = 0..3.
        /// </summary>
        private List<double> mh_A = new List<double>{-133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0.0};
        private List<double> mh_B = new List<double>{0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0.0};
        private List<double> mh_C = new List<double>{-2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0};
        /// <summary>
        /// v must exceed this offset: at v = mh_b the first pressure term divides by zero, and
        /// below it log((v−b)/T) in s_Tv is undefined.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        private bool mh_extended;
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        /// <summary>
        /// cp(T) = Σ mh_cp[i]·T^i for i = 0..4 plus mh_cp[i]/T^(i−4) for i = 5..8; h_Tv integrates
        /// cp dT and s_Tv integrates cp/T dT term by term.
        /// </summary>
        private List<double> mh_cp = new List<double>{614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0};
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;
        private List<double> bnd_p_T_B_coeffs = new List<double>{309878.376693793, 488122.022009056, 235196.28477922, 64313.6173948119, 7299.08147853276, -391.040997254514, -22.7839431861687, 43.7582856527618, 1.16386943459923, -0.673755110090324, 0.207903616694147, 0.00973555143005059, 0.0274529252619246, 0.0106644994561122, -0.00600906877984722, -0.00189159155372477, 0.00138321826579383, 0.000476318309666299, -0.000276036140786202, -9.52267502267084E-05, 6.11084621289888E-05, 1.72254631207641E-05, -1.31771043047404E-05, -2.39134323546292E-06, 3.00645158323172E-06, 1.89152409534853E-07};
        private List<double> bnd_p_T_D_coeffs = new List<double>{309878.376693816, 488122.022009015, 235196.284779231, 64313.6173948068, 7299.08147853967, -391.040997259172, -22.7839432016865, 43.7582856757377, 1.16386941004164, -0.673755113794929, 0.207903609517378, 0.00973552588240669, 0.0274529535967172, 0.0106644858136113, -0.00600905971417499, -0.00189156269968266, 0.00138320778251266, 0.00047632765453084, -0.000276046782628434, -9.52418007826397E-05, 6.1125223478748E-05, 1.71999776592632E-05, -1.3141157501163E-05, -2.41643515648116E-06, 3.03155320414854E-06, 1.71029139428235E-07};

        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double const_exp = Refrigerant.exp(-mh_K*T/Tcr);
            double const_v_b = v-mh_b;

            p = R*T/const_v_b;
            double ad, exp_ad;

            double const_v_bi = const_v_b;
            // const_v_bi is multiplied before use, so pass i divides by (v−b)^(i+2): i = 0 gives
            // (v−b)^2 and i = 3 gives (v−b)^5.
            for (int i = 0; i<4; i++)
            {
                const_v_bi = const_v_b*const_v_bi;
                p += (mh_A[i]+mh_B[i]*T+mh_C[i]*const_exp)/const_v_bi;
            }

            ad = mh_alpha*v;
            if (mh_extended && ad<50)
            {
                exp_ad = Refrigerant.exp(ad);
                p += (mh_A[4]+mh_B[4]*T+mh_C[4]*const_exp)/(exp_ad*(1+mh_alpha*exp_ad));
            }
            return true;
        }

        /// <summary>
        /// h = ∫cp dT + ∫ from v to ∞ of (p − T·∂p/∂T) dv + pv − RT, with p taken from p_Tv.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p;
            if(!p_Tv(ref T, ref v, out p))
            {
                h = Double.NaN;
                return false;
            }

            double const_v_b = v-mh_b;
            double A_int = 0;
            double B_int = 0;
            double const_v_bi = const_v_b;
            double v_fac = 0;

            // v_fac = (i−1)(v−b)^(i−1) is the closed form of ∫ from v to ∞ of dv/(v−b)^i; for
            // example, i = 3 gives 2(v−b)^2.
            for (int i = mh_offset; i<4+mh_offset; i++)
            {
                v_fac = (i-1)*const_v_bi;
                const_v_bi = const_v_b*const_v_bi;

                A_int += mh_A[i-mh_offset]/v_fac;
                // mh_B drops out of p − T·∂p/∂T, so only the A and C sums are needed; B_int holds
                // the C sum.
                B_int += mh_C[i-mh_offset]/v_fac;
            }

            double ad = mh_alpha*v;
            if (mh_extended && ad<40)
            {
                // Use L'Hôpital's rule to find result for:
                // \frac{1-e^{-ad}}{ad} \to -\frac{1}{de^{-ad}}

                double exp_ad = Refrigerant.exp(-ad);
                double Lhop = (Double.PositiveInfinity)*(exp_ad-mh_alpha*(1+Double.PositiveInfinity*exp_ad));
                A_int += mh_A[4]*Lhop;
                B_int += mh_C[4]*Lhop;
            }

            // The C part of p − T·∂p/∂T carries e^(−K·T/Tcr)(1 + K·T/Tcr), because T·∂/∂T of
            // e^(−K·T/Tcr) is −(K·T/Tcr)·e^(−K·T/Tcr).
            B_int = Refrigerant.exp(-mh_K*T/Tcr)*(1+mh_K*T/Tcr)*B_int;

            double Tj_fac = T;
            double cp_int = 0;
            // Polynomial part of ∫cp dT: pass i adds mh_cp[i]·T^(i+1)/(i+1), so i = 2 adds
            // mh_cp[2]·T^3/3.
            for (int i = 0; i<5; i++)
            {
                cp_int += mh_cp[i]*Tj_fac/(i+1);
                Tj_fac = Tj_fac*T;
            }

            cp_int += mh_cp[5]*Refrigerant.log(T);
            Tj_fac = T;

            // mh_cp[i]/T^(i−4) integrates to mh_cp[i]/((5−i)·T^(i−5)), so i = 6 adds −mh_cp[6]/T;
            // Tj_fac was reset to T for this.
            for (int i = 6; i<9; i++)
            {
                cp_int += mh_cp[i]/((5-i)*Tj_fac);
                Tj_fac = Tj_fac*T;
            }

            // ∫cp dT already contains the ideal-gas RT, so the enthalpy adds the real pv minus RT.
            double pv_R = p*v-R*T;

            h = A_int+B_int+cp_int+pv_R+mh_href;
            return true;
        }

        /// <summary>
        /// s = ∫cp/T dT + R·ln((v−b)/T) + the volume integral of ∂p/∂T of the power terms; p_Tv is
        /// called only for its success flag.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p;
            if(!p_Tv(ref T, ref v, out p))
            {
                s = Double.NaN;
                return false;
            }

            double const_v_b = v-mh_b;
            double B_int = 0;
            double C_int = 0;
            double const_v_bi = const_v_b;
            double v_fac = 0;

            for (int i=mh_offset; i<4+mh_offset; i++)
            {
                v_fac = (i-1)*const_v_bi;
                const_v_bi = const_v_b*const_v_bi;

                B_int += mh_B[i-mh_offset]/v_fac;
                C_int += mh_C[i-mh_offset]/v_fac;
            }

            double ad = mh_alpha*v;

            if (mh_extended && ad<40)
            {
                // Use L'Hôpital's rule to find result for:
                // \frac{1-e^{-ad}}{ad} \to -\frac{1}{de^{-ad}}

                double exp_ad = Refrigerant.exp(-ad);
                double Lhop = (Double.PositiveInfinity)*(exp_ad-mh_alpha*(1+Double.PositiveInfinity*exp_ad));
                B_int += mh_A[4]*Lhop;
                C_int += mh_C[4]*Lhop;
            }

            // ∂p/∂T of a power term is (B − C·(K/Tcr)·e^(−K·T/Tcr))/(v−b)^i, and integrating from
            // ∞ to v flips the sign of each sum, which gives −B_int and +(K/Tcr)·e·C_int.
            B_int = -B_int;
            C_int = mh_K*Refrigerant.exp(-mh_K*T/Tcr)/Tcr*C_int;

            double Tj_fac = T;
            // mh_cp[0]/T integrates to mh_cp[0]·ln T; passes i = 1..4 then add mh_cp[i]·T^i/i.
            double cp_int = mh_cp[0]*Refrigerant.log(T);

            for (int i=1; i<5; i++)
            {
                cp_int += mh_cp[i]*Tj_fac/i;
                Tj_fac = Tj_fac*T;
            }

            Tj_fac = T;
            // mh_cp[i]/T^(i−3) integrates to mh_cp[i]/((4−i)·T^(i−4)), so i = 5 adds −mh_cp[5]/T.
            for (int i=5; i<9; i++)
            {
                cp_int += mh_cp[i]/((4-i)*Tj_fac);
                Tj_fac = Tj_fac*T;
            }

            // The volume dependence R·ln(v−b) and the term −R·ln T are combined in one logarithm.
            double R_vb_T = R*Refrigerant.log(const_v_b/T);

            s = B_int+C_int+cp_int+R_vb_T+mh_sref;
            return true;
        }

        /// <summary>
        /// Returns the pressure that T_B_p matches to p_sat, computed by evaluate_cheb_1d from the
        /// 26 B coefficients and two fixed numbers; its success flag passes through unchanged.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(203.15000000000012,99.99999999999993,ref bnd_p_T_B_coeffs,ref T,out _out);
            return success;
        }

        /// <summary>
        /// Same evaluation with the D coefficients; only T_D_p calls it.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(203.15000000000012,99.99999999999993,ref bnd_p_T_D_coeffs,ref T,out _out);
            return success;
        }

        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat by Newton iteration with a forward-difference slope; gives
        /// NaN and false if iter_max_default passes do not converge.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            int iter = iter_max_default;
            // The start guess is the midpoint of Tmin and Tcr: (203.15 + 469.7)/2 = 336.425 K.
            double Ta = 336.42499999999995;
            double Tb;
            double f;
            double df_dT;
            double dp_dT;
            double declining_stab = stab_default;
            for (int iter_i = 0; iter_i < iter; iter_i++)
            {
                bnd_p_T_B(Ta,out f);
                Tb = Ta+dT_step;
                bnd_p_T_B(Tb,out dp_dT);
                df_dT = (dp_dT-f)/dT_step;

                // Passes 0 to 5 take a quarter of the Newton step; from pass 6 on the full step is
                // used.
                if (iter_i>5)
                {
                    declining_stab = 1;
                }
                else
                {
                    declining_stab = stab_default;
                }

                // Example: f 1000 Pa above p_sat with a slope of 2000 Pa/K lowers T by 0.125 K in
                // an early pass and by 0.5 K later.
                Tb = Ta-declining_stab*(f-p_sat)/df_dT;

                // Both the relative T step and the relative mismatch must be below rel_diff_limit;
                // the mismatch is measured at Ta, and the returned Tb differs from Ta by less than
                // that tolerance.
                if (rel_diff(ref Ta,ref Tb)<rel_diff_limit && rel_diff(ref f,ref p_sat)<rel_diff_limit)
                {
                    T = Tb;
                    return true;
                }

                Ta = Tb; // No convergence yet. Adopt better estimate;
            }

            T = Double.NaN;
            return false;
        }

        /// <summary>
        /// Same damped Newton scheme as T_B_p, from the same start, applied to bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            int iter = iter_max_default;
            double Ta = 336.42499999999995;
            double Tb;
            double f;
            double df_dT;
            double dp_dT;
            double declining_stab = stab_default;
            for (int iter_i = 0; iter_i < iter; iter_i++)
            {
                bnd_p_T_D(Ta,out f);
                Tb = Ta+dT_step;
                bnd_p_T_D(Tb,out dp_dT);
                df_dT = (dp_dT-f)/dT_step;

                if (iter_i>5)
                {
                    declining_stab = 1;
                }
                else
                {
                    declining_stab = stab_default;
                }

                Tb = Ta-declining_stab*(f-p_sat)/df_dT;

                if (rel_diff(ref Ta,ref Tb)<rel_diff_limit && rel_diff(ref f,ref p_sat)<rel_diff_limit)
                {
                    T = Tb;
                    return true;
                }

                Ta = Tb; // No convergence yet. Adopt better estimate;
            }

            T = Double.NaN;
            return false;
        }
    }
}

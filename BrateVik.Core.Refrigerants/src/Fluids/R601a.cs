/*
 * Supplies the R601a fluid's fixed limits and property functions. p_Tv evaluates RT/(v−b) plus
 * four terms (A + B·T + C·e^(−K·T/Tcr))/(v−b)^n for n = 2..5. h_Tv and s_Tv call p_Tv, then add
 * closed-form volume integrals of that equation to integrals of an ideal-gas cp(T). bnd_p_T_B and
 * bnd_p_T_D map a temperature to a boundary pressure through the inherited evaluate_cheb_1d, and
 * T_B_p and T_D_p invert them by damped Newton iteration. No method writes a field, so there is no
 * required call order.
 */
using System;
using System.Collections.Generic;
using BrateVik.Core.Refrigerants;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R601a")]
    public class R601a : Refrigerant
    {
        public R601a() : base() { }
        public override string Fluid { get { return "R601a"; } }
        // Refrigerant-specific constants:
        public const double  pcr    =  3.378e+06;    //[Pa]
        public const double  Tcr    =  460.35;    //[K]
        public const double  vcr    =  0.004237312206040211;    //[m3/kg]
        public const double  R      =  115.24047735803711;    //[J/kg K]
        public const double  pmin   =  472.3326596200784;    //[Pa]
        public const double  pmax   =  1868036.1174241772;    //[Pa]
        public const double  Tmin   =  203.14999999999998;    //[K]
        public const double  Tmax   =  483.15;    //[K]
        public const double  vmin   =  0.0014171151742261897;    //[m3/kg]
        public const double  vmax   =  117.87489030234153;    //[m3/kg]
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
        /// Forward-difference step for the Newton slope, equal to Tcr × delta_default: 460.35 ×
        /// 1.22e-05 = 0.00561627 K.
        /// </summary>
        private const double dT_step = 0.0056162700000000005;
        private const double dv_step = 5.1695208913690576e-08;
        /// <summary>
        /// Counters in h_Tv and s_Tv run 2..5; counter i reads coefficient i − 2 and equals that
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
        /// v must stay above this offset: v = mh_b divides by zero in p_Tv, and smaller v makes
        /// log((v−b)/T) in s_Tv undefined.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        private bool mh_extended;
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        /// <summary>
        /// cp(T) = Σ mh_cp[i]·T^i for i = 0..4 plus mh_cp[i]/T^(i−4) for i = 5..8, integrated term
        /// by term in h_Tv (cp dT) and s_Tv (cp/T dT).
        /// </summary>
        private List<double> mh_cp = new List<double>{614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0};
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;
        private List<double> bnd_p_T_B_coeffs = new List<double>{532771.284406653, 832878.456180492, 391161.652998166, 101207.201550152, 10101.1340504285, -417.247784672942, 210.562049813756, 109.148945934382, 7.43861547507996, 3.88722781757484, 1.9853106978916, 0.382069253086925, 0.148581132083929, 0.0569787100770087, 0.0163701468862857, 0.0062638277791948, 0.00228846593109723, 0.000807312405342821, 0.000314861992990924, 0.000120862269477539, 4.71109238411888E-05, 1.8866793800855E-05, 7.53384049090316E-06, 3.02510426274574E-06, 1.17016591628594E-06, 4.68861655783696E-07};
        private List<double> bnd_p_T_D_coeffs = new List<double>{532771.284406649, 832878.456180501, 391161.652998157, 101207.201550161, 10101.1340504186, -417.247784667556, 210.562049812958, 109.148945944446, 7.43861546056894, 3.88722783728524, 1.98531068961759, 0.38206927512149, 0.148581118581479, 0.0569787257855877, 0.0163701470614114, 0.00626382402334028, 0.00228846914511406, 0.00080730493138183, 0.000314858544166359, 0.000120859382346358, 4.71070000157197E-05, 1.88748224490788E-05, 7.51271494490571E-06, 3.03987737974591E-06, 1.1596575586642E-06, 4.72611262716643E-07};

        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double const_exp = Refrigerant.exp(-mh_K*T/Tcr);
            double const_v_b = v-mh_b;

            p = R*T/const_v_b;
            double ad, exp_ad;

            double const_v_bi = const_v_b;
            // Multiplying before use makes pass i divide by (v−b)^(i+2): (v−b)^2 at i = 0, up to
            // (v−b)^5 at i = 3.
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
        /// h = ∫cp dT + ∫ from v to ∞ of (p − T·∂p/∂T) dv + pv − RT, using p from p_Tv.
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

            // v_fac = (i−1)(v−b)^(i−1), the closed form of ∫ from v to ∞ of dv/(v−b)^i; i = 2
            // gives just (v−b).
            for (int i = mh_offset; i<4+mh_offset; i++)
            {
                v_fac = (i-1)*const_v_bi;
                const_v_bi = const_v_b*const_v_bi;

                A_int += mh_A[i-mh_offset]/v_fac;
                // The mh_B terms cancel in p − T·∂p/∂T, so only the A and C sums are built; B_int
                // holds the C sum.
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

            // T·∂/∂T of e^(−K·T/Tcr) is −(K·T/Tcr)·e^(−K·T/Tcr), so the C sum is scaled by
            // e^(−K·T/Tcr)(1 + K·T/Tcr).
            B_int = Refrigerant.exp(-mh_K*T/Tcr)*(1+mh_K*T/Tcr)*B_int;

            double Tj_fac = T;
            double cp_int = 0;
            // Polynomial part of ∫cp dT: pass i adds mh_cp[i]·T^(i+1)/(i+1); for example, i = 0
            // adds mh_cp[0]·T.
            for (int i = 0; i<5; i++)
            {
                cp_int += mh_cp[i]*Tj_fac/(i+1);
                Tj_fac = Tj_fac*T;
            }

            cp_int += mh_cp[5]*Refrigerant.log(T);
            Tj_fac = T;

            // mh_cp[i]/T^(i−4) integrates to mh_cp[i]/((5−i)·T^(i−5)), so i = 7 adds
            // −mh_cp[7]/(2T^2); Tj_fac restarts at T.
            for (int i = 6; i<9; i++)
            {
                cp_int += mh_cp[i]/((5-i)*Tj_fac);
                Tj_fac = Tj_fac*T;
            }

            // The ideal-gas RT is already inside ∫cp dT, so only pv − RT is added.
            double pv_R = p*v-R*T;

            h = A_int+B_int+cp_int+pv_R+mh_href;
            return true;
        }

        /// <summary>
        /// s = ∫cp/T dT + R·ln((v−b)/T) + the volume integral of ∂p/∂T for the power terms; p
        /// itself is not used.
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

            // ∂p/∂T of a power term is (B − C·(K/Tcr)·e^(−K·T/Tcr))/(v−b)^i; integrating from ∞ to
            // v turns the sums into −B_int and +(K/Tcr)·e·C_int.
            B_int = -B_int;
            C_int = mh_K*Refrigerant.exp(-mh_K*T/Tcr)/Tcr*C_int;

            double Tj_fac = T;
            // ∫mh_cp[0]/T dT = mh_cp[0]·ln T; passes i = 1..4 add mh_cp[i]·T^i/i.
            double cp_int = mh_cp[0]*Refrigerant.log(T);

            for (int i=1; i<5; i++)
            {
                cp_int += mh_cp[i]*Tj_fac/i;
                Tj_fac = Tj_fac*T;
            }

            Tj_fac = T;
            // mh_cp[i]/T^(i−3) integrates to mh_cp[i]/((4−i)·T^(i−4)); i = 6 adds
            // −mh_cp[6]/(2T^2).
            for (int i=5; i<9; i++)
            {
                cp_int += mh_cp[i]/((4-i)*Tj_fac);
                Tj_fac = Tj_fac*T;
            }

            // R·ln(v−b) and −R·ln T are combined in one logarithm.
            double R_vb_T = R*Refrigerant.log(const_v_b/T);

            s = B_int+C_int+cp_int+R_vb_T+mh_sref;
            return true;
        }

        /// <summary>
        /// Pressure that T_B_p matches to p_sat, from evaluate_cheb_1d with Tmin, 110.0 and the 26
        /// B coefficients; its success flag is returned as is.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(Tmin,110.0,ref bnd_p_T_B_coeffs,ref T,out _out);
            return success;
        }

        /// <summary>
        /// Same call with the D coefficients, used by T_D_p.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(Tmin,110.0,ref bnd_p_T_D_coeffs,ref T,out _out);
            return success;
        }

        /// <summary>
        /// Newton iteration on bnd_p_T_B(T) − p_sat with a forward-difference slope; NaN and false
        /// come back after iter_max_default passes without convergence.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            int iter = iter_max_default;
            // Midpoint of Tmin and Tcr: (203.15 + 460.35)/2 = 331.75 K.
            double Ta = 331.75;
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

                // A quarter step in passes 0 to 5, then full Newton steps.
                if (iter_i>5)
                {
                    declining_stab = 1;
                }
                else
                {
                    declining_stab = stab_default;
                }

                // Example: f 500 Pa below p_sat with a slope of 1000 Pa/K raises T by 0.125 K
                // early and by 0.5 K from pass 6.
                Tb = Ta-declining_stab*(f-p_sat)/df_dT;

                // Stops when both the relative T step and the relative pressure mismatch at Ta are
                // below rel_diff_limit; Tb is returned.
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
        /// Same damped Newton scheme and start as T_B_p, applied to bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            int iter = iter_max_default;
            double Ta = 331.75;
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

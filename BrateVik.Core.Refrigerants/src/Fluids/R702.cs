/*
 * Supplies the R702 fluid's fixed limits and property functions. p_Tv evaluates RT/(v−b) plus four
 * terms (A + B·T + C·e^(−K·T/Tcr))/(v−b)^n for n = 2..5. h_Tv and s_Tv call p_Tv, then add
 * closed-form volume integrals of that equation to integrals of an ideal-gas cp(T). bnd_p_T_B and
 * bnd_p_T_D turn a temperature into a boundary pressure through the inherited evaluate_cheb_1d,
 * and T_B_p and T_D_p invert them by damped Newton iteration. Fields are only read, so calls may
 * come in any order.
 */
using System;
using System.Collections.Generic;
using BrateVik.Core.Refrigerants;

namespace BrateVik.Core.Refrigerants.Fluids
{
    [RefrigerantDescriber(Fluid = "R702")]
    public class R702 : Refrigerant
    {
        public R702() : base() { }
        public override string Fluid { get { return "R702"; } }
        // Refrigerant-specific constants:
        public const double  pcr    =  1.2964e+06;    //[Pa]
        public const double  Tcr    =  33.145;    //[K]
        public const double  vcr    =  0.03198744348004264;    //[m3/kg]
        public const double  R      =  4124.48154056789;    //[J/kg K]
        public const double  pmin   =  255753.1312464847;    //[Pa]
        public const double  pmax   =  1039728.0023966071;    //[Pa]
        public const double  Tmin   =  23.95999999999998;    //[K]
        public const double  Tmax   =  523.15;    //[K]
        public const double  vmin   =  0.014762707494253425;    //[m3/kg]
        public const double  vmax   =  0.48338284632152256;    //[m3/kg]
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
        /// Forward-difference step for the Newton slope, equal to Tcr × delta_default: 33.145 ×
        /// 1.22e-05 = 0.000404369 K.
        /// </summary>
        private const double dT_step = 0.000404369;
        private const double dv_step = 3.902468104565202e-07;
        /// <summary>
        /// In h_Tv and s_Tv the counter i runs 2..5, reads coefficient i − 2 and is that term's
        /// power of (v−b).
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
        /// Entry n of mh_A, mh_B and mh_C goes with the 1/(v−b)^(n+2) pressure term for n = 0..3.
        /// </summary>
        private List<double> mh_A = new List<double>{-133.520640267309, 0.383055242306873, -0.00156249994679794, 5.50411766003612E-06, 0.0};
        private List<double> mh_B = new List<double>{0.111606057223498, -0.000488291268872771, 2.96243538065019E-06, -1.18851699362356E-08, 0.0};
        private List<double> mh_C = new List<double>{-2144.6374772337, 2.52515909031852, 0.0302152220603037, -0.000147759150488116, 0.0};
        /// <summary>
        /// v has to exceed mh_b: v = mh_b divides by zero in p_Tv, and lower v leaves log((v−b)/T)
        /// in s_Tv undefined.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        private bool mh_extended;
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        /// <summary>
        /// cp(T) = Σ mh_cp[i]·T^i for i = 0..4 plus mh_cp[i]/T^(i−4) for i = 5..8; h_Tv integrates
        /// cp dT and s_Tv integrates cp/T dT.
        /// </summary>
        private List<double> mh_cp = new List<double>{614.718740701857, 1.02371246778146, -0.00148810756794919, 6.34714671409685E-06, -5.96575029017505E-09, 25142.8180630971, -20299285.7740616, 1833583557.29903, 0.0};
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        private const double mh_sref = -1306.7449553442102;
        private List<double> bnd_p_T_B_coeffs = new List<double>{600396.659480315, 389145.12048088, 46813.7869419726, 2420.7696338313, 131.671174965918, 28.3153923669609, 6.5471421623793, 1.69855146367671, 0.478843939651268, 0.141166003991374, 0.0431981457986389, 0.0136283659733091, 0.00440913470501, 0.00145660921240632, 0.000489740959840771, 0.000167134005052351, 5.77934658688866E-05, 2.01985269101325E-05, 7.13591147960738E-06, 2.54034962710341E-06, 9.13420521415365E-07, 3.32935071592569E-07, 1.21070971160157E-07, 4.16626792307703E-08, 1.97949191588172E-08, 4.3931820360684E-09};
        private List<double> bnd_p_T_D_coeffs = new List<double>{600396.659480314, 389145.120480885, 46813.786941967, 2420.76963383756, 131.671174959138, 28.315392373428, 6.54714215548901, 1.69855146828458, 0.478843933765029, 0.141166008099686, 0.0431981361483363, 0.013628370963568, 0.00440912927365966, 0.00145660773877523, 0.000489737330361242, 0.00016713957844769, 5.77823822090426E-05, 2.02020298976107E-05, 7.13330974571488E-06, 2.54126790557992E-06, 9.11737758033885E-07, 3.30180661682646E-07, 1.20023386237882E-07, 4.46580037289361E-08, 1.57151778685774E-08, 5.89472228810668E-09};

        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double const_exp = Refrigerant.exp(-mh_K*T/Tcr);
            double const_v_b = v-mh_b;

            p = R*T/const_v_b;
            double ad, exp_ad;

            double const_v_bi = const_v_b;
            // const_v_bi is squared on the first pass, so pass i divides by (v−b)^(i+2), from
            // (v−b)^2 up to (v−b)^5.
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
        /// h = ∫cp dT + ∫ from v to ∞ of (p − T·∂p/∂T) dv + pv − RT, where p comes from p_Tv.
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

            // v_fac = (i−1)(v−b)^(i−1) is ∫ from v to ∞ of dv/(v−b)^i in closed form; i = 5 gives
            // 4(v−b)^4.
            for (int i = mh_offset; i<4+mh_offset; i++)
            {
                v_fac = (i-1)*const_v_bi;
                const_v_bi = const_v_b*const_v_bi;

                A_int += mh_A[i-mh_offset]/v_fac;
                // B·T terms cancel in p − T·∂p/∂T, so only the A and C sums are formed; B_int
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

            // Because T·∂/∂T of e^(−K·T/Tcr) is −(K·T/Tcr)·e^(−K·T/Tcr), the C sum gets the factor
            // e^(−K·T/Tcr)(1 + K·T/Tcr).
            B_int = Refrigerant.exp(-mh_K*T/Tcr)*(1+mh_K*T/Tcr)*B_int;

            double Tj_fac = T;
            double cp_int = 0;
            // Polynomial part of ∫cp dT: pass i adds mh_cp[i]·T^(i+1)/(i+1), so i = 4 adds
            // mh_cp[4]·T^5/5.
            for (int i = 0; i<5; i++)
            {
                cp_int += mh_cp[i]*Tj_fac/(i+1);
                Tj_fac = Tj_fac*T;
            }

            cp_int += mh_cp[5]*Refrigerant.log(T);
            Tj_fac = T;

            // mh_cp[i]/T^(i−4) integrates to mh_cp[i]/((5−i)·T^(i−5)); i = 6 adds −mh_cp[6]/T, and
            // Tj_fac restarts at T for this.
            for (int i = 6; i<9; i++)
            {
                cp_int += mh_cp[i]/((5-i)*Tj_fac);
                Tj_fac = Tj_fac*T;
            }

            // ∫cp dT already includes the ideal-gas RT, so only pv − RT is added.
            double pv_R = p*v-R*T;

            h = A_int+B_int+cp_int+pv_R+mh_href;
            return true;
        }

        /// <summary>
        /// s = ∫cp/T dT + R·ln((v−b)/T) + the volume integral of ∂p/∂T for the power terms; p_Tv
        /// only supplies a success flag.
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
            // v negates each sum, which gives −B_int and +(K/Tcr)·e·C_int.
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
            // mh_cp[i]/T^(i−3) integrates to mh_cp[i]/((4−i)·T^(i−4)), so i = 8 adds
            // −mh_cp[8]/(4T^4).
            for (int i=5; i<9; i++)
            {
                cp_int += mh_cp[i]/((4-i)*Tj_fac);
                Tj_fac = Tj_fac*T;
            }

            // R·ln(v−b) and −R·ln T share one logarithm.
            double R_vb_T = R*Refrigerant.log(const_v_b/T);

            s = B_int+C_int+cp_int+R_vb_T+mh_sref;
            return true;
        }

        /// <summary>
        /// Pressure that T_B_p compares with p_sat, from evaluate_cheb_1d with two fixed numbers
        /// and the 26 B coefficients; the success flag is passed back unchanged.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(23.959999999999997,3.842500000000003,ref bnd_p_T_B_coeffs,ref T,out _out);
            return success;
        }

        /// <summary>
        /// Same evaluation using the D coefficients, called by T_D_p.
        /// </summary>
        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool success = evaluate_cheb_1d(23.959999999999997,3.842500000000003,ref bnd_p_T_D_coeffs,ref T,out _out);
            return success;
        }

        /// <summary>
        /// Newton iteration on bnd_p_T_B(T) = p_sat with a forward-difference slope; after
        /// iter_max_default passes without convergence it gives NaN and false.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            int iter = iter_max_default;
            // Midpoint of Tmin and Tcr: (23.96 + 33.145)/2 = 28.5525 K.
            double Ta = 28.55249999999999;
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

                // Passes 0 to 5 take a quarter of the Newton step; later passes take all of it.
                if (iter_i>5)
                {
                    declining_stab = 1;
                }
                else
                {
                    declining_stab = stab_default;
                }

                // Example: f 1000 Pa above p_sat with a slope of 50000 Pa/K lowers T by 0.005 K
                // early and by 0.02 K from pass 6.
                Tb = Ta-declining_stab*(f-p_sat)/df_dT;

                // Both the relative T step and the relative mismatch, measured at Ta, must be
                // below rel_diff_limit before Tb is returned.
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
            double Ta = 28.55249999999999;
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

/*
 * Implements the property routines of the fluid R424A for the Refrigerant base class. p_Tv
 * evaluates pressure from temperature and specific volume with an equation of state in mh_b, mh_K
 * and the mh_A, mh_B and mh_C lists. h_Tv and s_Tv start from p_Tv and add residual sums over
 * those lists to ideal-gas integrals of the mh_cp series. bnd_p_T_B and bnd_p_T_D return boundary
 * pressures via evaluate_cheb_1d, and T_B_p and T_D_p recover the temperature for a given pressure
 * by iteration. The class keeps no changing state.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute's fluid string equals the one returned by the Fluid property.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R424A")]
    public class R424A : Refrigerant
    {
        public const double pcr = 3900323.176733309;
        /// <summary>
        /// Tcr scales temperature inside exp(-mh_K * T / Tcr); pcr and vcr are only returned by
        /// getters.
        /// </summary>
        public const double Tcr = 357.79349421163465;
        public const double vcr = 0.0018973036623637285;
        /// <summary>
        /// Appears as R*T/(v - mh_b) in pressure, R*T in the enthalpy departure and R*log((v -
        /// mh_b)/T) in entropy.
        /// </summary>
        public const double R = 76.69290964203587;

        /// <summary>
        /// Validity limits returned by the getters; the routines here accept any T and v without
        /// checking them.
        /// </summary>
        public const double pmin = 8766.567921162648;
        public const double pmax = 3125583.9983954704;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 463.15;
        public const double vmin = 0.0006409555929365547;
        public const double vmax = 4.050539259712006;

        /// <summary>
        /// Shared limit for the relative temperature step and relative pressure mismatch in T_B_p
        /// and T_D_p.
        /// </summary>
        private const double rel_diff_limit = 1E-9;
        private const double eps_limit = 4.94066E-324;
        /// <summary>
        /// Maximum passes for T_B_p and T_D_p before they give up with NaN and false.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        /// <summary>
        /// Early-pass step factor in the solvers, used while i is 5 or less.
        /// </summary>
        private const double stab_default = 1.0 / 4.0;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 1.0 / 4.0;
        private const double delta_default = 1.22E-5;
        /// <summary>
        /// Forward-difference step for the slope dpdT in T_B_p and T_D_p.
        /// </summary>
        private const double dT_step = 0.004365080629381943;
        private const double dv_step = 2.3147104680837488E-08;
        /// <summary>
        /// Turns (i - 1 + mh_offset) into i + 1 in h_Tv and s_Tv, so the four divisors carry
        /// factors 1, 2, 3 and 4.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Volume shift: v must stay away from mh_b, since residual terms divide by powers of v -
        /// mh_b.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Controls how fast the mh_C weight exp(-mh_K * T / Tcr) falls with temperature.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Offset added to the entropy; mh_href is the enthalpy counterpart.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;
        
        /// <summary>
        /// Residual coefficients indexed 0 to 3 in all loops, index 4 read only under mh_extended;
        /// mh_B entries multiply T and mh_C entries multiply the exponential weight.
        /// </summary>
        private List<double> mh_A = new List<double>()
{	    -1.33520640267309E+02,
		3.83055242306873E-01,
		-1.56249994679794E-03,
		5.50411766003612E-06,
		0.0}; 

        private List<double> mh_B = new List<double>()
{	     1.11606057223498E-01,
		-4.88291268872771E-04,
		2.96243538065019E-06,
		-1.18851699362356E-08,
		0.0};


        private List<double> mh_C = new List<double>()
{	    -2.14463747723370E+03,
		2.52515909031852E+00,
		3.02152220603037E-02,
		-1.47759150488116E-04,
		0.0}; 

        private bool mh_extended = false;

        /// <summary>
        /// Heat-capacity series read as T^0..T^4 at indices 0 to 4 and T^-1..T^-4 at indices 5 to
        /// 8; h_Tv integrates it over T and s_Tv integrates it after dividing by T.
        /// </summary>
        private List<double> mh_cp = new List<double>()
{	     6.14718740701857E+02,
		1.02371246778146E+00,
		-1.48810756794919E-03,
		6.34714671409685E-06,
		-5.96575029017505E-09,
		2.51428180630971E+04,
		-2.02992857740616E+07,
		1.83358355729903E+09,
		0.0}; 

        /// <summary>
        /// Series evaluated by bnd_p_T_B; bnd_p_T_D uses bnd_p_T_D_coeffs below.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
{      
		      1.04303525072235E+06,
		     1.50021098257501E+06,
		     5.73172876175175E+05,
		     1.10033707374944E+05,
		     8.13200334843371E+03,
		     5.15650366071127E+02,
		     3.60880075055965E+02,
		     8.58710174331524E+01,
		     1.82874063905462E+01,
		     2.18884524992639E+00,
		     -3.05273167382688E+00,
		    -2.64607786631040E+00,
		    -1.63755676033210E+00,
		    -1.11354924801787E+00,
		    -7.50872626221830E-01,
		    -4.46162156170547E-01,
		    -2.50097645180249E-01,
		    -1.42329577362209E-01,
		    -7.81444284426725E-02,
		    -3.94454351888365E-02,
		    -2.11854997699777E-02,
		    -1.21195647841664E-02,
		    -7.27160377203181E-03,
		    -9.73609677825973E-04,
		     2.02870207317077E-03,
		     5.46938840413360E-03};

        private List<double> bnd_p_T_D_coeffs = new List<double>()
{      
		      9.77263379941863E+05,
		      1.43474425856674E+06,
		      5.76783549718466E+05,
		      1.21500734438289E+05,
		      1.19902567475742E+04,
		      1.71559574790199E+03,
		      9.46900831684875E+02,
		      3.56247654805309E+02,
		      1.47598880902568E+02,
		      7.05025646088568E+01,
		      3.25321732942437E+01,
		      1.55262139553167E+01,
		      7.99459488314270E+00,
		      4.23577932162449E+00,
		      2.19152439797226E+00,
		      1.13106303256263E+00,
		      6.15847253870664E-01,
		      3.38798332445521E-01,
		      1.85788663637323E-01,
		      9.82059110731040E-02,
		      5.48319322904993E-02,
		      3.10549173670688E-02,
		      1.59553854255677E-02,
		      1.06188042248417E-02,
		      3.33846976300029E-03,
		      3.13035018775436E-03};

        public override string Fluid
        {
            get { return "R424A"; }
        }

        public override double get_const_pcr
        {
            get { return pcr; }
        }
        public override double get_const_Tcr
        {
            get { return Tcr; }
        }
        public override double get_const_vcr
        {
            get { return vcr; }
        }
        public override double get_const_R
        {
            get { return R; }
        }
        public override double get_const_pmin
        {
            get { return pmin; }
        }
        public override double get_const_pmax
        {
            get { return pmax; }
        }
        public override double get_const_Tmin
        {
            get { return Tmin; }
        }
        public override double get_const_Tmax
        {
            get { return Tmax; }
        }
        public override double get_const_vmax
        {
            get { return vmax; }
        }
        /// <summary>
        /// Returns true with p set; the ref parameters are not written. Pressure is R*T/(v - mh_b)
        /// plus the sum over i = 0 to 3 of (mh_A[i] + mh_B[i]*T + mh_C[i]*Ex) / (v - mh_b)^(i+2).
        /// </summary>
        public override bool p_Tv(ref double T, ref double v, out double p)
        {
            double Terms, TermMod, Ex;
            int i;
            Ex = exp(-mh_K * T / Tcr);
            TermMod = v - mh_b;
            p = R * T / TermMod;
            Terms = TermMod;
            for (i = 0; i < 4; ++i)
            {
                // At i = 0 Terms becomes (v - mh_b)^2; each later pass multiplies by v - mh_b
                // again, reaching (v - mh_b)^5 at i = 3.
                Terms = Terms * TermMod;
                p += (mh_A[i] + mh_B[i] * T + mh_C[i] * Ex) / Terms;
            }
            double exd, exdd;
            exd = 0 * v;
            if (mh_extended && exd < 50.0)
            {
                exdd = exp(exd);
                p += (mh_A[4] + mh_B[4] * T + mh_C[4] * Ex) / (exdd * (1.0 + 0.0 * exdd));
            }
            return true;
        }

        /// <summary>
        /// Enthalpy at (T, v): residual sums of mh_A and mh_C over (i+1)*(v - mh_b)^(i+1), the mh_C
        /// sum weighted by exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr), plus the ideal-gas integral cpo, p*v
        /// - R*T and mh_href. The p*v term uses the pressure from the preceding p_Tv call; mh_B is
        /// not used.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p, F1, F2, F3, cpo, id,  rt;
            int i;
            double TermMod, TermAct, den;

            if (!p_Tv(ref T, ref v, out p))
            {
                h = double.NaN;
                return false;
            }

            den = v - mh_b;
            F1 = F2 = F3 = 0.0;
            TermMod = den;

            
            for (i = 0; i < 4; ++i) 
            {
                // Taken before TermMod advances: i = 2 gives 3*(v - mh_b)^3.
                TermAct = ((i - 1 + mh_offset) * TermMod);
                TermMod *= den;
                F1 += mh_A[i] / TermAct;
                F3 += mh_C[i] / TermAct;
            }
            double exa, exaa;
            exa = 0 * v;
            if (mh_extended && exa < 40.0)
            {
                exaa = exp(-exa);
                TermAct = (1.0 / mh_cdot) * (exaa - mh_alpha * (1.0 + (1.0 / mh_cdot) * exaa));
                F1 += mh_A[4] * TermAct;
                F3 += mh_C[4] * TermAct;
            }

            F3 = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * F3;
            cpo = 0.0;
            rt = T;        
            // Term i adds mh_cp[i]*T^(i+1)/(i+1); with T = 300 and i = 0 that is 300*mh_cp[0].
            for (i = 0; i < 5; ++i)
            {
                cpo += (mh_cp[i] * rt / (1.0 + i));
                rt *= T;
            }
            // log(T) from integrating mh_cp[5]/T, so T must be positive.
            cpo += (mh_cp[5] * log(T));
            rt = T;
            // Divisor (5 - i)*T^(i-5): i = 7 gives -mh_cp[7]/(2*T^2).
            for (i = 6; i < 9; ++i)
            {
                cpo += (mh_cp[i] / ((5.0 - i) * rt));
                rt *= T;
            }
            // Departure of p*v from R*T; it uses the pressure from p_Tv at the same state.
            id = p * v - R * T;
            h = F1 + F3 + cpo + id + mh_href;
            return true;
        }

        /// <summary>
        /// Entropy at (T, v): minus the mh_B residual sum, plus the mh_C sum scaled by
        /// (mh_K/Tcr)*exp(-mh_K*T/Tcr), plus the integral of cp/T, R*log((v - mh_b)/T) and mh_sref.
        /// </summary>
        public override bool s_Tv(ref double T, ref double v, out double s)
        {
            double p, t, F1, F3, sc, den, id;

            if (!p_Tv(ref T, ref v, out p))
            {
                s = double.NaN;
                return false;
            }

            double TermAct;
            double TermMod;
            int i;

            den = v - mh_b;
            t = F1 = F3 = 0.0;
            TermMod = den;

            for (i = 0; i < 4; ++i)
            {
                TermAct = (((i - 1) + mh_offset) * TermMod);
                TermMod *= den;
                F1 += (mh_B[i] / TermAct);
                F3 += (mh_C[i] / TermAct);
            }

            double exd, exdd;
            exd = 0 * v;
            if (mh_extended && exd < 40.0)
            {
                exdd = exp(-exd);
                TermAct = (1.0 / mh_cdot) * (exdd - mh_alpha * (1.0 + (1.0 / mh_cdot) * exdd));
                F1 += mh_A[4] * TermAct;
                F3 += mh_C[4] * TermAct;
            }
            F1 = -1.0 * F1;
            F3 = mh_K * exp(-mh_K * T / Tcr) / Tcr * F3;

            t = T;
            // mh_cp[0]/T integrates to mh_cp[0]*log(T); the loop adds mh_cp[i]*T^i/i, e.g.
            // mh_cp[3]*T^3/3.
            sc = mh_cp[0] * log(T);
            for (i = 1; i < 5; ++i)
            {
                sc += (mh_cp[i] * t / (i));
                t *= T;
            }
            t = T;
            // Divisor (4 - i)*T^(i-4): i = 5 gives -T, i = 7 gives -3*T^3.
            for (i = 5; i < 9; ++i)
            {
                sc += (mh_cp[i] / ((4.0 - i) * t));
                t *= T;
            }
            // Needs (v - mh_b)/T positive, so v above mh_b at positive T.
            id = R * log(den / T);
            s = F1 + F3 + sc + id + mh_sref;

            return true;
        }

        /// <summary>
        /// Boundary pressure at T via evaluate_cheb_1d with Tmin + 15.0 and 75.0 as interval
        /// arguments; its flag is passed back.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool res;
            res = evaluate_cheb_1d(Tmin + 15.0, 75.0, ref bnd_p_T_B_coeffs, ref T, out _out);
            return res;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool res;
            res = evaluate_cheb_1d(Tmin + 15.0, 75.0, ref bnd_p_T_D_coeffs, ref T, out _out);
            return res;
        }

        /// <summary>
        /// Solves bnd_p_T_B(T) = p_sat by Newton steps from a fixed starting temperature, using a
        /// forward-difference slope; each pass makes two boundary evaluations.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double t = 270.4717471058173;
            double tn, p, dpdT, z;
            int i;

            for (i = 0; i < iter_max_default; ++i)
            {
                bnd_p_T_B(t, out p);
                tn = t + dT_step;
                bnd_p_T_B(tn, out double p1);
                dpdT = (p1 - p) / dT_step;
                z = (i > 5) ? 1 : stab_default;
                // Example: p - p_sat = 300 and dpdT = 1500 give a raw step of -0.2, which z = 0.25
                // reduces to -0.05 for i up to 5.
                tn = t - z * (p - p_sat) / dpdT;

                // p was computed at the old t, so both the step and the mismatch must be below
                // rel_diff_limit in the same pass.
                if (rel_diff(ref t, ref tn) < rel_diff_limit && rel_diff(ref p, ref p_sat) < rel_diff_limit)
                {
                    T = tn;
                    return true;
                }

                t = tn;
            }

            T = double.NaN;
            return false;
        }

        /// <summary>
        /// Same iteration as T_B_p, from the same starting temperature, but against bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double t = 270.4717471058173;
            double tn, p, dpdT, z;
            int i;

            for (i = 0; i < iter_max_default; ++i)
            {
                bnd_p_T_D(t, out p);
                tn = t + dT_step;
                bnd_p_T_D(tn, out double p1);
                dpdT = (p1 - p) / dT_step;
                z = (i > 5) ? 1 : stab_default;
                tn = t - z * (p - p_sat) / dpdT;

                if (rel_diff(ref t, ref tn) < rel_diff_limit && rel_diff(ref p, ref p_sat) < rel_diff_limit)
                {
                    T = tn;
                    return true;
                }

                t = tn;
            }

            T = double.NaN;
            return false;
        }
    }
}

/*
 * Computes properties of the fluid R422D as a Refrigerant subclass. p_Tv evaluates an equation of
 * state in temperature and specific volume from mh_b, mh_K and the mh_A, mh_B and mh_C coefficient
 * lists. h_Tv and s_Tv each call p_Tv, then combine residual sums over the same lists with
 * ideal-gas terms integrated from mh_cp. bnd_p_T_B and bnd_p_T_D give a boundary pressure for a
 * temperature through evaluate_cheb_1d, and T_B_p and T_D_p solve those back for temperature by
 * iteration. Fields are never written, so the methods can be called in any order.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute's fluid string matches the value returned by the Fluid property.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R422D")]
    public class R422D : Refrigerant
    {
        public const double pcr = 3794627.469775132;
        /// <summary>
        /// Tcr is the only critical constant used in the formulas, as the temperature scale in
        /// exp(-mh_K * T / Tcr).
        /// </summary>
        public const double Tcr = 351.3640443227754;
        public const double vcr = 0.0018877733448648124;
        /// <summary>
        /// R multiplies T/(v - mh_b) in p_Tv, forms R*T in the enthalpy departure and R*log((v -
        /// mh_b)/T) in the entropy.
        /// </summary>
        public const double R = 75.63060385839492;

        /// <summary>
        /// Limits exposed by the get_const_* getters; p_Tv, h_Tv, s_Tv and the boundary solvers do
        /// not enforce them.
        /// </summary>
        public const double pmin = 7583.548176420119;
        public const double pmax = 2511929.006275998;
        public const double Tmin = 183.14999999999998;
        public const double Tmax = 463.15;
        public const double vmin = 0.0006451858338760648;
        public const double vmax = 4.61780182486601;

        /// <summary>
        /// Both the relative temperature step and the relative pressure mismatch in T_B_p and T_D_p
        /// must fall below this value in the same pass.
        /// </summary>
        private const double rel_diff_limit = 1E-9;
        private const double eps_limit = 4.94066E-324;
        /// <summary>
        /// After this many passes without convergence the solvers set T to NaN and return false.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        /// <summary>
        /// Step multiplier z for passes i = 0 to 5 in the solvers; later passes use z = 1.
        /// </summary>
        private const double stab_default = 1.0 / 4.0;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 1.0 / 4.0;
        private const double delta_default = 1.22E-5;
        /// <summary>
        /// Increment used to estimate dp/dT in T_B_p and T_D_p as (p(t + dT_step) - p(t)) /
        /// dT_step.
        /// </summary>
        private const double dT_step = 0.00428664134073786;
        private const double dv_step = 2.303083480735071E-08;
        /// <summary>
        /// Makes (i - 1 + mh_offset) equal to i + 1 in h_Tv and s_Tv, so the loop divisors are 1 to
        /// 4.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Every residual term divides by a power of v - mh_b; v must not equal mh_b.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Sets the decay of the exponential weight exp(-mh_K * T / Tcr) on the mh_C terms.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Entropy offset added at the end of s_Tv, as mh_href is for h_Tv.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;

        /// <summary>
        /// Index i from 0 to 3 pairs with (v - mh_b)^(i+2) in the pressure; index 4 is read only
        /// when mh_extended is set. mh_B supplies the T-linear parts and mh_C the exponentially
        /// weighted parts.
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
        /// Read as a heat-capacity series with T^0 to T^4 at indices 0 to 4 and T^-1 to T^-4 at
        /// indices 5 to 8; h_Tv integrates it over T and s_Tv integrates it divided by T.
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
        /// Series for bnd_p_T_B; the bnd_p_T_D_coeffs list below serves bnd_p_T_D.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
{      
		     8.43604838849840E+05,
		     1.21039987809514E+06,
		     4.60607129539623E+05,
		     8.78486575084874E+04,
		     6.08974889378796E+03,
		     1.60597343645082E+02,
		     2.03171972468725E+02,
		     4.82520962125324E+01,
		     1.32772723525202E+01,
		     5.57051901320831E+00,
		     9.57503735528096E-01,
		    -1.40155185516314E-02,
		     6.67722473357940E-02,
		     4.67672108337538E-02,
		    -2.33475672490652E-02,
		    -2.31804626857782E-02,
		     2.30467091285964E-03,
		     7.11374995863994E-03,
		     3.30304312563795E-03,
		     5.12049882186352E-03,
		     1.52041223048103E-02,
		     2.20484231893427E-02,
		     2.51386208256275E-02,
		     1.22836721723699E-02,
		     1.76970323101667E-03,
		    -1.25823029612584E-02};

        private List<double> bnd_p_T_D_coeffs = new List<double>()
{ 
		      7.91152726950015E+05,
		     1.15753418025696E+06,
		     4.60557557613184E+05,
		     9.40382373271077E+04,
		     7.64477191495624E+03,
		     4.80425341263638E+02,
		     3.63565265704374E+02,
		     1.02946745810416E+02,
		     3.13738776657920E+01,
		     1.48598230977083E+01,
		     5.44298263230343E+00,
		     1.64413786286376E+00,
		     6.38278295737674E-01,
		     3.68668488059263E-01,
		     1.77188238791502E-01,
		     5.29368633909914E-02,
		     1.60843008057990E-02,
		     1.19346756566911E-02,
		     6.59746984554956E-03,
		     1.52613575974491E-03,
		     4.48018378859686E-04,
		     6.56885657449621E-04,
		     4.42746233336242E-04,
		     6.91489350401592E-05,
		     8.47938635790938E-06,
		    -1.87353690061893E-04};

        public override string Fluid
        {
            get { return "R422D"; }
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
        /// Always returns true; T and v are passed by ref but not modified. Pressure is R*T/(v -
        /// mh_b) plus four residual terms, each (mh_A[i] + mh_B[i]*T + mh_C[i]*Ex) over (v -
        /// mh_b)^(i+2).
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
                // Multiplying first makes the i = 0 divisor (v - mh_b)^2; e.g. v - mh_b = 0.1
                // gives divisors 0.01, 0.001, 1e-4 and 1e-5.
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
        /// Enthalpy at (T, v) as a residual part from mh_A and mh_C, the ideal-gas integral cpo,
        /// the departure p*v - R*T and mh_href. The pressure from p_Tv feeds the departure term,
        /// which is why p_Tv is called first. mh_B has no part in this sum.
        /// </summary>
        public override bool h_Tv(ref double T, ref double v, out double h)
        {
            double p, F1, F2, F3, cpo, id, rt;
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
                // Divisor before TermMod advances: (i+1)*(v - mh_b)^(i+1), e.g. 2*(v - mh_b)^2 at
                // i = 1.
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

            // Only the mh_C sum carries temperature dependence, through exp(-mh_K*T/Tcr)*(1 +
            // mh_K*T/Tcr).
            F3 = exp(-mh_K * T / Tcr) * (1.0 + mh_K * T / Tcr) * F3;

            cpo = 0.0;
            rt = T;
            // Adds mh_cp[i]*T^(i+1)/(i+1); at i = 4 that is mh_cp[4]*T^5/5.
            for (i = 0; i < 5; ++i)
            {
                cpo += (mh_cp[i] * rt / (1.0 + i));
                rt *= T;
            }
            // Integral of mh_cp[5]/T; requires T > 0.
            cpo += (mh_cp[5] * log(T));
            rt = T;
            // Divisor (5 - i)*T^(i-5): i = 6 gives -T, i = 8 gives -3*T^3.
            for (i = 6; i < 9; ++i)
            {
                cpo += (mh_cp[i] / ((5.0 - i) * rt));
                rt *= T;
            }
            id = p * v - R * T;
            h = F1 + F3 + cpo + id + mh_href;
            return true;
        }

        /// <summary>
        /// Entropy at (T, v): F1 is minus the mh_B residual sum, F3 is the mh_C sum scaled by
        /// (mh_K/Tcr)*exp(-mh_K*T/Tcr), and the integral of cp/T, R*log((v - mh_b)/T) and mh_sref
        /// are added.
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
                // Same divisors as in h_Tv: (i+1)*(v - mh_b)^(i+1).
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
            // mh_cp[0]/T integrates to mh_cp[0]*log(T); the loop then adds mh_cp[i]*T^i/i for i =
            // 1 to 4.
            sc = mh_cp[0] * log(T);
            for (i = 1; i < 5; ++i)
            {
                sc += (mh_cp[i] * t / (i));
                t *= T;
            }
            t = T;
            // Negative-power part: i = 5 adds -mh_cp[5]/T, i = 6 adds -mh_cp[6]/(2*T^2).
            for (i = 5; i < 9; ++i)
            {
                sc += (mh_cp[i] / ((4.0 - i) * t));
                t *= T;
            }
            // Requires v > mh_b for T > 0 so the logarithm's argument stays positive.
            id = R * log(den / T);
            s = F1 + F3 + sc + id + mh_sref;

            return true;
        }

        /// <summary>
        /// Boundary pressure at T, calling evaluate_cheb_1d with Tmin + 10.0 and 70 as the interval
        /// arguments and returning its flag.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool res;
            res = evaluate_cheb_1d(Tmin + 10.0, 70, ref bnd_p_T_B_coeffs, ref T, out _out);
            return res;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool res;
            res = evaluate_cheb_1d(Tmin + 10.0, 70, ref bnd_p_T_D_coeffs, ref T, out _out);
            return res;
        }

        /// <summary>
        /// Inverts bnd_p_T_B for p_sat by Newton iteration from a fixed starting temperature, using
        /// a forward-difference slope and damping the first six steps.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double t = 267.2570221613877;
            double tn, p, dpdT, z;
            int i;

            for (i = 0; i < iter_max_default; ++i)
            {
                bnd_p_T_B(t, out p);
                tn = t + dT_step;
                bnd_p_T_B(tn, out double p1);
                dpdT = (p1 - p) / dT_step;
                z = (i > 5) ? 1 : stab_default;
                // Example: p - p_sat = -500 with dpdT = 2500 gives a raw step of +0.2; z = 0.25
                // makes it +0.05 in the early passes.
                tn = t - z * (p - p_sat) / dpdT;

                // The pressure mismatch is the value at t before this step; convergence needs both
                // relative tests in one pass.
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
        /// Same scheme and starting guess as T_B_p, solved against bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double t = 267.2570221613877;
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

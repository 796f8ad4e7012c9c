/*
 * Provides property routines for the fluid R422C on top of the Refrigerant base class. p_Tv turns
 * temperature and specific volume into pressure with a closed-form equation of state built from
 * mh_b, mh_K and the mh_A, mh_B and mh_C lists. h_Tv and s_Tv call p_Tv first, then add residual
 * terms from the same lists to ideal-gas terms integrated from mh_cp. bnd_p_T_B and bnd_p_T_D map
 * temperature to a boundary pressure through evaluate_cheb_1d, and T_B_p and T_D_p invert them by
 * iterating on temperature. No routine writes a field, so calls need no particular order.
 */
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Fluids
{
    /// <summary>
    /// The attribute carries the same fluid string that the Fluid property returns; keep the two
    /// equal.
    /// </summary>
    [RefrigerantDescriber(Fluid = "R422C")]
    public class R422C : Refrigerant
    {
        /// <summary>
        /// Of the critical constants, only Tcr enters the calculations here, scaling temperature in
        /// exp(-mh_K * T / Tcr) in p_Tv, h_Tv and s_Tv.
        /// </summary>
        public const double pcr = 3.69580334396530E+06;
        public const double Tcr = 345.2196461595121;
        public const double vcr = 0.001847461332430794;
        /// <summary>
        /// Gas constant per unit mass: it multiplies T / (v - mh_b) in the pressure, appears as R *
        /// T in the enthalpy's p*v - R*T term and as R * log(...) in the entropy.
        /// </summary>
        public const double R = 73.3201982595241;

        /// <summary>
        /// Range limits reported through the get_const_* properties; the routines in this class do
        /// not check T or v against them, so callers must keep inputs in range.
        /// </summary>
        public const double pmin = 21264.62080274667;
        public const double pmax = 2815250.7930231416;
        public const double Tmin = 203.14999999999998;
        public const double Tmax = 473.15;
        public const double vmin = 0.0006610163273897438;
        public const double vmax = 1.6303844708789703;

        /// <summary>
        /// Tolerance for both convergence tests in T_B_p and T_D_p: the relative temperature step
        /// and the relative pressure mismatch must each fall below it.
        /// </summary>
        private const double rel_diff_limit = 1E-9;
        private const double eps_limit = 4.94066E-324;
        /// <summary>
        /// Iteration cap for T_B_p and T_D_p; after 100 passes without convergence they return
        /// false with T set to NaN.
        /// </summary>
        private const int iter_max_default = 100;
        private const int nstab_default = 5;
        /// <summary>
        /// Damping factor for the first six passes (i = 0 to 5) of T_B_p and T_D_p; from i = 6 the
        /// full step is taken.
        /// </summary>
        private const double stab_default = 1.0 / 4.0;
        private const int iter_max_default_liq = 1000;
        private const int nstab_default_liq = 50;
        private const double stab_default_liq = 1.0 / 4.0;
        private const double delta_default = 1.22E-5;
        /// <summary>
        /// Temperature increment for the forward-difference estimate of dp/dT in T_B_p and T_D_p.
        /// </summary>
        private const double dT_step = 0.004211679683146048;
        private const double dv_step = 2.2539028255655686E-08;
        /// <summary>
        /// With mh_offset = 2 the factor (i - 1 + mh_offset) in h_Tv and s_Tv equals i + 1, giving
        /// divisors 1, 2, 3, 4 over the four loop passes.
        /// </summary>
        private const int mh_offset = 2;
        /// <summary>
        /// Volume shift: every residual term divides by a power of v - mh_b, so v equal to mh_b
        /// divides by zero.
        /// </summary>
        private const double mh_b = 0.0007836150174561825;
        /// <summary>
        /// Exponent coefficient in exp(-mh_K * T / Tcr), which weights the mh_C terms in pressure,
        /// enthalpy and entropy.
        /// </summary>
        private const double mh_K = 5.108610128493509;
        private const double mh_alpha = 0.0;
        private const double mh_cdot = 0.0;
        private const double mh_href = 0.0;
        /// <summary>
        /// Added to every entropy result to set its zero point; mh_href does the same for enthalpy.
        /// </summary>
        private const double mh_sref = -1306.7449553442102;

        /// <summary>
        /// Temperature-independent residual coefficients: index i (0 to 3) pairs with (v -
        /// mh_b)^(i+2) in p_Tv, and index 4 is read only inside the mh_extended branches. mh_B
        /// holds the terms linear in T and mh_C the terms weighted by the exponential.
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
        /// Ideal-gas heat-capacity series as read by h_Tv and s_Tv: indices 0 to 4 multiply T^0 to
        /// T^4 and indices 5 to 8 multiply T^-1 to T^-4. h_Tv integrates the series over T; s_Tv
        /// integrates it divided by T.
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
        /// Coefficient series handed to evaluate_cheb_1d by bnd_p_T_B; bnd_p_T_D_coeffs below is
        /// the series for bnd_p_T_D.
        /// </summary>
        private List<double> bnd_p_T_B_coeffs = new List<double>()
{      
	         9.77479865442493E+05,
		     1.34263264703452E+06,
		     4.66313729688568E+05,
		     7.90332682131079E+04,
		     5.24056074454517E+03,
		     4.80757461161646E+02,
		     2.60101136926823E+02,
		     7.60982659399737E+01,
		     2.79047651613676E+01,
		     9.42841408449886E+00,
		     2.42665362557190E+00,
		     9.47126039105632E-01,
		     4.75544150714957E-01,
		     1.42399653061034E-01,
		     2.96520818094447E-02,
		     2.14347249997181E-02,
		     7.42935986706455E-03,
		    -1.12211184100755E-02,
		    -1.85824213250821E-02,
		    -1.67108456694009E-02,
            -1.07607518613329E-02,
		    -2.87956176308853E-03,
		     2.93024239771611E-03,
		     5.96509807054748E-03,
		     4.98311940018564E-03,
		     3.53762959057144E-03};

        private List<double> bnd_p_T_D_coeffs = new List<double>()
{      
		    9.41967618585028E+05,
		     1.31271110212715E+06,
		     4.69433285546952E+05,
		     8.32800333086234E+04,
		     6.37862734511371E+03,
		     8.38905808889596E+02,
		     4.11589053595924E+02,
		     1.34836776491396E+02,
		     5.54986416884801E+01,
		     2.33715727303362E+01,
		     8.71448080013675E+00,
		     3.73273883003829E+00,
		     1.89888952296246E+00,
		     8.81090331934679E-01,
		     3.58638375160836E-01,
		     1.66707814298216E-01,
		     9.02346867052588E-02,
		     4.31643662567454E-02,
		     1.88412506459992E-02,
		     9.64721486910875E-03,
		     5.22403892228761E-03,
		     2.49523502085238E-03,
		     1.10308086278717E-03,
		     5.18498443571134E-04,
		     2.18178018504529E-04,
		     1.88252419014861E-04};

        public override string Fluid
        {
            get { return "R422C"; }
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
        /// Writes the pressure to p and returns true; T and v are only read despite being passed by
        /// ref. The result is R*T/(v - mh_b) plus, for i = 0 to 3, (mh_A[i] + mh_B[i]*T +
        /// mh_C[i]*exp(-mh_K*T/Tcr)) / (v - mh_b)^(i+2).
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
                // Terms is multiplied before use, so divisors run from (v - mh_b)^2 at i = 0 to (v
                // - mh_b)^5 at i = 3. With v - mh_b = 0.01 they are 1e-4, 1e-6, 1e-8 and 1e-10, so
                // small volumes give large residual terms.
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
        /// Enthalpy at (T, v). F1 sums mh_A[i] and F3 sums mh_C[i], each divided by (i+1)*(v -
        /// mh_b)^(i+1). F3 is then scaled by exp(-mh_K*T/Tcr)*(1 + mh_K*T/Tcr), and the ideal-gas
        /// part cpo, p*v - R*T and mh_href are added. The p*v term needs the pressure, so p_Tv runs
        /// first; mh_B does not enter the enthalpy.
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
                // TermAct is formed before TermMod advances, so powers are one lower than in p_Tv:
                // i = 0 gives 1*(v - mh_b), i = 3 gives 4*(v - mh_b)^4.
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
            // Integral over T of mh_cp[0..4] times T^0..T^4: term i adds mh_cp[i]*T^(i+1)/(i+1),
            // e.g. i = 1 adds mh_cp[1]*T^2/2.
            for (i = 0; i < 5; ++i)
            {
                cpo += (mh_cp[i] * rt / (1.0 + i));
                rt *= T;
            }
            // The T^-1 coefficient integrates to a logarithm, so T must be positive.
            cpo += (mh_cp[5] * log(T));
            rt = T;
            // Negative powers: i = 6 adds -mh_cp[6]/T, i = 7 adds -mh_cp[7]/(2*T^2), i = 8 adds
            // -mh_cp[8]/(3*T^3).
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
        /// Entropy at (T, v), built like h_Tv but from mh_B and mh_C. F1 is minus the sum of
        /// mh_B[i]/((i+1)*(v - mh_b)^(i+1)), and F3 is the same sum over mh_C[i] scaled by
        /// (mh_K/Tcr)*exp(-mh_K*T/Tcr). The result adds the integral of the cp series divided by T,
        /// R*log((v - mh_b)/T) and mh_sref.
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
            // Integral of the cp series divided by T: mh_cp[0] gives mh_cp[0]*log(T), and i = 1 to
            // 4 give mh_cp[i]*T^i/i.
            sc = mh_cp[0] * log(T);
            for (i = 1; i < 5; ++i)
            {
                sc += (mh_cp[i] * t / (i));
                t *= T;
            }
            t = T;
            // Powers shift by one against h_Tv: i = 5 adds -mh_cp[5]/T, i = 8 adds
            // -mh_cp[8]/(4*T^4).
            for (i = 5; i < 9; ++i)
            {
                sc += (mh_cp[i] / ((4.0 - i) * t));
                t *= T;
            }
            // The logarithm needs (v - mh_b)/T > 0, i.e. v above mh_b for positive T.
            id = R * log(den / T);
            s = F1 + F3 + sc + id + mh_sref;
            return true;
        }

        /// <summary>
        /// Boundary pressure at T from the coefficient series, with Tmin and 65.0 passed as the
        /// interval arguments of evaluate_cheb_1d; its flag is returned unchanged.
        /// </summary>
        public override bool bnd_p_T_B(double T, out double _out)
        {
            bool res;
            res = evaluate_cheb_1d(Tmin, 65.0, ref bnd_p_T_B_coeffs, ref T, out _out);
            return res;
        }

        public override bool bnd_p_T_D(double T, out double _out)
        {
            bool res;
            res = evaluate_cheb_1d(Tmin, 65.0, ref bnd_p_T_D_coeffs, ref T, out _out);
            return res;
        }

        /// <summary>
        /// Finds the temperature at which bnd_p_T_B equals p_sat by Newton steps from a fixed
        /// starting guess. The slope is a forward difference over dT_step, so each pass makes two
        /// boundary evaluations.
        /// </summary>
        public override bool T_B_p(ref double p_sat, out double T)
        {
            double t = 274.18482307975603;
            double tn, p, dpdT, z;
            int i;

            for (i = 0; i < iter_max_default; ++i)
            {
                bnd_p_T_B(t, out p);
                tn = t + dT_step;
                bnd_p_T_B(tn, out double p1);
                dpdT = (p1 - p) / dT_step;
                z = (i > 5) ? 1 : stab_default;
                // Example: with p - p_sat = 2000 and dpdT = 10000 the undamped step is 0.2; for i
                // up to 5, z = 0.25 shrinks it to 0.05.
                tn = t - z * (p - p_sat) / dpdT;

                // p belongs to the old t, so the pressure test checks the point before the step;
                // both tests must pass in the same iteration.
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
        /// Same iteration as T_B_p, from the same starting guess, but solved against bnd_p_T_D.
        /// </summary>
        public override bool T_D_p(ref double p_sat, out double T)
        {
            double t = 274.18482307975603;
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

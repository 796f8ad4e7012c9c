/*
 * Evaluates a rational function of x. The numerator and denominator are polynomials up to the
 * fifth power, and the denominator's constant term is fixed at 1.
 */
using System;
using System.Collections.Generic;

namespace BrateVik.Core.Refrigerants.Equations
{
    public class EQ7909 : EQ
    {
        public double a { get; set; }
        public double b { get; set; }
        public double c { get; set; }
        public double d { get; set; }
        public double e { get; set; }
        public double f { get; set; }
        public double g { get; set; }
        public double h { get; set; }
        public double i { get; set; }
        public double? j { get; set; }
        public double? k { get; set; }

        public override double Calculate(double x)
        {
            // The numerator uses a, c, e, g, i and k for powers 0 to 5. The denominator uses 1, b,
            // d, f, h and j. A null j or k counts as 0. For example, a=2 and b=1 with all other
            // coefficients 0 at x=1 gives 2/2=1.
            return (a + c * x + e * (Math.Pow(x, 2)) + g * (Math.Pow(x, 3)) + i * (Math.Pow(x, 4)) + k.GetValueOrDefault() * (Math.Pow(x, 5))) / (1 + b * x + d * (Math.Pow(x, 2)) + f * (Math.Pow(x, 3)) + h * (Math.Pow(x, 4)) + j.GetValueOrDefault() * (Math.Pow(x, 5)));
        }
    }
}

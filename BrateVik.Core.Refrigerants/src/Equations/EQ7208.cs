/*
 * Evaluates a ratio in L = ln x. The numerator is a + c*L + e*L^2 + g*L^3 + i*L^4 and the
 * denominator is 1 + b*L + d*L^2 + f*L^3 + h*L^4 + j*L^5.
 */
using System;

namespace BrateVik.Core.Refrigerants.Equations
{
    public class EQ7208 : EQ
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

        public override double Calculate(double x)
        {
            // The local d holds ln x and shadows property d, so the property is reached as this.d.
            // x must be positive for the logarithm, and x = 1 gives L = 0, so the result is a.
            double d = Math.Log(x);
            // When j is unset, GetValueOrDefault makes it zero, and the denominator drops to a
            // quartic in L.
            return (this.a + this.c * d + this.e * Math.Pow(d, 2.0) + this.g * Math.Pow(d, 3.0) + this.i * Math.Pow(d, 4.0)) / (1.0 + this.b * d + this.d * Math.Pow(d, 2.0) + this.f * Math.Pow(d, 3.0) + this.h * Math.Pow(d, 4.0) + this.j.GetValueOrDefault() * Math.Pow(d, 5.0));
        }
    }
}

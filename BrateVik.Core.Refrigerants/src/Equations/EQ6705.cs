/*
 * Evaluates a ten-term series in half-integer powers of x, from x^0 up to x^4.5, with properties a
 * through j as the weights.
 */
namespace BrateVik.Core.Refrigerants.Equations
{
    public class EQ6705 : EQ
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

        public double j { get; set; }

        public override double Calculate(double x)
        {
            // x must be non-negative, because Math.Pow gives NaN for a negative base with a
            // fractional exponent. For example, x = 4 yields a + 2b + 4c + 8d + 16e + ... + 512j.
            return this.a + this.b * System.Math.Pow(x, 0.5) + this.c * x + this.d * System.Math.Pow(x, 1.5) + this.e * System.Math.Pow(x, 2.0) + this.f * System.Math.Pow(x, 2.5) + this.g * System.Math.Pow(x, 3.0) + this.h * System.Math.Pow(x, 3.5) + this.i * System.Math.Pow(x, 4.0) + this.j * System.Math.Pow(x, 4.5);
        }
    }
}

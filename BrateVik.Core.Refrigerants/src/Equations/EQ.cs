/*
 * Abstract equation of one variable. The out overload reports success unless Calculate returns
 * NaN.
 */
namespace BrateVik.Core.Refrigerants.Equations
{
    public abstract class EQ
    {
        public abstract double Calculate(double x);

        public bool Calculate(double x, out double v)
        {
            v = Calculate(x);
            return !double.IsNaN(v);
        }
    }
}

/*
 * Provides rounding helpers for doubles. They cover rounding to a number of decimal places,
 * rounding up or down to those places, and moving a number to a neighbouring power of ten.
 */
using System;

namespace BrateVik.Core.Helpers
{
	public class MathHelper
	{
		public static double Round(double number, int places = 5, MidpointRounding mode = MidpointRounding.ToEven)
		{
			return Math.Round(number, places, mode);
		}

		public static double RoundUp(double number, int places = 5, MidpointRounding mode = MidpointRounding.ToEven)
		{
			double roundDigits = Math.Pow(10, Convert.ToDouble(places));
			// Scales, takes the ceiling, then scales back: RoundUp(1.234, 2) gives ceil(123.4) =
			// 124, which is 1.24.
			return Math.Ceiling(number * roundDigits) / roundDigits;
		}

		public static double RoundDown(double number, int places = 5, MidpointRounding mode = MidpointRounding.ToEven)
		{
			double roundDigits = Math.Pow(10, Convert.ToDouble(places));
			// Floor moves toward negative infinity, so RoundDown(-1.234, 2) gives -1.24.
			return Math.Floor(number * roundDigits) / roundDigits;
		}

		public static int CountZeros(double num)
		{
			if (num == 0d) return 0;
			var zeros = num == 0d ? 0d : Math.Log10(Math.Abs(num));
			// Returns the floor of log10 of |num|: 350 gives 2 and 0.05 gives -2.
			return (int)Math.Floor(zeros);
		}

		public static double RoundTo10th(double num, bool up)
		{
			if (num == 0d)
				return 0d;

			var sign = Math.Sign(num);
			var zeros = CountZeros(num);

			var powerOfTen = (Math.Pow(10, zeros) * sign);

			// Here == binds before ^. For 350 with up it gives 1000, and without up 100; for -350
			// with up it gives -100. Exact powers come back unchanged.
			return (powerOfTen == num) ? num : ((up ^ sign == 1) ? powerOfTen : (powerOfTen * 10));
		}

		public static double CopySign(double x, double y)
		{
			// This method is required to work for all inputs,
			// in particular the ones of NaNs and zeros.
			long xbits = BitConverter.DoubleToInt64Bits(x);
			long ybits = BitConverter.DoubleToInt64Bits(y);
			// if x and y are of opposite sign
			if (((xbits ^ ybits) < 0))
			{
				return BitConverter.Int64BitsToDouble(xbits ^ long.MinValue);
			}
			return x;
		}
	}
}

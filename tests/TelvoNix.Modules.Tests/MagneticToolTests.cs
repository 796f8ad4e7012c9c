/*
 * Checks the magnetic tool's spectrum code against hand computation: FFT magnitudes against a
 * direct DFT, and the filter's reported peak against those magnitudes.
 */
using System;
using System.Linq;
using System.Numerics;
using TelvoNix.MagneticTool.MagnitudeCalculations;
using TelvoNix.MagneticTool.Models;
using Xunit;

namespace TelvoNix.Modules.Tests
{
    public class MagneticToolTests
    {
        // The tool's settings: 64 readings a second, a 64-reading window padded 16 times.
        static double[] Sine(double amplitude) => Enumerable.Range(0, 64).Select(n => 50 + amplitude * Math.Sin(2 * Math.PI * 4 * n / 64)).ToArray();

        [Fact]
        public void Fft_magnitudes_equal_a_direct_dft_of_the_windowed_samples()
        {
            var random = new Random(1);
            var x = Enumerable.Range(0, 64).Select(_ => random.NextDouble() * 20 - 10).ToArray();
            // Expected input: the mean is removed, each sample is weighted by 0.5(1 −
            // cos(2π(n+1)/63)), and 960 zeros pad the 64 samples to 1024.
            var v = x.Select((a, n) => (a - x.Average()) * 0.5 * (1 - Math.Cos(2 * Math.PI * (n + 1) / 63))).Concat(new double[960]).ToArray();

            var magnitudes = new FastFourierTransform(64, 16).Magnitude(x).ToArray();

            Assert.Equal(512, magnitudes.Length);
            for (int k = 0; k < 512; k++)
            {
                // A direct DFT of bin k over all 1024 samples, scaled by 1/128 to match the FFT.
                var dft = Complex.Abs(Enumerable.Range(0, 1024).Aggregate(Complex.Zero, (s, n) => s + v[n] * Complex.FromPolarCoordinates(1, -2 * Math.PI * k * n / 1024))) / 128;
                Assert.Equal(dft, magnitudes[k], 9);
            }
        }

        [Fact]
        public void A_4_hz_sine_peaks_at_4_hz_and_the_filter_reports_the_peak_of_the_2_to_32_hz_band()
        {
            // At 0.0625 Hz per bin, 4 Hz lands at bin 4 / 0.0625 = 64, with one bin of slack
            // either side.
            var magnitudes = new FastFourierTransform(64, 16).Magnitude(Sine(10)).ToArray();
            // bins are 64 / 1024 Hz apart, from 0 to 32 Hz
            Assert.InRange(Array.IndexOf(magnitudes, magnitudes.Max()), 63, 65);

            var filter = new MagneticFrequencyFilter(64, 16, 64, 2, 32);
            var results = Sine(10).Concat(Enumerable.Repeat(50.0, 64)).Select(s => filter.Process(new MagneticField(s, 0, 0, MagneticFieldCalibrationAccuracy.High))).ToArray();

            // The filter returns null until its 64-reading window fills.
            Assert.All(results.Take(63), Assert.Null);
            // Bin 32 is 2 Hz (32 × 0.0625).
            Assert.Equal(magnitudes[32..511].Max(), results[63].Magnitude, 9);
            // After 64 constant readings, the window holds only 50s, which the mean removal
            // cancels.
            Assert.Equal(0, results[127].Magnitude, 9);
        }
    }
}

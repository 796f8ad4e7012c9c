/*
 * Computes the amplitude spectrum of a short real signal. Input is centred on its mean,
 * Hann-windowed and zero-padded to sampleSize × zeroPaddingMultiples points. Pairs of real samples
 * are packed into complex values and run through an in-place radix-2 FFT of half that length. The
 * result is then split back into the real signal's bins.
 */
using System.Buffers;
using System.Numerics;

namespace TelvoNix.MagneticTool.MagnitudeCalculations;

public class FastFourierTransform
{
    private readonly int length;
    private readonly double[] hannWindow;
    private readonly double powerNormalizer;

    /// <summary>
    /// In this constructor, length means the parameter: the window and the normalizer use the
    /// unpadded count (64 gives 1/128), while the field holds the padded 1024.
    /// </summary>
    public FastFourierTransform(int length, int zeroPaddingMultiples)
    {
        this.length = length * zeroPaddingMultiples;

        // Uses n from 1 to length, dropping the zero at n = 0.
        hannWindow = Enumerable.Range(0, length + 2)
            .Select(n => 0.5 * (1 - Math.Cos(2 * Math.PI * n / (length - 1))))
            .Skip(1)
            .Take(length)
            .ToArray();

        powerNormalizer = 1.0 / (2 * length);
    }

    public IEnumerable<double> Magnitude(IEnumerable<double> values)
    {
        return GetComplex(values).Select(c => Complex.Abs(c) * powerNormalizer);
    }

    public IEnumerable<double> Phase(IEnumerable<double> values)
    {
        return GetComplex(values).Select(c => Math.Atan2(c.Imaginary, c.Real));
    }

    private IEnumerable<Complex> GetComplex(IEnumerable<double> values)
    {
        double mean = values.Average();

        // remove dc offset
        values = values.Select(v => v - mean).ToArray();

        // apply hann window
        values = values.Zip(hannWindow, (v, w) => v * w).ToArray();

        // Zip stops at the shorter input, so only sampleSize values land here. The remaining slots
        // stay 0 and form the padding, e.g. 64 values spread over two arrays of 512.
        double[] even = Enumerable.Repeat(0.0, length / 2).ToArray();
        double[] odd = Enumerable.Repeat(0.0, length / 2).ToArray();

        for (int i = 0; i < values.Count(); i++)
        {
            if (i % 2 == 0) {
                even[i / 2] = values.ElementAt(i);
            }
            else {
                odd[(i - 1) / 2] = values.ElementAt(i);
            }
        }

        var buffer = even.Zip(odd, (r, i) => new Complex(r, i)).ToArray();
        FFT(buffer);

        // Splits the packed transform into the spectrum of the real samples: the transforms of
        // the even and odd samples, joined with the twiddle factor, give bins 0 to length / 2 - 1.
        return Enumerable.Range(0, buffer.Length).Select(k =>
        {
            var mirrored = Complex.Conjugate(buffer[(buffer.Length - k) % buffer.Length]);
            var evenSpectrum = (buffer[k] + mirrored) / 2;
            var oddSpectrum = (buffer[k] - mirrored) / (2 * Complex.ImaginaryOne);
            return evenSpectrum + Complex.FromPolarCoordinates(1, -2 * Math.PI * k / length) * oddSpectrum;
        }).ToArray();
    }

    /// <summary>
    /// Needs a power-of-two length. It reorders the buffer by bit-reversed index, then merges
    /// butterflies of size 2, 4 and so on up to the whole buffer.
    /// </summary>
    private void FFT(Complex[] buffer)
    {
        int bits = (int)Math.Log(buffer.Length, 2);

        for (int j = 1; j < buffer.Length; j++)
        {
            var swapWith = BitReverse(j, bits);
            if (swapWith <= j) continue;
            var swapped = buffer[j];
            buffer[j] = buffer[swapWith];
            buffer[swapWith] = swapped;
        }

        for (int N = 2; N <= buffer.Length; N <<= 1)
        {
            for (int i = 0; i < buffer.Length; i += N)
            {
                for (int j = 0; j < N / 2; j++)
                {
                    int evenIndex = i + j;
                    int oddIndex = i + j + (N / 2);
                    var even = buffer[evenIndex];
                    var odd = buffer[oddIndex];

                    double term = -1 * 2 * Math.PI * j / N;
                    Complex exp = new Complex(Math.Cos(term), Math.Sin(term));

                    buffer[evenIndex] = even + exp * odd;
                    buffer[oddIndex] = even - exp * odd;
                }
            }
        }
    }

    /// <summary>
    /// Example with bits = 3: 1 (001) gives 4 (100), and 6 (110) gives 3 (011).
    /// </summary>
    private int BitReverse(int n, int bits)
    {
        int reversedN = n;
        int count = bits - 1;

        n >>= 1;
        while (n > 0)
        {
            reversedN = (reversedN << 1) | (n & 1);
            count--;
            n >>= 1;
        }

        return ((reversedN << count) & ((1 << bits) - 1));
    }
}

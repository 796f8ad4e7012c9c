/*
 * Turns a stream of readings into an AC magnitude. Readings are buffered until sampleSize are
 * held, then the EMF values of the latest window are transformed and the largest bin between the
 * frequency limits is returned. A lock keeps concurrent calls from changing the buffer together.
 */
using BrateVik.Mobile.Core.Extensions;
using TelvoNix.MagneticTool;

namespace TelvoNix.MagneticTool.MagnitudeCalculations;

public class MagneticFrequencyFilter
{
    private readonly int sampleSize;
    private readonly object lockObj = new object();
    private readonly FastFourierTransform fft;
    private readonly List<double> frequencies;
    private readonly int minIndex;
    private readonly int maxIndex;
    private List<MagneticField> values;

    public MagneticFrequencyFilter(int sampleSize, int zeroPaddingMultiples, double sampleRate, double minFrequency, double maxFrequency)
    {
        this.sampleSize = sampleSize;

        var length = sampleSize * zeroPaddingMultiples;

        fft = new FastFourierTransform(sampleSize, zeroPaddingMultiples);

        // With 64 samples, 16× padding and 64 Hz, this gives 512 bins 0.0625 Hz apart, so 2 Hz
        // maps to index 32 and 32 Hz maps to the last index, 511.
        frequencies = Enumerable.Range(0, (length / 2)).Select(i => i * sampleRate / length).ToList();

        minIndex = GetClosestIndex(minFrequency, frequencies);
        maxIndex = GetClosestIndex(maxFrequency, frequencies);

        values = new List<MagneticField>(sampleSize);
    }

    public FilterResult Process(MagneticField magneticField)
    {
        lock (lockObj)
        {
            values.Add(magneticField);

            if (values.Count < sampleSize)
            {
                return null;
            }

            this.values = EnumerableExtensions.TakeLast(values, sampleSize).ToList();

            var magnitudes = fft.Magnitude(this.values.Select(v => v.EMF).ToList()).ToArray();

            // Take excludes maxIndex, so the peak comes from bins 32 to 510; Max over the empty
            // fallback list throws InvalidOperationException.
            var magnitude = magnitudes.Length > maxIndex ? magnitudes.Skip(minIndex).Take(maxIndex - minIndex).ToList().Max() : new List<double>(0).Max();
            return new FilterResult
            {
                Magnitude = magnitude
            };
        }
    }

    private int GetClosestIndex(double value, IEnumerable<double> items)
    {
        int? closestIndex = null;
        var minDistance = double.MaxValue;

        for (int i = 0; i < items.Count(); i++)
        {
            var distance = Math.Abs(items.ElementAt(i) - value);

            if (distance < minDistance)
            {
                minDistance = distance;
                closestIndex = i;
            }
        }

        return closestIndex ?? default;
    }
}

using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Services.Hardware
{
    public class BarometerService : IBarometerService
    {
        /// <summary>
        /// Starts the barometer, answers its first reading in hectopascals and stops it again;
        /// throws TaskCanceledException when no reading comes within the timeout.
        /// </summary>
        public async Task<JToken> GetPressure(TimeSpan timeout)
        {
            var tcs = new TaskCompletionSource<double>();
            void OnReading(object sender, BarometerChangedEventArgs e) => tcs.TrySetResult(e.Reading.PressureInHectopascals);

            Barometer.ReadingChanged += OnReading;
            try
            {
                Barometer.Start(SensorSpeed.UI);
                if (await Task.WhenAny(tcs.Task, Task.Delay(timeout)) != tcs.Task) throw new TaskCanceledException("No barometer reading within " + timeout);
                return tcs.Task.Result;
            }
            finally
            {
                Barometer.ReadingChanged -= OnReading;
                if (Barometer.IsMonitoring) Barometer.Stop();
            }
        }
    }
}

/*
 * Forwards vibration calls to Xamarin.Essentials Vibration, with no checks or state of its own.
 */
using Xamarin.Essentials;
using XFVibration = Xamarin.Essentials.Vibration;

namespace BrateVik.Mobile.Core.Services.Hardware
{
    public class Vibrator : IVibrator
    {
        #region Vibrator Implementation

        public void Cancel() => XFVibration.Cancel();

        public void Vibrate() => XFVibration.Vibrate();

        /// <summary>
        /// The library reads this double as milliseconds.
        /// </summary>
        public void Vibrate(double duration) => XFVibration.Vibrate(duration);

        public void Vibrate(System.TimeSpan duration) => XFVibration.Vibrate(duration);

        #endregion
    }
}

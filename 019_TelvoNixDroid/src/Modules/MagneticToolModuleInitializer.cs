using System;
using Android.App;
using Android.Content;
using Android.Hardware;
using Autofac;
using Microsoft.Maui.Devices.Sensors;
using TelvoNix.MagneticTool;
using TelvoNix.MagneticTool.MagnitudeCalculations;
using TelvoNix.MagneticTool.Models;

namespace TelvoNix.MagneticTool.Droid
{
    /// <summary>
    /// Registers the device's magnetic-field sensor for the magnetic tool.
    /// </summary>
    public class MagneticToolModuleInitializer : IModuleInitializer
    {
        public void Initialize(ContainerBuilder builder)
        {
            builder.RegisterType<AndroidMagneticSensorService>().As<IMagneticSensorService>().SingleInstance();
        }
    }

    /// <summary>
    /// Readings of Android's magnetic-field sensor, in µT, with the sensor's accuracy.
    /// </summary>
    public class AndroidMagneticSensorService : Java.Lang.Object, IMagneticSensorService, ISensorEventListener
    {
        private readonly SensorManager sensorManager = (SensorManager)Application.Context.GetSystemService(Context.SensorService);

        public event EventHandler<MagneticField> ReadingChanged;

        public bool IsMonitoring { get; private set; }

        public void Start(SensorSpeed sensorSpeed = SensorSpeed.Game)
        {
            var delay = sensorSpeed switch
            {
                SensorSpeed.Fastest => SensorDelay.Fastest,
                SensorSpeed.Game => SensorDelay.Game,
                SensorSpeed.UI => SensorDelay.Ui,
                _ => SensorDelay.Normal
            };
            IsMonitoring = sensorManager.RegisterListener(this, sensorManager.GetDefaultSensor(SensorType.MagneticField), delay);
        }

        public void Stop()
        {
            sensorManager.UnregisterListener(this);
            IsMonitoring = false;
        }

        public void OnSensorChanged(SensorEvent e)
        {
            var accuracy = e.Accuracy switch
            {
                SensorStatus.AccuracyHigh => MagneticFieldCalibrationAccuracy.High,
                SensorStatus.AccuracyMedium => MagneticFieldCalibrationAccuracy.Medium,
                SensorStatus.AccuracyLow => MagneticFieldCalibrationAccuracy.Low,
                _ => MagneticFieldCalibrationAccuracy.Uncalibrated
            };
            ReadingChanged?.Invoke(this, new MagneticField(e.Values[0], e.Values[1], e.Values[2], accuracy));
        }

        public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy)
        {
        }
    }
}

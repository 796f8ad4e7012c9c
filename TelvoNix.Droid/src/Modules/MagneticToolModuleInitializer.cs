/*
 * Supplies the Android side of the magnetic tool, whose initializer registers a sensor service and
 * an export service as singletons. The sensor service listens to the default magnetic-field sensor
 * between Start and Stop. It raises ReadingChanged with each reading and its mapped accuracy. The
 * export service checks for files left in the app's legacy-tests folder and zips them into the
 * cache for sharing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Hardware;
using Autofac;
using Microsoft.Maui.Devices.Sensors;
using TelvoNix.MagneticTool;
using TelvoNix.MagneticTool.Legacy;
using TelvoNix.MagneticTool.MagnitudeCalculations;
using TelvoNix.MagneticTool.Models;

namespace TelvoNix.MagneticTool.Droid
{
    /// <summary>
    /// Registers the device's magnetic-field sensor and the export of the earlier tool's test photos
    /// for the magnetic tool.
    /// </summary>
    public class MagneticToolModuleInitializer : IModuleInitializer
    {
        public void Initialize(ContainerBuilder builder)
        {
            builder.RegisterType<AndroidMagneticSensorService>().As<IMagneticSensorService>().SingleInstance();
            builder.RegisterType<AndroidLegacyTestPhotosExportService>().As<ILegacyTestPhotosExportService>().SingleInstance();
        }
    }

    /// <summary>
    /// The test photos the earlier magnetic tool kept in the app's files, under "legacy-tests",
    /// zipped into the cache for sharing.
    /// </summary>
    public class AndroidLegacyTestPhotosExportService : ILegacyTestPhotosExportService
    {
        private static string PhotosFolder => Path.Combine(Application.Context.FilesDir.AbsolutePath, "legacy-tests");

        /// <summary>
        /// True only when the folder exists and holds at least one file at some depth; empty
        /// subfolders alone give false.
        /// </summary>
        public bool IsLegacyPhotosAvailable() => Directory.Exists(PhotosFolder) && Directory.EnumerateFiles(PhotosFolder, "*", SearchOption.AllDirectories).Any();

        public string GetLegacyPhotosFilePath()
        {
            var zipFile = Path.Combine(Application.Context.CacheDir.AbsolutePath, "legacy-tests.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(zipFile));
            // ZipFile.CreateFromDirectory throws if the target already exists, so the earlier zip
            // is removed first. File.Delete does nothing when the file is missing.
            File.Delete(zipFile);
            // If the folder is missing this throws, so callers check IsLegacyPhotosAvailable
            // first.
            ZipFile.CreateFromDirectory(PhotosFolder, zipFile);
            return zipFile;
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
            // For example, SensorSpeed.Default matches no arm and gets SensorDelay.Normal.
            var delay = sensorSpeed switch
            {
                SensorSpeed.Fastest => SensorDelay.Fastest,
                SensorSpeed.Game => SensorDelay.Game,
                SensorSpeed.UI => SensorDelay.Ui,
                _ => SensorDelay.Normal
            };
            // RegisterListener returns false when it cannot register, as when the device has no
            // magnetic sensor and GetDefaultSensor gives null. IsMonitoring therefore reports
            // whether readings will come.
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
            // Values holds the field along the device's x, y and z axes, in that order.
            ReadingChanged?.Invoke(this, new MagneticField(e.Values[0], e.Values[1], e.Values[2], accuracy));
        }

        public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy)
        {
        }
    }
}

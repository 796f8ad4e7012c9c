/*
 * Drives the magnetometer tool from JavaScript calls. Start subscribes to the resolved magnetic
 * sensor service. Each reading goes through the frequency filter to get an AC magnitude next to
 * the DC field strength, and both are checked against thresholds. When the threshold state
 * changes, a 500 ms sound-and-vibration timer starts or stops and a message is dispatched. A
 * separate 100 ms timer pushes the latest values to the page. Settings live in the module store
 * and are loaded in the constructor.
 */
using Autofac;
using BrateVik.Core.Helpers;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models.Store;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.SimpleAudioPlayer;
using TelvoNix.MagneticTool.Models;
using TelvoNix.MagneticTool.MagnitudeCalculations;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace TelvoNix.MagneticTool.Handlers;

[Handler("hardware", ModuleConstants.SCOPE)]
public class MagneticToolHardwareHandler : HardwareHandler
{
    /// <summary>
    /// Limits, in hertz, of the band whose strongest bin becomes the AC magnitude. The filter
    /// matches each limit to its nearest bin.
    /// </summary>
    private const double MinFrequency = 2;

    private const double MaxFrequency = 32;

    /// <summary>
    /// 64 readings padded 16 times give 1024 points, so bins are 64 / 1024 = 0.0625 Hz apart.
    /// </summary>
    private const double SampleRate = 64;

    private const int SampleSize = 64;

    private const int ZeroPaddingMultiples = 16;

    private readonly MagneticFrequencyFilter filter;

    /// <summary>
    /// These thresholds apply whenever advanced options are off, and they are the fallback when
    /// nothing is stored.
    /// </summary>
    private const double defaultAcThreshold = 3d;

    private const double defaultDcThreshold = 120d;

    private double acThreshold = defaultAcThreshold;

    private double dcThreshold = defaultDcThreshold;

    private readonly ISimpleAudioPlayer? simpleAudioPlayer;

    private readonly System.IO.Stream? audioStream;

    /// <summary>
    /// The interval is a const, so using it before its declaration is fine.
    /// </summary>
    private readonly Timer hapticFeedbackTimer = new(hapticFeedbackTimerInterval);

    private const double hapticFeedbackTimerInterval = 500;

    private const double vibrateDuration = 50;

    private bool isVolumeOn = true;

    private bool isVibrationOn = true;

    private readonly IStoreHandler storeHandler;

    /// <summary>
    /// Holds the threshold states of the previous reading; feedback and messages react only when
    /// one of them flips.
    /// </summary>
    private bool isDcThresholdReachedPreviousTime = false;

    private bool isAcThresholdReachedPreviousTime = false;

    private bool isAdvancedOptionsOn;

    /// <summary>
    /// Written by each reading and read by the UI timer.
    /// </summary>
    private int lastAcMagnitude = default;

    private int lastDcMagnitude = default;

    private MagneticFieldCalibrationAccuracy lastAccuracy = MagneticFieldCalibrationAccuracy.Medium;

    private IJsRequestHandler? currentJsRequestHandler;

    private readonly Timer fieldReadingUiUpdateTimer = new(fieldReadingUiUpdateTimerInterval);

    private const double fieldReadingUiUpdateTimerInterval = 100;

    /// <summary>
    /// Values last pushed to the page. They are null at first, so the first tick sends even when
    /// both magnitudes are 0.
    /// </summary>
    private int? lastUiAcMagnitude;

    private int? lastUiDcMagnitude;

    private readonly AsyncLock MagnetometerMonitoringLock = new(1, 1);

    /// <summary>
    /// Keeps a repeated start from subscribing the reading handler twice.
    /// </summary>
    private bool IsMagnetometerMonitoringStarted;

    protected override SensorSpeed MagneticSensorSpeed => SensorSpeed.Game;
    public override string Scope => ModuleConstants.SCOPE;

    public override EmbeddedResourceProvider Providers => MagneticToolModule.Providers;

    /// <summary>
    /// Order matters here: the store handler must be resolved before InitAndGetSettings reads
    /// preferences. If the host supplies no audio player, the constructor throws
    /// NullReferenceException.
    /// </summary>
    public MagneticToolHardwareHandler()
    {
        audioStream = MagneticToolModule.Assembly.GetEmbededResource(@"ding.mp3");

        simpleAudioPlayer = App.Host is ISimpleAudioPlayerHost host
            ? host.SimpleAudioPlayer
            : default;

        simpleAudioPlayer?.Load(audioStream);

        if (simpleAudioPlayer == null)
        {
            throw new NullReferenceException("SimpleAudioPlayer is null");
        }

        simpleAudioPlayer.Volume = 1;

        hapticFeedbackTimer.Elapsed += HapticFeedbackTimer_Elapsed;
        fieldReadingUiUpdateTimer.Elapsed += FieldReadingUiUpdateTimer_Elapsed;

        filter = new MagneticFrequencyFilter(SampleSize, ZeroPaddingMultiples, SampleRate, MinFrequency, MaxFrequency);

        storeHandler = App.GetRegisteredHandler<IStoreHandler>("store", ModuleConstants.SCOPE);

        InitAndGetSettings();
    }

    /// <summary>
    /// While the filter holds fewer than 64 readings it returns null and the AC magnitude is 0.
    /// Convert.ToInt32 rounds ties to even, so an EMF of 119.5 becomes 120 and reaches the default
    /// DC threshold.
    /// </summary>
    public void Magnetometer_ReadingChanged(object sender, MagneticField magneticField)
    {
        var filterResult = filter.Process(magneticField);

        var dcMagnitude = Convert.ToInt32(magneticField.EMF);
        var acMagnitude = filterResult != null ? Convert.ToInt32(Math.Round(filterResult.Magnitude)) : 0;

        // Stored thresholds apply only with advanced options on; otherwise 3 and 120 are used.
        var dcThresholdLevel = isAdvancedOptionsOn ? dcThreshold : defaultDcThreshold;
        var acThresholdLevel = isAdvancedOptionsOn ? acThreshold : defaultAcThreshold;

        var isDcThresholdReached = dcMagnitude >= dcThresholdLevel;
        var isAcThresholdReached = acMagnitude >= acThresholdLevel;

        // Example: with a threshold of 120, DC readings of 118, 121 and 125 flip the state only at
        // 121. That gives one timer start and one message.
        bool isAcOrDcChanged = (isDcThresholdReached != isDcThresholdReachedPreviousTime || isAcThresholdReached != isAcThresholdReachedPreviousTime);

        if (isAcOrDcChanged)
        {
            // Feedback keeps running while either threshold is reached and stops only once both
            // are below.
            if (isDcThresholdReached || isAcThresholdReached) {
                PlayHapticFeedback();
            }
            else {
                StopHapticFeedback();
            }

            currentJsRequestHandler?.DispatchJsMessage("native.host.hardware." + this.Scope + ".magnetometer-threshold",
               new MagnetometerThresholdReached { IsAcThresholdReached = isAcThresholdReached, IsDcThresholdReached = isDcThresholdReached });
        }

        isDcThresholdReachedPreviousTime = isDcThresholdReached;
        isAcThresholdReachedPreviousTime = isAcThresholdReached;

        lastDcMagnitude = dcMagnitude;
        lastAcMagnitude = acMagnitude;
        lastAccuracy = magneticField.Accuracy;
    }

    /// <summary>
    /// Runs on a timer thread and sends nothing when the rounded magnitudes are unchanged, even if
    /// only the accuracy changed.
    /// </summary>
    private void FieldReadingUiUpdateTimer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        if (currentJsRequestHandler == null) {
            return;
        }

        if (lastDcMagnitude == lastUiDcMagnitude && lastAcMagnitude == lastUiAcMagnitude) {
            return;
        }

        lastUiDcMagnitude = lastDcMagnitude;
        lastUiAcMagnitude = lastAcMagnitude;

        // Accuracy is written as the enum member name in quotes.
        var rawJs = $"dispatch(\"native.host.hardware.{ModuleConstants.SCOPE}.magnetometer\",{{\"acMagnitude\":{lastAcMagnitude},\"dcMagnitude\":{lastDcMagnitude}, \"accuracy\": \"{lastAccuracy}\"}})";

        currentJsRequestHandler.ExecuteRawJs(rawJs);
    }

    [HandlerMethod("stop-magnetometer")]
    public async Task<JToken> StopMagnetometerMonitoring(IJsRequestHandler jsRequestHandler)
    {
        using (await MagnetometerMonitoringLock.LockAsync())
        {
            if (TryGetMagneticSensorService(out var magneticService) == false) {
                return JToken.FromObject(false);
            }
            StopHapticFeedback();
            StopFieldReadingUiUpdate();
            try
            {
                magneticService.ReadingChanged -= Magnetometer_ReadingChanged;
                magneticService.Stop();

                IsMagnetometerMonitoringStarted = false;
                return JToken.FromObject(true);
            }
            catch (FeatureNotSupportedException ex)
            {
                App.LogError(ex.Message);
                return JToken.FromObject(false);
            }
            catch
            {
                throw;
            }
        }
    }

    [HandlerMethod("start-magnetometer")]
    public async Task<JToken> StartMagnetometerMonitoring(IJsRequestHandler jsRequestHandler)
    {
        using (await MagnetometerMonitoringLock.LockAsync())
        {
            if (TryGetMagneticSensorService(out var magneticService) == false) {
                return JToken.FromObject(false);
            }

            isAcThresholdReachedPreviousTime = false;
            isDcThresholdReachedPreviousTime = false;

            currentJsRequestHandler = jsRequestHandler;

            StartFieldReadingUiUpdate();
            try
            {
                if (!IsMagnetometerMonitoringStarted)
                {
                    magneticService.ReadingChanged += Magnetometer_ReadingChanged;
                    magneticService.Start(MagneticSensorSpeed);
                }

                IsMagnetometerMonitoringStarted = true;

                return await Task.FromResult(true);
            }
            catch (FeatureNotSupportedException ex)
            {
                App.LogError(ex.Message);
                return JToken.FromObject(false);
            }
            catch
            {
                throw;
            }
        }
    }

    [HandlerMethod("set-sensitivity")]
    public Task<JToken> SetSenisitivity(SetSensitivityRequest setSensitivityRequest)
    {
        if (setSensitivityRequest.SensitivityType == SensitivityType.Ac)
        {
            acThreshold = setSensitivityRequest.Sensitivity;

            SetPrefences(PreferencesKeys.AcThreshold, acThreshold);
        }
        else
        {
            dcThreshold = setSensitivityRequest.Sensitivity;

            SetPrefences(PreferencesKeys.DcThreshold, dcThreshold);
        }
        return Task.FromResult(JToken.FromObject(true));
    }

    [HandlerMethod("set-hapticfeedback")]
    public Task<JToken> SetHapticFeedback(HapticFeedbackConfig hapticFeedbackConfig)
    {
        isVibrationOn = hapticFeedbackConfig.IsVibrationEnabled ?? isVibrationOn;
        isVolumeOn = hapticFeedbackConfig.IsSoundEnabled ?? isVolumeOn;

        SetPrefences(PreferencesKeys.IsVibrationOn, isVibrationOn);
        SetPrefences(PreferencesKeys.IsVolumeOn, isVolumeOn);

        return Task.FromResult(JToken.FromObject(true));
    }

    [HandlerMethod("set-advanced-options")]
    public Task<JToken> SetAdvancedOptions(AdvancedOptionsConfig advancedOptionsConfig)
    {
        this.isAdvancedOptionsOn = advancedOptionsConfig?.Enabled ?? false;

        SetPrefences(PreferencesKeys.IsAdvancedOptionsOn, isAdvancedOptionsOn);

        return Task.FromResult(JToken.FromObject(true));
    }

    [HandlerMethod("preferences")]
    public Task<JToken> InitAndGetSettings()
    {
        isVolumeOn = GetFromPrefences(PreferencesKeys.IsVolumeOn, true);
        isVibrationOn = GetFromPrefences(PreferencesKeys.IsVibrationOn, true);
        acThreshold = GetFromPrefences(PreferencesKeys.AcThreshold, defaultAcThreshold);
        dcThreshold = GetFromPrefences(PreferencesKeys.DcThreshold, defaultDcThreshold);
        isAdvancedOptionsOn = GetFromPrefences(PreferencesKeys.IsAdvancedOptionsOn, false);

        var settings = new
        {
            isVolumeOn,
            isVibrationOn,
            acThreshold,
            isAdvancedOptionsOn,
            dcThreshold
        };

        return Task.FromResult(JToken.FromObject(settings));
    }

    /// <summary>
    /// The flags are read on each tick, so changes apply without restarting the timer.
    /// </summary>
    void HapticFeedbackTimer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        if (isVolumeOn)
        {
            simpleAudioPlayer?.Play();
        }

        if (isVibrationOn)
        {
            Vibrate(vibrateDuration);
        }
    }

    void PlayHapticFeedback()
    {
        if (hapticFeedbackTimer.Enabled == false)
        {
            hapticFeedbackTimer.Start();
        }
    }

    void StopHapticFeedback()
    {
        if (hapticFeedbackTimer.Enabled)
        {
            hapticFeedbackTimer.Stop();
        }
    }

    void StartFieldReadingUiUpdate()
    {
        if (fieldReadingUiUpdateTimer.Enabled == false)
        {
            fieldReadingUiUpdateTimer.Start();
        }
    }

    void StopFieldReadingUiUpdate()
    {
        if (fieldReadingUiUpdateTimer.Enabled)
        {
            fieldReadingUiUpdateTimer.Stop();
        }
    }

    /// <summary>
    /// Returns the default when the key is missing, holds JSON null, or holds a string that IsEmpty
    /// reports as empty; otherwise converts with ToObject&lt;T&gt;.
    /// </summary>
    private T? GetFromPrefences<T>(string key, T? defaultValue)
    {
        var keyValue = storeHandler.Get(key);

        if (keyValue?.Value == null || keyValue.Value.Type == JTokenType.Null || (keyValue.Value.Type == JTokenType.String && keyValue.Value.ToString().IsEmpty()))
        {
            return defaultValue;
        }

        return keyValue.Value.ToObject<T>();
    }

    /// <summary>
    /// bool and double arguments reach this through JToken's implicit conversions.
    /// </summary>
    private void SetPrefences(string key, JToken value)
    {
        storeHandler.Set(new[] { new StoreKeyValue { Key = key, Value = value } });
    }

    private class PreferencesKeys
    {
        public const string IsVolumeOn = "isVolumeOn";
        public const string IsVibrationOn = "isVibrationOn";
        public const string AcThreshold = "acThreshold";
        public const string DcThreshold = "dcThreshold";
        public const string IsAdvancedOptionsOn = "isAdvancedOptionsOn";
    }

    /// <summary>
    /// Autofac TryResolve returns false rather than throwing when the service is not registered.
    /// </summary>
    private static bool TryGetMagneticSensorService(out IMagneticSensorService magneticSensorService)
    {
        return MagneticToolModule.Container.TryResolve(out magneticSensorService);
    }
}

/*
 * Contract for a magnetic field sensor: callers Start it, receive MagneticField readings through
 * ReadingChanged, then Stop it.
 */
using Microsoft.Maui.Devices.Sensors;
using TelvoNix.MagneticTool.MagnitudeCalculations;

namespace TelvoNix.MagneticTool;

public interface IMagneticSensorService
{
    event EventHandler<MagneticField> ReadingChanged;
    bool IsMonitoring { get; }
    /// <summary>
    /// A call with no argument uses SensorSpeed.Game as the rate.
    /// </summary>
    void Start(SensorSpeed sensorSpeed = SensorSpeed.Game);
    void Stop();
}

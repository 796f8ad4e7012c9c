// Stand-in for the device hardware of Mono.Android (Android.Hardware sensors and Android.Media),
// on a machine with neither: the magnetic-field sensor reads the field of the setting
// ANDROID_MAGNETIC_FIELD ("x,y,z" in µT, default 22,5,-42) and delivers it at the listener's
// rate; the media player plays without sound, for the length of the setting
// ANDROID_MEDIA_DURATION_MS (default 1000), when its source file exists or its URL answers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Android.Hardware
{
	public enum SensorType { MagneticField = 2 }

	public enum SensorDelay { Fastest = 0, Game = 1, Ui = 2, Normal = 3 }

	public enum SensorStatus { NoContact = -1, Unreliable = 0, AccuracyLow = 1, AccuracyMedium = 2, AccuracyHigh = 3 }

	public class Sensor : Java.Lang.Object
	{
		internal Sensor(SensorType type) => Type = type;
		public SensorType Type { get; }
	}

	public class SensorEvent : Java.Lang.Object
	{
		internal SensorEvent(Sensor sensor, IList<float> values, SensorStatus accuracy) { Sensor = sensor; Values = values; Accuracy = accuracy; }
		public Sensor Sensor { get; }
		public IList<float> Values { get; }
		public SensorStatus Accuracy { get; }
		/// <summary>
		/// Counts Stopwatch ticks, whose length depends on Stopwatch.Frequency, unlike Android,
		/// whose sensor timestamps are in nanoseconds.
		/// </summary>
		public long Timestamp { get; } = Stopwatch.GetTimestamp();
	}

	public interface ISensorEventListener
	{
		void OnSensorChanged(SensorEvent e);
		void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
	}

	public class SensorManager : Java.Lang.Object
	{
		readonly Sensor magnetic = new Sensor(SensorType.MagneticField);
		readonly Dictionary<ISensorEventListener, Timer> listeners = new Dictionary<ISensorEventListener, Timer>();

		public Sensor GetDefaultSensor(SensorType type) => type == SensorType.MagneticField ? magnetic : null;

		public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rateUs)
		{
			// Fastest waits 5 ms between readings here, where Android delivers them as fast as the
			// sensor allows.
			var period = rateUs switch { SensorDelay.Fastest => 5, SensorDelay.Game => 20, SensorDelay.Ui => 60, _ => 200 };
			UnregisterListener(listener);
			var timer = new Timer(_ => listener.OnSensorChanged(new SensorEvent(sensor, Field(), SensorStatus.AccuracyHigh)), null, 0, period);
			lock (listeners) listeners[listener] = timer;
			return true;
		}

		public void UnregisterListener(ISensorEventListener listener)
		{
			lock (listeners)
				if (listeners.Remove(listener, out var timer)) timer.Dispose();
		}

		static float[] Field()
		{
			var setting = Environment.GetEnvironmentVariable("ANDROID_MAGNETIC_FIELD");
			var parts = (string.IsNullOrWhiteSpace(setting) ? "22,5,-42" : setting).Split(',');
			return parts.Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
		}
	}
}

namespace Android.Media
{
	public class MediaPlayer : Java.Lang.Object
	{
		static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Stopwatch played = new Stopwatch();
		Timer completion;
		string source;
		int startAt;

		public event EventHandler Completion;

		public bool IsPlaying => played.IsRunning;
		public float Volume { get; private set; } = 1;
		public int Duration { get; private set; }
		public int CurrentPosition => Math.Min(Duration, startAt + (int)played.ElapsedMilliseconds);

		public void SetDataSource(string path) => source = path;

		/// <summary>Throws Java.IO.IOException when the source can't be opened.</summary>
		public void Prepare()
		{
			var reachable = source != null && (source.StartsWith("http", StringComparison.OrdinalIgnoreCase)
				? Try(() => http.Send(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, source)).IsSuccessStatusCode)
				: System.IO.File.Exists(source));
			if (!reachable) throw new Java.IO.IOException("Unable to open " + source);
			Duration = int.TryParse(Environment.GetEnvironmentVariable("ANDROID_MEDIA_DURATION_MS"), out var ms) ? ms : 1000;
		}

		static bool Try(Func<bool> check)
		{
			try { return check(); } catch { return false; }
		}

		public void SeekTo(int msec)
		{
			startAt = Math.Clamp(msec, 0, Duration);
			if (played.IsRunning) played.Restart(); else played.Reset();
			Schedule();
		}

		/// <summary>
		/// rightVolume is ignored, so Volume keeps only the left value.
		/// </summary>
		public void SetVolume(float leftVolume, float rightVolume) => Volume = leftVolume;

		public void Start()
		{
			played.Start();
			Schedule();
		}

		public void Pause()
		{
			startAt = CurrentPosition;
			played.Reset();
			completion?.Dispose();
		}

		/// <summary>
		/// Stop only pauses here, so a later Start resumes from the same position, unlike Android,
		/// where a stopped player must be prepared again before it can start.
		/// </summary>
		public void Stop() => Pause();

		public void Release()
		{
			completion?.Dispose();
			played.Reset();
		}

		void Schedule()
		{
			completion?.Dispose();
			if (!played.IsRunning) return;
			completion = new Timer(_ =>
			{
				played.Stop();
				startAt = Duration;
				Completion?.Invoke(this, EventArgs.Empty);
			}, null, Math.Max(0, Duration - CurrentPosition), Timeout.Infinite);
		}
	}
}

namespace Java.IO
{
	public class IOException : Java.Lang.Throwable
	{
		public IOException(string message = null) : base(message) { }
	}
}

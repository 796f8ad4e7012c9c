// Stand-in for Xamarin.Essentials' device APIs on a machine with no phone: the main thread runs the
// action at once; app information comes from the Android stand-in's application context (the
// manifest and its string resources), device information from the running program; permissions
// answer from the setting ESSENTIALS_PERMISSION_<NAME> or ESSENTIALS_PERMISSIONS (default Granted);
// the location comes from ESSENTIALS_LOCATION ("latitude,longitude"), else location is not enabled,
// and is refused while the LocationWhenInUse permission is not granted; vibration does nothing; the
// barometer reads ESSENTIALS_BAROMETER (hPa), else there is none; the app's settings page is
// started as Android's app-details intent; the network access comes from ESSENTIALS_NETWORK_ACCESS
// (default Internet) and never changes by itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	public static class MainThread
	{
		public static void BeginInvokeOnMainThread(Action action) => action();
		public static Task InvokeOnMainThreadAsync(Action action) { action(); return Task.CompletedTask; }
		public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Task.FromResult(func());
		public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => funcTask();
		public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => funcTask();
	}

	public static class AppInfo
	{
		static Android.Content.Context Context => Android.App.Application.Context;
		static Android.Content.PM.PackageInfo Package => Context.PackageManager.GetPackageInfo(PackageName, 0);
		public static string Name => Context.ApplicationInfo.LoadLabel(Context.PackageManager);
		public static string PackageName => Context.PackageName;
		public static string VersionString => Package.VersionName;
		public static string BuildString => Package.LongVersionCode.ToString(CultureInfo.InvariantCulture);
		public static void ShowSettingsUI()
		{
			var intent = new Android.Content.Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + PackageName));
			Context.StartActivity(intent.AddFlags(Android.Content.ActivityFlags.NewTask));
		}
	}

	public enum DeviceType { Unknown, Physical, Virtual }

	public readonly struct DevicePlatform
	{
		readonly string name;
		DevicePlatform(string name) => this.name = name;
		public static DevicePlatform Android { get; } = new DevicePlatform("Android");
		public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
		public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.name == right.name;
		public static bool operator !=(DevicePlatform left, DevicePlatform right) => left.name != right.name;
		public override bool Equals(object obj) => obj is DevicePlatform other && other == this;
		public override int GetHashCode() => name?.GetHashCode() ?? 0;
		public override string ToString() => name ?? string.Empty;
	}

	public static class DeviceInfo
	{
		public static DevicePlatform Platform => DevicePlatform.Android;
		/// <summary>
		/// Fixed at Virtual in this stub, whereas Xamarin.Essentials reports Physical on real
		/// hardware and Virtual only on an emulator.
		/// </summary>
		public static DeviceType DeviceType => DeviceType.Virtual;
		public static string VersionString => Environment.OSVersion.Version.ToString();
	}

	public static class VersionTracking
	{
		/// <summary>
		/// Does nothing here, whereas the library's Track records the current version and build in
		/// preferences.
		/// </summary>
		public static void Track() { }
	}

	public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

	public static class Permissions
	{
		public abstract class BasePermission
		{
			public virtual Task<PermissionStatus> CheckStatusAsync()
			{
				var setting = Environment.GetEnvironmentVariable("ESSENTIALS_PERMISSION_" + GetType().Name.ToUpperInvariant())
					?? Environment.GetEnvironmentVariable("ESSENTIALS_PERMISSIONS");
				return Task.FromResult(Enum.TryParse<PermissionStatus>(setting, true, out var status) ? status : PermissionStatus.Granted);
			}
			/// <summary>
			/// This stub never prompts and just repeats the check, whereas the library asks the
			/// user on Android when the permission is not granted.
			/// </summary>
			public virtual Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
			public virtual bool ShouldShowRationale() => CheckStatusAsync().Result == PermissionStatus.Denied;
		}

		public class Camera : BasePermission { }
		public class StorageRead : BasePermission { }
		public class LocationWhenInUse : BasePermission { }

		public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();
		public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().RequestAsync();
		public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() => new TPermission().ShouldShowRationale();
	}

	public class FeatureNotSupportedException : NotSupportedException { public FeatureNotSupportedException(string message = null) : base(message) { } }
	public class FeatureNotEnabledException : InvalidOperationException { public FeatureNotEnabledException(string message = null) : base(message) { } }
	public class PermissionException : UnauthorizedAccessException { public PermissionException(string message = null) : base(message) { } }

	public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

	public class GeolocationRequest
	{
		public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;
		public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) : this(accuracy) => Timeout = timeout;
		public GeolocationAccuracy DesiredAccuracy { get; set; }
		public TimeSpan Timeout { get; set; }
	}

	public class Location
	{
		public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; Timestamp = DateTimeOffset.UtcNow; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public DateTimeOffset Timestamp { get; set; }
	}

	public class Placemark
	{
		public Location Location { get; set; }
		public string CountryCode { get; set; }
		public string CountryName { get; set; }
	}

	public static class Geolocation
	{
		static Location Current()
		{
			if (Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().Result != PermissionStatus.Granted) throw new PermissionException("LocationWhenInUse permission was not granted.");
			var parts = Environment.GetEnvironmentVariable("ESSENTIALS_LOCATION")?.Split(',');
			if (parts?.Length != 2) throw new FeatureNotEnabledException("Location services are not enabled on this device.");
			return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The accuracy, the timeout and, on the next overload, the cancellation token are ignored
		/// here, unlike in the library.
		/// </summary>
		public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Current());
		public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Current());
		/// <summary>
		/// The library returns a cached fix, or null if it has none. This stub reads the setting
		/// afresh, so it throws as a new request would and stamps the current time.
		/// </summary>
		public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current());
	}

	public static class Geocoding
	{
		/// <summary>
		/// Always an empty list here, whereas the library geocodes the address with the platform's
		/// geocoder.
		/// </summary>
		public static Task<IEnumerable<Location>> GetLocationsAsync(string address) => Task.FromResult<IEnumerable<Location>>(new Location[0]);
		public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) => GetPlacemarksAsync(new Location(latitude, longitude));
		public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
		{
			// The placemark's country is this machine's current region whatever the coordinates,
			// whereas the library reverse-geocodes the location.
			var region = RegionInfo.CurrentRegion;
			return Task.FromResult<IEnumerable<Placemark>>(new[] { new Placemark { Location = location, CountryCode = region.TwoLetterISORegionName, CountryName = region.EnglishName } });
		}
	}

	public static class Vibration
	{
		public static void Vibrate() { }
		public static void Vibrate(double duration) { }
		public static void Vibrate(TimeSpan duration) { }
		public static void Cancel() { }
	}
}

namespace Xamarin.Essentials
{
	public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

	public class ConnectivityChangedEventArgs : EventArgs { }

	/// <summary>The network access comes from the setting ESSENTIALS_NETWORK_ACCESS (default Internet).</summary>
	public static class Connectivity
	{
		public static NetworkAccess NetworkAccess => Enum.TryParse<NetworkAccess>(Environment.GetEnvironmentVariable("ESSENTIALS_NETWORK_ACCESS"), true, out var access) ? access : NetworkAccess.Internet;

		public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
	}
}

namespace Xamarin.Essentials
{
	public enum SensorSpeed { Default, UI, Game, Fastest }

	public readonly struct BarometerData
	{
		public BarometerData(double pressureInHectopascals) => PressureInHectopascals = pressureInHectopascals;
		public double PressureInHectopascals { get; }
	}

	public class BarometerChangedEventArgs : EventArgs
	{
		public BarometerChangedEventArgs(BarometerData reading) => Reading = reading;
		public BarometerData Reading { get; }
	}

	/// <summary>Reads the pressure of ESSENTIALS_BAROMETER at the sensor's rate; without it Start throws FeatureNotSupportedException.</summary>
	public static class Barometer
	{
		static Timer timer;
		public static bool IsMonitoring => timer != null;
		public static event EventHandler<BarometerChangedEventArgs> ReadingChanged;

		public static void Start(SensorSpeed sensorSpeed)
		{
			var setting = Environment.GetEnvironmentVariable("ESSENTIALS_BAROMETER");
			if (string.IsNullOrWhiteSpace(setting)) throw new FeatureNotSupportedException("This device has no barometer.");
			if (IsMonitoring) throw new InvalidOperationException("Barometer has already been started.");
			var reading = new BarometerData(double.Parse(setting, CultureInfo.InvariantCulture));
			timer = new Timer(_ => ReadingChanged?.Invoke(null, new BarometerChangedEventArgs(reading)), null, 0, sensorSpeed switch { SensorSpeed.Fastest => 5, SensorSpeed.Game => 20, SensorSpeed.UI => 60, _ => 200 });
		}

		public static void Stop()
		{
			timer?.Dispose();
			timer = null;
		}
	}
}

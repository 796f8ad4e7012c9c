// Stand-in for the device settings of Mono.Android (Android.Locations, Android.Provider,
// Android.OS.Environment): location services are on when a location is set (ESSENTIALS_LOCATION,
// the same setting the Essentials stand-in reads).
namespace Android.Locations
{
	public class LocationManager : Java.Lang.Object
	{
		public bool IsLocationEnabled => !string.IsNullOrWhiteSpace(System.Environment.GetEnvironmentVariable("ESSENTIALS_LOCATION"));
	}
}

namespace Android.Provider
{
	public enum SecurityLocationMode { Off = 0, HighAccuracy = 3 }

	public static class Settings
	{
		public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

		public static class Secure
		{
			public const string LocationMode = "location_mode";

			public static int GetInt(Content.ContentResolver resolver, string name)
				=> name == LocationMode && new Locations.LocationManager().IsLocationEnabled ? (int)SecurityLocationMode.HighAccuracy : 0;
		}
	}

	public static class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";
	}
}

namespace Android.OS
{
	public static class Environment
	{
		public const string DirectoryPictures = "Pictures";
	}
}

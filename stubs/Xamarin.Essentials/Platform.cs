// Stand-in for Xamarin.Essentials' Android start-up hooks: it keeps the current activity; permission
// answers need no hand-off here, as the Permissions stand-in answers from its setting.
namespace Xamarin.Essentials
{
	public static class Platform
	{
		public static Android.App.Activity CurrentActivity { get; private set; }

		public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) => CurrentActivity = activity;

		public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
	}
}

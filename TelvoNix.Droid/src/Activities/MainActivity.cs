using Android.App;
using Android.OS;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Droid.WebActivity;
using BrateVik.Mobile.LocalNotification.Droid;

namespace TelvoNix.Droid.Activities
{
    /// <summary>
    /// The app's start screen: the web app. Opened from a local notification, it navigates to the
    /// notification's url.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.MainActivity", MainLauncher = true, Exported = true,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : MainWebActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (Intent?.GetBooleanExtra(DroidLocalNotificationService.LOCAL_NOTIFICATION, false) == true && Intent.Data != null)
            {
                App.GlobalNavigationHandler.NavigateToRoute(Intent.Data.ToString());
            }
        }
    }
}

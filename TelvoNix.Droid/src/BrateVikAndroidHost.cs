/*
 * Supplies the Android implementations of the app's platform services through one host object. The
 * static Initialize sets up the base host and then push notifications, and is meant to run at
 * application start before any service is requested. Each service property builds its
 * implementation on first read and keeps it in a private field, so later reads return the same
 * instance. The auth service reads its settings from the host's AppConfig, so that config must be
 * a BrateVikAppConfig or the cast throws.
 */
using Android.App;
using Android.Content;
using BrateVik.Mobile.AudioPlayer;
using BrateVik.Mobile.AudioPlayer.Droid;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Droid;
using BrateVik.Mobile.DIP;
using BrateVik.Mobile.DIP.Droid;
using BrateVik.Mobile.LocalNotification;
using BrateVik.Mobile.LocalNotification.Droid;
using BrateVik.Mobile.UniversalKeyValueProvider;
using BrateVik.Mobile.UniversalKeyValueProvider.Droid;
using TelvoNix.Droid.Activities;
using TelvoNix.MagneticTool.Droid;
using TelvoNix.RefSlider.Droid;
using BrateVik.Mobile.PushNotification;
using BrateVik.Mobile.PushNotification.Droid;
using BrateVik.Mobile.SimpleAudioPlayer;
using TelvoNix.Droid.Services;
using Plugin.FirebasePushNotification;

namespace TelvoNix.Droid
{
    /// <summary>
    /// Base host for Android. Call static method Initialize() at application start.
    /// </summary>
    public class BrateVikAndroidHost : AndroidHost, IAuthHost, IAudioPlayerHost, ILocalNotificationHost, IUniversalKeyValueProviderHost, IPushNotificationHost, ISimpleAudioPlayerHost
    {
        /// <summary>
        /// Each backing field stays null until its matching property is first read, so nothing is
        /// constructed for services the app never asks for.
        /// </summary>
        IAuthService _AuthenticationService;
        IAudioPlayerService _AudioPlayerService;
        ILocalNotificationService _LocalNotificationService;
        IUniversalKeyValueProviderService _UniversalKeyValueProviderService;
        IFirebaseSubscriptionManager _FirebaseSubscriptionManager;
        ISimpleAudioPlayer _SimpleAudioPlayer;

        public static void Initialize(Application context, AppConfig appConfig)
        {
            AndroidHost.Initialize(context, appConfig);
            // Push notification setup comes after the base host setup, in that fixed order.
            PushNotificationService.Initialize();
        }

        /// <summary>
        /// OIDC authentication services for Mobile to use
        /// </summary>
        public IAuthService AuthService => _AuthenticationService ?? (_AuthenticationService = new AndroidAuthService(((BrateVikAppConfig) AppConfig).AuthConfig));

        public IAudioPlayerService AudioPlayerService => _AudioPlayerService ?? (_AudioPlayerService = new DroidAudioPlayerService());

        /// <summary>
        /// Notifications are tied to MainActivity, use the notification mipmap icon, and are tinted
        /// with the drawableTintApp colour, resolved against the host Context when the property is
        /// first read.
        /// </summary>
        public ILocalNotificationService LocalNotificationService => _LocalNotificationService ?? (_LocalNotificationService = new DroidLocalNotificationService(Context, typeof(MainActivity), new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.drawableTintApp)), Resource.Mipmap.appicon_notifications));

        /// <summary>
        /// The type argument is this app's UniversalKeyValueProvider, whose static constructor sets
        /// the authority resources the service works with.
        /// </summary>
        public IUniversalKeyValueProviderService UniversalKeyValueProviderService => _UniversalKeyValueProviderService ?? (_UniversalKeyValueProviderService = new AndroidUniversalKeyValueProviderService<UniversalKeyValueProvider>());

        public IFirebaseSubscriptionManager FirebaseSubscriptionManager => _FirebaseSubscriptionManager ?? (_FirebaseSubscriptionManager = new FirebaseSubscriptionManager());

        public ISimpleAudioPlayer SimpleAudioPlayer => _SimpleAudioPlayer ?? (_SimpleAudioPlayer = new DroidSimpleAudioPlayer());
    }
}

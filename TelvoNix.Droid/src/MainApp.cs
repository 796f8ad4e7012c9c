/*
 * Starts the Android application: when the runtime creates the application object it records
 * itself as the current instance, and OnCreate then builds the app configuration from string
 * resources, initializes the platform host, registers the feature modules and configures Firebase
 * push notifications. These steps run in that order, with module setup given the same config
 * object that was passed to the host. A failure in the push notification setup is logged rather
 * than stopping startup.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.OS;
using AndroidX.Core.Content;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Droid;
using TelvoNix.MagneticTool.Droid;
using TelvoNix.RefSlider.Droid;
using Plugin.FirebasePushNotification;

namespace TelvoNix.Droid
{
    [Application(Debuggable = false, UsesCleartextTraffic = false, ResizeableActivity = false)]
    public class MainApp : BaseApplication
    {
        public static MainApp? Current;

        /// <summary>
        /// This is the constructor the Android runtime uses to wrap the Java-side object, so
        /// Current is already set before OnCreate runs.
        /// </summary>
        protected MainApp(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Current = this;
        }

        /// <summary>
        /// Invoked when the application starts
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();

            // URLs, the Instabug token and the Auth0 settings all come from string resources, so
            // each build's values live in resources rather than in code.
            BrateVikAppConfig appConfig = new()
            {
                BrateVikWebAppBaseUrl = GetString(Resource.String.mobile_appconfig_url_webapp_base),
                BrateVikApiHost = GetString(Resource.String.mobile_appconfig_url_api_host),
                BrateVikInstabugToken = GetString(Resource.String.mobile_appconfig_instabug_android_token),
                AuthConfig = new()
                {
                    ClientId = GetString(Resource.String.mobile_appconfig_auth0_client_id),
                    Domain = GetString(Resource.String.mobile_appconfig_auth0_domain),
                    Audience = GetString(Resource.String.mobile_appconfig_auth0_audience)
                },
                DIPProfileSpaDomain = GetString(Resource.String.mobile_appconfig_dip_profilespa_domain)
            };

            BrateVikAndroidHost.Initialize(this, appConfig);

            // The host type is passed as a type argument while the two module initializers are
            // passed as instances, alongside the same config.
            TelvoNix.Modules.Initialize<BrateVikAndroidHost>(appConfig, 
                new RefSliderModuleInitializer(),
                new MagneticToolModuleInitializer());
            ActivateFCM();
        }

        private void ActivateFCM()
        {
            // Notification channels exist only from Android 8.0 (API 26), so the default channel
            // id and name are set only on those versions.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "FirebasePushNotificationChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }
            FirebasePushNotificationManager.IconResource = Resource.Mipmap.appicon_notifications;
            FirebasePushNotificationManager.Color = 
                new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(this, 
                                            Resource.Color.drawableTintApp));
            FirebasePushNotificationManager.LargeIconResource = 
                Resource.Mipmap.appicon_notifications;

            try
            {
                // Any exception thrown here is caught, logged with its full text, and swallowed,
                // so the application still starts without push notifications.
                FirebasePushNotificationManager.Initialize(this, false, true, true);
            }
            catch (Exception ex)
            {
                App.LogError("Unable to initialize FirebasePushNotificationManager. " + ex.ToString());
            }
        }
    }
}

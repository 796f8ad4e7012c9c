/*
 * Android host that keeps the application context and app config in static fields, so every
 * instance shares them. Initialize must run first, because the Context and AppConfig getters throw
 * NullReferenceException while their fields are null; it also starts Firebase and Instabug.
 * InitializeXamarinEssentials is a separate call that needs the main activity and its saved state.
 * Each service property creates its service on the first read and caches it in its field, and
 * culture changes are passed on to Instabug's locale.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.OS;
using BrateVik.Mobile.Core.Droid.Services;
using BrateVik.Mobile.Core.Services;
using Xamarin.Essentials;

namespace BrateVik.Mobile.Core.Droid
{
    public class AndroidHost : Host, IHost
    {
        #region Fields

        private static Application _context;
        private static AppConfig _appConfig;

        #endregion

        #region Properties

        protected static AppConfig AppConfig => _appConfig ?? throw new NullReferenceException("Context is not initialized. Android host has to be Initialize before trying accessing configs.");

        /// <summary>
        /// <inheritdoc cref="Application"/>
        /// </summary>
        public static Application Context => _context ?? throw new NullReferenceException("Configs are not initialized. Android host has to be Initialize before trying accessing context.");

        private IFirebaseService _FirebaseService;
        private IInstabugService _InstabugService;
        private IHardwareService _Hardware;
        private IBackgroundService _BackgroundService;
        private IUIService _UIService;
        private ISecureStorageService _SecureStorageService;

        #endregion

        #region Entry point methods

        /// <summary>
        /// Should be loaded right after entry point.
        /// </summary>
        public static void Initialize(Application context, AppConfig appConfig)
        {
            _context = context;
            _appConfig = appConfig;

            // bindings of plugins
            Firebase.FirebaseApp.InitializeApp(context);

            // A null appConfig fails here when the token is read, after context and config have
            // already been stored.
            Services.InstabugService.Initialize(context, appConfig.BrateVikInstabugToken);
        }


        public static void InitializeXamarinEssentials(Activity mainActivity, Bundle savedInstanceState)
        {
            // Platform.Init runs before VersionTracking.Track, since Xamarin.Essentials APIs need
            // the platform set up first.
            Platform.Init(mainActivity, savedInstanceState);

            VersionTracking.Track();
        }

        #endregion

        /// <summary>
        /// Keeps Instabug's locale in step with the culture the host switches to.
        /// </summary>
        protected override void CultureDidChange(string cultureIso)
        {
            Services.InstabugService.SetLocale(cultureIso);
        }

        #region Services

        /// <summary>
        /// ??= builds the service only when the field is still null; later reads return the same
        /// object.
        /// </summary>
        public IFirebaseService FirebaseService => _FirebaseService ??= new Services.FirebaseService();

        public IInstabugService InstabugService => _InstabugService ??= new Services.InstabugService();

        /// <summary>
        /// Reads the static Context, so it throws if Initialize has not run.
        /// </summary>
        public IHardwareService Hardware => _Hardware ??= new AndroidHardwareService(Context);

        public IBackgroundService BackgroundService => _BackgroundService ??= new Services.BackgroundService();

        public override IUIService UIService => _UIService ??= new Services.UIService(Context);

        public ISecureStorageService SecureStorageService => _SecureStorageService ??= new Services.SecureStorageService();

        #endregion

        public string DeviceCountryIso
        {
            get
            {
                var configuration = Context.Resources.Configuration;
                try
                {
                    // Takes the country of the first locale in the device's locale list. If that
                    // call fails for any reason, such as on Android versions without the Locales
                    // API, the catch falls back to the single Locale property.
                    return configuration.Locales.Get(0).Country;
                }
                catch
                {
                    return configuration.Locale.Country;
                }
            }
        }

        // explict interface members
        IUIService IHost.UIService => UIService;
        /// <summary>
        /// These explicit members forward to the inherited members of Host.
        /// </summary>
        void IHost.SetCulture(string cultureIso) => SetCulture(cultureIso);

        bool IHost.IsOffline => IsOffline;

        /// <summary>
        /// Subscriptions made through IHost are added to and removed from the inherited
        /// IsOfflineStateChanged event.
        /// </summary>
        event EventHandler<bool> IHost.IsOfflineStateChanged { add => IsOfflineStateChanged += value; remove => IsOfflineStateChanged -= value; }
    }
}

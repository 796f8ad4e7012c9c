using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.DIP.Handlers;
using LocalNotificationConstants = BrateVik.Mobile.LocalNotification.Constants;

namespace TelvoNix.Droid.Handlers
{
    /// <summary>Sign-in for the page, through the host's auth service.</summary>
    [Handler("auth", Constants.SCOPE)]
    public class AppAuthHandler : AuthHandler
    {
        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => Constants.SCOPE;
    }

    /// <summary>Local notifications of the app scope, through the host's notification service.</summary>
    [Handler(LocalNotificationConstants.HandlerName, Constants.SCOPE)]
    public class AppLocalNotificationHandler : BrateVik.Mobile.LocalNotification.LocalNotificationHandler
    {
        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => Constants.SCOPE;
    }

    /// <summary>The store shared by the whole app (e.g. the push topics).</summary>
    [Handler(Constants.Handlers.STORE, Constants.SharedAppScope)]
    public class AppStoreHandler : StoreHandler
    {
        public override EmbeddedResourceProvider Providers => App.Providers;
        public override string Scope => Constants.SharedAppScope;
    }
}

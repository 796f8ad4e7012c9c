/*
 * Helpers that read a web view wrapper as a BaseWebActivity using as, so a wrapper of any other
 * type gives null, and GetContext returns that activity as the Android Context.
 */
using Android.Content;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Droid.WebActivity;

namespace BrateVik.Mobile.Core.Droid
{
    public static class IWebViewWrapperExtensions
    {
        public static BaseWebActivity GetActivity(this IWebViewWrapper webViewWrapper) => webViewWrapper as BaseWebActivity;

        public static Context GetContext(this IWebViewWrapper webViewWrapper) => webViewWrapper.GetActivity();

        /// <summary>
        /// Reaches the activity through the handler's WebViewWrapper.
        /// </summary>
        public static BaseWebActivity GetActivity(this IJsRequestHandler jsRequestHandler) => jsRequestHandler.WebViewWrapper.GetActivity();
    }
}

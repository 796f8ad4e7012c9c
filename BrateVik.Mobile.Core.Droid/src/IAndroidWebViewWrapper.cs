/*
 * Android-side contract for a web view wrapper that adds the native WebView, display-delay and
 * link settings, activity launching, UI reset and asynchronous visibility changes to
 * IWebViewWrapper.
 */
using Android.Content;
using Android.OS;
using Android.Webkit;
using BrateVik.Mobile.Core.Handlers;
using System.Threading.Tasks;

namespace BrateVik.Mobile.Core.Droid
{
    public interface IAndroidWebViewWrapper : IWebViewWrapper
    {
        WebView UIWebView { get; }

        int DelayWebContentDisplay { get; }

        bool EnableWebContentLinks { get; }

        void StartActivity(Intent intent);

        void StartActivity(Intent intent, Bundle options);

        void ResetUIStatue();

        Task Visibility(bool visible);
    }
}

/*
 * Sets up a WebView with a JavaScript bridge, page settings and custom clients, then loads the
 * wrapper's URL once the view is attached to a window, checking every 250 ms.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Webkit;
using Android.Views;
using BrateVik.Mobile.Core.Droid.Utils;

namespace BrateVik.Mobile.Core.Droid
{
    public static class WebViewExtensions
    {
        public static void PrepAndLoadWebView(this WebView webView, IAndroidWebViewWrapper webViewWrapper, Action onLoadStarted = null, Action onLoadFailed = null)
        {
            TraceableLogger.WebViewActivity.LogInfo($"Webview agent: {webView.Settings.UserAgentString}");

            TraceableLogger.WebViewActivity.LogInfo($"Setting up");
            // Page JavaScript reaches native code through the global object
            // JsToNativeMessageHandler, which is backed by a JsInterface around the wrapper.
            webView.AddJavascriptInterface(new JsInterface(webViewWrapper), "JsToNativeMessageHandler");

            webView.SetScrollContainer(false);

            // At 100 the page text is not scaled by the system font size setting.
            webView.Settings.TextZoom = 100;
            webView.Settings.JavaScriptEnabled = true;

            webView.Settings.DatabaseEnabled = true;
            webView.Settings.AllowContentAccess = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.BuiltInZoomControls = false;
            webView.Settings.MediaPlaybackRequiresUserGesture = false;
            webView.Settings.SetSupportZoom(false);
            webView.Settings.SetEnableSmoothTransition(true);
            webView.SetLayerType(LayerType.Hardware, null);


            // NoCache makes every load go to the network instead of the cache.
            webView.Settings.CacheMode = CacheModes.NoCache;
            webView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
            webView.OverScrollMode = OverScrollMode.IfContentScrolls;

            webView.SetWebViewClient(new CustomWebViewClient(webViewWrapper, onLoadStarted, onLoadFailed));
            webView.SetWebChromeClient(new CustomWebChromeClient(webViewWrapper));

            int attemptCount = 0;
            int maxAttemptCount = 100;
            int attemptDelayMs = 250;
            // Declared as null first so the lambda can call itself by name for retries.
            Func<Task> loadOrWait = null;
            loadOrWait = async () =>
            {
                // The count rises on every check, so a view that never attaches gets checked 101
                // times, since only counts 1 to 100 pass the check below and schedule another try.
                attemptCount++;

                if (!webView.IsAttachedToWindow)
                {
                    await Task.Delay(attemptDelayMs);

                    if (attemptCount <= maxAttemptCount)
                    {
                        // The retry is not awaited, so each check runs on its own and the outer
                        // method returns after the first synchronous part.
                        loadOrWait();
                    }
                    else
                    {
                        // The logged span is 100 × 250 ms, which is 25 seconds.
                        TraceableLogger.WebViewActivity.LogInfo($"Webview not attached after {TimeSpan.FromMilliseconds(maxAttemptCount * attemptDelayMs)} (maxAttemptCount). No further attemps will be made");
                    }
                }
                else
                {
                    // Post queues the load on the view's UI thread, and the view is hidden before
                    // LoadUrl is called.
                    webView.Post(() =>
                    {
                        webView.Visibility = ViewStates.Invisible;
                        TraceableLogger.WebViewActivity.LogInfo($"Attempt {attemptCount}. Calling LoadUrl. {webViewWrapper.WebViewUrl}");
                        webView.LoadUrl(webViewWrapper.WebViewUrl);
                        TraceableLogger.WebViewActivity.LogInfo($"Called LoadUrl");
                    });
                }
            };

            loadOrWait();
        }
    }
}

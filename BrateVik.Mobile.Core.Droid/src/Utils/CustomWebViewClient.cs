/*
 * Follows page loads in the wrapped WebView and decides when its content is shown.
 * WebViewLoadFailed is cleared when a page starts, set when the main URL reports an error, and
 * read when the page finishes. At that point it either runs the failure callback or reveals the
 * view after the wrapper's delay. Links to another host are handed to an outside app unless the
 * wrapper enables web content links.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using BrateVik.Core.Extensions;

namespace BrateVik.Mobile.Core.Droid.Utils
{
  public class CustomWebViewClient : WebViewClient
  {
    private readonly Action onLoadStarted;
    private readonly Action onLoadFailure;
    private bool WebViewLoadFailed { get; set; }

    private IAndroidWebViewWrapper WebViewWrapper { get; }

    private WebView UIWebView => this.WebViewWrapper.UIWebView;

    public CustomWebViewClient(IAndroidWebViewWrapper webViewWrapper, Action onLoadStarted = null, Action onLoadFailed = null)
    {
      this.WebViewWrapper = webViewWrapper;
      this.onLoadStarted = onLoadStarted;
      this.onLoadFailure = onLoadFailed;
    }

    public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
    {
      if (this.WebViewWrapper.EnableWebContentLinks)
      {
        TraceableLogger.WebViewActivity.LogInfo("Will not override url loading. EnableWebContentLinks is set to true");
        return false;
      }

      // Fragments and trailing slashes are dropped before parsing, and only the scheme, host and
      // port part is compared below. A link to another path on the same host stays in the view,
      // while another host or port opens outside.
      var @urlWithoutAnchor = request.Url.ToString()
        .Split("#")
        .First() // get everything before #
        .TrimEnd('/');

      var webUrlString = this.WebViewWrapper.WebViewUrl
        .Split("#")
        .First() // get everything before #
        .TrimEnd('/');
      var isWebUrlValid = Uri.TryCreate(webUrlString, UriKind.Absolute, out var webUrl);

      if (isWebUrlValid && Uri.TryCreate(@urlWithoutAnchor, UriKind.Absolute, out var requestUri)
        && string.Equals(requestUri.GetLeftPart(UriPartial.Authority), webUrl.GetLeftPart(UriPartial.Authority), StringComparison.OrdinalIgnoreCase))
      {
        return false;
      }

      TraceableLogger.WebViewActivity.LogInfo("Will override url loading. URL: " + urlWithoutAnchor);

      // Returning true cancels the in-view load; the link opens in whatever app handles
      // ACTION_VIEW.
      var intent = new Intent(Intent.ActionView, request.Url);
      this.WebViewWrapper.StartActivity(intent);

      return true;
    }

    public override void OnPageStarted(WebView view, string url, Bitmap favicon)
    {
      TraceableLogger.WebViewActivity.LogInfo();

      this.WebViewLoadFailed = false;
      try
      {
        // Callback exceptions are swallowed so the load still proceeds.
        this.onLoadStarted?.Invoke();
      }
      catch { }

      var @this = this;
      // The view is hidden at every page start and revealed again only from OnPageFinished.
      this.UIWebView.Post(delegate
      {
        @this.UIWebView.Visibility = ViewStates.Invisible;
      });

      this.WebViewWrapper.ResetUIStatue();

      base.OnPageStarted(view, url, favicon);
    }

    public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
    {
      TraceableLogger.WebViewActivity.LogInfo();

      base.OnReceivedSslError(view, handler, error);
    }

    public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
    {
      TraceableLogger.WebViewActivity.LogInfo();
      base.OnReceivedHttpError(view, request, errorResponse);
    }

    public override void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl)
    {
      base.OnReceivedError(view, errorCode, description, failingUrl);

      // Both error overloads, older and newer, lead to DidReceivedError.
      this.DidReceivedError(view, description, failingUrl);
    }

    public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
    {
      base.OnReceivedError(view, request, error);

      this.DidReceivedError(view, error.Description, request.Url?.ToString());
    }

    private void DidReceivedError(WebView view, string description, string failingUrl)
    {
      // URLs are compared without surrounding slashes and in lower case. A failed image or script
      // is only logged, while a failure of the main URL marks the load as failed.
      var failingUrlCanonical = failingUrl.Trim('/').ToLower();
      var webViewUrlCanonical = this.WebViewWrapper.WebViewUrl?.Trim('/').ToLower();

      TraceableLogger.WebViewActivity.LogInfo(failingUrlCanonical ?? "");

      // The error that the UIWebView failed to load
      if (webViewUrlCanonical == failingUrlCanonical)
      {
        this.WebViewLoadFailed = true;
      }
      App.LogError($@"Failed to load URL in webview: '{failingUrl}' with error: '{description}'");
    }

    public override void OnPageFinished(WebView view, string url)
    {
      if (this.WebViewWrapper.WebViewUrl == url)
      {
        TraceableLogger.WebViewActivity.LogInfo();
      }

      base.OnPageFinished(view, url);

      if (this.WebViewLoadFailed)
      {
        TraceableLogger.WebViewActivity.LogInfo("WebViewLoadFailed is true");

        try
        {
          this.onLoadFailure?.Invoke();
        }
        catch { }
      }
      else
      {
        // A delay of -1 leaves the view hidden here, and 0 reveals it at once. A positive value
        // waits that many milliseconds, so 5000 reveals it five seconds after the page finishes.
        if (this.WebViewWrapper.DelayWebContentDisplay != -1)
        {
          // Runs as a separate task so OnPageFinished returns without waiting for the delay.
          Task.Factory.StartNew(async () =>
          {
            if (this.WebViewWrapper.DelayWebContentDisplay > 0)
            {
              await Task.Delay(this.WebViewWrapper.DelayWebContentDisplay);
            }

            await this.WebViewWrapper.Visibility(true);
          });
        }
      }
    }
  }
}

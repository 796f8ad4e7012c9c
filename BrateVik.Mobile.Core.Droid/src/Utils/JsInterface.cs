using System.Threading.Tasks;
using Android.Webkit;
using BrateVik.Mobile.Core.Handlers;
using Java.Interop;
using Java.Lang;

namespace BrateVik.Mobile.Core.Droid.Utils
{
  public class JsInterface : Object
  {
    private IAndroidWebViewWrapper WebViewWrapper { get; }

    public JsInterface(IAndroidWebViewWrapper webViewWrapper)
    {
      this.WebViewWrapper = webViewWrapper;
    }

    [Export]
    [JavascriptInterface]
    public void postMessage(string message, string targetOrigin)
    {
      // Only a page at the origin the web view was opened with reaches native code; the page's
      // URL can only be read on the UI thread.
      this.WebViewWrapper.UIWebView.Post(() =>
      {
        if (System.Uri.TryCreate(this.WebViewWrapper.UIWebView.Url, System.UriKind.Absolute, out var pageUri) == false
          || System.Uri.TryCreate(this.WebViewWrapper.WebViewUrl, System.UriKind.Absolute, out var webUri) == false
          || string.Equals(pageUri.GetLeftPart(System.UriPartial.Authority), webUri.GetLeftPart(System.UriPartial.Authority), System.StringComparison.OrdinalIgnoreCase) == false)
        {
          return;
        }

        // XML Http Request responds on a non UI-Thread. So we can to give the control back to the webview by spinning off the async task
        Task.Factory.StartNew(async () =>
        {
          await this.WebViewWrapper.JsRequestHandler.Respond(message);
        });
      });
    }
  }
}

using System.Threading.Tasks;
using Android.Webkit;
using BrateVik.Mobile.Core.Handlers;
using Java.Interop;
using Java.Lang;

namespace BrateVik.Mobile.Core.Droid.Utils
{
  public class JsInterface : Object
  {
    private IWebViewWrapper WebViewWrapper { get; }

    public JsInterface(IWebViewWrapper webViewWrapper)
    {
      this.WebViewWrapper = webViewWrapper;
    }

    /// <summary>
    /// Export keeps the exact lowercase method name for Java, and JavascriptInterface exposes it to
    /// page script.
    /// </summary>
    [Export]
    [JavascriptInterface]
    public void postMessage(string message, string targetOrigin)
    {
      // XML Http Request responds on a non UI-Thread. So we can to give the control back to the webview by spinning off the async task
      Task.Factory.StartNew(async () =>
      {
        // The bridge call returns before this completes.
        await this.WebViewWrapper.JsRequestHandler.Respond(message);
      });
    }
  }
}

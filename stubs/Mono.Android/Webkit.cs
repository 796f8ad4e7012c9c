// Stand-in for Android.Webkit of Mono.Android, without a renderer: the web view keeps the objects
// given to AddJavascriptInterface (the page's side is InvokeJavascriptInterface), records each
// script it is asked to evaluate, and reports the loading of a URL through its web view client:
// file:///android_asset/ URLs load when the file is in the app's assets, http(s) URLs when the
// server answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;

namespace Android.Webkit
{
	[AttributeUsage(AttributeTargets.Method)]
	public class JavascriptInterfaceAttribute : Attribute { }

	public interface IValueCallback
	{
		void OnReceiveValue(Java.Lang.Object value);
	}

	public interface IWebResourceRequest
	{
		Net.Uri Url { get; }
	}

	public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, FileNotFound = -14 }

	public enum CacheModes { Default = -1, NoCache = 2 }

	public class WebResourceError : Java.Lang.Object
	{
		internal WebResourceError(ClientError errorCode, string description) { ErrorCode = errorCode; Description = description; }
		public ClientError ErrorCode { get; }
		public string Description { get; }
	}

	public class WebResourceResponse : Java.Lang.Object
	{
		internal WebResourceResponse(int statusCode) => StatusCode = statusCode;
		public int StatusCode { get; }
	}

	public class SslErrorHandler : Java.Lang.Object { }

	public class CookieManager : Java.Lang.Object
	{
		public static CookieManager Instance { get; } = new CookieManager();
	}

	public class WebSettings : Java.Lang.Object
	{
		public enum RenderPriority { Normal, High, Low }

		public string UserAgentString => "Mozilla/5.0 (Linux; Android 14) stand-in WebView";
		public int TextZoom { get; set; } = 100;
		public bool JavaScriptEnabled { get; set; }
		public bool DatabaseEnabled { get; set; }
		public bool AllowContentAccess { get; set; }
		public bool DomStorageEnabled { get; set; }
		public bool BuiltInZoomControls { get; set; }
		public bool MediaPlaybackRequiresUserGesture { get; set; }
		public CacheModes CacheMode { get; set; }
		public void SetSupportZoom(bool support) { }
		public void SetEnableSmoothTransition(bool enable) { }
		public void SetRenderPriority(RenderPriority priority) { }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
		public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Net.Http.SslError error) { }
		public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
		public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
		public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
	}

	public enum ChromeFileChooserMode { Open = 0, OpenMultiple = 1 }

	public class ConsoleMessage : Java.Lang.Object
	{
		public enum MessageLevel { Log, Warning, Error }
		readonly string message;
		public ConsoleMessage(string message) => this.message = message;
		public MessageLevel InvokeMessageLevel() => MessageLevel.Log;
		public int LineNumber() => 0;
		public string Message() => message;
	}

	public class PermissionRequest : Java.Lang.Object
	{
		public Net.Uri Origin { get; }
		public string[] GetResources() => new string[0];
		public void Grant(string[] resources) { }
		public void Deny() { }
	}

	public class WebChromeClient : Java.Lang.Object
	{
		public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
		public virtual void OnPermissionRequest(PermissionRequest request) => request.Deny();
		public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

		public abstract class FileChooserParams : Java.Lang.Object
		{
			public abstract ChromeFileChooserMode Mode { get; }
			public abstract bool IsCaptureEnabled { get; }
			public abstract string[] GetAcceptTypes();
			public static Net.Uri[] ParseResult(int resultCode, Intent data) => data?.Data == null ? null : new[] { data.Data };
		}
	}

	public class WebView : ViewGroup
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
		readonly List<string> scripts = new List<string>();
		readonly List<string> history = new List<string>();
		WebViewClient client = new WebViewClient();

		public WebView(Context context) : base(context) { }

		public static PackageInfo CurrentWebViewPackage { get; } = new PackageInfo { PackageName = "stand-in.webview", VersionName = "1.0" };

		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		public int Progress { get; private set; }

		/// <summary>Every script evaluated in this web view, in order (a stand-in record).</summary>
		public IReadOnlyList<string> EvaluatedScripts { get { lock (scripts) return scripts.ToList(); } }

		/// <summary>Raised for each script evaluated (a stand-in hook).</summary>
		public event EventHandler<string> ScriptEvaluated;

		public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName)
		{
			lock (interfaces) interfaces[interfaceName] = obj;
		}

		/// <summary>
		/// What the page's script does to call a JavaScript interface: the method must be marked
		/// [JavascriptInterface]; missing arguments are passed as undefined (null).
		/// </summary>
		public object InvokeJavascriptInterface(string interfaceName, string methodName, params object[] args)
		{
			Java.Lang.Object target;
			lock (interfaces) interfaces.TryGetValue(interfaceName, out target);
			var method = target?.GetType().GetMethods().FirstOrDefault(x => x.Name == methodName && x.GetCustomAttribute<JavascriptInterfaceAttribute>() != null)
				?? throw new MissingMethodException($"{interfaceName}.{methodName} is not a JavaScript interface of this web view.");
			var parameters = method.GetParameters();
			return method.Invoke(target, parameters.Select((x, i) => i < args.Length ? args[i] : null).ToArray());
		}

		public void SetWebViewClient(WebViewClient client) => this.client = client ?? new WebViewClient();

		public WebViewClient WebViewClient => client;

		public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

		public WebChromeClient WebChromeClient { get; private set; }

		/// <summary>
		/// Loading runs to its end inside this call, with OnPageStarted, any error and
		/// OnPageFinished all raised before it returns. Android loads asynchronously and raises
		/// these callbacks later on the UI thread. An http(s) URL blocks here for up to the
		/// ten-second timeout.
		/// </summary>
		public void LoadUrl(string url)
		{
			Url = url;
			Progress = 0;
			history.Add(url);
			client.OnPageStarted(this, url, null);
			var request = new Request(Net.Uri.Parse(url));
			const string assets = "file:///android_asset/";
			if (url.StartsWith(assets, StringComparison.OrdinalIgnoreCase))
			{
				if (!File.Exists(Path.Combine(Content.Res.AssetManager.AssetsDirectory, url.Substring(assets.Length))))
					client.OnReceivedError(this, request, new WebResourceError(ClientError.FileNotFound, "net::ERR_FILE_NOT_FOUND"));
			}
			else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					using var response = http.GetAsync(url).GetAwaiter().GetResult();
					if ((int)response.StatusCode >= 400) client.OnReceivedHttpError(this, request, new WebResourceResponse((int)response.StatusCode));
				}
				catch (Exception e)
				{
					// Any failure of the request, a timeout or a refused connection included, is
					// reported as HostLookup, whereas Android gives each its own error code.
					client.OnReceivedError(this, request, new WebResourceError(ClientError.HostLookup, e.Message));
				}
			}
			Progress = 100;
			client.OnPageFinished(this, url);
		}

		public void EvaluateJavascript(string script, IValueCallback resultCallback)
		{
			lock (scripts) scripts.Add(script);
			ScriptEvaluated?.Invoke(this, script);
			// The callback gets null at once, unlike Android, which runs the script and later
			// delivers its result as JSON text, for instance "null" when the script gives no
			// value.
			resultCallback?.OnReceiveValue(null);
		}

		public bool CanGoBack() => history.Count > 1;

		public void GoBack()
		{
			if (!CanGoBack()) return;
			history.RemoveAt(history.Count - 1);
			var previous = history[history.Count - 1];
			history.RemoveAt(history.Count - 1);
			// Going back reloads the earlier URL through LoadUrl, so every page callback fires
			// again as for a fresh load. The history ends one entry shorter, as in Android.
			LoadUrl(previous);
		}

		public void ClearHistory() => history.Clear();
		public void ClearCache(bool includeDiskFiles) { }
		public void OnPause() { }

		class Request : Java.Lang.Object, IWebResourceRequest
		{
			public Request(Net.Uri url) => Url = url;
			public Net.Uri Url { get; }
		}
	}
}

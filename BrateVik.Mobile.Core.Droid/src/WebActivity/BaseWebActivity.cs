/*
 * Hosts a web page inside an Android activity and bridges it to native features. The JavaScript
 * side calls methods marked with HandlerMethod through JsRequestHandler and Respond. Native code
 * sends events back with DispatchJsMessage and ExecuteJs. Each async native flow (permission
 * prompts, child activities, sub web views, dialogs) stores a TaskCompletionSource or callback
 * under a request code from GetNextRequestCode, and the matching Android callback completes it.
 * Keyboard show and hide are detected by comparing layout sizes. The UI status, dark mode and
 * offline state are held on the activity and read by back-press handling and handlers.
 */
using System;
using System.Threading.Tasks;
using BrateVik.Core.Extensions;
using BrateVik.Mobile.Core.Droid.Utils;
using Xamarin.Essentials;
using BrateVik.Mobile.Core.Helpers;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Services;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Webkit;
using BrateVik.Mobile.Core.Models.UI;
using BrateVik.Mobile.Core.Droid.Services;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using BrateVik.Mobile.Core.Droid.Events;
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Android.Content.PM;
using System.Linq;
using System.Reflection;
using System.Threading;
using AndroidX.AppCompat.App;
using Android.Graphics;
using Android.Views;
using Android.Content.Res;
using Build = Android.OS.Build;
using BuildVersionCodes = Android.OS.BuildVersionCodes;

namespace BrateVik.Mobile.Core.Droid.WebActivity
{
	public abstract class BaseWebActivity : AndroidX.AppCompat.App.AppCompatActivity, IAndroidWebViewWrapper
	{
		/// <summary>
		/// Intent extra key under which OpenSubWebView stores the JSON-serialized
		/// UIRequestSubWebViewModel for the child activity.
		/// </summary>
		public const string SubWebViewExtrasName = "SUB_WEB_VEIW_REQUEST";

		/// <summary>
		/// Shared counter for permission requests, sub web views and StartActivityForResultAsync.
		/// Because all three draw from it, a code is never registered in more than one of the maps
		/// below at once. It starts at 1.
		/// </summary>
		private int LastRequestCode = 1;
		private object NextRequestCodeLock = new object();

		/// <summary>
		/// Pending sub web views keyed by request code. OnActivityResult completes each one with
		/// the parsed "resultJson" extra and then removes it.
		/// </summary>
		protected readonly IDictionary<int, TaskCompletionSource<Newtonsoft.Json.Linq.JToken>> SubActivityCompletionSources = new ConcurrentDictionary<int, TaskCompletionSource<Newtonsoft.Json.Linq.JToken>>();
		/// <summary>
		/// Pending StartActivityForResultAsync callbacks keyed by request code. Each is invoked
		/// once by OnActivityResult and then removed.
		/// </summary>
		protected readonly IDictionary<int, Action<Result, Intent>> SubActivityCompletionActions = new ConcurrentDictionary<int, Action<Result,Intent>>();
		/// <summary>
		/// Pending RequestPermissionAsync calls keyed by request code. Each is completed and
		/// removed by OnRequestPermissionsResult.
		/// </summary>
		private readonly IDictionary<int, TaskCompletionSource<PermissionRequestResult[]>> PermissionRequestResultSources = new ConcurrentDictionary<int, TaskCompletionSource<PermissionRequestResult[]>>();
		/// <summary>
		/// True on API levels 21, 22 and 23. Only the Assets override reads it.
		/// </summary>
		private readonly bool IsLollipop = Android.OS.Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.Lollipop || Android.OS.Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.LollipopMr1 || Android.OS.Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.M;

		/// <summary>
		/// Stays null if EnsureWebViewPresent fails in OnCreate, because the layout is then never
		/// inflated.
		/// </summary>
		public Android.Webkit.WebView UIWebView { get; private set; }
		/* Keyboard handling */
		View mRootView;
		Window mRootWindow;
		/// <summary>
		/// Baseline for keyboard detection. It is captured on the first global layout and
		/// recaptured whenever the orientation changes.
		/// </summary>
		Orientation? initialOrientation;
		Size? initialSize;
		/// <summary>
		/// Tracks whether a SHOW event was sent, so that SHOW and HIDE events alternate and
		/// repeated layouts do not resend the same event.
		/// </summary>
		bool isKeyboardShown;

		public abstract string WebViewUrl { get; }
		// Subclasses likely will override the resource ID's.
		public abstract int LayoutResourceId { get; }
		public abstract int UIWebViewResourceId { get; }

		/// <summary>
		/// Set this delay higher if you want to delay the first calls from this class to the web
		/// content can cause costly calls.
		/// </summary>
		/// <value>The delay web content display.</value>
		public virtual int DelayWebContentDisplay { get; set; } = 0;

		public JavaScriptResult JavaScriptResult { get; }

		public IJsRequestHandler JsRequestHandler { get; }

        public Dictionary<string, MethodInfo> HandlerMethods { get; }

		// Devires can override and change the default for their app here. 
        public virtual bool DisableWebViewHistoyBack => true; 
		public virtual bool EnableWebContentLinks => false; 
		
		public WebViewUIStatusModel UIStatus { get; protected set; }

        /// <summary>
        /// Raised at the end of OnResume with null event args.
        /// </summary>
        public event EventHandler OnResumed; 
		/// <summary>
		/// Chooses the activity class that OpenSubWebView launches for a given request.
		/// </summary>
		protected abstract Type GetSubWebActivityType(UIRequestSubWebViewModel model); 

		public BaseWebActivity() : base()
		{
			JsRequestHandler = new JsRequestHandler(this);
			// The runtime type is passed, so the lookup is done against the concrete subclass
			// rather than BaseWebActivity.
			HandlerMethods = Handler.GetHandlerMethods(GetType());
			JavaScriptResult = new JavaScriptResult();
			UIStatus = new WebViewUIStatusModel();
		}

		/// <summary>
		/// On API 21 to 23 the assets are taken from Resources instead of the base activity.
		/// </summary>
		public override Android.Content.Res.AssetManager Assets
		{
			get
			{
				if (IsLollipop)
				{
					return base.Resources.Assets;
				}
				else
				{
					return base.Assets;
				}
			}
		}

		/// <summary>
		/// The order matters. The WebView check runs before SetContentView so that an unusable
		/// WebView never gets inflated. The layout must exist before FindViewById. The keyboard and
		/// offline listeners are attached only when the page is actually loaded.
		/// </summary>
		protected override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
            TraceableLogger.WebViewActivity.LogInfo();
			base.OnCreate(savedInstanceState);

			if (!EnsureWebViewPresent())
			{
				return;
			}

			SetContentView(LayoutResourceId);
			// get our UI controls from the loaded layout
			UIWebView = FindViewById<Android.Webkit.WebView>(UIWebViewResourceId);
            TraceableLogger.WebViewActivity.LogInfo("Calling PrepAndLoadWebView");
            // Passes the overridable load-started and load-failed hooks as callbacks.
            UIWebView.PrepAndLoadWebView(this, OnWebViewLoadStarted, OnWebViewLoadFailed); 

            mRootWindow = Window;
			mRootView = mRootWindow.DecorView.FindViewById(Android.Resource.Id.Content);
			// Every layout pass of the content view runs the keyboard detection below.
			mRootView.ViewTreeObserver.GlobalLayout += ViewTreeObserver_GlobalLayout;
			// Unsubscribed in OnDestroy, so the static host does not keep calling into a destroyed
			// activity.
			App.Host.IsOfflineStateChanged += Host_IsOfflineStateChanged; 
		}

		/// <summary>
		/// On API 26 and later, any LaunchAdjacent flag is cleared before every launch, so new
		/// activities do not open in an adjacent multi-window pane.
		/// </summary>
		public override void StartActivity(Android.Content.Intent intent)
		{
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
			{
				intent.RemoveFlags(ActivityFlags.LaunchAdjacent);
			}
			base.StartActivity(intent);
		}

		public override void OnAttachedToWindow()
		{
            TraceableLogger.WebViewActivity.LogInfo();
            base.OnAttachedToWindow();
		}

        protected override void OnStart()
		{
            TraceableLogger.WebViewActivity.LogInfo();
            base.OnStart();
		}

        protected override void OnResume()
		{
            TraceableLogger.WebViewActivity.LogInfo();
			base.OnResume();
            OnResumed?.Invoke(this, null);
		}

		protected override void OnPause()
		{
            TraceableLogger.WebViewActivity.LogInfo();
			base.OnPause();
		}

		protected override void OnStop()
		{
            TraceableLogger.WebViewActivity.LogInfo();
			base.OnStop();
		}

		protected override void OnRestart()
		{
            TraceableLogger.WebViewActivity.LogInfo();
			base.OnRestart();
		}

		protected override void OnDestroy()
		{
            TraceableLogger.WebViewActivity.LogInfo("Destroying activity");
			base.OnDestroy();
			App.Host.IsOfflineStateChanged -= Host_IsOfflineStateChanged;
		}

		#region Keyboard Handling Code

        /// <summary>
        /// Divides by the display density with no rounding. For example, 700 px at density 2.5
        /// gives 280 dp.
        /// </summary>
        public double ConvertPixelToDp(float px)
		{
			double density = Resources.DisplayMetrics.Density;
			return px / density;
		}

		/// <summary>
		/// Multiplies by the display density and rounds to two decimals. For example, 10 dp at
		/// density 2.625 gives 26.25 px.
		/// </summary>
		public double ConvertDpToPixel(float dp)
		{
			double scale = Resources.DisplayMetrics.Density;
			return Math.Round(dp * scale, 2);
		}

		#endregion

		#region Event Handling Code

		/// <summary>
		/// Compares the currently visible window frame with the baseline root view size to infer
		/// the soft keyboard state. For example, with a baseline of 1080x1800 and a visible frame
		/// of 1080x1100, it sends SHOW with a keyboard height of 700 px. At density 2.5 that is 280
		/// dp. When the frame returns to 1080x1800 it sends HIDE with a height of 0.
		/// </summary>
		void ViewTreeObserver_GlobalLayout(object s, EventArgs e)
		{
			Android.Graphics.Rect r = new Android.Graphics.Rect();

			// The visible frame shrinks when the keyboard covers the window, while the root view
			// size recorded as baseline does not include that change.
			mRootWindow.DecorView.GetWindowVisibleDisplayFrame(r);
			var height = r.Height();
			var width = r.Width();
			var keyboardEvent = KeyboardEvent.UNKNOW;
			// A rotation changes the width and height for reasons unrelated to the keyboard, so
			// the baseline is reset instead of reporting a false SHOW.
			if (initialOrientation.HasValue && initialOrientation != Resources.Configuration.Orientation)
			{
				initialOrientation = Resources.Configuration.Orientation;
				initialSize = new Size(mRootView.Width, mRootView.Height);
			}

			if (initialSize == null)
			{
				initialOrientation = Resources.Configuration.Orientation;
				initialSize = new Size(mRootView.Width, mRootView.Height);
			}
			else
			{

				// Any difference in width or height counts as the keyboard appearing. HIDE is sent
				// only when both dimensions match the baseline exactly again.
				if (!isKeyboardShown && initialSize.HasValue && (height != initialSize.Value.Height || width != initialSize.Value.Width))
				{
					isKeyboardShown = true;
					keyboardEvent = KeyboardEvent.SHOW;
				}
				else if (isKeyboardShown && initialSize.HasValue && (r.Height() == initialSize.Value.Height && r.Width() == initialSize.Value.Width))
				{
					isKeyboardShown = false;
					keyboardEvent = KeyboardEvent.HIDE;
				}
			};

			// Layout passes that do not change the keyboard state send nothing to the page.
			if (keyboardEvent == KeyboardEvent.UNKNOW)
			{
				return;
			}

			// The height difference is measured against the baseline, not against the previous
			// frame.
			var keyboardHeightPixel = initialSize.Value.Height - height;
			var keyboardHeight = ConvertPixelToDp(keyboardHeightPixel);
			var widthDp = ConvertPixelToDp(width);
			var eventType = keyboardEvent.ToString();

			var eventData = new
			{
				eventType,
				keyboardHeight,
				widthDp
			};


			// The page receives eventType as "SHOW" or "HIDE", together with the keyboard height
			// and the visible width, both in dp.
			JsRequestHandler.DispatchJsMessage("native.host.ui.keyboard", eventData);
		}

		#endregion

		#region Public Code

		/// <summary>
		/// Back is handled in priority order. An open web modal is closed first. Then web history
		/// is used, but only if a subclass turns off DisableWebViewHistoyBack. Otherwise the
		/// default Android back runs, which by default finishes the activity.
		/// </summary>
		public override void OnBackPressed()
		{
			// IsModalVisible comes from the last "status" handler call, and a null UIStatus counts
			// as no modal.
			if (UIStatus?.IsModalVisible ?? false)
			{
				// The page is asked to close its modal, and the back press goes no further.
				JsRequestHandler.DispatchJsMessage("native.host.ui.modal.close");
				return;
			}

			if (UIWebView != null && !DisableWebViewHistoyBack && UIWebView.CanGoBack())
			{
				UIWebView.GoBack();
			}
			else
			{
				base.OnBackPressed();
			}
		}

		/// <summary>
		/// Completes whichever pending entry was registered under the request code. This can be a
		/// sub web view task (from OpenSubWebView) or a raw callback (from
		/// StartActivityForResultAsync).
		/// </summary>
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Android.Content.Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Handle web view results
			if (SubActivityCompletionSources.ContainsKey(requestCode))
			{
				JToken result = null;
				// The result is left null when the child did not return Ok, when the "resultJson"
				// extra is empty, or when the extra is not valid JSON. A Close call in the child
				// with a null result sends the text "null", which parses to a JSON null.
				if (resultCode == Result.Ok)
				{
					string resultJson = data.GetStringExtra("resultJson");
					if (resultJson.IsNotEmpty())
					{
						try
						{
							result = Newtonsoft.Json.Linq.JToken.Parse(resultJson);
						}
						catch
						{
							// Not valid json.
						}
					}
				}

				// TrySetResult is used, so a task that is somehow already complete does not throw
				// here.
				SubActivityCompletionSources[requestCode].TrySetResult(result);
				SubActivityCompletionSources.Remove(requestCode);
			}

			// Handle action results
			if (SubActivityCompletionActions.ContainsKey(requestCode))
			{
				// Exceptions from the callback are swallowed so that the entry is still removed
				// below.
				try
				{
					// Call back with result and data
					SubActivityCompletionActions[requestCode]?.Invoke(resultCode, data);
				}
				catch
				{
					// Call back exception
				}

				SubActivityCompletionActions.Remove(requestCode);
			}
		}

		/// <summary>
		/// Essentials receives the result first, for its own permission API. The base activity is
		/// then notified. Finally any request made through RequestPermissionAsync with this code is
		/// completed.
		/// </summary>
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Null arrays become empty ones so that neither the downstream calls nor the LINQ
			// projection below receive null.
			if (permissions == null)
			{
				permissions = new string[0];
			}

			if (grantResults == null)
			{
				grantResults = new Android.Content.PM.Permission[0];
			}

			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			TaskCompletionSource<PermissionRequestResult[]> permissionRequestResultSource;
			// The entry is removed before it is completed, so each request code resolves at most
			// once.
			if (PermissionRequestResultSources.TryGetValue(requestCode, out permissionRequestResultSource))
			{
				PermissionRequestResultSources.Remove(requestCode);

				// Each permission is paired with the grant result at the same index, plus whether
				// Android would show a rationale for it now.
				var grantResultsArray =
					permissions.Select((permission, index) => new PermissionRequestResult(permission, grantResults[index], this.ShouldShowRequestPermissionRationale(permission))).ToArray();

				permissionRequestResultSource.TrySetResult(grantResultsArray);
			}
		}

		/// <summary>
		/// The task stays pending until Android calls OnRequestPermissionsResult with the same
		/// request code.
		/// </summary>
		public async Task<PermissionRequestResult[]> RequestPermissionAsync(params string[] permissions)
		{
			int requestCode = GetNextRequestCode();
			// The completion source is registered before the prompt is requested, so the callback
			// can always find it.
			var tcs = PermissionRequestResultSources[requestCode] = new TaskCompletionSource<PermissionRequestResult[]>();
			this.RunOnUiThread(() => this.RequestPermissions(permissions, requestCode));

			return await tcs.Task;
		}

		/// <summary>
		/// The script must be a member access on the page's NativeToJsMessageHandler. For example,
		/// "receive(x)" becomes "window.NativeToJsMessageHandler &amp;&amp;
		/// window.NativeToJsMessageHandler.receive(x)", which does nothing if the page has not
		/// defined that handler yet.
		/// </summary>
		public void ExecuteJs(string script)
		{
			script = $"window.NativeToJsMessageHandler && window.NativeToJsMessageHandler.{script}";
			// Evaluation is posted to the WebView's thread, and its result is delivered to the
			// shared JavaScriptResult callback. Nothing runs when the WebView is null.
			UIWebView?.Post(() => UIWebView.EvaluateJavascript(script, JavaScriptResult));
		}

        /// <summary>
        /// Dispatches a JavaScript request to the handler methods on this activity. The activity's
        /// own JsRequestHandler is what gets forwarded.
        /// </summary>
        public Task<JToken> Respond(string methodName, JToken request, IJsRequestHandler jsRequestHandler, System.Threading.CancellationToken cancellationToken = default)
        {
            return Handler.Respond(this, methodName, request, this.JsRequestHandler, cancellationToken);
        }
		
        protected virtual Task OnWebViewBecameVisible()
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Returns an already-completed task when the WebView already has the requested state.
        /// Otherwise the task completes only after the posted change is applied and the
        /// OnWebViewBecameVisible hook has finished.
        /// </summary>
        public Task Visibility(bool visible)
        {
            TraceableLogger.WebViewActivity.LogInfo($"Visible is {visible}");
            var visibility = visible ? ViewStates.Visible : ViewStates.Invisible;

            // Hiding uses Invisible rather than Gone, so the WebView keeps its layout space.
            if (UIWebView.Visibility == visibility) return Task.FromResult(0);

			var tcs = new TaskCompletionSource<bool>();
			
			UIWebView.Post (async () =>
	        {
		        UIWebView.Visibility = visibility;
		        // A failure in the hook is ignored, so that callers awaiting visibility are never
		        // left hanging.
		        try
		        {
			        if (visible)
			        {
				        await OnWebViewBecameVisible();
			        }
		        }
		        catch
		        {
		        }

		        tcs.TrySetResult(true);
	        });

			return tcs.Task;
		}

		/// <summary>
		/// Resets the UI Status to unload/clear any display elements
		/// </summary>
		public void ResetUIStatue()
        {
            // Replaces the whole status, so a modal is no longer considered visible when back is
            // pressed.
            UIStatus = new WebViewUIStatusModel();
        }
		protected virtual void OnWebViewLoadStarted()
        {
            // no base impl. 
        }
        protected virtual void OnWebViewLoadFailed()
        {
            // no base impl. 
        }
        protected virtual void OnWebViewImplementationNotFound()
        {
            // no base impl. 
        }

		#endregion

		#region Host Connectivity 

        /// <summary>
        /// Maps the host's offline flag onto the two overridable hooks. The base versions do
        /// nothing.
        /// </summary>
        private void Host_IsOfflineStateChanged(object sender, bool isOffline)
        {
            if(isOffline)
            {
                HandleWillBecomeOffline();
            }
            else
            {
                HandleWillBecomeOnline();
            }
        }

        protected virtual void HandleWillBecomeOnline()
        {
        }

        protected virtual void HandleWillBecomeOffline()
        {
        }

        #endregion

        #region Protected Code

        /// <summary>
        /// Safely starts an activity for result.
        /// </summary>
		public Task<(Result, Intent)> StartActivityForResultAsync(Intent intent)
		{
			// A code from the shared counter keeps this registration apart from the sub web view
			// and permission maps.
			var requestCode = GetNextRequestCode();
			var tcs = new TaskCompletionSource<(Result, Intent)>();
			// The callback is registered before the launch, so a result that arrives quickly is
			// not missed. OnActivityResult later passes it the result code and intent.
			SubActivityCompletionActions[requestCode] = (result, e) => tcs.TrySetResult((result, e));
			// If the launch itself throws, the task is faulted instead of waiting forever. The
			// registered callback then stays in the map.
			RunOnUiThread(() =>
			{
				try
				{
					StartActivityForResult(intent, requestCode);
				}
				catch (System.Exception e)
				{
					tcs.TrySetException(e);
				}
			});
			return tcs.Task;
		}

		/// <summary>
		/// Gets the next request code.
		/// </summary>
		/// <returns>The next request code.</returns>
		protected int GetNextRequestCode()
		{
			// Each call returns the current value and then increments it. The unchecked block lets
			// the counter wrap from int.MaxValue to int.MinValue instead of throwing.
			unchecked
			{
				// Callers may run on background threads, for example handler tasks, so the
				// increment is serialized.
				lock (NextRequestCodeLock)
				{
                    return LastRequestCode++;
				}
			}
		}

		#endregion

		#region Private code

		/// <summary>
		/// Decides whether OnCreate may continue. On failure it calls the
		/// OnWebViewImplementationNotFound hook and returns false. On success it only logs the
		/// WebView package, and any error during that lookup is logged and ignored.
		/// </summary>
		bool EnsureWebViewPresent()
		{
			bool isWebViewEnabled = IsWebViewEnabled();

			if (isWebViewEnabled)
			{
                TraceableLogger.WebViewActivity.LogInfo("Found WebView feature");
				// The below is informational
				try
				{
					PackageInfo info = null;

					// API 26 and later expose the WebView package directly. Older levels read it
					// through reflection on the platform WebViewFactory class.
					if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
					{
						info = Android.Webkit.WebView.CurrentWebViewPackage;
					}
					else
					{
                        var webViewFactoryClass = Java.Lang.Class.ForName("android.webkit.WebViewFactory");
						var getLoadedPackageInfoMethod = webViewFactoryClass.GetMethod("getLoadedPackageInfo");
						info = (PackageInfo)getLoadedPackageInfoMethod.Invoke(null);

                    }

					if (info != null)
					{
						TraceableLogger.WebViewActivity.LogInfo($"WebView implementation: {info.PackageName}@{info.VersionName}");

                    }
					else
					{
                        TraceableLogger.WebViewActivity.LogInfo($"Unable to find WebView implementation details.");
                    }
				}
				catch (Exception e)
				{
                    TraceableLogger.WebViewActivity.LogInfo($"failed to find WebView implementation details. {e}");
                }
			}
			else
			{
                TraceableLogger.WebViewActivity.LogInfo("No WebView implementation found.");
                OnWebViewImplementationNotFound();
            }

			return isWebViewEnabled;
		}

		/// <summary>
		/// Reports false when the device lacks the WebView system feature, or when touching
		/// CookieManager.Instance throws. Touching that instance forces the WebView implementation
		/// to initialize.
		/// </summary>
		bool IsWebViewEnabled()
		{
			try
			{
				// If there's no chromium WebView implementation, bail out early
				if (!PackageManager.HasSystemFeature(PackageManager.FeatureWebview))
				{
					return false;
				}

				// If the current WebView implementation is unusable, this will throw
				// some exception on initialization
				CookieManager instance = Android.Webkit.CookieManager.Instance;

				return true;
			}
			catch
			{
				// If anything goes wrong, just say that there's no WebView present
				return false;
			}
		}

        #endregion

        ///<summary>
        /// Indicates whether the OS wants dark mode UI
        /// </summary>
        bool? _DarkModeEnabled = null;
        /// <summary>
        /// Resolves in this order: the cached value, then the saved app preference, then the system
        /// night mode. The first value found is cached for the life of the activity.
        /// </summary>
        public bool PrefersDarkMode
        {
            get
            {
                if (this._DarkModeEnabled != null) return this._DarkModeEnabled.Value;

                // A preference stored through the setter takes priority over the system setting.
                var prefState = DarkModeHelper.GetDarkModePreference();
                if (prefState != DarkModeState.Unspecified)
                {
                    this._DarkModeEnabled = prefState == DarkModeState.Enabled;
                    return this._DarkModeEnabled.Value;
                }

                // Try to using operating system setting default
                if ((int)Build.VERSION.SdkInt >= 8)
                {
                    //Check if device is in dark mode or not.
                    var currentNightMode = ApplicationContext.Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask;

                    // Only a night mode of yes or no is accepted. Any other value, such as
                    // undefined, throws NotSupportedException from the getter.
                    switch (currentNightMode)
                    {
                        case Android.Content.Res.UiMode.NightNo:
                            this._DarkModeEnabled = false;
                            break;
                        case Android.Content.Res.UiMode.NightYes:
                            this._DarkModeEnabled = true;
                            break;
                        default:
                            throw new NotSupportedException($"UiMode {currentNightMode} not supported");
                    }
                }
                else
                {
                    this._DarkModeEnabled = false;
                }

                return _DarkModeEnabled.Value;
            }

            set
            {
                // Updates the cache and persists the choice, so later lookups skip the system
                // setting.
                this._DarkModeEnabled = value;
                DarkModeHelper.SetDarkModePreference(value ? DarkModeState.Enabled : DarkModeState.Disabled);
            }
        }

        /// <summary>
        /// Returns the resolved dark mode as a JSON boolean.
        /// </summary>
        [HandlerMethod("get-dark-mode-state")]
        public Task<JToken> GetDarkMode(JToken model)
        {
            return Task.FromResult<JToken>(PrefersDarkMode);
        }

        [HandlerMethod("set-dark-mode-state")]
        public Task<JToken> SetDarkMode(JToken model)
        {
            // A null model, or one where "enabled" resolves to null, turns dark mode off.
            bool newSetting = model?.Value<bool>("enabled") ?? false;
            PrefersDarkMode = newSetting;
            return Task.FromResult<JToken>(JToken.FromObject(true));
        }

        #region Handlers


        /// <summary>
        /// The task completes with true whether the alert is confirmed or dismissed.
        /// </summary>
        [HandlerMethod("alert")]
        public Task<Newtonsoft.Json.Linq.JToken> Alert(UIRequestAlertModel model)
        {
            var tcs = new TaskCompletionSource<JToken>();



            this.RunOnUiThread(() =>
            {
                try
                {
                    // ShowAlert posts to the UI thread again, so the dialog is shown on a later UI
                    // loop pass.
                    ShowAlert(model, () => tcs.TrySetResult(true), () => tcs.TrySetResult(true));
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });

            return tcs.Task;

        }
        /// <summary>
        /// Opens the app's system settings screen through Essentials and completes with true once
        /// the call returns.
        /// </summary>
        [HandlerMethod("open-device-settings")]
        public Task<Newtonsoft.Json.Linq.JToken> OpenSettings(JToken model)
        {
            var tcs = new TaskCompletionSource<JToken>();
            this.RunOnUiThread(() =>
            {
                try
                {
                    AppInfo.ShowSettingsUI();
                    tcs.TrySetResult(true);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Exposes Confirm to the page, with the bool result converted implicitly to a JSON boolean
        /// and dismissal counting as false.
        /// </summary>
        [HandlerMethod("confirm")]
        public async Task<JToken> ConfirmHandle(UIRequestConfirmModel model)
        {
            return await Confirm(model);
        }

		/// <summary>
		/// Resolves true for the yes button, false for the no button, and resultOnDismiss when the
		/// dialog is dismissed in another way. A button press resolves the task first, so the
		/// dismiss that follows it cannot change the answer.
		/// </summary>
		public Task<bool> Confirm(UIRequestConfirmModel model, bool resultOnDismiss = false)
        {
            var tcs = new TaskCompletionSource<bool>();
            this.RunOnUiThread(() =>
            {
                try
                {
                    // app Compat
                    using (var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this))
                    {
                        if (!string.IsNullOrWhiteSpace(model.Subject))
                        {
                            builder.SetTitle(model.Subject);
                        }

                        if (!string.IsNullOrWhiteSpace(model.Message))
                        {
                            builder.SetMessage(model.Message);
                        }

                        // A destructive confirmation puts "yes" on the neutral button instead of
                        // the positive one.
                        if (model.Destructive)
                        {
                            builder.SetNeutralButton(model.YesButton, (sender, args) =>
                            {
                                tcs.TrySetResult(true);
                            });
                        }
                        else
                        {
                            builder.SetPositiveButton(model.YesButton, (sender, args) =>
                            {
                                tcs.TrySetResult(true);
                            });
                        }

                        builder.SetNegativeButton(model.NoButton, (sender, arg) =>
                        {
                            tcs.TrySetResult(false);
                        });

                        // This covers the back key and touches outside the dialog.
                        builder.SetOnDismissListener(new DialogInterfaceOnDismissListener(() => tcs.TrySetResult(resultOnDismiss)));

                        builder.Show();
                    }
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Lets the page show or hide its own WebView. The call returns after the change has been
        /// applied on the UI thread.
        /// </summary>
        [HandlerMethod("visibility")]
		public async Task<Newtonsoft.Json.Linq.JToken> Visibility(Newtonsoft.Json.Linq.JToken model)
        {
            TraceableLogger.WebViewActivity.LogInfo("Handler called");
	        // A null model yields false, which hides the WebView.
	        bool visible = model?.Value<bool>("visible") ?? false;
	        await Visibility(visible);
			return await Task.FromResult(true);
		}

		/// <summary>
		/// The page reports its UI state here. The stored modal flag drives OnBackPressed.
		/// </summary>
		[HandlerMethod("status")]
        public Task<Newtonsoft.Json.Linq.JToken> ModalsState(JToken model)
        {
            // Update the internal UIStatus panel
            UIStatus = model.ToObject<WebViewUIStatusModel>() ?? new WebViewUIStatusModel();

            // Whatever was sent, the reply is always true; a null deserialization is replaced with
            // a fresh default status.
            return Task.FromResult<JToken>(true);
        }

        /// <summary>
        /// Awaits the service call and replies true.
        /// </summary>
        [HandlerMethod("feedback")]
        public async Task<JToken> ShowInstabug(JToken model)
        {
            await BrateVik.Mobile.Core.Droid.Services.InstabugService.Show();
            return true;
        }

        /// <summary>
        /// Awaits the bug reporting service and replies true.
        /// </summary>
        [HandlerMethod("report-bug")]
        public async Task<JToken> ShowInstabugBugReporting(JToken model)
        {
            await BrateVik.Mobile.Core.Droid.Services.InstabugService.ReportBug();
            return true;
        }

        /// <summary>
        /// Forwards the deserialized request to the host UI service with an empty anchor rectangle,
        /// and returns that service's result as JSON.
        /// </summary>
        [HandlerMethod("share-text")]
        public async Task<JToken> ShareText(JToken model)
        {
            ShareTextRequestModel requestModel = model?.ToObject<ShareTextRequestModel>();
            return JToken.FromObject(await App.Host.UIService.ShareText(requestModel, Rectangle.Empty));
        }

        /// <summary>
        /// Unlike most handlers, this one receives the caller's request handler and cancellation
        /// token and passes them to the share service.
        /// </summary>
        [HandlerMethod("share-file")]
        public async Task<JToken> ShareRemoteFile(JToken model, IJsRequestHandler jsRequestHandler, CancellationToken cancellationToken = default)
        {
            var requestModel = model.ToObject<SharedRemoteFileRequestModel>();
            return JToken.FromObject(await App.Host.UIService.ShareRemoteFile(requestModel, jsRequestHandler, cancellationToken, System.Drawing.Rectangle.Empty));
        }

        [HandlerMethod("send-email")]
        public async Task<JToken> SendEmail(JToken model)
        {
            var sendModel = model?.ToObject<SendEmailRequestModel>();
            return JToken.FromObject(await App.Host.UIService.SendEmail(sendModel));
        }

        /// <summary>
        /// Forwards the request to the host UI service and returns its result.
        /// </summary>
        [HandlerMethod("open-url")]
        public async Task<JToken> OpenUrl(JToken model)
        {
            var openModel = model.ToObject<OpenUrlRequestModel>();
            // The activity's current dark mode preference overrides any value sent by the page.
            openModel.DarkMode = this.PrefersDarkMode;

            return JToken.FromObject(await App.Host.UIService.OpenUrl(openModel));
        }

        /// <summary>
        /// Only checks whether the URL can be handled, without opening anything, and returns the
        /// answer as a JSON boolean.
        /// </summary>
        [HandlerMethod("can-open-custom-url")]
        public Task<JToken> CanOpenCustomUrl(CanOpenCustomUrlRequestModel request)
        {
            var url = request.CustomURL?.Trim();

            return Task.FromResult(JToken.FromObject(CanOpenCustomUrl(url, false)));
        }

        /// <summary>
        /// Opens the custom URL if a handler exists, otherwise tries the fallback URL. It returns
        /// false only when neither can be resolved.
        /// </summary>
        [HandlerMethod("open-custom-url")]
        public Task<JToken> OpenCustomUrl(OpenCustomUrlRequestModel request)
        {
            if (CanOpenCustomUrl(request.CustomURL, true)) return Task.FromResult(JToken.FromObject(true));

            if (CanOpenCustomUrl(request.FallbackUrl, true)) return Task.FromResult(JToken.FromObject(true));

            return Task.FromResult(JToken.FromObject(false));
        }

		/// <summary>
		/// Checks to see if a custum URL can be opened.
		/// 
		/// Many (random) pages have been seen using the simple "iOS" check to work, which is a problem for other platforms.
		/// </summary>
		/// <returns><c>true</c>, if open custom URL was caned, <c>false</c> otherwise.</returns>
		/// <param name="url">URL.</param>
		/// <param name="openIfPossible">If set to <c>true</c> open if possible.</param>
		public bool CanOpenCustomUrl(string url, bool openIfPossible)
        {
            // Blank or relative URLs are rejected before the package manager is queried.
            if (string.IsNullOrWhiteSpace(url)) return false;

            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute)) return false;

            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(url));

            // API 33 and later require the ResolveInfoFlags overload. Older levels use the integer
            // flags overload.
            var resolveInfo = Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Tiramisu
                ? PackageManager.ResolveActivity(intent, PackageManager.ResolveInfoFlags.Of(0))
                : PackageManager.ResolveActivity(intent, PackageInfoFlags.Activities);

            // No activity could be found to handler the URL
            if (resolveInfo == null) return false;

            // The launch is queued on the main thread, so true is returned before the target
            // activity actually starts.
            if (openIfPossible)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    (this as Context).StartActivity(intent, null);
                });
            }

            // we did it!
            return true;
        }

        /// <summary>
        /// Starts a child web activity that receives the request as JSON under
        /// SubWebViewExtrasName.
        /// </summary>
        [HandlerMethod("open-sub-webview")]
        public Task<JToken> OpenSubWebView(UIRequestSubWebViewModel model)
        {
            // The subclass picks the activity type for each request.
            Type type = GetSubWebActivityType(model);

            Android.Content.Intent intent = new Android.Content.Intent(this, type);
            intent.PutExtra(SubWebViewExtrasName, JObject.FromObject(model).ToString());

            // When the caller waits, the task resolves with the JSON the child passes to Close. It
            // resolves with null if the child ends without an Ok result. Otherwise the call
            // replies true as soon as the activity is started.
            if (model.WaitUntilClosed)
            {
				var requestCode = GetNextRequestCode();
                var tcs = new TaskCompletionSource<JToken>();
                SubActivityCompletionSources[requestCode] = tcs;
                StartActivityForResult(intent, requestCode);
                return tcs.Task;
            }
            else
            {
                StartActivity(intent);
                return Task.FromResult<JToken>(JToken.FromObject(true));
            }
        }

        /// <summary>
        /// Ends this activity as a sub web view. The parent's OnActivityResult reads the
        /// "resultJson" extra and completes the waiting OpenSubWebView task.
        /// </summary>
        [HandlerMethod("close")]
        public Task<JToken> Close(JToken result)
        {
            Android.Content.Intent resultIntent = new Android.Content.Intent();
            // A null result is written as JSON null, so the extra is always present.
            resultIntent.PutExtra("resultJson", (result ?? JValue.CreateNull()).ToString());

            SetResult(Result.Ok, resultIntent);
            Finish();

            return Task.FromResult(JToken.FromObject(true));
        }

        /// <summary>
        /// Maps the system font scale to a zoom level in the range 0 to 3. Each 15 percent of scale
        /// above 100 percent adds one level, rounded up.
        /// </summary>
        [HandlerMethod("get-zoom-level")]
        public async Task<JToken> GetZoomLevel(JToken e)
        {
			var res = Resources;
			var fontScale = res.Configuration.FontScale;

			var maxZoomLevel = 15;
			// For example, a font scale of 1.25 gives 25 / 15 = 1.67, which rounds up to 2. A
			// scale of 1.0 gives 0. A scale below 1.0 gives a negative number.
			var currentZoomLevel = (int)System.Math.Ceiling(((fontScale * 100) - 100) / maxZoomLevel);

			var minValue = 0;
			var maxValue = 3; // Too much zoom makes page content unreadable. 
            // Clamped to between 0 and 3. A scale of 0.85 gives 0, and a scale of 2.0, which
            // computes to 7, gives 3.
            var zoomLevel = Math.Max(minValue, Math.Min(maxValue, currentZoomLevel));
            return await Task.FromResult(zoomLevel);
        }

		#endregion

        #region AlertErrors
        /// <summary>
        /// Shows a single-button alert on the UI thread. The callback runs when the button is
        /// pressed, and onDismiss runs whenever the dialog closes.
        /// </summary>
        protected void ShowAlert(UIRequestAlertModel model, System.Action callback = null, System.Action onDismiss = null)
		{
			RunOnUiThread(() =>
			{
				// AppCompat
				using (var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this))
				{
                    if (!string.IsNullOrWhiteSpace(model.Subject))
                    {
                        builder.SetTitle(model.Subject);
                    }

                    if (!string.IsNullOrWhiteSpace(model.Message))
                    {
                        builder.SetMessage(model.Message);
                    }

                    // An empty or null button label is passed straight to the builder.
                    builder.SetPositiveButton(model.Button, (sender, args) =>
					{
						callback?.Invoke();
					});

					// The listener receives onDismiss even when it is null.
					DialogInterfaceOnDismissListener dismissListener = new DialogInterfaceOnDismissListener(onDismiss);
					builder.SetOnDismissListener(dismissListener);

					builder.Show();
				}
			});
		}
        #endregion
    }
}

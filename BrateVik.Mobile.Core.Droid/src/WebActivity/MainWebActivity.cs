/*
 * Main activity that loads the bundled web app from the assets folder and reports fatal start-up
 * problems. After creation it starts a 30-second timer that opens the issue-report prompt unless
 * the web view becomes visible first. A load failure or a missing WebView implementation shows an
 * alert whose dismissal opens the same prompt. Lifecycle and connectivity changes are passed to
 * the page as named JavaScript messages.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using BrateVik.Mobile.Core.Droid.Services;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models.UI;

namespace BrateVik.Mobile.Core.Droid.WebActivity
{
  public class MainWebActivity : BaseWebActivity
  {
    public override string WebViewUrl => "file:///android_asset/web-app/index.html";
    public override int LayoutResourceId => Resource.Layout.activity_main;
    public override int UIWebViewResourceId => Resource.Id.webview;
    public override int DelayWebContentDisplay { get; set; } = 5000;

    public bool ShouldPromptInstabug { get; private set; }

    protected override System.Type GetSubWebActivityType(UIRequestSubWebViewModel model) => typeof(SubWebActivity);

    protected override void OnCreate(Bundle savedInstanceState)
    {
      // Theme and status bar color are set before base.OnCreate so they are in place before any
      // view is created there; SetStatusBarColor needs API 21 (Lollipop) or later.
      SetTheme(Resource.Style.AppTheme_MainActivity);

      if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
      {
        var color = Resources.GetString(Resource.Color.navigationBarColor);
        Window.SetStatusBarColor(Android.Graphics.Color.ParseColor(color));
      }

      base.OnCreate(savedInstanceState);

      BrateVik.Mobile.Core.Droid.AndroidHost.InitializeXamarinEssentials(this, savedInstanceState);

      // The prompt timer is armed only when the web view exists.
      if (UIWebView != null)
      {
        this.ShouldPromptInstabug = true;
        this.SetInstabugPromptTimer();
      }
    }

    private void SetInstabugPromptTimer()
    {
      Task.Factory.StartNew(async () =>
      {
        // Runs on the thread pool; after 30000 ms the prompt appears only if ShouldPromptInstabug
        // is still set, that is, neither a visible web view nor an earlier prompt has cleared it.
        await Task.Delay(30000);

        if (this.ShouldPromptInstabug == false)
        {
          return;
        }

        this.ShowInstabugForFatalError();
      });
    }

    private void ShowInstabugForFatalError()
    {
      // Clearing the flag first keeps a pending timer from showing the prompt a second time.
      this.ShouldPromptInstabug = false;
      InstabugService.Show();
      InstabugService.SetInvocationEvents(true);
    }

    private void CancelInstabugPromptTimer()
    {
      // Invocation events are turned off even when the flag is already clear.
      InstabugService.SetInvocationEvents(false);

      if (this.ShouldPromptInstabug == false)
      {
        return;
      }

      this.ShouldPromptInstabug = false;
    }

    protected override void OnPause()
    {
      base.OnPause();

      JsRequestHandler.DispatchJsMessage("native.host.ui.paused");
      JsRequestHandler.DispatchJsMessage("native.host.ui.background");

      // Going to the background also persists the recent activities of the handler registered
      // under "recentActivities" and "global".
      BackgroundService.InBackground = true;

      var recentActivityHandler = App.GetRegisteredHandler<ActivitySnapshotHandler>("recentActivities", "global");
      recentActivityHandler.PersistLastScopeActivities();
    }

    protected override void OnResume()
    {
      base.OnResume();

      JsRequestHandler.DispatchJsMessage("native.host.ui.resumed");
      JsRequestHandler.DispatchJsMessage("native.host.ui.foreground");

      BackgroundService.InBackground = false;
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
    {
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    protected override Task OnWebViewBecameVisible()
    {
      this.CancelInstabugPromptTimer();

      return base.OnWebViewBecameVisible();
    }

    protected override void OnWebViewLoadFailed()
    {
      var model = new UIRequestAlertModel
      {
        Subject = "Unable to start the app.",
        Message = "Failed to load main view.",
        Button = "Report issue"
      };

      // The alert's single button leads straight to the report prompt once the alert is dismissed.
      this.ShowAlert(model, onDismiss: this.ShowInstabugForFatalError);
    }

    protected override void OnWebViewImplementationNotFound()
    {
      var model = new UIRequestAlertModel
      {
        Subject = "Unable to start the app.",
        Message = "Required system components are missing.\nThis might be a temporary issue, please try again later.",
        Button = "Close"
      };
      this.ShowAlert(model, onDismiss: this.ShowInstabugForFatalError);
    }

    protected override void HandleWillBecomeOnline()
    {
      JsRequestHandler.DispatchJsMessage("native.host.ui.online");
    }

    protected override void HandleWillBecomeOffline()
    {
      JsRequestHandler.DispatchJsMessage("native.host.ui.offline");
    }
  }
}

/*
 * Secondary web activity whose URL, title, history, link and display-delay settings all come from
 * a JSON request passed in the intent. It adds a toolbar with an up button, a progress bar shown
 * while loading, and a dialog that closes the activity when the content fails to load. On destroy,
 * the web view is detached and cleared.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using BrateVik.Core.Extensions;
using BrateVik.Mobile.Core.Models.UI;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Droid.WebActivity
{
  [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.MainActivity", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
  public class SubWebActivity : BaseWebActivity
  {
    public override int LayoutResourceId => Resource.Layout.activity_subweb;
    public override int UIWebViewResourceId => Resource.Id.subWebView_webview;
    public UIRequestSubWebViewModel SubWebViewRequest { get; private set; }
    public override string WebViewUrl => this.SubWebViewRequest?.Url;
    public override bool DisableWebViewHistoyBack => this.SubWebViewRequest?.DisableHistoy ?? false;
    public override int DelayWebContentDisplay => this.SubWebViewRequest?.DelayWebContentDisplay ?? 0;
    public override bool EnableWebContentLinks => this.SubWebViewRequest.EnableWebContentLinks;

    /// <summary>
    /// Nested sub web views open in this same activity type.
    /// </summary>
    protected override Type GetSubWebActivityType(UIRequestSubWebViewModel model) => base.GetType();

    protected override void OnCreate(Bundle savedInstanceState)
    {
      // The request is parsed before base.OnCreate so each override that reads SubWebViewRequest
      // already has it when the base runs.
      var requestString = this.Intent.GetStringExtra(SubWebViewExtrasName);
      this.SubWebViewRequest = JObject.Parse(requestString).ToObject<UIRequestSubWebViewModel>();

      base.OnCreate(savedInstanceState);

      var toolbar = this.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.subWebView_toolbar);
      this.SetSupportActionBar(toolbar);
      this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
      this.SupportActionBar.Title = this.SubWebViewRequest?.Title ?? string.Empty;
      // The title is shown only when the request gives a non-empty one.
      this.SupportActionBar.SetDisplayShowTitleEnabled(this.SubWebViewRequest?.Title.IsNotEmpty() == true);
    }

    protected override void OnDestroy()
    {
      this.DestroyWebView();

      base.OnDestroy();
    }

    public void DestroyWebView()
    {
      // The view is taken out of its parent first, then cleared, left on a blank page and paused.
      var parent = (ViewGroup)this.UIWebView.Parent;
      parent.RemoveView(this.UIWebView);
      this.UIWebView.ClearHistory();
      // Clearing with disk files acts on the app-wide WebView cache, so files cached by the main
      // web view go too.
      this.UIWebView.ClearCache(includeDiskFiles: true);
      this.UIWebView.LoadUrl("about:blank");
      this.UIWebView.OnPause();
      this.UIWebView.RemoveAllViews();
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      // The toolbar's up arrow closes this activity instead of going back in the web view's
      // history.
      if (item.ItemId == Android.Resource.Id.Home)
      {
        this.Finish();

        return true;
      }

      return base.OnOptionsItemSelected(item);
    }

    protected override void OnWebViewLoadStarted()
    {
      ProgressBar progressBar = this.FindViewById<ProgressBar>(Resource.Id.subWebView_progressbar);
      // Visibility is changed through Post on the progress bar's own thread.
      progressBar.Post(() => progressBar.Visibility = ViewStates.Visible);
    }

    protected override void OnWebViewLoadFailed()
    {
      ProgressBar progressBar = this.FindViewById<ProgressBar>(Resource.Id.subWebView_progressbar);
      progressBar.Post(() => progressBar.Visibility = ViewStates.Invisible);

      this.RunOnUiThread(() =>
      {
        // The builder is disposed after Show, while the dialog it built stays up; its Close button
        // finishes the activity.
        using (AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this))
        {
          alert.SetMessage("Unable to load this content.");
          alert.SetPositiveButton("Close", (sender, args) =>
          {
            this.Finish();
          });

          alert.Show();
        }
      });
    }
  }
}

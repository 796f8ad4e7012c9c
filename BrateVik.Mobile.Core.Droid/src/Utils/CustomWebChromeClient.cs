/*
 * Handles a WebView page's requests for device access: media capture permissions, console logging
 * and file uploads. Media requests are granted only for the activity's own origin, and only when
 * the app already holds the matching Android permissions. A file upload runs ShowFileChooser in
 * the background. It asks for storage access, and for camera access when a photo could satisfy the
 * input. It then offers a file picker and a camera intent in one chooser and turns the activity
 * result into URIs. The page's callback is answered on every path, with an empty array when
 * nothing was chosen or a step failed, and a capture file left empty is removed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Webkit;
using AndroidX.Core.Content;
using BrateVik.Core.Extensions;
using BrateVik.Mobile.Core.Models.UI;
using Java.IO;
using Xamarin.Essentials;
using Permissions = Xamarin.Essentials.Permissions;

namespace BrateVik.Mobile.Core.Droid.Utils
{
  public class CustomWebChromeClient : WebChromeClient
  {
    private IAndroidWebViewWrapper WebViewWrapper { get; }
    private WebActivity.BaseWebActivity BaseWebActivity => WebViewWrapper.GetActivity() as WebActivity.BaseWebActivity;
    private WebView UIWebView => this.WebViewWrapper.UIWebView;

    public CustomWebChromeClient(IAndroidWebViewWrapper webViewWrapper)
    {
      this.WebViewWrapper = webViewWrapper;
    }

    public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
    {
      TraceableLogger.WebViewActivity.LogInfo($"{consoleMessage.InvokeMessageLevel()} {consoleMessage.LineNumber()}: {consoleMessage.Message()}");

      return base.OnConsoleMessage(consoleMessage);
    }

    public override void OnPermissionRequest(PermissionRequest request)
    {
      try
      {
        var requestedResources = request.GetResources();
        var origin = request.Origin?.ToString();

        // The request is handled here only when the activity URL starts with the requesting
        // origin, compared without case; an empty origin or any other origin goes to the base
        // handler.
        if (origin.IsEmpty() || this.BaseWebActivity.WebViewUrl.StartsWith(origin, StringComparison.OrdinalIgnoreCase) == false)
        {
          base.OnPermissionRequest(request);
          return;
        }

        var hasRequredPermissions = false;

        foreach (var resource in requestedResources)
        {
          // Each resource must be audio or video capture, and the matching app permission must
          // already be granted; any other resource gives false, and the first false ends the loop.
          // With audio plus video requested but only RecordAudio granted, the whole request is
          // denied, and a request listing no resources is denied too.
          hasRequredPermissions = resource switch
          {
            "android.webkit.resource.AUDIO_CAPTURE" => this.BaseWebActivity.CheckSelfPermission(Manifest.Permission.RecordAudio) == Permission.Granted,
            "android.webkit.resource.VIDEO_CAPTURE" => this.BaseWebActivity.CheckSelfPermission(Manifest.Permission.Camera) == Permission.Granted,
            _ => false
          };

          if (hasRequredPermissions == false)
          {
            break;
          }
        }

        if (hasRequredPermissions)
        {
          request.Grant(requestedResources);
        }
        else
        {
          request.Deny();
        }
      }
      catch
      {
        // An exception while checking also ends in a denial, so the request is always answered.
        request.Deny();
      }
    }

    public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
    {
      // Started without awaiting; returning true tells the WebView the callback is answered later,
      // which ShowFileChooser does as its last step.
      this.ShowFileChooser(webView, filePathCallback, fileChooserParams);

      return true;
    }

    private async Task ShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
    {
      var callback = filePathCallback;
      Android.Net.Uri[] results = null;
      File tempCaptureFile = null;

      try
      {
        var targetIntents = new Intent[2];
        var captureIntent = new Intent(MediaStore.ActionImageCapture);

        var accept = fileChooserParams.GetAcceptTypes();
        var cameraImageTypes = new[] { "*", "image", ".jpg" };
        // With no accept types a photo is assumed acceptable; otherwise some type must start with
        // "*", "image" or ".jpg", so "image/png" qualifies and "application/pdf" alone does not.
        var capture = accept?.Any() == true ? accept.Any(x => cameraImageTypes.Any(x.StartsWith)) : true;
        // The capture attribute can switch the camera on, but only when some installed app can
        // handle the capture intent.
        capture = (fileChooserParams.IsCaptureEnabled || capture) && captureIntent.ResolveActivity(this.BaseWebActivity.PackageManager) != null;

        var (filesPermission, cameraPermission) = await MainThread.InvokeOnMainThreadAsync(() => this.GetFileChooserPermissions(capture));

        // With neither permission the settings prompt is shown without waiting, no intent is
        // added, and the callback receives an empty array.
        if (filesPermission == false && cameraPermission == false)
        {
          this.ShowNoPermissionPrompt();
        }

        if (filesPermission)
        {
          var getFileIntent = new Intent(Intent.ActionGetContent);
          getFileIntent.AddCategory(Intent.CategoryOpenable);
          getFileIntent.SetType("*/*");

          if (accept?.Any() == true)
          {
            getFileIntent.PutExtra(Intent.ExtraMimeTypes, accept);
          }

          if (fileChooserParams.Mode == ChromeFileChooserMode.OpenMultiple)
          {
            getFileIntent.PutExtra(Intent.ExtraAllowMultiple, true);
          }

          targetIntents[0] = getFileIntent;
        }

        if (cameraPermission)
        {
          tempCaptureFile = this.CreateTempImageFile();
          // GetUriForFile needs this authority to match a FileProvider registered for the app;
          // otherwise it throws and the upload ends in the catch below.
          var authorities = this.BaseWebActivity.ApplicationContext.PackageName + ".fileProvider";
          var capturedImageUri = FileProvider.GetUriForFile(this.BaseWebActivity, authorities, tempCaptureFile);

          captureIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
          captureIntent.AddFlags(ActivityFlags.GrantWriteUriPermission);
          captureIntent.PutExtra(MediaStore.ExtraOutput, capturedImageUri);

          targetIntents[1] = captureIntent;
        }

        var intents = targetIntents
          .Where(x => x != null)
          .ToArray();

        if (intents.Any())
        {
          var fileSelect = App.Providers.Locale.GetLabel("labels.file-upload.file-input-upload-file", "Select file");
          // The first available intent becomes the chooser target and any other is offered as an
          // extra entry, so with only camera permission the chooser holds just the camera.
          var intent = Intent.CreateChooser(intents.First(), fileSelect);

          if (intents.Length > 1)
          {
            intent.PutExtra(Intent.ExtraInitialIntents, intents.Skip(1).Cast<IParcelable>().ToArray());
          }

          var (resultCode, data) = await this.BaseWebActivity.StartActivityForResultAsync(intent);

          results = GetUriFromResult(resultCode, data, fileChooserParams, tempCaptureFile);
        }
      }
      catch (Exception ex)
      {
        App.LogError(new Exception("ShowFileChooser failed.", ex).ToString());
      }
      finally
      {
        try
        {
          // A file holding a taken photo is kept; a capture file that is still empty, as after a
          // cancel or a picked file, is deleted.
          if (tempCaptureFile?.Exists() == true && FileNotEmpty(tempCaptureFile) == false)
          {
            tempCaptureFile.Delete();
          }
        }
        catch (Exception ex)
        {
          App.LogError(new Exception("ShowFileChooser cleanup failed.", ex).ToString());
        }
      }

      // Posted to the WebView's thread; null results become an empty array so the page's file
      // input is answered on every path.
      webView.Post(() => callback.OnReceiveValue(results ?? Array.Empty<Android.Net.Uri>()));
    }

    /// <summary>
    /// Storage read access is always requested; the camera is requested only when capture comes in
    /// true, so the returned capture flag stays false when no photo was wanted.
    /// </summary>
    private async Task<(bool files, bool capture)> GetFileChooserPermissions(bool capture)
    {
      var files = await this.EnsurePermission<Permissions.StorageRead>();

      if (capture)
      {
        capture = await this.EnsurePermission<Permissions.Camera>();
      }

      return (files, capture);
    }

    /// <summary>
    /// Returns true only for Granted: the current status is checked first, the user is asked only
    /// when it is not granted, and any exception counts as Denied and is logged.
    /// </summary>
    private async Task<bool> EnsurePermission<TPermission>() where TPermission : Permissions.BasePermission, new()
    {
      var permissionType = typeof(TPermission);
      var status = PermissionStatus.Unknown;

      try
      {
        status = await Permissions.CheckStatusAsync<TPermission>();

        if (status != PermissionStatus.Granted)
        {
          status = await Permissions.RequestAsync<TPermission>();
        }
      }
      catch (Exception ex)
      {
        status = PermissionStatus.Denied;
        App.LogError(new Exception($"EnsurePermission for '{permissionType.Name}' failed.", ex).ToString());
      }

      return status == PermissionStatus.Granted;
    }

    private async Task ShowNoPermissionPrompt()
    {
      var labelProvider = App.Providers.Locale;

      var model = new UIRequestConfirmModel
      {
        Message = labelProvider.GetLabel("labels.permissions.enable-file-access-from-settings"),
        NoButton = labelProvider.GetLabel("labels.generic.open-settings"),
        YesButton = labelProvider.GetLabel("labels.generic.close"),
        Destructive = true
      };

      // The Yes button is labelled close and the No button open settings, so a false answer opens
      // the app's settings page, while dismissing the dialog counts as true and opens nothing.
      var openSettings = await this.BaseWebActivity.Confirm(model, resultOnDismiss: true);

      if (openSettings == false)
      {
        AppInfo.ShowSettingsUI();
      }
    }

    private Android.Net.Uri[] GetUriFromResult(Result resultCode, Intent data, FileChooserParams fileChooserParams, File tempImageFile)
    {
      var results = Array.Empty<Android.Net.Uri>();

      if (resultCode != Result.Ok)
      {
        return results;
      }

      // A capture file with content wins over the intent data, because the camera writes its photo
      // to the file given as output, not into the result.
      if (FileNotEmpty(tempImageFile))
      {
        // Camera capture image
        results = new[] { Android.Net.Uri.FromFile(tempImageFile) };
      }
      else if (data != null)
      {
        var uri = data.Data;
        var clipData = data.ClipData;

        // A single pick arrives as Data and goes through the platform parser; a multiple pick
        // arrives as ClipData with one URI per item. With neither, the array stays empty.
        if (uri != null)
        {
          results = FileChooserParams.ParseResult((int)resultCode, data) ?? Array.Empty<Android.Net.Uri>();
        }
        else if (clipData != null)
        {
          results = new Android.Net.Uri[clipData.ItemCount];

          for (var i = 0; i < clipData.ItemCount; i++)
          {
            results[i] = clipData.GetItemAt(i).Uri;
          }
        }
      }

      return results;
    }

    private File CreateTempImageFile()
    {
      // The prefix carries a timestamp to the second, and CreateTempFile adds a unique part after
      // it, so two captures in the same second still get different names.
      var timestamp = $"JPEG_{DateTime.Now:yyyyMMdd_HHmmss}_";
      var storageDir = this.BaseWebActivity.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
      return File.CreateTempFile(timestamp, ".jpg", storageDir);
    }

    /// <summary>
    /// True only for an existing file longer than 10 bytes; a newly created temp file has 0 bytes,
    /// so it counts as empty until the camera writes to it.
    /// </summary>
    private bool FileNotEmpty(File file) =>
      // Bug on Android 9
      // OutOfMemoryError when writing a bitmap to the temporary file
      // See solution: https://github.com/react-native-community/react-native-image-picker/issues/1412#issuecomment-720855187
      (file?.Exists() ?? false) && (file?.Length() ?? 0) > 10;
  }
}

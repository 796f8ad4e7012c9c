/*
 * Turns the page's share, e-mail and link requests into Android intents and starts them from the
 * application context. Each method answers as soon as its intent is started, so true means the
 * chooser or app was launched, not that the user finished. ShareRemoteFile first downloads into
 * the app's "shared-files" folder, then hands the local path to ShareFile, which exposes it to
 * other apps through the FileProvider.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Core.Content;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models.UI;
using BrateVik.Mobile.Core.Services;

namespace BrateVik.Mobile.Core.Droid.Services
{
    /// <summary>
    /// Sharing, e-mail and links through Android intents, started from the application context.
    /// </summary>
    public class UIService : IUIService
    {
        /// <summary>
        /// Static, so a single client is shared by every instance and every download.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        public UIService(Application context)
        {
            Context = context;
        }

        public Application Context { get; }

        /// <summary>
        /// Passed to FileProvider.GetUriForFile; it has to match the authority of a FileProvider
        /// the app declares, or the URI cannot be built.
        /// </summary>
        private string FileProviderAuthority => Context.PackageName + ".fileProvider";

        private void Start(Intent intent)
        {
            // The application context is not an activity, so Android requires NewTask to start an
            // activity from it.
            intent.AddFlags(ActivityFlags.NewTask);
            Context.StartActivity(intent);
        }

        public Task<bool> ShareText(ShareTextRequestModel request, Rectangle sourceBounds)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraSubject, request?.Subject);
            intent.PutExtra(Intent.ExtraText, request?.Body);
            Start(Intent.CreateChooser(intent, request?.Subject));
            return Task.FromResult(true);
        }

        /// <summary>
        /// Downloads the file into the app's cache and shares it.
        /// </summary>
        public async Task<bool> ShareRemoteFile(SharedRemoteFileRequestModel request, IJsRequestHandler jsRequestHandler, CancellationToken cancellationToken, Rectangle sourceBounds)
        {
            // Uses the page's file name, or else the last segment of the URL path, so a path
            // ending in "/docs/report.pdf" gives "report.pdf"; either goes through
            // ToValidFIleName.
            var fileName = request.FileName.SelfOrDefault(Path.GetFileName(new Uri(request.Url).LocalPath)).ToValidFIleName();
            var filePath = App.GetFilePath("shared-files", fileName);
            // FileMode.Create overwrites a file left by an earlier share of the same name, and the
            // stream is closed before sharing so the whole download is on disk.
            using (var file = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                await HttpClient.DownloadAsync(request.Url, file, cancellationToken);
            }
            await ShareFile(request.Title, filePath, default);
            return true;
        }

        public Task<bool> SendEmail(SendEmailRequestModel request)
        {
            var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:"));
            intent.PutExtra(Intent.ExtraEmail, request?.Recipients ?? new string[0]);
            intent.PutExtra(Intent.ExtraSubject, request?.Subject);
            intent.PutExtra(Intent.ExtraText, request?.Body);
            Start(intent);
            return Task.FromResult(true);
        }

        public Task<bool> OpenUrl(OpenUrlRequestModel request)
        {
            // "!= false" holds both for a null request, where the comparison gives null, and for
            // an empty URL, so either answers false without starting anything.
            if (request?.URL.IsEmpty() != false) return Task.FromResult(false);
            Start(new Intent(Intent.ActionView, Android.Net.Uri.Parse(request.URL)));
            return Task.FromResult(true);
        }

        public Task ShareFile(string title, string filePath, Microsoft.Maui.Graphics.Rect sourceBounds)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("application/octet-stream");
            // The content URI names the cached file, and GrantReadUriPermission lets the chosen
            // app read it.
            intent.PutExtra(Intent.ExtraStream, FileProvider.GetUriForFile(Context, FileProviderAuthority, new Java.IO.File(filePath)));
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            Start(Intent.CreateChooser(intent, title));
            return Task.CompletedTask;
        }
    }
}

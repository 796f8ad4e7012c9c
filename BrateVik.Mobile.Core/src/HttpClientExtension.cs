/*
 * Downloads an HTTP resource into a caller-supplied stream and can report progress as a
 * percentage. The overloads all lead to the `IProgress<float>` version. That version streams the
 * body and turns the cumulative byte counts from `StreamExtension.CopyToAsync` into percentages.
 * `FileDownloadProgress` adapts a plain callback and drops repeated rounded values.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Mobile.Core
{
    public static class HttpClientExtension
    {
        public class FileDownloadProgress : IProgress<float>
        {
            private readonly Action<float> onProgress;
            /// <summary>
            /// Starts as null, so the first report always reaches the callback.
            /// </summary>
            private float? CurrentProgress;

            public FileDownloadProgress(Action<float> onProgress, int progressRounding = 0)
            {
                this.onProgress = onProgress;
                ProgressRounding = progressRounding;
            }

            public int ProgressRounding { get; set; }

            public void Report(float value)
            {
                // `ProgressRounding` is the number of decimal places kept. With 0, reports of 12.3
                // and 12.4 both round to 12, so the second one is suppressed.
                float percentage = (float)Math.Round(value, ProgressRounding);
                if (CurrentProgress == percentage)
                {
                    return;
                }

                CurrentProgress = percentage;
                onProgress?.Invoke(percentage);
            }
        }

        public static Task DownloadAsync(this HttpClient client,
            string requestUri, Stream destination, CancellationToken cancellationToken = default)
        {
            return client.DownloadAsync(requestUri, destination, onProgress: null, cancellationToken);
        }

        public static Task DownloadAsync(this HttpClient client,
            string requestUri, Stream destination,
            Action<float> onProgress, CancellationToken cancellationToken = default)
        {
            // A null callback becomes a null progress, which takes the plain copy path below.
            return client.DownloadAsync(requestUri, destination,
                progress: onProgress is null ? null :
                    new FileDownloadProgress(onProgress), cancellationToken: cancellationToken);
        }

        public static async Task DownloadAsync(this HttpClient client,
            string requestUri, Stream destination,
            IProgress<float> progress, CancellationToken cancellationToken = default)
        {
            using HttpResponseMessage response = await client.GetAsync(requestUri,
                HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            long? contentLength = response.Content.Headers.ContentLength;

            if (!response.IsSuccessStatusCode)
            {
                // The error body is read in full and included in the exception message.
                string error = await response.Content.ReadAsStringAsync();
                throw new Exception($"Failed to download file from {requestUri}. " +
                    $"Status: {response.StatusCode}. Response: {error}");
            }

            using Stream download = await response.Content.ReadAsStreamAsync();

            if (progress is null || contentLength == null)
            {
                // This resolves to `Stream`'s built-in `CopyToAsync` overload, which takes no
                // progress argument.
                await download.CopyToAsync(destination, 81920, cancellationToken);
                return;
            }

            // Convert absolute progress (bytes downloaded) into relative progress (0% - 100%).
            Progress<long> progressWrapper = new Progress<long>(totalBytes =>
            {
                // `contentLength` is the total size in bytes. For example, 500 of 2000 bytes
                // reports 25.
                progress.Report((totalBytes / (float)contentLength.Value) * 100);
            });

            // Passing `IProgress<long>` selects `StreamExtension.CopyToAsync`, which reports the
            // running byte total after each write.
            await download.CopyToAsync(destination, 81920, progressWrapper, cancellationToken);
            // Signals completion explicitly once the copy has finished.
            progress?.Report(100);
        }
    }
}

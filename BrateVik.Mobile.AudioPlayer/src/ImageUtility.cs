/*
 * Downloads image bytes by URL and keeps them in a static cache keyed by the URL as given.
 */
using System.Net;
using BrateVik.Core.Helpers;

namespace BrateVik.Mobile.AudioPlayer
{
    public static class ImageUtility
    {
        private static readonly AsyncLock dowloadingLock = new AsyncLock(1, 1);
        private static readonly Dictionary<string, byte[]> downloadedImages = new Dictionary<string, byte[]>();

        public static async Task<byte[]> GetImageArrayFromUrl(string url)
        {
            // The cache check, the download and the insert all happen inside this lock scope.
            using (await dowloadingLock.LockAsync())
            {
                if (downloadedImages.ContainsKey(url))
                {
                    return downloadedImages[url];
                }

                using var webClient = new WebClient();

                byte[] imageBytes;

                try
                {
                    // The query asks for an 800-wide crop, while the cache key stays the bare URL.
                    imageBytes = await webClient.DownloadDataTaskAsync(url + "?mode=crop&width=800");
                }
                catch (Exception)
                {
                    // A failure returns null without caching, so a later call tries the download
                    // again.
                    return null;
                }

                downloadedImages.Add(url, imageBytes);
                return imageBytes;
            }

        }
    }
}

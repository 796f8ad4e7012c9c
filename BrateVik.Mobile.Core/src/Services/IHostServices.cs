/*
 * Declares the host services the shared core calls into: background work, analytics events and
 * user properties, an Instabug handle released through Dispose, key-value secure storage, and
 * platform actions for sharing, e-mail and links.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models.UI;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Services
{
    public interface IBackgroundService
    {
        /// <summary>
        /// The work receives a cancellation token; the end, expiry and error callbacks and the task
        /// name are optional and default to null.
        /// </summary>
        Task RunAsync(Func<CancellationToken, Task> action, Func<Task> onEnded = null, Func<Task> onExpiring = null, Action<Exception> onError = null, string taskName = null);
    }

    public interface IFirebaseService
    {
        void LogEvent(string eventId, JObject parameters);
        void SetUserProperty(string name, string value);
    }

    public interface IInstabugService : IDisposable
    {
    }

    public interface ISecureStorageService
    {
        Task<string> GetAsync(string key);
        Task SetAsync(string key, string value);
        bool Remove(string key);
    }

    /// <summary>
    /// Sharing, e-mail and links, handed to the platform.
    /// </summary>
    public interface IUIService
    {
        Task<bool> ShareText(ShareTextRequestModel request, Rectangle sourceBounds);
        Task<bool> ShareRemoteFile(SharedRemoteFileRequestModel request, IJsRequestHandler jsRequestHandler, CancellationToken cancellationToken, Rectangle sourceBounds);
        Task<bool> SendEmail(SendEmailRequestModel request);
        Task<bool> OpenUrl(OpenUrlRequestModel request);
        /// <summary>
        /// Unlike the other share methods, this one takes a MAUI Rect for its source bounds and
        /// returns no success flag.
        /// </summary>
        Task ShareFile(string title, string filePath, Microsoft.Maui.Graphics.Rect sourceBounds);
    }
}

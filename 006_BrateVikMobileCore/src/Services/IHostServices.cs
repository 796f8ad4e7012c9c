using System;
using System.Collections.Generic;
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
        Task RunAsync(Func<CancellationToken, Task> action, Func<Task> onEnded = null, Func<Task> onExpiring = null, Action<Exception> onError = null, string scope = null);
    }

    public interface IFirebaseService
    {
        void LogEvent(string eventId);
        void LogEvent(string eventId, string paramName, string value);
        void LogEvent(string eventId, IDictionary<string, string> parameters);
        void LogEvent(string eventId, JObject parameters);
        Task<string> GetTokenAsync();
        void SetUserProperty(string name, string value);
    }

    public interface IInstabugService : IDisposable
    {
        event EventHandler OnWillInvoke;
        event EventHandler OnDidDismiss;
        Task Invoke();
        void LogInfo(string info);
        void LogError(string info);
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
        Task ShareFile(string title, string filePath, Microsoft.Maui.Graphics.Rect sourceBounds);
    }
}

/*
 * Exposes create, cancel and cancel-all notification actions to callers of the handler, forwarding
 * each to the host's local notification service. The service comes from App.Host only when the
 * host implements ILocalNotificationHost. Create and cancel first check notification permission
 * and refuse when it is disabled or needs user action.
 */
using System;
using System.Threading.Tasks;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Services.Hardware;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.LocalNotification
{
    public abstract class LocalNotificationHandler : Handler
    {
        /// <summary>
        /// Yields null when the host does not implement ILocalNotificationHost, so the calls below
        /// would then fail on a null reference.
        /// </summary>
        private ILocalNotificationService LocalNotificationService {
            get {
                if (App.Host is ILocalNotificationHost localNotificationHost)
                    return localNotificationHost.LocalNotificationService;
                return null;
            }
        }

        private INotificationPermissionService NotificationPermissionService {
            get => App.Host.Hardware.NotificationPermissionService;
        }

        [HandlerMethod("create")]
        public async Task<JToken> Create(CreateLocalNotificationModel request)
        {
            var notificationResult =  await NotificationPermissionService.CheckNotificationPermission();
            // Permission counts as missing if it is disabled, and also if it is enabled but some
            // action is still required.
            if (!notificationResult.IsEnabled || notificationResult.ActionRequired != null) {
                throw new HandlerException("No push notification permission");
            }

           // Notifications are tied to this handler's Scope, which is the value CancelAll later
           // uses; no icon is passed, and the service's returned id is sent back.
           return JToken.FromObject(this.LocalNotificationService.Create(
               request.Headline,
               request.BodyText,
               request.ReferenceId,
               this.Scope,
               null,
               request.OnOpenUrl,
               request.Seconds));
        }

        [HandlerMethod("cancel")]
        public async Task<JToken> Cancel(CancelLocalNotificationModel request)
        {
            var notificationResult =  await NotificationPermissionService.CheckNotificationPermission();
            if (!notificationResult.IsEnabled || notificationResult.ActionRequired != null) {
                throw new HandlerException("No push notification permission");
            }

            // A non-empty reference id takes priority, and Id is ignored; otherwise Id is used,
            // even if it is zero.
            if(!string.IsNullOrEmpty(request.ReferanceId)) {

                this.LocalNotificationService.Cancel(request.ReferanceId);
                return JToken.FromObject(0);
            }

            this.LocalNotificationService.Cancel(request.Id);

            return JToken.FromObject(0);
        }

        /// <summary>
        /// Unlike create and cancel, this runs no permission check and ignores the request body.
        /// </summary>
        [HandlerMethod("cancel-all")]
        public Task<JToken> CancelAll(JToken request) {
            this.LocalNotificationService.CancelAll(this.Scope);
            return Task.FromResult(JToken.FromObject(0));
        }
    }
}

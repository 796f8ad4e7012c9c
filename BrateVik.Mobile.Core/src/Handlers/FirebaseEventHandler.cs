/*
 * Logs analytics events and user properties through the host's Firebase service for calls that
 * arrive by handler method name. Event ids are prefixed with the handler's Scope, normalized and
 * checked against a pattern before logging. User properties are forwarded one by one without
 * checks.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Services;
using System.Text.RegularExpressions;

namespace BrateVik.Mobile.Core.Handlers
{
    public abstract class FirebaseEventHandler : Handler
    {
        /// <summary>
        /// Requires a lowercase letter followed by 2 to 39 lowercase letters, digits or
        /// underscores, so accepted ids are 3 to 40 characters long.
        /// </summary>
        private const string EventIdValidationExp = "^[a-z]([a-z0-9_]{2,39})$";
        private static readonly Regex EventIdRegex = _EventIdRegex ?? (_EventIdRegex = new Regex(EventIdValidationExp));
        private static Regex _EventIdRegex;

        private string EventIdPrefix => Scope;

        [HandlerMethod("send")]
        public async Task<JToken> Send(FirebaseEventDataModel request)
        {
            if (request.EventId.IsEmpty())
            {
                throw new HandlerException("event name is required");
            }

            // Only the prefixed string is normalized, so Scope "Shop-Cart" and EventId "Add-Item"
            // give "shop_cart__add_item". With ExcludePrefix set, the EventId is used exactly as
            // sent and only the pattern check below applies to it.
            var eventId = request?.ExcludePrefix == true ? request.EventId : $"{EventIdPrefix}__{request.EventId}"
                    .Replace("-", "_")
                    .ToLower()
                    .Trim();

            if (!EventIdRegex.IsMatch(eventId))
            {
                throw new Exception($"Event Id '{eventId}' does not match the pattern '{EventIdValidationExp}'");
            }

            App.Host.FirebaseService.LogEvent(eventId, request.EventData);

            return await Task.FromResult(true);
        }

        [HandlerMethod("set-user-properties")]
        public async Task<JToken> SetUserProperties(FirebaseUserPropertyModel request)
        {
            // A null request or an empty property set succeeds without calling the service.
            if ((request?.Properties?.Count ?? 0) == 0)
            {
                return true;
            }

            var sevice = App.Host.FirebaseService;

            foreach (var prop in request.Properties)
            {
                sevice.SetUserProperty(prop.Key, prop.Value);
            }

            return await Task.FromResult(true);
        }
    }
}

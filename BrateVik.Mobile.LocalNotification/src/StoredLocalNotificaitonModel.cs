/*
 * Record kept for a stored notification: its id, time, reference id and scope.
 */
using System;
using System.Security.Cryptography;
using BrateVik.Core.Helpers;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace BrateVik.Mobile.LocalNotification
{
    public class StoredLocalNotificaitonModel
    {
        public int Id { get; set; }

        /// <summary>
        /// Compared with the current UTC time to decide which records ClearPostedNotifications
        /// keeps.
        /// </summary>
        public DateTime Timestamp { get; set; }

        public string ReferenceId { get; set; }

        public string Scope { get; set; }
    }
}

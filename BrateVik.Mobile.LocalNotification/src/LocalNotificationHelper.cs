/*
 * Keeps a list of stored notification records under one key in a dedicated store, and hands out
 * random notification ids. Each read or write of that list runs under one shared async lock, so a
 * read-modify-write such as an append cannot interleave with another. Records can be appended,
 * cleared entirely, pruned of those whose time has passed, or read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.Helpers;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace BrateVik.Mobile.LocalNotification
{

    public static class LocalNotificationHelper
    {
        /// <summary>
        /// Seeded from a fresh GUID's hash code.
        /// </summary>
        private static Random radnomizer = new Random(Guid.NewGuid().GetHashCode());

        private static readonly string notificationIdKey = "localNotificationIds";

        /// <summary>
        /// Shared by every method that reads or writes the stored list.
        /// </summary>
        private static readonly AsyncLock readWriteLock = new AsyncLock(1, 1);

        public static int GenerateNotificationId()
        {
            // Next excludes its upper bound, so this value lies from 0 to 2061083645.
            var random = radnomizer.Next(0, 2061083646);
            var timeStamp = (int)(DateTime.UtcNow.Date - DateTime.UtcNow.Date).TotalMilliseconds;
            return timeStamp + random;
        }

        public static async Task PersistNotificationIds(params StoredLocalNotificaitonModel[] notifications)
        {
            // Null or empty input returns without taking the lock or touching the store.
            if (notifications == null || notifications?.Length == 0) {
                return;
            }
            using (await readWriteLock.LockAsync()) {
                var currentTokenStore = await NotificationStore.Instance.GetAsync(notificationIdKey);
                // A missing stored value starts an empty list, so the first append creates the
                // list.
                var currentStore = currentTokenStore.Value?.ToObject<IEnumerable<StoredLocalNotificaitonModel>>()?.ToList() ?? new List<StoredLocalNotificaitonModel>();
                currentStore.AddRange(notifications);
                await NotificationStore.Instance.Set(notificationIdKey, currentStore);
            }
        }

        public static async Task ClearAllSavedNotifications()
        {
            using (await readWriteLock.LockAsync()) {
                await NotificationStore.Instance.Remove(notificationIdKey);
            }
        }

        public static async Task ClearPostedNotifications()
        {
            using (await readWriteLock.LockAsync()) {
                var currentStore = (await NotificationStore.Instance.GetAsync(notificationIdKey)).Value?.ToObject<IEnumerable<StoredLocalNotificaitonModel>>()?.ToList() ?? new List<StoredLocalNotificaitonModel>();
                // Keeps only records whose Timestamp is still in the future, for example one due
                // in five minutes, and drops all others.
                currentStore = currentStore.Where(x => x.Timestamp > DateTime.UtcNow).ToList();
                await NotificationStore.Instance.Set(notificationIdKey, currentStore);
            }
        }

        public static async Task<IEnumerable<StoredLocalNotificaitonModel>> GetSavedNotificationIdsAsync()
        {
            using (await readWriteLock.LockAsync()) {
                // Returns null, not an empty sequence, when nothing has been stored.
                return (await NotificationStore.Instance.GetAsync(notificationIdKey)).Value?.ToObject<IEnumerable<StoredLocalNotificaitonModel>>();
            }
        }

        /// <summary>
        /// Singleton store created lazily through Instance; its storage key matches
        /// notificationIdKey.
        /// </summary>
        protected sealed class NotificationStore : StoreHandler
        {
            private NotificationStore()
            {
            }

            public override string[] JsonFileStorageKeys { get; } = { "localNotificationIds" };

            static EmbeddedResourceProvider _Providers;

            public override EmbeddedResourceProvider Providers
            {
                get
                {
                    // The provider is created once, for this assembly, on first access.
                    return _Providers ?? (_Providers = new EmbeddedResourceProvider(typeof(NotificationStore).Assembly));
                }
            }

            public override string Scope => "local-notifications";

            private static readonly Lazy<NotificationStore> lazy = new Lazy<NotificationStore>(() => new NotificationStore());

            public static NotificationStore Instance
            {
                get { return lazy.Value; }
            }
        }
    }
}

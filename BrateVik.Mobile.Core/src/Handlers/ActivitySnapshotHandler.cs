/*
 * Keeps only the newest snapshot per scope in memory until PersistLastScopeActivities writes it;
 * every read and sync calls that first, so queries include snapshots saved moments ago. Each
 * database use opens a new connection under one lock and creates the table if needed. Reads return
 * one page of rows chosen by date range or by great-circle distance from the device, and Sync
 * posts unsynced rows to the web API, then stores each row's outcome.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers.Foundation;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Models.ActivitySnapshot;
using BrateVik.Mobile.Core.Models.Store;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace BrateVik.Mobile.Core.Handlers
{
    /// <summary>
    /// Recent activities: the page saves the latest snapshot of each scope, which is written to the
    /// handler's SQLite file when the app pauses (or before it is read); the stored snapshots are
    /// paged by date or by distance, and synced to the web API under the activity token.
    /// </summary>
    public abstract class ActivitySnapshotHandler : Handler
    {
        private const string DbFileName = "activity_snapshots.db3";
        /// <summary>
        /// Mean Earth radius used by the haversine formula in DistanceInMeters.
        /// </summary>
        private const double EarthRadiusMeters = 6371000;

        private readonly IActivityTokenProvider activityTokenProvider;
        /// <summary>
        /// Keyed by scope, so a later Save for the same scope replaces a snapshot that was not yet
        /// written.
        /// </summary>
        private readonly ConcurrentDictionary<string, ActivitySnapshot> lastScopeActivities = new ConcurrentDictionary<string, ActivitySnapshot>();
        /// <summary>
        /// Serializes every connection to the file across threads, including the write in
        /// PersistLastScopeActivities and the reads.
        /// </summary>
        private readonly object dbLock = new object();

        private HttpClient _client;
        /// <summary>
        /// Built on first use and reused; virtual so a subclass can supply its own client.
        /// </summary>
        protected virtual HttpClient HttpClient => _client ?? (_client = new HttpClient());

        protected ActivitySnapshotHandler(IActivityTokenProvider activityTokenProvider)
        {
            this.activityTokenProvider = activityTokenProvider;
        }

        private T UsingDb<T>(Func<SQLiteConnection, T> action)
        {
            lock (dbLock)
            {
                // A new connection per call, closed when the action returns; CreateTable makes
                // sure the table exists before the first query.
                using (var db = new SQLiteConnection(GetFilePath(DbFileName)))
                {
                    db.CreateTable<ActivitySnapshot>();
                    return action(db);
                }
            }
        }

        [HandlerMethod("save")]
        public Task<JToken> Save(ActivitySnapshot snapshot)
        {
            // "!= false" rejects a null snapshot and an empty Id alike.
            if (snapshot?.Id.IsEmpty() != false) throw new HandlerException("uniqueId is required");
            // A snapshot without a scope is filed under the handler's own Scope.
            snapshot.Scope = snapshot.Scope.SelfOrDefault(Scope);
            // Kept in the device's local time, as the row stores the local time beside its offset.
            snapshot.Timestamp = snapshot.Timestamp == default ? DateTimeOffset.Now : snapshot.Timestamp.ToLocalTime();
            // Held only in memory until PersistLastScopeActivities runs.
            lastScopeActivities[snapshot.Scope] = snapshot;
            return Task.FromResult<JToken>(true);
        }

        /// <summary>
        /// Writes the latest snapshot of each scope to the database.
        /// </summary>
        public void PersistLastScopeActivities()
        {
            var snapshots = lastScopeActivities.Values.ToArray();
            if (snapshots.Length == 0) return;
            // "OR REPLACE" makes a snapshot whose key already has a row overwrite that row instead
            // of failing.
            UsingDb(db => db.InsertAll(snapshots, "OR REPLACE"));
            // Removes only the exact pair that was written; if Save replaced a scope's snapshot
            // meanwhile, the newer one stays pending.
            foreach (var snapshot in snapshots) lastScopeActivities.TryRemove(new KeyValuePair<string, ActivitySnapshot>(snapshot.Scope, snapshot));
        }

        [HandlerMethod("get-by-date")]
        public Task<JToken> GetByDate(ActivitySnaphotsDatePaginationRequest request)
        {
            PersistLastScopeActivities();
            // Day, when set, overrides FromDate and ToDate: day D gives the range from D at
            // midnight up to, but not including, the next midnight.
            var from = request.Day?.Date ?? request.FromDate;
            var to = request.Day?.Date.AddDays(1) ?? request.ToDate;
            var snapshots = UsingDb(db => db.Table<ActivitySnapshot>()
                .Where(x => x.TimestampDateTime >= from && x.TimestampDateTime < to)
                .OrderByDescending(x => x.TimestampDateTime).ToList());
            return Task.FromResult(Page(snapshots, request));
        }

        [HandlerMethod("get-around")]
        public async Task<JToken> GetAround(ActivitySnaphotsAroundPaginationRequest request)
        {
            PersistLastScopeActivities();
            var geolocation = App.Host.Hardware.GeolocationService;
            // Uses the cached fix first and asks for a new one only when there is none.
            var location = await geolocation.GetLastKnownLocationAsync() ?? await geolocation.GetLocationAsync();
            // Every row is loaded and the distance computed in memory; rows beyond RadiusMeters
            // are dropped and the rest sorted nearest first.
            var snapshots = UsingDb(db => db.Table<ActivitySnapshot>().ToList())
                .Select(x => new { Snapshot = x, Distance = DistanceInMeters(location.Latitude, location.Longitude, x.Latitude, x.Longitude) })
                .Where(x => x.Distance <= request.RadiusMeters)
                .OrderBy(x => x.Distance)
                .Select(x => x.Snapshot).ToList();
            return Page(snapshots, request);
        }

        /// <summary>
        /// Posts the snapshots not synced yet with the activity token; those the API created or
        /// updated are marked synced, those it failed are marked failed.
        /// </summary>
        [HandlerMethod("sync")]
        public async Task<JToken> Sync(CancellationToken cancellationToken)
        {
            PersistLastScopeActivities();
            var pending = UsingDb(db => db.Table<ActivitySnapshot>().Where(x => !x.IsSynced).ToList());
            // With nothing pending it answers an empty response without checking the network or
            // calling the API.
            if (pending.Count == 0) return JToken.FromObject(new PostActivitySnapshotResoponse());
            if (App.Host.IsOffline) throw new DeviceIsOfflineException();

            var body = new PostActivitySnapshotModel { Token = await activityTokenProvider.GetActivityToken(), Snapshots = pending };
            // TrimEnd keeps a host ending in "/" from producing "//api".
            var url = $"{App.Config.BrateVikApiHost?.TrimEnd('/')}/api/{Scope}/activity-snapshots";
            var response = await HttpClient.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"), cancellationToken);
            // A non-success status throws here, before any row's flags are changed.
            response.EnsureSuccessStatusCode();
            var result = JsonConvert.DeserializeObject<PostActivitySnapshotResoponse>(await response.Content.ReadAsStringAsync());

            // Ids are compared as text ignoring case, since Guid.ToString gives lowercase while
            // stored Ids may be cased otherwise.
            var synced = (result?.Created ?? new Guid[0]).Concat(result?.Updated ?? new Guid[0]).Select(x => x.ToString()).ToList();
            var failed = (result?.Failed ?? new Guid[0]).Select(x => x.ToString()).ToList();
            foreach (var snapshot in pending)
            {
                // Both flags are rewritten for every pending row; rows the API failed or did not
                // mention stay unsynced and are posted again by the next Sync.
                snapshot.IsSynced = synced.Contains(snapshot.Id, StringComparer.OrdinalIgnoreCase);
                snapshot.IsSyncFailed = failed.Contains(snapshot.Id, StringComparer.OrdinalIgnoreCase);
            }
            UsingDb(db => db.UpdateAll(pending));
            return JToken.FromObject(result ?? new PostActivitySnapshotResoponse());
        }

        private static JToken Page(List<ActivitySnapshot> snapshots, PagginationRequest request)
        {
            // Total counts every match before paging; the page is Offset / PageSize in integer
            // division, so offset 45 with size 20 gives page 2, and size 0 gives page 0 with empty
            // Data.
            return JToken.FromObject(new PagginationResult<List<ActivitySnapshot>>
            {
                Total = snapshots.Count,
                CurrentPage = request.PageSize > 0 ? request.Offset / request.PageSize : 0,
                Data = snapshots.Skip(request.Offset).Take(request.PageSize).ToList()
            });
        }

        private static double DistanceInMeters(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            // Haversine formula: two points one degree of latitude apart give 2 × 6371000 × π /
            // 180, about 111195 m.
            var a = Math.Pow(Math.Sin(Radians(latitude2 - latitude1) / 2), 2)
                + Math.Cos(Radians(latitude1)) * Math.Cos(Radians(latitude2)) * Math.Pow(Math.Sin(Radians(longitude2 - longitude1) / 2), 2);
            return 2 * EarthRadiusMeters * Math.Asin(Math.Sqrt(a));
        }
    }
}

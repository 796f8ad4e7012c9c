/*
 * Holds one lazily loaded value and reloads it through a synchronous or an asynchronous load
 * function whenever IsExpired reports it stale. A value is stale when there is none yet, after
 * Clear, once the optional timeout from LastUpdateMoment has passed, or when IsCachedDataExpired
 * says so. A reload runs Cleanup (raising OnCacheCleanup and disposing the old value), then
 * SetCache (raising OnCacheSet), then raises OnCacheLoaded, all under a lock. The synchronous path
 * locks a monitor and the asynchronous path an AsyncLock, so the two paths do not exclude each
 * other.
 */
using BrateVik.Core.Helpers;
using BrateVik.Mobile.Core.Helpers;
using System;
using System.Threading.Tasks;

namespace BrateVik.Mobile.Core.Providers
{
    public class CacheProvider<CachedType> : IDisposable
    {
        #region Events

        public event EventHandler<CachedType> OnCacheLoaded;
        public event EventHandler<CachedType> OnCacheSet;
        public event EventHandler<CachedType> OnCacheCleanup;

        #endregion

        #region Members

        private readonly Func<CachedType> _LoadFunction;
        private readonly Func<Task<CachedType>> _AsyncLoadFunction;
        private readonly object _LoadLock;
        private readonly AsyncLock _AsycLoadLock;
        /// <summary>
        /// When null, only a missing value, Clear or IsCachedDataExpired can make the cache stale.
        /// </summary>
        private readonly TimeSpan? _CacheTimeout;
        private bool _Expired;
        private CachedType _Cache;

        #endregion

        #region Public Properties

        /// <summary>
        /// Consulted only when a value exists, Clear was not called and the timeout has not run
        /// out.
        /// </summary>
        public Func<CachedType, bool> IsCachedDataExpired { set; get; }

        public DateTime? LastUpdateMoment { private set; get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Sync-only: GetCacheAsync throws because there is no asynchronous load function.
        /// </summary>
        public CacheProvider(Func<CachedType> loadFunction, TimeSpan? cacheTimeout = null)
        {
            _LoadFunction = loadFunction ?? throw new ArgumentNullException(nameof(loadFunction));
            _LoadLock = new object();
            _CacheTimeout = cacheTimeout;
        }

        /// <summary>
        /// Async-only: GetCache and Cache throw because there is no synchronous load function.
        /// </summary>
        public CacheProvider(Func<Task<CachedType>> asyncLoadFunction, TimeSpan? cacheTimeout = null)
        {
            _AsyncLoadFunction = asyncLoadFunction ?? throw new ArgumentNullException(nameof(asyncLoadFunction));
            _AsycLoadLock = new AsyncLock();
            _CacheTimeout = cacheTimeout;
        }

        /// <summary>
        /// Either function may be null here; a null one makes its matching getter throw on first
        /// use.
        /// </summary>
        public CacheProvider(Func<CachedType> loadFunction, Func<Task<CachedType>> asyncLoadFunction, TimeSpan? cacheTimeout = null)
        {
            _LoadFunction = loadFunction;
            _LoadLock = new object();
            _AsyncLoadFunction = asyncLoadFunction;
            _AsycLoadLock = new AsyncLock();
            _CacheTimeout = cacheTimeout;
        }

        #endregion

        #region Public Methods

        public CachedType Cache
        {
            get => GetCache();
        }

        public CachedType GetCache()
        {
            if (_LoadFunction is null)
                throw new Exception("Synchronous load function was not provided");

            // Checked outside the lock, then again inside so concurrent callers load only once;
            // the value is read under the lock, so a reload in progress is not seen half done.
            if (IsExpired())
            {
                lock (_LoadLock)
                {
                    // Another caller may have reloaded while this one waited for the lock.
                    if (!IsExpired()) return _Cache;

                    // If the load function then throws, the cache is left at default, so a
                    // reference-type cache loads again on the next call.
                    Cleanup();

                    SetCache(_LoadFunction());

                    // Raised after OnCacheSet, still inside the lock.
                    OnCacheLoaded?.Invoke(this, _Cache);
                }
            }

            lock (_LoadLock)
                return _Cache;
        }

        public async Task<CachedType> GetCacheAsync()
        {
            if (_AsyncLoadFunction is null)
                throw new Exception("Asynchronous load function was not provided");

            if (IsExpired())
            {
                // Same double check as GetCache, with an AsyncLock so the load function can be
                // awaited while other callers wait.
                using (await _AsycLoadLock.LockAsync())
                {
                    if (!IsExpired()) return _Cache;

                    Cleanup();

                    SetCache(await _AsyncLoadFunction());

                    OnCacheLoaded?.Invoke(this, _Cache);
                }
            }

            using (await _AsycLoadLock.LockAsync())
                return _Cache;
        }

        public bool IsExpired()
        {
            // A missing value or a pending Clear always counts as expired, whatever the timeout
            // says.
            if (!(_Cache is null) && !_Expired)
            {
                // Needs both a stamp and a timeout; a value set at 10:00 with a five-minute
                // timeout becomes stale once DateTime.Now passes 10:05.
                var isLastUpdateExpired = LastUpdateMoment.HasValue &&
                    _CacheTimeout.HasValue &&
                    (LastUpdateMoment.Value + _CacheTimeout.Value < DateTime.Now);

                // Within the timeout, IsCachedDataExpired decides, and a null predicate means the
                // value is fresh.
                if (!isLastUpdateExpired) return IsCachedDataExpired?.Invoke(_Cache) ?? false;
            }

            return true;
        }

        public void Clear()
        {
            // Only marks the value; it is disposed and replaced on the next GetCache or
            // GetCacheAsync call.
            _Expired = true;
        }

        public void Dispose()
        {
            // A reference-type cache is null afterwards, so a later read loads again.
            Cleanup();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Used by both load paths after Cleanup; the local-time stamp is what the timeout in
        /// IsExpired is measured from.
        /// </summary>
        public void SetCache(CachedType data)
        {
            _Cache = data;
            _Expired = false;
            LastUpdateMoment = DateTime.Now;

            OnCacheSet?.Invoke(this, data);
        }

        private void Cleanup()
        {
            if (!(_Cache is null))
            {
                // Handlers get the old value before it is disposed below.
                OnCacheCleanup?.Invoke(this, _Cache);

                (_Cache as IDisposable)?.Dispose();
            }

            // Resets the field so IsExpired treats a reference-type cache as empty until SetCache
            // runs.
            _Cache = default(CachedType);
        }

        #endregion
    }
}

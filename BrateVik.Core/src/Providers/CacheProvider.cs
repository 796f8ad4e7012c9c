/*
 * Loads a value lazily through a sync or async function and keeps it until it expires. It expires
 * when there is no value, when Clear was called, when the timeout has passed since the last set,
 * or when the IsCachedDataExpired predicate says so. A reload takes a lock and checks again, then
 * cleans up the old value, disposing it if it is IDisposable. It then stores the new value through
 * SetCache and raises OnCacheLoaded. Subclasses can supply the loaders and the timeout by
 * overriding the virtual properties behind the protected constructor.
 */
using BrateVik.Core.Helpers;
using System;
using System.Threading.Tasks;

namespace BrateVik.Core.Providers
{
	public class CacheProvider<CachedType> : IDisposable
	{
		protected virtual Func<Task<CachedType>> AsyncLoadFunction { get; }

		protected virtual Func<CachedType> LoadFunction { get; }

		protected virtual TimeSpan? CacheTimeout { get; }

		public bool IsDisposed { get; private set; }

		public virtual Func<CachedType, bool> IsCachedDataExpired { get; set; }

		public DateTime? LastUpdateMoment { get; private set; }

		public event EventHandler<CachedType> OnCacheLoaded;

		public event EventHandler<CachedType> OnCacheSet;

		public event EventHandler<CachedType> OnCacheCleanup;

		private readonly object _LoadLock;

		private readonly BrateVik.Core.Helpers.AsyncLock _AsyncLoadLock;

		private bool _Expired;

		private CachedType _Cache;

		/// <summary>
		/// Lets subclasses that override the load properties build the locks without passing
		/// functions.
		/// </summary>
		protected CacheProvider()
		{
			_LoadLock = new object();
			_AsyncLoadLock = new BrateVik.Core.Helpers.AsyncLock(initialCount: 1, maxCount: 1);
		}

		public CacheProvider(Func<CachedType> loadFunction, TimeSpan? cacheTimeout = null)
			: this()
		{
			LoadFunction = loadFunction ?? throw new ArgumentNullException(nameof(loadFunction));
			CacheTimeout = cacheTimeout;
		}

		public CacheProvider(Func<Task<CachedType>> asyncLoadFunction, TimeSpan? cacheTimeout = null)
			: this()
		{
			AsyncLoadFunction = asyncLoadFunction ?? throw new ArgumentNullException(nameof(asyncLoadFunction));
			CacheTimeout = cacheTimeout;
		}

		public CachedType Cache => GetCache();

		public CachedType GetCache()
		{
			if (LoadFunction == null)
			{
				throw new Exception("Synchronous load function was not provided");
			}

			if (this.IsExpired())
			{
				lock (_LoadLock)
				{
					// Another caller may have reloaded while this one waited for the lock.
					if (!this.IsExpired())
						return _Cache;

					Cleanup();
					SetCache(LoadFunction());
					OnCacheLoaded?.Invoke(this, _Cache);
				}
			}
			lock (_LoadLock)
				return _Cache;
		}

		public async Task<CachedType> GetCacheAsync()
		{
			if (AsyncLoadFunction == null)
			{
				// When only a sync loader exists, the async read falls back to it.
				if (LoadFunction != null)
					return GetCache();

				throw new Exception("Asynchronous load function was not provided");
			}

			if (this.IsExpired())
			{
				using (await _AsyncLoadLock.LockAsync())
				{
					if (!this.IsExpired())
						return _Cache;

					Cleanup();
					SetCache(await AsyncLoadFunction());
					OnCacheLoaded?.Invoke(this, _Cache);
				}
			}
			using (await _AsyncLoadLock.LockAsync())
				return _Cache;
		}

		public bool IsExpired()
		{
			// With a 5-minute timeout and a value set at 10:00, reads after 10:05 reload. A loader
			// that returns null keeps the cache expired, so each later read loads again.
			return _Cache == null
				|| _Expired
				|| (LastUpdateMoment.HasValue && CacheTimeout.HasValue && LastUpdateMoment.Value.Add(CacheTimeout.Value) < DateTime.Now)
				|| IsCachedDataExpired?.Invoke(_Cache) == true;
		}

		public virtual void Clear()
		{
			// Only flags the value; it stays in place until the next read reloads it and cleans it
			// up.
			_Expired = true;
		}

		public virtual void Dispose()
		{
			// Repeated calls do nothing after the first.
			if (this.IsDisposed)
				return;

			IsDisposed = true;
			Cleanup();
		}

		public void SetCache(CachedType data)
		{
			_Cache = data;
			_Expired = false;
			// Starts the timeout window, and clears the flag that Clear set.
			LastUpdateMoment = DateTime.Now;

			OnCacheSet?.Invoke(this, data);
		}

		private void Cleanup()
		{
			if (_Cache != null)
			{
				OnCacheCleanup?.Invoke(this, _Cache);

				(_Cache as IDisposable)?.Dispose();
			}
			// Resets to default so that IsExpired reports the cache as expired.
			_Cache = default(CachedType);
		}
	}
}

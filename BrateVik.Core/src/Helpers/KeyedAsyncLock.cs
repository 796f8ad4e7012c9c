/*
 * Runs async actions one at a time per string key, while different keys run concurrently. A global
 * gate guards two maps: a lock per key and a count of the callers using it. AcquireLock creates or
 * reuses the key's lock and raises the count, and DisposeLock lowers it, dropping both entries
 * when the count runs out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrateVik.Core.Helpers
{
	public class KeyedAsyncLock
	{
		private AsyncLock _gate = new AsyncLock(1, 1);

		private Dictionary<string, AsyncLock> _callLocks = new Dictionary<string, AsyncLock>();

		private Dictionary<string, int> _callCounts = new Dictionary<string, int>();

		public async Task UsingLock(string key, Func<Task> action)
		{
			// Wraps the action in one that returns a value, so that both overloads share the
			// counted path.
			await UsingLock(key, async () =>
			{
				await action();
				return true;
			});
		}

		public async Task<T> UsingLock<T>(string key, Func<Task<T>> action)
		{
			var result = default(T);

			try
			{
				var callLock = await AcquireLock(key);
				using (await callLock.LockAsync())
				{
					result = await action();
				}
			}
			finally
			{
				// Removes the key only once no other caller still holds or waits on its lock.
				await DisposeLock(key);
			}

			return result;
		}

		private async Task<AsyncLock> AcquireLock(string key)
		{
			AsyncLock callLock;

			using (await _gate.LockAsync())
			{
				if (!_callLocks.TryGetValue(key, out callLock))
					callLock = _callLocks[key] = new AsyncLock(1, 1);
				int count;
				// For a new key TryGetValue leaves count at 0, so the first caller stores 1.
				_callCounts.TryGetValue(key, out count);
				_callCounts[key] = count + 1;
			}

			return callLock;
		}

		private async Task DisposeLock(string key)
		{
			using (await _gate.LockAsync())
			{
				int count;
				// A count of 1 or a missing key means this caller is the last user of the key.
				if (_callCounts.TryGetValue(key, out count) && count > 1)
				{
					_callCounts[key] = count - 1;
				}
				else
				{
					_callCounts.Remove(key);
					_callLocks.Remove(key);
				}
			}
		}
	}
}

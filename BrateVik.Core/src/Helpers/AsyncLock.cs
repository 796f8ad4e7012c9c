using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Core.Helpers
{
	/// <summary>
	/// Semaphore-based lock usable with await; disposing the object returned by LockAsync releases
	/// it.
	/// </summary>
	public class AsyncLock : IDisposable
	{
		private readonly SemaphoreSlim _semaphoreSlim;

		public AsyncLock(int maxCount) : this(1, maxCount)
		{
		}

		/// <summary>
		/// With a maxCount above 1, several holders can enter at once.
		/// </summary>
		public AsyncLock(int initialCount = 1, int maxCount = 1)
		{
			_semaphoreSlim = new SemaphoreSlim(initialCount, maxCount);
		}

		/// <summary>
		/// Returns this so the caller can release with a using block.
		/// </summary>
		public async Task<AsyncLock> LockAsync()
		{
			await _semaphoreSlim.WaitAsync();

			return this;
		}

		/// <summary>
		/// Releases one slot rather than freeing resources; each call must pair with one acquired
		/// wait.
		/// </summary>
		public void Dispose()
		{
			_semaphoreSlim.Release();
		}

		/// <summary>
		/// Executes the action within a semaphore lock.
		/// </summary>
		public async Task<Result> LockAsync<Result>(Func<Result> action)
		{
			using (await LockAsync())
			{
				return action();
			}
		}

		/// <summary>
		/// Executes the action within a semaphore lock.
		/// </summary>
		public async Task<Result> LockAsync<Result>(Func<Task<Result>> action)
		{
			using (await LockAsync())
			{
				return await action();
			}
		}

		/// <summary>
		/// Executes the action within a semaphore lock.
		/// </summary>
		public async Task LockAsync(Action action)
		{
			using (await LockAsync())
			{
				action();
			}
		}

		/// <summary>
		/// Executes the action within a semaphore lock.
		/// </summary>
		public async Task LockAsync(Func<Task> action)
		{
			using (await LockAsync())
			{
				await action();
			}
		}
	}
}

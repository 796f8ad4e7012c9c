/*
 * Shares one lazily opened asynchronous SQLite connection among overlapping operations, counting
 * active users and closing the connection when the last one finishes. UsingDbAsync takes the lock
 * to raise the count and open a connection if none is held, runs the caller's action unlocked,
 * then relocks to lower the count and close.
 */
using BrateVik.Core.Helpers;
using SQLite;
using System;
using System.Threading.Tasks;

namespace BrateVik.Core.Data {

    public class SQLiteAsyncConnectionBuffer : ISQLiteAsyncConnectionBuffer {
        private readonly Func<SQLiteAsyncConnection> getAsyncDbConnection;

        /// <summary>
        /// Counts UsingDbAsync calls currently using the shared connection; it changes only under
        /// the lock.
        /// </summary>
        private int currentAsyncOperationsCount = 0;

        private SQLiteAsyncConnection currentAsyncConnection = null;
        private AsyncLock currentAsyncConnectionLock = new AsyncLock();

        public SQLiteAsyncConnectionBuffer(Func<SQLiteAsyncConnection> getAsyncDbConnection) {
            this.getAsyncDbConnection = getAsyncDbConnection;
        }

        public virtual async Task<TResult> UsingDbAsync<TResult>(Func<SQLiteAsyncConnection, Task<TResult>> action) {
            SQLiteAsyncConnection db = null;
            using (await currentAsyncConnectionLock.LockAsync()) {
                currentAsyncOperationsCount++;
                try {
                    if (currentAsyncConnection == null) {
                        currentAsyncConnection = getAsyncDbConnection();
                    }
                    db = currentAsyncConnection;
                } catch {
                    currentAsyncOperationsCount--;
                    try { if (db != null) await db.CloseAsync(); } finally { }
                    throw;
                }
            }
            try {
                // The action runs outside the lock, so overlapping calls use the same connection
                // at once.
                return await action(db);
            } finally {
                using (await currentAsyncConnectionLock.LockAsync()) {
                    currentAsyncOperationsCount--;
                    // Two overlapping calls raise the count to 2; the first to finish leaves 1,
                    // and the second reaches 0 and closes the connection, so the next call opens a
                    // new one.
                    if (currentAsyncOperationsCount == 0 && currentAsyncConnection != null) {
                        currentAsyncConnection = null;
                        await db.CloseAsync();
                    }
                }
            }
        }
    }
}

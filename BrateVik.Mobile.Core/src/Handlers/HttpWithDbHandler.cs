using BrateVik.Core.Data;
using BrateVik.Mobile.Core.Handlers.Http;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.IO;
using System.Threading.Tasks;

namespace BrateVik.Mobile.Core.Handlers
{
    /// <summary>
    /// Adds access to a per-handler SQLite file, data_store.db3, in the handler's "data" directory.
    /// </summary>
    public abstract class HttpWithDbHandler : HttptHandler, ISQLiteDataProvider
    {
        /// <summary>
        /// Default db filename
        /// </summary>
        public const string DbFileName = "data_store.db3";

        /// <summary>
        /// Gets the directory or root of the local m data store.
        /// </summary>
        public virtual string GetDbRoot()
            => GetFilePath("data");

        /// <summary>
        /// Gets the root + filname.
        /// </summary>
        public virtual string GetDbFullFileName()
            => GetDbFullFileName(GetDbRoot());

        /// <summary>
        /// Combines root and filename
        /// </summary>
        public virtual string GetDbFullFileName(string root)
            => Path.Combine(root, DbFileName);


        /// <summary>
        /// Quick check to just tell if db file exists 
        /// </summary>
        public bool DbFileExists()
            => File.Exists(GetDbFullFileName());


        /// <summary>
        /// Gets a new DB connection to local data store in synchronous mode.
        /// </summary>
        public virtual SQLiteConnection GetDbConnection()
            => GetDbConnection(null);

        /// <summary>
        /// Gets a new DB connection to the specified db in synchronous mode.
        /// </summary>
        public virtual SQLiteConnection GetDbConnection(string dbFileName)
        {
            // A null or empty dbFileName falls back to the handler's default db path.
            dbFileName = dbFileName.SelfOrDefault(GetDbFullFileName());
            return new SQLiteConnection(dbFileName, true);
        }

        /// <summary>
        /// Gets a new DB connection to local data store in asynchronous mode.
        /// </summary>
        public virtual SQLiteAsyncConnection GetAsyncDbConnection()
            => GetAsyncDbConnection(null);

        /// <summary>
        /// Gets a new DB connection to the specified db in asychronous mode.
        /// </summary>
        public virtual SQLiteAsyncConnection GetAsyncDbConnection(string dbFileName)
        {
            dbFileName = dbFileName.SelfOrDefault(GetDbFullFileName());
            return new SQLiteAsyncConnection(dbFileName, true);
        }

        /// <summary>
        /// The connection is always closed after the action, including when it throws.
        /// </summary>
        public async Task<TResult> UsingDbAsync<TResult>(Func<SQLiteAsyncConnection, Task<TResult>> action, string dbFileName = null)
        {
            var db = GetAsyncDbConnection(dbFileName);
            try
            {
                return await action(db);
            }
            finally { await db.CloseAsync(); }
        }
    }
}

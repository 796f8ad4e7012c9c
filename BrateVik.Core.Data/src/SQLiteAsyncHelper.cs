/*
 * Creates a read-write SQLite connection, creating the file if it is missing, and gives it a
 * per-call unique key so that each call gets a separate async connection.
 */
using System;
using SQLite;

namespace BrateVik.Core.Data
{
    public class SQLiteAsyncHelper
    {
        public static SQLiteAsyncConnection CreateThreadSafeConnection(string dbFileName)
        {
            // FullMutex opens SQLite in serialized mode, so one connection can be used from
            // several threads.
            var options = new SQLiteConnectionString(
                dbFileName, 
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, 
                true);

            // Hack to create multiple instances of AsyncConnection
            var uniqueKey = options.UniqueKey + Guid.NewGuid();
            // The UniqueKey property's private backing field is set through reflection so that the
            // randomised key is stored in the options.
            var field = typeof(SQLiteConnectionString).GetField("<UniqueKey>k__BackingField",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            field.SetValue(options, uniqueKey);

            return new SQLiteAsyncConnection(options);
        }
    }
}

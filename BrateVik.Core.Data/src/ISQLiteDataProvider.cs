/*
 * Declares a source of synchronous and asynchronous SQLite connections.
 */
using SQLite;

namespace BrateVik.Core.Data {
    public interface ISQLiteDataProvider {
        SQLiteConnection GetDbConnection();
        SQLiteAsyncConnection GetAsyncDbConnection();
    }
}

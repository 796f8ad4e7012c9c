/*
 * Defines a contract for running an async callback on a supplied SQLiteAsyncConnection and
 * returning its result.
 */
using System;
using System.Threading.Tasks;
using SQLite;

namespace BrateVik.Core.Data
{
    public interface ISQLiteAsyncConnectionBuffer
    {
        Task<TResult> UsingDbAsync<TResult>(Func<SQLiteAsyncConnection, Task<TResult>> action);
    }

}

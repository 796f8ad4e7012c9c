/*
 * Reads the valves_refs table through a connection buffer. The three option methods run grouped
 * SQL with their id arguments normalised by StringToId. Each returns a dictionary keyed by Id
 * whose SortOrder keeps the SQL ordering by name. Callers feed each choice into the next: valve,
 * then old ref, then new ref. GetData instead builds a LINQ table query and adds only the filters
 * whose arguments are not blank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.Data;
using BrateVik.Core.Helpers;
using BrateVik.Core.LowGWP.Models;
using SQLite;

namespace BrateVik.Core.LowGWP
{
    public class RALNEZOLowGwpProvider : IDCSLowGwpProvider
    {
        private readonly SQLiteAsyncConnectionBuffer _sqliteAsyncConnectionBuffer;

        public RALNEZOLowGwpProvider(ISQLiteDataProvider dbDataProvider)
        {
            // The connection factory is passed as a method, so the buffer opens connections itself
            // when a query runs.
            _sqliteAsyncConnectionBuffer = new SQLiteAsyncConnectionBuffer(dbDataProvider.GetAsyncDbConnection);
        }

        /// <summary>
        /// Grouping on both id and name gives one option per distinct pair.
        /// </summary>
        public Task<Dictionary<string, LowGwpOption>> GetValves() => QueryRowsAsOptions("SELECT ValveId as [Id], Valve as [Name] From valves_refs GROUP BY ValveId, Valve ORDER BY Valve");

        public Task<Dictionary<string, LowGwpOption>> GetOldRefs(string valveId) => QueryRowsAsOptions("SELECT OldRefId as [Id], OldRef as [Name] From valves_refs Where ValveId = ? GROUP BY OldRefId, OldRef ORDER BY OldRef", valveId);

        public Task<Dictionary<string, LowGwpOption>> GetNewRefs(string valveId, string oldRefId) => QueryRowsAsOptions("SELECT NewRefId as [Id], NewRef as [Name] From valves_refs Where ValveId = ? and OldRefId = ? GROUP BY NewRefId, NewRef ORDER BY NewRef", valveId, oldRefId);

        public async Task<LowGwpEntry[]> GetData(string valveId = null, string oldRefId = null, string newRefId = null) => await UsingDbAsync(async db =>
        {
            var query = db.Table<LowGwpEntry>();
            // A null, empty or whitespace argument skips its filter, so calling with no arguments
            // returns every row.
            if (!string.IsNullOrWhiteSpace(valveId))
            {
                // The normalised id is written back before the lambda captures it, so the query
                // compares against the stored id form.
                valveId = LowGwpEntry.StringToId(valveId);
                query = query.Where(x => x.ValveId == valveId);
            }
            if (!string.IsNullOrWhiteSpace(oldRefId))
            {
                oldRefId = LowGwpEntry.StringToId(oldRefId);
                query = query.Where(x => x.OldRefId == oldRefId);
            }
            if (!string.IsNullOrWhiteSpace(newRefId))
            {
                newRefId = LowGwpEntry.StringToId(newRefId);
                query = query.Where(x => x.NewRefId == newRefId);
            }

            return await query.OrderBy(x => x.Valve).ThenBy(x => x.OldRef).ThenBy(x => x.NewRef).ToArrayAsync();
        });

        private async Task<Dictionary<string, LowGwpOption>> QueryRowsAsOptions(string query, params string[] ids) => await UsingDbAsync(async db => {
            // Each positional ? parameter takes the id at the same position, in StringToId form.
            var rows = await db.QueryAsync<LowGwpOption>(query, ids.Select(LowGwpEntry.StringToId).ToArray());
            return rows.Select((x, i) =>
            {
                // SortOrder keeps the position from the SQL ORDER BY; for example, the
                // alphabetically first name gets 0. The dictionary itself does not keep that
                // order.
                x.SortOrder = i;
                return x;
            }).ToDictionary(x => x.Id);
        });

        private Task<TResult> UsingDbAsync<TResult>(Func<SQLiteAsyncConnection, Task<TResult>> action) => _sqliteAsyncConnectionBuffer.UsingDbAsync(action);
    }
}

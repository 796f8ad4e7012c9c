/*
 * Runs RALNEZOLowGwpProvider against a throwaway SQLite file: each test instance builds a four-row
 * valves_refs table in its own temporary folder, gives the provider a DataProvider pointing at
 * that file, and deletes the folder in Dispose. The tests pin that lookups take names or ids, list
 * distinct options in name order, and skip null or blank filters.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.Data;
using BrateVik.Core.Helpers;
using BrateVik.Core.LowGWP;
using SQLite;
using Xunit;

namespace BrateVik.Core.Tests
{
    public class LowGwpProviderTests : IDisposable
    {
        /// <summary>
        /// Each call opens a new connection to the test's file.
        /// </summary>
        private sealed class DataProvider : ISQLiteDataProvider
        {
            private readonly string path;
            public DataProvider(string path) => this.path = path;
            public SQLiteConnection GetDbConnection() => new SQLiteConnection(path);
            public SQLiteAsyncConnection GetAsyncDbConnection() => SQLiteAsyncHelper.CreateThreadSafeConnection(path);
        }

        private readonly string dir = Path.Combine(Path.GetTempPath(), "lowgwp-" + Guid.NewGuid().ToString("N"));
        private readonly RALNEZOLowGwpProvider provider;

        public LowGwpProviderTests()
        {
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "lowgwp.db");
            using (var db = new SQLiteConnection(file))
            {
                // The rows give TE 5 two old refrigerants and TE 2 one: under TE 5, R404A has two
                // new refrigerants and R22 has one.
                db.Execute("CREATE TABLE valves_refs (Path TEXT PRIMARY KEY, ValveId TEXT, OldRefId TEXT, NewRefId TEXT, Valve TEXT, OldRef TEXT, NewRef TEXT, "
                    + "Tuning REAL, Low TEXT, Medium TEXT, High TEXT, CapLow REAL, CapMedium REAL, CapHigh REAL, RecColor TEXT, RecText TEXT, OldRefrigerantClass TEXT, NewRefrigerantClass TEXT)");
                Add(db, "TE 5", "R404A", "R449A", 1.5, null);
                Add(db, "TE 5", "R404A", "R448A", 2.25, 0.9);
                Add(db, "TE 5", "R22", "R407C", null, null);
                Add(db, "TE 2", "R404A", "R452A", null, null);
            }
            provider = new RALNEZOLowGwpProvider(new DataProvider(file));
        }

        /// <summary>
        /// Path is valve/oldRef/newRef and the ids come from DescribedEntityHelper.StringToId. Of
        /// the remaining columns, only Tuning, CapLow and RecText vary, so rows are told apart by
        /// their path.
        /// </summary>
        private static void Add(SQLiteConnection db, string valve, string oldRef, string newRef, double? tuning, double? capLow) =>
            db.Execute("INSERT INTO valves_refs VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                $"{valve}/{oldRef}/{newRef}", DescribedEntityHelper.StringToId(valve), DescribedEntityHelper.StringToId(oldRef),
                DescribedEntityHelper.StringToId(newRef), valve, oldRef, newRef, tuning, "A", "B", "C", capLow, 1.0, null,
                "G", "Use " + newRef, "HFC", "HFO");

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public async Task GetValves_ListsEachValveOnceInNameOrder()
        {
            var valves = await provider.GetValves();

            // Four rows collapse to two valves, and the expected ids show StringToId turning "TE
            // 5" into "te-5".
            Assert.Equal(new[] { "te-2", "te-5" }, valves.Values.OrderBy(x => x.SortOrder).Select(x => x.Id));
            Assert.Equal("TE 5", valves["te-5"].Name);
        }

        [Fact]
        public async Task RefOptions_AreNarrowedByValveAndOldRef_GivenNamesOrIds()
        {
            // The valve is given by name here and by id on the next line, and both forms must
            // narrow the options.
            var oldRefs = await provider.GetOldRefs("TE 5");
            var newRefs = await provider.GetNewRefs("te-5", "R404A");

            Assert.Equal(new[] { "r22", "r404a" }, oldRefs.Values.OrderBy(x => x.SortOrder).Select(x => x.Id));
            Assert.Equal(new[] { "R448A", "R449A" }, newRefs.Values.OrderBy(x => x.SortOrder).Select(x => x.Name));
            Assert.Empty(await provider.GetOldRefs("TE 9"));
        }

        [Fact]
        public async Task GetData_ReturnsTheMatchingRowWithItsValues()
        {
            // CapHigh was inserted as null and must come back null, not zero.
            var row = Assert.Single(await provider.GetData("te-5", "r404a", "r448a"));

            Assert.Equal("TE 5/R404A/R448A", row.Path);
            Assert.Equal(2.25, row.Tuning);
            Assert.Equal(0.9, row.CapLow);
            Assert.Null(row.CapHigh);
            Assert.Equal(("A", "B", "C", "G"), (row.Low, row.Medium, row.High, row.RecColor));
            Assert.Equal(("Use R448A", "HFC", "HFO"), (row.RecText, row.OldRefrigerantClass, row.NewRefrigerantClass));
        }

        /// <summary>
        /// A null or blank filter is skipped, so (null, "R404A", null) keeps three rows. Rows join
        /// in valve, old-name, new-name order, and no match gives an empty string.
        /// </summary>
        [Theory]
        [InlineData(null, null, null, "TE 2/R404A/R452A|TE 5/R22/R407C|TE 5/R404A/R448A|TE 5/R404A/R449A")]
        [InlineData("TE 5", " ", null, "TE 5/R22/R407C|TE 5/R404A/R448A|TE 5/R404A/R449A")]
        [InlineData(null, "R404A", null, "TE 2/R404A/R452A|TE 5/R404A/R448A|TE 5/R404A/R449A")]
        [InlineData("", "", "R407C", "TE 5/R22/R407C")]
        [InlineData("TE 2", "R22", null, "")]
        public async Task GetData_AppliesOnlyGivenFilters_SortedByNames(string valve, string oldRef, string newRef, string expected)
        {
            var rows = await provider.GetData(valve, oldRef, newRef);

            Assert.Equal(expected, string.Join("|", rows.Select(x => x.Path)));
        }
    }
}

/*
 * Tests the troubleshooter provider against a small SQLite database that each test instance builds
 * in its own temporary folder. The constructor creates the tables and seeds one tree of items: an
 * area, a symptom, three causes and an item whose parent row is missing. It also seeds German
 * locale rows, path relations and linked videos. The tests then check lookup by URL, existence
 * under a path filter, direct children, locale fallback and video loading. Dispose removes the
 * folder after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.Data;
using BrateVik.Core.Troubleshooter;
using SQLite;
using Xunit;

namespace BrateVik.Core.Tests
{
    public class TroubleshooterProviderTests : IDisposable
    {
        /// <summary>
        /// Hands the provider connections to one fixed database file, opening a new synchronous
        /// connection on every call.
        /// </summary>
        private sealed class DataProvider : ISQLiteDataProvider
        {
            private readonly string path;
            public DataProvider(string path) => this.path = path;
            public SQLiteConnection GetDbConnection() => new SQLiteConnection(path);
            public SQLiteAsyncConnection GetAsyncDbConnection() => SQLiteAsyncHelper.CreateThreadSafeConnection(path);
        }

        private const string Icing = "areas/evaporator/icing";
        /// <summary>
        /// xUnit creates a new class instance for each test, so the GUID gives every test its own
        /// folder and database.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "troubleshooter-" + Guid.NewGuid().ToString("N"));
        private readonly RALNEZOTroubleshooterProvider provider;

        public TroubleshooterProviderTests()
        {
            // The folder must exist before SQLite can create the database file inside it.
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "troubleshooter.db");
            using (var db = new SQLiteConnection(file))
            {
                foreach (var table in new[] {
                    "Items (Id INTEGER PRIMARY KEY, ParentId INTEGER, GroupId INTEGER, SystemAreaId INTEGER, SystemPartId INTEGER, SymptomId INTEGER, Url TEXT, Type TEXT, "
                        + "Title TEXT, Text TEXT, Category TEXT, IsGroup INTEGER, SortOrder INTEGER, ProductTypeIds TEXT, SupportUrl TEXT)",
                    "Locales (ItemId INTEGER, Language TEXT, Title TEXT, Text TEXT, SupportUrl TEXT)",
                    "PthRelations (PthPath TEXT, Url TEXT)",
                    "ItemYouTubeVideoRelations (ItemId INTEGER, YouTubeVideoId INTEGER)",
                    "YouTubeVideos (Id INTEGER PRIMARY KEY, YouTubeVideoId TEXT, Headline TEXT, Description TEXT, StartTime INTEGER, EndTime INTEGER)",
                    "YouTubeVideoLocales (Id INTEGER, Language TEXT, Headline TEXT, Description TEXT)" })
                    db.Execute("CREATE TABLE " + table);

                // Seeds one item with its Text set to the title plus " text" and its SortOrder
                // equal to its id. Area and symptom are optional and stay NULL when omitted.
                void Item(int id, string url, string type, string title, int? area = null, int? symptom = null, string support = null) =>
                    db.Execute("INSERT INTO Items (Id, Url, Type, Title, Text, SystemAreaId, SymptomId, SupportUrl, IsGroup, SortOrder) VALUES (?, ?, ?, ?, ?, ?, ?, ?, 0, ?)",
                        id, url, type, title, title + " text", area, symptom, support, id);
                Item(1, "areas", "SystemAreas", "System areas");
                Item(2, "areas/evaporator", "SystemArea", "Evaporator");
                Item(3, Icing, "Symptom", "Icing", 2);
                // The lowercase type "cause" is deliberate: the culture test below expects it to
                // read back as TroubleshooterItemType.Cause.
                Item(4, Icing + "/fan", "cause", "Fan failure", 2, 3, "https://help/en");
                Item(5, Icing + "/defrost", "Cause", "Defrost failure", 2, 3);
                // Motor is a grandchild of the symptom, so it must not appear among the symptom's
                // direct children.
                Item(6, Icing + "/fan/motor", "Cause", "Motor", 2, 3);
                // No row has the URL "orphan", so this item's parent path exists only as a prefix.
                Item(7, "orphan/child", "Symptom", "Orphan");
                // The German title for the area gives GetItem a localized SystemArea. Text and
                // SupportUrl stay NULL here.
                db.Execute("INSERT INTO Locales VALUES (?, ?, ?, ?, ?)", 2, "de", "Verdampfer", null, null);
                // The Title is NULL, so the item keeps its English title "Fan failure" under "de",
                // while Text and SupportUrl are replaced.
                db.Execute("INSERT INTO Locales VALUES (?, ?, ?, ?, ?)", 4, "de", null, "Lüfter prüfen", "https://help/de");
                // Links path "pth/a" only to the fan cause and "pth/b" only to the defrost cause.
                // The ItemExists and children cases filter on these two links.
                db.Execute("INSERT INTO PthRelations VALUES (?, ?)", "pth/a", Icing + "/fan");
                db.Execute("INSERT INTO PthRelations VALUES (?, ?)", "pth/b", Icing + "/defrost");
                db.Execute("INSERT INTO YouTubeVideos VALUES (?, ?, ?, ?, ?, ?)", 10, "yt-fan", "Fix the fan", "Steps", 5, 60);
                db.Execute("INSERT INTO YouTubeVideos VALUES (?, ?, ?, ?, ?, ?)", 11, "yt-other", "Other", null, 0, 0);
                db.Execute("INSERT INTO YouTubeVideoLocales VALUES (?, ?, ?, ?)", 10, "de", "Lüfter reparieren", null);
                // Video 10 belongs to the fan cause and video 11 to the defrost cause, so the fan
                // cause has exactly one video.
                db.Execute("INSERT INTO ItemYouTubeVideoRelations VALUES (?, ?)", 4, 10);
                db.Execute("INSERT INTO ItemYouTubeVideoRelations VALUES (?, ?)", 5, 11);
            }
            provider = new RALNEZOTroubleshooterProvider(new DataProvider(file));
        }

        public void Dispose()
        {
            // An IOException is swallowed so that a file still held open does not fail the test
            // run.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public async Task GetItem_FindsItemByUrl()
        {
            // The mixed case and the trailing slash still resolve to item 3.
            var item = await provider.GetItem("Areas/Evaporator/Icing/");

            Assert.Equal((3, "Icing", "Icing text", TroubleshooterItemType.Symptom), (item.Id, item.Title, item.Text, item.ItemType));
            // SystemArea is the title of item 2, found through the symptom's SystemAreaId.
            Assert.Equal("Evaporator", item.SystemArea);
            Assert.Empty(item.Children);
            // The symptom has no video links, so the test expects null rather than an empty list.
            Assert.Null(item.YouTubeVideos);
        }

        /// <summary>
        /// With a path filter, the expected results count a match when the given path lies under a
        /// related path ("pth/a/x" under "pth/a"). They also count a URL below a related item
        /// (fan/motor) or above one (the evaporator area is an ancestor of defrost).
        /// </summary>
        [Theory]
        [InlineData("areas/evaporator", null, true)]
        [InlineData("areas/condenser", null, false)]
        [InlineData(Icing + "/fan", "pth/a/x", true)]
        [InlineData(Icing + "/fan/motor", "pth/a", true)]
        [InlineData("areas/evaporator", "pth/b", true)]
        [InlineData(Icing + "/fan", "pth/b", false)]
        [InlineData(Icing + "/fan", "pth/c", false)]
        public async Task ItemExists_HonorsUrlAndPthFilter(string url, string pth, bool expected)
        {
            Assert.Equal(expected, await provider.ItemExists(url, pth));
        }

        [Theory]
        [InlineData(null, "defrost|fan")]
        [InlineData("", "defrost|fan")]
        [InlineData("pth/b", "defrost")]
        public async Task GetItem_IncludeChildren_ListsDirectChildrenPassingPthFilter(string pth, string expected)
        {
            var item = await provider.GetItem(Icing, "en", includeChildren: true, pthPath: pth);

            // Cutting the symptom URL and its slash off each child leaves just "fan" or "defrost".
            // Sorting makes the joined string independent of the order the provider returns.
            Assert.Equal(expected, string.Join("|", item.Children.Select(x => x.Url.Substring(Icing.Length + 1)).OrderBy(x => x)));
        }

        [Fact]
        public async Task GetItem_OnlyChildrenMatching_ReturnsNull()
        {
            // Only "orphan/child" exists under this prefix, and the test expects null: children
            // alone do not make an item.
            Assert.Null(await provider.GetItem("orphan", includeChildren: true));
        }

        [Theory]
        [InlineData("de", "Lüfter prüfen", "https://help/de", "Verdampfer", "Lüfter reparieren")]
        [InlineData("fr", "Fan failure text", "https://help/en", "Evaporator", "Fix the fan")]
        public async Task GetItem_Cause_UsesLocaleOrFallsBack_AndLoadsItsVideos(string culture, string text, string support, string area, string video)
        {
            var item = await provider.GetItem(Icing + "/fan", culture);

            // Symptom is the title of item 3, found through the cause's SymptomId.
            Assert.Equal((TroubleshooterItemType.Cause, "Fan failure", "Icing"), (item.ItemType, item.Title, item.Symptom));
            Assert.Equal((text, support, area), (item.Text, item.SupportUrl, item.SystemArea));
            var v = Assert.Single(item.YouTubeVideos);
            Assert.Equal(("yt-fan", video, 5, 60), (v.YouTubeVideoId, v.Headline, v.StartTime, v.EndTime));
        }
    }
}

/*
 * Runs RALNEZOSparePartsProvider against a throwaway SQLite catalogue: each test instance creates
 * eight tables in its own temporary folder, fills a seven-node tree with two products on the seals
 * node, and deletes the folder in Dispose. The tests pin URL normalising, child and product
 * listing, locale fallback, null for unknowns, and search matching, ranking and exclusions.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.Data;
using BrateVik.Core.SpareParts;
using BrateVik.Core.SpareParts.Models;
using SQLite;
using Xunit;

namespace BrateVik.Core.Tests
{
    public class SparePartsProviderTests : IDisposable
    {
        private sealed class DataProvider : ISQLiteDataProvider
        {
            private readonly string path;
            public DataProvider(string path) => this.path = path;
            public SQLiteConnection GetDbConnection() => new SQLiteConnection(path);
            public SQLiteAsyncConnection GetAsyncDbConnection() => SQLiteAsyncHelper.CreateThreadSafeConnection(path);
        }

        private readonly string dir = Path.Combine(Path.GetTempPath(), "spareparts-" + Guid.NewGuid().ToString("N"));
        private readonly RALNEZOSparePartsProvider provider;

        public SparePartsProviderTests()
        {
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "spareparts.db");
            using (var db = new SQLiteConnection(file))
            {
                // Column order matters, because the INSERTs below give their values by position.
                foreach (var table in new[] {
                    "Urls (Url TEXT PRIMARY KEY, NavigationNodeId INTEGER)",
                    "NavigationNodes (Id INTEGER PRIMARY KEY, Title TEXT, Description TEXT, Nest INTEGER, NodeType TEXT, UnambiguityParentId INTEGER, ProductCodeNumbers TEXT)",
                    "NavigationNodeLocales (Id INTEGER, Lang TEXT, Title TEXT)",
                    "NavigationNodeProducts (NavigationNodeId INTEGER, ProductId INTEGER)",
                    "Products (Id INTEGER PRIMARY KEY, Headline TEXT, Description TEXT, TypeId INTEGER, CodeNumber TEXT, PthPath TEXT)",
                    "ProductLocales (Id INTEGER, Lang TEXT, Headline TEXT, Description TEXT)",
                    "ProductTypes (Id INTEGER PRIMARY KEY, Type TEXT)",
                    "ProductTypeLocales (Id INTEGER, Lang TEXT, Type TEXT)" })
                    db.Execute("CREATE TABLE " + table);

                // Adds a node and its Urls row together, so every node can be found by URL. The
                // parent is stored as UnambiguityParentId and the codes as comma-separated
                // ProductCodeNumbers.
                void Node(int id, string url, string title, string description, bool nest, string type, int? parent = null, string codes = null)
                {
                    db.Execute("INSERT INTO NavigationNodes VALUES (?, ?, ?, ?, ?, ?, ?)", id, title, description, nest, type, parent, codes);
                    db.Execute("INSERT INTO Urls VALUES (?, ?)", url, id);
                }
                // Scroll and Reciprocating point to node 2 and the two Product nodes to node 3.
                // Compressors and Valves have no parent id, yet the tests expect them as the
                // root's children.
                Node(1, "/", "Catalogue", null, false, "Root");
                Node(2, "/compressors", "Compressors", "All compressors", true, "Category");
                Node(3, "/compressors/scroll", "Scroll", "Scroll compressors", false, "ProductType", 2);
                Node(4, "/compressors/reciprocating", "Reciprocating", null, false, "ProductType", 2);
                Node(5, "/compressors/scroll/seals", "Shaft seals", "Seals for scroll units", false, "Product", 3, "120F0001,120F+02");
                Node(6, "/valves", "Valves", null, false, "Category");
                Node(7, "/compressors/scroll/bearings", "Bearings", "Bearings for shaft ends", false, "Product", 3);
                // Only Valves and product type 1 get German rows here, so other German node titles
                // fall back to the base text.
                db.Execute("INSERT INTO NavigationNodeLocales VALUES (?, ?, ?)", 6, "de", "Ventile");
                db.Execute("INSERT INTO ProductTypes VALUES (?, ?)", 1, "Gasket");
                db.Execute("INSERT INTO ProductTypeLocales VALUES (?, ?, ?)", 1, "de", "Dichtung");
                // Product 11 has no headline, description or locale row, so its title must come
                // from its type. Product 10 has a German headline but no German description.
                db.Execute("INSERT INTO Products VALUES (?, ?, ?, ?, ?, ?)", 10, "Seal kit", "Kit with o-rings", 1, "120F0001", "pth/1");
                db.Execute("INSERT INTO Products VALUES (?, ?, ?, ?, ?, ?)", 11, null, null, 1, "120F+02", "pth/2");
                db.Execute("INSERT INTO ProductLocales VALUES (?, ?, ?, ?)", 10, "de", "Dichtsatz", null);
                db.Execute("INSERT INTO NavigationNodeProducts VALUES (?, ?)", 5, 10);
                db.Execute("INSERT INTO NavigationNodeProducts VALUES (?, ?)", 5, 11);
            }
            provider = new RALNEZOSparePartsProvider(new DataProvider(file));
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// The first URL has a leading space and a trailing slash, which must normalise to
        /// /compressors. Only children one URL level down are listed, so seals is not.
        /// </summary>
        [Theory]
        [InlineData(" /compressors/", "/compressors", "Compressors", true, "/compressors/reciprocating|/compressors/scroll")]
        [InlineData("/", "/", "Catalogue", false, "/compressors|/valves")]
        public async Task GetNavigationNode_ReturnsNodeWithDirectChildrenOnly(string url, string nodeUrl, string title, bool nest, string children)
        {
            var node = Assert.IsType<NavigationNode>(await provider.GetNavigationNode(url, "en"));

            Assert.Equal((nodeUrl, title, nest), (node.Url, node.Title, node.NestedChildrenView));
            Assert.Equal(children, string.Join("|", node.Nodes.Select(x => x.Url).OrderBy(x => x)));
            Assert.All(node.Nodes, x => Assert.IsType<NavigationNode>(x));
        }

        [Fact]
        public async Task GetNavigationNode_LeafNodeListsItsProducts()
        {
            var node = Assert.IsType<NavigationNode>(await provider.GetNavigationNode("/compressors/scroll/seals", "de"));

            // The test expects 120F+02 to sort before 120F0001. Product 11 takes its type's German
            // name, and product 10 keeps its base description.
            var products = node.Nodes.Cast<ProductNode>().OrderBy(x => x.CodeNumber).ToList();
            Assert.Equal(new[] { "120F+02", "120F0001" }, products.Select(x => x.CodeNumber));
            Assert.Equal(new[] { "Dichtung", "Dichtsatz" }, products.Select(x => x.Title));
            // The + is percent-encoded as %2B, because a bare + would read back as a space in a
            // query string.
            Assert.Equal("/compressors/scroll/seals?codeNumber=120F%2B02", products[0].Url);
            Assert.Equal("Kit with o-rings", products[1].Description);
            Assert.Equal("Shaft seals", node.Title);
        }

        [Theory]
        [InlineData("en", "Gasket")]
        [InlineData("DE", "Dichtung")]
        public async Task GetNavigationNode_WithCodeNumber_ReturnsTheProduct(string culture, string title)
        {
            // The trailing slash before the query must be dropped from the product's Url. Culture
            // matching ignores case, so DE still finds Dichtung.
            var node = await provider.GetNavigationNode("/compressors/scroll/seals/?codeNumber=120F%2B02", culture);

            var product = Assert.IsType<ProductNode>(node);
            Assert.Equal(("120F+02", title, "Shaft seals", "pth/2"), (product.CodeNumber, product.Title, product.ParentNodeTitle, product.PthPath));
            Assert.Equal("/compressors/scroll/seals?codeNumber=120F%2B02", product.Url);
        }

        [Theory]
        [InlineData("de", "Ventile")]
        [InlineData(" DE ", "Ventile")]
        [InlineData("fr", "Valves")]
        public async Task GetNavigationNode_UsesLocaleTitleOrFallsBack(string culture, string title)
        {
            // A culture with spaces is trimmed, and a culture without a locale row falls back to
            // the base title.
            var node = await provider.GetNavigationNode("/", culture);

            Assert.Equal(title, ((NavigationNode)node).Nodes.Single(x => x.Url == "/valves").Title);
        }

        /// <summary>
        /// A null URL, a blank URL, an unknown path, a URL with an apostrophe and a code number not
        /// linked to the node must each give null rather than throw.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("  ")]
        [InlineData("/pumps")]
        [InlineData("/it's")]
        [InlineData("/compressors/scroll/seals?codeNumber=999")]
        public async Task GetNavigationNode_UnknownUrlOrProduct_ReturnsNull(string url)
        {
            Assert.Null(await provider.GetNavigationNode(url, "en"));
        }

        [Theory]
        [InlineData("shaft seel", "en")]
        [InlineData("120f0001", "en")]
        [InlineData("seals for scroll", "xx")]
        public async Task SearchNodes_FindsNodeByFuzzyText(string keyword, string culture)
        {
            // A misspelt title, a code number in another case, and description text under an
            // unknown culture must each rank Shaft seals first, with Scroll as its parent.
            var results = await provider.SearchNodes(keyword, culture);

            var first = results.First();
            Assert.Equal(("Shaft seals", "/compressors/scroll/seals", "Product", "Scroll"), (first.Title, first.Url, first.NodeType, first.ParentNodeTitle));
        }

        [Fact]
        public async Task SearchNodes_ExactTitleMatch_ReturnsOnlyThatNode()
        {
            // The padded, upper-case keyword equals Scroll's title once trimmed and compared
            // without case, so only that node comes back.
            var results = await provider.SearchNodes(" SCROLL ", "en");

            Assert.Equal("/compressors/scroll", Assert.Single(results).Url);
        }

        [Fact]
        public async Task SearchNodes_RanksTitleMatchBeforeDescriptionMatch()
        {
            // Shaft seals has the word in its title and Bearings only in its description, and the
            // title hit must rank first.
            var results = await provider.SearchNodes("shaft", "en");

            Assert.Equal(new[] { "Shaft seals", "Bearings" }, results.Select(x => x.Title).Take(2));
        }

        [Theory]
        [InlineData("ventile", "de", "Ventile")]
        public async Task SearchNodes_MatchesBaseAndLocaleTextPerCulture(string keyword, string culture, string title)
        {
            // Ventile exists only as a German locale title, so the German culture must search
            // locale text as well as base text.
            var results = await provider.SearchNodes(keyword, culture);

            Assert.Equal(title, Assert.Single(results).Title);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("   ")]
        [InlineData("catalogue")]
        public async Task SearchNodes_BlankUnknownOrUnsearchableType_ReturnsNothing(string keyword)
        {
            // Catalogue matches the root node's title, yet nothing comes back, so the Root type is
            // left out of search.
            Assert.Empty(await provider.SearchNodes(keyword, "en"));
        }
    }
}

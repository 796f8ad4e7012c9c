/*
 * Runs Android-specific checks inside the started app. A fake sibling tool app answers key lookups
 * from an in-memory dictionary, and the shared key-value provider is expected to pick whichever
 * value is newer, its own or the sibling's. The other tests cover sign-in token refresh and logout
 * through the host's auth service. They also check that the web view keeps app asset URLs and
 * hands other URLs to an outside ACTION_VIEW intent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Webkit;
using BrateVik.Mobile.DIP;
using BrateVik.Mobile.UniversalKeyValueProvider.Droid;
using Xunit;
using static TelvoNix.Droid.Tests.StartedApp;

namespace TelvoNix.Droid.Tests
{
    /// <summary>
    /// The provider of a sibling tool app installed on the same device (here: one that keeps the
    /// values it is given in memory, with the times they were set).
    /// </summary>
    [ContentProvider(new[] { "@string/universal_key_value_provider_reftools_dust" })]
    public class SiblingAppProvider : ContentProvider
    {
        // Tests put entries here by key. Query serves only keys present in this dictionary, each
        // with the value string and the time it was set.
        public static readonly System.Collections.Generic.Dictionary<string, (string Value, DateTime Updated)> Values = new();

        // Every write operation is a no-op; only Query matters to the tests.
        public override bool OnCreate() => true;
        public override string GetType(Android.Net.Uri uri) => null;
        public override Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values) => null;
        public override int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs) => 0;
        public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs) => 0;

        public override ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // The key is the last segment of the URI, and an unknown key yields a null cursor
            // instead of an empty one.
            if (!Values.TryGetValue(uri.LastPathSegment, out var value)) return null;
            var rows = SiblingDatabase.Instance.WritableDatabase;
            // The key column is the primary key, so the old row is deleted first; the insert then
            // stores the current value and time.
            rows.Delete("key_values", "key = ?", new[] { uri.LastPathSegment });
            var values = new ContentValues();
            values.Put("key", uri.LastPathSegment);
            values.Put("value", value.Value);
            values.PutTimestamp("updated", value.Updated);
            rows.Insert("key_values", null, values);
            // Returns a cursor over just this key's row, with the key, value and updated columns.
            return rows.Query(false, "key_values", null, "key = ?", new[] { uri.LastPathSegment }, null, null, null, null);
        }

        /// <summary>The sibling app's own database.</summary>
        class SiblingDatabase : SQLiteOpenHelper
        {
            /// <summary>
            /// One helper for the whole process, opened on the application context with schema
            /// version 1.
            /// </summary>
            public static readonly SiblingDatabase Instance = new SiblingDatabase();
            SiblingDatabase() : base(Application.Context, "sibling_settings.db", null, 1) { }
            public override void OnCreate(SQLiteDatabase db) => db.ExecSQL("CREATE TABLE key_values (key TEXT PRIMARY KEY, value TEXT, updated TEXT)");
            public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion) { }
        }
    }

    /// <summary>The Android classes' own rules, on the Android stand-in, in the started app.</summary>
    public class AndroidRulesTests
    {
        [Fact]
        public void Shared_values_take_the_newest_across_the_sibling_apps()
        {
            Assert.NotNull(MainScreen);
            // Values are JSON text, so a string is stored with its quotes.
            AppUniversalKeyValueProvider.SetValue("brand", "\"own\"");
            SiblingAppProvider.Values["brand"] = ("\"sibling-old\"", DateTime.UtcNow.AddDays(-1));
            // The sibling's value is a day older than the app's own value, so the app's own value
            // wins.
            Assert.Equal("\"own\"", AppUniversalKeyValueProvider.GetValue("brand"));

            // Set a minute in the future, the sibling's value is now newer and replaces the app's
            // own value.
            SiblingAppProvider.Values["brand"] = ("\"sibling-new\"", DateTime.UtcNow.AddMinutes(1));
            Assert.Equal("\"sibling-new\"", AppUniversalKeyValueProvider.GetValue("brand"));

            SiblingAppProvider.Values["only-there"] = ("1", DateTime.UtcNow);
            // A key that only the sibling holds is still returned, and a key held nowhere gives
            // null.
            Assert.Equal("1", AppUniversalKeyValueProvider.GetValue("only-there"));
            Assert.Null(AppUniversalKeyValueProvider.GetValue("nowhere"));
        }

        [Fact]
        public async Task Sign_in_tokens_are_refreshed_and_carry_the_users_claims()
        {
            var screen = MainScreen;
            var auth = ((IAuthHost)BrateVik.Mobile.Core.App.Host).AuthService;
            var login = await auth.Login(screen);

            var refreshed = await auth.RefreshRuntimeAuthTokens();
            Assert.False(refreshed.IsInvalid, refreshed.Exception?.ToString());
            // A successful refresh must produce a new access token, not hand back the one from
            // login.
            Assert.NotEqual(login.AccessToken, refreshed.AccessToken);
            var user = auth.GetUserInfoFromToken(new BrateVik.Mobile.DIP.Models.AuthTokens { IdentityToken = refreshed.IdentityToken });
            // The claims come from decoding the refreshed identity token alone.
            Assert.Equal(("engineer@example.com", "Test Engineer", "auth0|engineer@example.com"), (user.Email, user.FullName, user.Id));
            Assert.Equal("engineer@example.com", await auth.GetUserId());

            await auth.Logout(screen);
            Assert.False(await auth.IsLoggedIn());
            // Once logged out, no refresh token remains, so the refresh result is marked invalid.
            Assert.True((await auth.RefreshRuntimeAuthTokens()).IsInvalid);
        }

        /// <summary>
        /// A minimal request that carries only a URL. It derives from Java.Lang.Object because a
        /// managed class implementing an Android interface needs a Java peer.
        /// </summary>
        class Request : Java.Lang.Object, IWebResourceRequest
        {
            public Request(string url) => Url = Android.Net.Uri.Parse(url);
            public Android.Net.Uri Url { get; }
        }

        [Fact]
        public void The_web_view_keeps_app_links_and_opens_others_outside()
        {
            var webView = StartedApp.WebView;
            var client = webView.WebViewClient;
            // Records the intent count first so that only intents started by this test are
            // examined.
            var from = Instrumentation.StartedIntents.Count;

            // False means the web view loads the bundled app page itself.
            Assert.False(client.ShouldOverrideUrlLoading(webView, new Request("file:///android_asset/web-app/index.html#/slider")));
            // True means the web view skips the load, and exactly one ACTION_VIEW intent with that
            // URL must have been started.
            Assert.True(client.ShouldOverrideUrlLoading(webView, new Request("https://example.com/datasheet.pdf")));

            var opened = Instrumentation.StartedIntents.Skip(from).Single();
            Assert.Equal((Intent.ActionView, "https://example.com/datasheet.pdf"), (opened.Action, opened.Data.ToString()));
        }
    }
}

using Android.Content;
using Android.Database;
using Android.Net;

using Java.Lang;

using System;
using System.Linq;

using Uri = Android.Net.Uri;

namespace BrateVik.Mobile.UniversalKeyValueProvider.Droid;

public class UniversalKeyValueProvider : Android.Content.ContentProvider
{
    public const string BASE_PATH = "universal_settings";
    public const string KeyValues_MIME_TYPE = "vnd.android.cursor.dir/kvs";
    public const string KeyValue_MIME_TYPE = "vnd.android.cursor.item/kv";

    private const int GET_ALL = 0;
    private const int GET_ONE = 1;

    /// <summary>
    /// Set once in the constructor; ContentUri and the URI matcher are both derived from it.
    /// </summary>
    public readonly string Authority;
    public readonly Uri ContentUri;
    private readonly UriMatcher uriMatcher;

    /// <summary>
    /// Assigned in OnCreate; every data operation goes through it.
    /// </summary>
    private UniversalKeyValueProviderDatabase kvsDb;

    public UniversalKeyValueProvider(string authority)
    {
        Authority = authority;
        ContentUri = GetContentUri(Authority);
        uriMatcher = BuildUriMatcher();
    }

    public static Uri GetContentUri(string authority) => Uri.Parse($"content://{authority}/{BASE_PATH}");

    public static Uri GetItemUri(string authority, string key) => GetContentUri(authority).BuildUpon().AppendPath(key).Build();

    public static Uri GetItemUri(Uri contentUri, string key) => contentUri.BuildUpon().AppendPath(key).Build();

    public override bool OnCreate()
    {
        kvsDb = new UniversalKeyValueProviderDatabase(Context);
        return true;
    }

    public override string GetType(Uri uri)
    {
        switch (uriMatcher.Match(uri))
        {
            case GET_ALL:
                return KeyValues_MIME_TYPE;
            case GET_ONE:
                return KeyValue_MIME_TYPE;
            default:
                throw new IllegalArgumentException("Unknown Uri: " + uri);
        }
    }

    public override Android.Net.Uri Insert(Uri uri, ContentValues values)
    {
        switch (uriMatcher.Match(uri))
        {
            case GET_ALL:
                // Insert acts as the same upsert as Update; the database result is discarded and
                // the caller's collection URI is returned rather than an item URI.
                _ = kvsDb.UpdateKeyValue(values);
                // notify all listeners of changes:
                Context.ContentResolver.NotifyChange(uri, null);

                return uri;
            case GET_ONE:
                throw new IllegalArgumentException("Use get all URI and pass the key in the values arg.");
            default:
                throw new IllegalArgumentException("Unknown URI " + uri);
        }
    }

    public override ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
    {
        ValidateSelectionArgs(projection, selection, selectionArgs, sortOrder);

        switch (uriMatcher.Match(uri))
        {
            case GET_ALL:
                return kvsDb.GetKeyValues();
            case GET_ONE:
                // LastPathSegment gives the decoded key, matching what GetItemUri appended.
                var key = uri.LastPathSegment;
                return kvsDb.GetKeyValue(key);
            default:
                throw new IllegalArgumentException("Unknown Uri: " + uri);
        }
    }

    public override int Update(Uri uri, ContentValues values, string selection, string[] selectionArgs)
    {
        ValidateSelectionArgs(null, selection, selectionArgs, null);

        switch (uriMatcher.Match(uri))
        {
            case GET_ALL:
                // count holds whatever UpdateKeyValue returns, which is the new row's id from the
                // SQLite insert.
                int count = kvsDb.UpdateKeyValue(values);
                Context.ContentResolver.NotifyChange(uri, null);
                return count;
            case GET_ONE:
                throw new IllegalArgumentException("Use get all URI and pass the key in the values arg.");
            default:
                throw new IllegalArgumentException("Unknown URI " + uri);
        }
    }

    public override int Delete(Uri uri, string selection, string[] selectionArgs)
    {
        ValidateSelectionArgs(null, selection, selectionArgs, null);

        switch (uriMatcher.Match(uri))
        {
            case GET_ALL:
                throw new IllegalArgumentException("Deleting multiple values is not allowed. Use get single value Uri");
            case GET_ONE:
                var key = uri.LastPathSegment;
                return kvsDb.DeleteKeyValue(key);
            default:
                throw new IllegalArgumentException("Unknown URI " + uri);
        }
    }

    private UriMatcher BuildUriMatcher()
    {
        var matcher = new UriMatcher(UriMatcher.NoMatch);
        _ = matcher.AddURI(Authority, BASE_PATH, GET_ALL);
        // The wildcard matches one segment of any text, which is why item URIs are built with
        // AppendPath so that keys stay one segment.
        _ = matcher.AddURI(Authority, $"{BASE_PATH}/*", GET_ONE);

        return matcher;
    }

    private void ValidateSelectionArgs(string[] projection, string selection, string[] selectionArgs, string sortOrder)
    {
        // Passes only when all four are null or empty (strings may also be whitespace). Example: a
        // Query with projection new[] { "key" } throws.
        if ((projection?.Any() != true)
            && string.IsNullOrWhiteSpace(selection)
            && (selectionArgs?.Any() != true)
            && string.IsNullOrWhiteSpace(sortOrder))
        {
            return;
        }

        throw new IllegalArgumentException($"projection, selection, selectionArgs and sortOrder are not supported Pass the key in the values when inserting or updating.");
    }
}

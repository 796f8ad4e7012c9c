/*
 * Gives an app static access to its own key-value content provider and to further providers whose
 * authorities are named by string resources. Writes go only to the authority from
 * AUTHORITY_RESOURCE. Reads query that authority plus every distinct id in AUTHORITY_RESOURCES in
 * parallel and return the value with the newest update timestamp.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrateVik.Mobile.UniversalKeyValueProvider.Droid;

public class AppUniversalKeyValueProvider : UniversalKeyValueProvider
{
    /// <summary>
    /// String resource ids that are resolved through the application context on every use of
    /// AUTHORITY and GetValue; the constructor also passes AUTHORITY to the base, so these are set
    /// before any of those run.
    /// </summary>
    protected static int AUTHORITY_RESOURCE;
    protected static int[] AUTHORITY_RESOURCES;

#pragma warning disable RCS1003 // Add braces to multiline lambda expression.

    public static string AUTHORITY => GetStringResource(AUTHORITY_RESOURCE);

    public static Android.Net.Uri CONTENT_URI => GetContentUri(AUTHORITY);

    public static ContentResolver ContentResolver => Application.Context.ContentResolver;

    public AppUniversalKeyValueProvider()
        : base(AUTHORITY)
    {
    }

    public static Android.Net.Uri GetItemUri(string key)
        => UniversalKeyValueProvider.GetItemUri(CONTENT_URI, key);

    /// <summary>
    /// Sends an Update on the collection URI with key and value packed as ContentValues, which the
    /// provider handles as replace-or-insert.
    /// </summary>
    public static void SetValue(string key, string value) => Application.Context.ContentResolver.Update(CONTENT_URI, UniversalKeyValueProviderHelper.ToContentValues(new KeyValuePair<string, string>(key, value)), null, null);


    public static string GetValue(string key)
    {
        var resources = new[] { AUTHORITY_RESOURCE };
        if (AUTHORITY_RESOURCES?.Any() == true)
        {
            resources = resources.Concat(AUTHORITY_RESOURCES).Distinct().ToArray();
        }
        (string value, DateTime timestamp)[] results = new (string, DateTime)[resources.Length];

        // Each worker writes only its own slot, so the array needs no locking; an authority with
        // no row for the key leaves (null, DateTime.MinValue) in its slot.
        _ = Parallel.ForEach(resources, (resource, _, index) =>
        {
            (string value, DateTime timestamp) = GetValue(UniversalKeyValueProvider.GetItemUri(GetContentUri(GetStringResource(resource)), key));
            results[index] = (value, timestamp);
        });

        // Example: authority A holds "x" updated at tick 100 and B holds "y" at tick 200, so "y"
        // is returned; empty slots sort last because of their MinValue timestamp.
        return results.OrderByDescending(x => x.timestamp).FirstOrDefault().value;
    }

    private static (string value, DateTime timestamp) GetValue(Android.Net.Uri uri)
    {
        // Query may return a null cursor; ToDictionary treats that as empty and Close is skipped.
        var cursor = ContentResolver.Query(uri, null, null, null, null);
        var values = UniversalKeyValueProviderHelper.ToDictionary(cursor).Values;
        cursor?.Close();
        return values.FirstOrDefault();
    }

    public static string GetStringResource(int resource) => Application.Context.Resources.GetString(resource);
}

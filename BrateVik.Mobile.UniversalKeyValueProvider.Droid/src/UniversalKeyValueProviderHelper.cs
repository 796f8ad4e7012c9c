/*
 * Converts between key-value pairs, ContentValues and cursors using the database's column names.
 * Timestamps are stored as the decimal text of DateTime ticks and read back as UTC DateTime
 * values, and text that does not parse becomes tick 0.
 */
using Android.Content;
using Android.Database;

using System;
using System.Collections.Generic;

namespace BrateVik.Mobile.UniversalKeyValueProvider.Droid;

public static class UniversalKeyValueProviderHelper
{
    public static ContentValues ToContentValues(this KeyValuePair<string, string> kvp)
    {
        var values = new ContentValues();
        values.Put(UniversalKeyValueProviderDatabase.KeyColumn, kvp.Key);
        values.Put(UniversalKeyValueProviderDatabase.ValueColumn, kvp.Value);
        return values;
    }

    /// <summary>
    /// Reads every row from the first into a dictionary keyed by the key column, so a later
    /// duplicate key overwrites an earlier one. A null cursor, or one with no rows or no columns,
    /// gives an empty dictionary. The cursor is moved but not closed here.
    /// </summary>
    public static Dictionary<string, (string value, DateTime timestamp)> ToDictionary(this ICursor cursor)
    {
        Dictionary<string, (string value, DateTime timestamp)> items = new Dictionary<string, (string, DateTime)>();
        if (cursor is null || cursor.Count == 0 || cursor.ColumnCount == 0)
        {
            return items;
        }

        _ = cursor.MoveToFirst();
        do
        {
            string key = cursor.GetString(cursor.GetColumnIndex(UniversalKeyValueProviderDatabase.KeyColumn));
            string value = cursor.GetString(cursor.GetColumnIndex(UniversalKeyValueProviderDatabase.ValueColumn));
            // GetColumnIndex returns -1 for an absent column; GetUpdatedTimestamp then skips the
            // read and the timestamp parses to tick 0, which is DateTime.MinValue.
            DateTime timestamp = cursor.GetUpdatedTimestamp(cursor.GetColumnIndex(UniversalKeyValueProviderDatabase.UpdatedColumn));

            items[key] = (value, timestamp);
        }
        while (cursor.MoveToNext());

        return items;
    }

    public static void PutUpdatedNowTimestamp(this ContentValues values)
        => PutTimestamp(values, UniversalKeyValueProviderDatabase.UpdatedColumn, DateTime.UtcNow);

    public static DateTime GetUpdatedTimestamp(this ContentValues values)
        => GetTimestamp(values, UniversalKeyValueProviderDatabase.UpdatedColumn);

    public static DateTime GetUpdatedTimestamp(this ICursor cursor, int columnIndex)
    {
        string value = string.Empty;
        if (columnIndex >= 0)
        {
            value = cursor.GetString(columnIndex);
        }

        return value.ParseTimestamp();
    }

    /// <summary>
    /// Example: a time of 100 ticks is stored as the string "100"; the DateTimeKind is not kept,
    /// and it comes back as UTC on read.
    /// </summary>
    public static void PutTimestamp(this ContentValues values, string column, DateTime dateTime)
        => values.Put(column, dateTime.Ticks.ToString());

    public static DateTime GetTimestamp(this ContentValues values, string column)
        => values.GetAsString(column).ParseTimestamp();

    /// <summary>
    /// TryParse leaves ticks at 0 for null or non-numeric text, so such values become
    /// DateTime.MinValue marked UTC instead of throwing, while a number outside DateTime's tick
    /// range makes the constructor throw.
    /// </summary>
    private static DateTime ParseTimestamp(this string str)
    {
        _ = long.TryParse(str, out long ticks);
        return new DateTime(ticks, DateTimeKind.Utc);
    }
}

/*
 * Owns the SQLite file behind the provider: one table whose key, value and update-time columns are
 * all text, with the key as primary key. A write replaces a row by deleting any existing row for
 * the key and inserting the given ContentValues after stamping them with the current UTC ticks.
 * Reads return raw cursors that the caller closes.
 */
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;

using Java.Lang;

using System.Linq;

namespace BrateVik.Mobile.UniversalKeyValueProvider.Droid;

public class UniversalKeyValueProviderDatabase : SQLiteOpenHelper
{
    private const int DatabaseVersion = 2;

    private const string DatabaseName = "universal_settings.db";
    private const string TableName = "key_values";
    public const string KeyColumn = "key";
    public const string ValueColumn = "value";
    public const string UpdatedColumn = "updated";

    private readonly string create_table_sql
        = $"CREATE TABLE [{TableName}] ([{KeyColumn}] TEXT PRIMARY KEY, [{ValueColumn}] TEXT, [{UpdatedColumn}] TEXT)";

    public UniversalKeyValueProviderDatabase(Context context)
        : base(context, DatabaseName, null, DatabaseVersion)
    {
    }

    public override void OnCreate(SQLiteDatabase db)
    {
        db.ExecSQL(create_table_sql);
    }

    /// <summary>
    /// Any version change drops the table and recreates it empty, so stored values are not carried
    /// over.
    /// </summary>
    public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
    {
        db.ExecSQL($"Drop table {TableName}");
        db.ExecSQL(create_table_sql);
    }

    public ICursor GetKeyValues()
        => ReadableDatabase.Query(false, TableName, null, null, null, null, null, null, null);

    public ICursor GetKeyValue(string key)
        => ReadableDatabase.Query(false, TableName, null, $"{KeyColumn} = ?", new[] { key }, null, null, null, null);

    public int DeleteKeyValue(string key)
        => WritableDatabase.Delete(TableName, $"{KeyColumn} = ?", new[] { key });

    /// <summary>
    /// With the default force = true the comparison is skipped and every call rewrites the row,
    /// refreshing its timestamp; only force = false returns 0 when the stored value equals the new
    /// one.
    /// </summary>
    public int UpdateKeyValue(ContentValues values, bool force = true)
    {
        string key = values.GetAsString(KeyColumn);
        string value = values.GetAsString(ValueColumn);

        if (string.IsNullOrWhiteSpace(key))
        {
            throw new IllegalArgumentException($"'{KeyColumn}' is missing in {nameof(ContentValues)}");
        }

        var cursor = GetKeyValue(key);
        var existingValues = cursor.ToDictionary().Values;
        cursor.Close();

        if (!force && existingValues.Any() && existingValues.First().value == value)
        {
            return 0;
        }

        // Adds the updated column to the caller's own ContentValues object.
        values.PutUpdatedNowTimestamp();

        DeleteKeyValue(key);
        // Returns SQLite's row id for the insert, or -1 if the insert fails, cast to int.
        return (int)WritableDatabase.Insert(TableName, null, values);
    }
}

// Stand-in for Android.Database and Android.Database.Sqlite of Mono.Android, handing on to the
// served sqlite-net package: databases live in the app's data folder under databases/, and a
// cursor holds the rows a query read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using SQLite;

namespace Android.Database
{
	public interface ICursor : IDisposable
	{
		int Count { get; }
		int ColumnCount { get; }
		bool MoveToFirst();
		bool MoveToNext();
		int GetColumnIndex(string columnName);
		string GetString(int columnIndex);
		void Close();
	}

	public class ContentObserver : Java.Lang.Object { }

	class RowsCursor : Java.Lang.Object, ICursor
	{
		readonly string[] columns;
		readonly List<string[]> rows;
		int position = -1;

		public RowsCursor(string[] columns, List<string[]> rows) { this.columns = columns; this.rows = rows; }

		public int Count => rows.Count;
		public int ColumnCount => columns.Length;
		public bool MoveToFirst() => Move(0);
		public bool MoveToNext() => Move(position + 1);
		bool Move(int to) { position = Math.Min(to, rows.Count); return position < rows.Count; }
		public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
		public string GetString(int columnIndex) => rows[position][columnIndex];
		public void Close() { }
	}
}

namespace Android.Database.Sqlite
{
	public class SQLiteDatabase : Java.Lang.Object
	{
		public interface ICursorFactory { }

		readonly SQLiteConnection connection;

		internal SQLiteDatabase(SQLiteConnection connection) => this.connection = connection;

		public void ExecSQL(string sql) => connection.Execute(sql);

		/// <summary>
		/// Unlike Android, which fills its cursor lazily as rows are read, this stub reads every
		/// row into memory before returning and finalizes the statement at once.
		/// </summary>
		public ICursor Query(bool distinct, string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy, string limit)
		{
			var sql = $"SELECT {(distinct ? "DISTINCT " : "")}{(columns?.Length > 0 ? string.Join(", ", columns) : "*")} FROM [{table}]"
				+ (string.IsNullOrEmpty(selection) ? "" : " WHERE " + selection)
				+ (string.IsNullOrEmpty(groupBy) ? "" : " GROUP BY " + groupBy)
				+ (string.IsNullOrEmpty(having) ? "" : " HAVING " + having)
				+ (string.IsNullOrEmpty(orderBy) ? "" : " ORDER BY " + orderBy)
				+ (string.IsNullOrEmpty(limit) ? "" : " LIMIT " + limit);
			var statement = SQLite3.Prepare2(connection.Handle, sql);
			try
			{
				for (var i = 0; i < (selectionArgs?.Length ?? 0); i++)
					SQLite3.BindText(statement, i + 1, selectionArgs[i], -1, new IntPtr(-1));
				var names = Enumerable.Range(0, SQLite3.ColumnCount(statement)).Select(i => SQLite3.ColumnName16(statement, i)).ToArray();
				var rows = new List<string[]>();
				while (SQLite3.Step(statement) == SQLite3.Result.Row)
					rows.Add(Enumerable.Range(0, names.Length).Select(i => SQLite3.ColumnType(statement, i) == SQLite3.ColType.Null ? null : SQLite3.ColumnString(statement, i)).ToArray());
				return new RowsCursor(names, rows);
			}
			finally
			{
				SQLite3.Finalize(statement);
			}
		}

		/// <summary>
		/// nullColumnHack is ignored here, unlike Android, which uses it to insert a row of NULLs
		/// when values is empty.
		/// </summary>
		public long Insert(string table, string nullColumnHack, ContentValues values)
		{
			var keys = values.KeySet().ToArray();
			try
			{
				connection.Execute($"INSERT INTO [{table}] ({string.Join(", ", keys.Select(x => "[" + x + "]"))}) VALUES ({string.Join(", ", keys.Select(_ => "?"))})", keys.Select(x => (object)values.GetAsString(x)).ToArray());
				return SQLite3.LastInsertRowid(connection.Handle);
			}
			catch (SQLiteException)
			{
				return -1;
			}
		}

		public int Delete(string table, string whereClause, string[] whereArgs)
			=> connection.Execute($"DELETE FROM [{table}]" + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause), whereArgs?.Cast<object>().ToArray() ?? new object[0]);
	}

	/// <summary>Opens the database, creating it (OnCreate) or upgrading it (OnUpgrade) by its user_version.</summary>
	public abstract class SQLiteOpenHelper : Java.Lang.Object
	{
		readonly string path;
		readonly int version;
		SQLiteDatabase database;

		protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
		{
			path = Path.Combine(Context.DataDirectory, "databases", name);
			this.version = version;
		}

		public abstract void OnCreate(SQLiteDatabase db);
		public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);

		public SQLiteDatabase WritableDatabase => Open();
		public SQLiteDatabase ReadableDatabase => Open();

		/// <summary>
		/// A stored user_version above version calls nothing here and is overwritten with the lower
		/// version, unlike Android, which calls OnDowngrade and by default throws.
		/// </summary>
		SQLiteDatabase Open()
		{
			lock (this)
			{
				if (database != null) return database;
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				var connection = new SQLiteConnection(path);
				var db = new SQLiteDatabase(connection);
				var current = connection.ExecuteScalar<int>("PRAGMA user_version");
				if (current == 0) OnCreate(db);
				else if (current < version) OnUpgrade(db, current, version);
				connection.Execute($"PRAGMA user_version = {version}");
				return database = db;
			}
		}
	}
}

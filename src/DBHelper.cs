using System.Collections.Generic;
using Mono.Data.Sqlite;

/// <summary>
/// One unit of work on the shared connection. Readers from ExecuteQuery stay readable after
/// Finish, until the caller closes them or the next DBManager.getDBHelper call.
/// </summary>
public class DBHelper
{
    private static List<SqliteDataReader> openReaders = new List<SqliteDataReader>();
    private SqliteConnection connection;

    public DBHelper(SqliteConnection connection)
    {
        this.connection = connection;
    }

    /// <summary>
    /// Throws SqliteException when the statement fails.
    /// </summary>
    public void Excute(string sql)
    {
        using (SqliteCommand command = connection.CreateCommand())
        {
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }
    }

    public SqliteDataReader ExecuteQuery(string sql)
    {
        SqliteDataReader reader;
        using (SqliteCommand command = connection.CreateCommand())
        {
            command.CommandText = sql;
            // Disposing the command leaves an open reader usable; the reader frees it on close.
            reader = command.ExecuteReader();
        }
        openReaders.Add(reader);
        return reader;
    }

    public void InsertIntoPrepare(string tableName, string[] cols, string[] values)
    {
        using (SqliteCommand command = connection.CreateCommand())
        {
            string[] names = new string[cols.Length];
            for (int i = 0; i < cols.Length; i++)
            {
                names[i] = "@p" + i;
                command.Parameters.Add(new SqliteParameter(names[i], values[i]));
            }
            command.CommandText = "INSERT INTO " + tableName + " (" + string.Join(", ", cols) + ") VALUES (" + string.Join(", ", names) + ")";
            command.ExecuteNonQuery();
        }
    }

    public void clearTable(string tableName)
    {
        Excute("DELETE FROM " + tableName);
    }

    /// <summary>
    /// Nothing to release: commands are disposed as they run and readers stay readable.
    /// </summary>
    public void Finish()
    {
    }

    public static void CloseOpenReaders()
    {
        foreach (SqliteDataReader reader in openReaders)
        {
            if (!reader.IsClosed)
            {
                reader.Close();
            }
        }
        openReaders.Clear();
    }
}

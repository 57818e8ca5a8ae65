using Mono.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Owns the one connection to persistentDataPath/Swordman.sqlite, opened on first use. Everything
/// runs on the main thread.
/// </summary>
public class DBManager
{
    private static SqliteConnection connection;

    public static DBHelper getDBHelper()
    {
        if (connection == null)
        {
            connection = new SqliteConnection("Data Source=" + Application.persistentDataPath + "/Swordman.sqlite;Version=3");
            connection.Open();
        }
        // Readers left open by earlier units of work are closed now, so they hold no lock.
        DBHelper.CloseOpenReaders();
        return new DBHelper(connection);
    }

    public static void closeConnection()
    {
        if (connection == null)
        {
            return;
        }
        DBHelper.CloseOpenReaders();
        connection.Close();
        connection = null;
    }
}

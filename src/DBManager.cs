using Mono.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Owns the one connection to persistentDataPath/Swordman.sqlite, opened on first use (and again
/// when persistentDataPath changes). Everything runs on the main thread.
/// </summary>
public class DBManager
{
    private static SqliteConnection connection;
    private static string connectedPath;

    public static DBHelper getDBHelper()
    {
        string path = Application.persistentDataPath + "/Swordman.sqlite";
        if (connection == null || connectedPath != path)
        {
            closeConnection();
            connection = new SqliteConnection("Data Source=" + path + ";Version=3");
            connection.Open();
            connectedPath = path;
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
        connectedPath = null;
    }
}

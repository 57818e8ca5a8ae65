/*
 * Reads gear suits that are stored as RC4-encoded JSON in the GearSuit table under SuitID.
 * GetGearSuitByID decodes a suit with LitJson and remembers it in a static cache. AddEncodedRecord
 * writes a row and CleanTable deletes every row, without touching the cache.
 */
using System;
using System.Collections.Generic;

public class GearSuitDao
{
    static Dictionary<int, GearSuit> cache = new Dictionary<int, GearSuit>();

    public static void CleanTable()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "Delete  from GearSuit";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static void AddEncodedRecord(int id, string content)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "insert into GearSuit (SuitID, Content) values  (" + id + ", '" + RC4.encode(content, "YOUR_GAME_DATA_KEY") + "')";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static GearSuit GetGearSuitByID(int id)
    {
        if (cache.ContainsKey(id))
        {
            return cache[id];
        }

        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "select Content from GearSuit  WHERE SuitID =" + id;
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        GearSuit re = null;

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    re = LitJson.JsonMapper.ToObject<GearSuit>(RC4.decode(reader.GetString(0), "YOUR_GAME_DATA_KEY"));
                    // The cache key is the decoded id, not the requested one, so if they differ,
                    // later lookups by the requested id miss the cache and read the table again.
                    cache.Add(re.id, re);
                    reader.Close();
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
            LoggerHelper.Log("Happend Exception when try to get gear template by id" + id.ToString());
        }
        finally
        {
            dbHelper.Finish();
        }

        return re;
    }
}

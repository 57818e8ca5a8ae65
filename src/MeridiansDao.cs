/*
 * Loads meridian data that is stored as RC4-encoded JSON in the Meridian table and caches each
 * decoded entry in a static dictionary by id. getCirculation looks up the same table at id times
 * 1000, so 3 becomes 3000.
 */
using System;
using System.Collections.Generic;


public class MeridiansDao
{
    static Dictionary<int, Meridians> cache = new Dictionary<int, Meridians>();

    public static Meridians getCirculation(int id)
    {
        id *= 1000;
        return getMeridians(id);
    }

    public static void CleanTable()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "Delete  from Meridian";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static void AddEncodedRecord(int id, string content)
    {
        // The content is mapped before writing and the result discarded, so JSON that LitJson
        // cannot map to Meridians throws here and nothing is inserted.
        LitJson.JsonMapper.ToObject<Meridians>(content);
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "insert into Meridian (ID, Content) values  (" + id + ", '" + RC4.encode(content, "YOUR_GAME_DATA_KEY") + "')";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static Meridians getMeridians(int id)
    {
        if (cache.ContainsKey(id))
        {
            return cache[id];
        }

        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "select Content from Meridian  WHERE ID =" + id;
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        Meridians re = null;

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    re = LitJson.JsonMapper.ToObject<Meridians>(RC4.decode(reader.GetString(0), "YOUR_GAME_DATA_KEY"));
                    // Cached under the decoded id, which may differ from the requested one.
                    cache.Add(re.id, re);
                    reader.Close();
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
        }
        finally
        {
            // The success path may already have closed the reader; this call also closes it on the
            // error and no-row paths.
            if (reader != null)
                reader.Close();
            dbHelper.Finish();
        }

        return re;
    }
}

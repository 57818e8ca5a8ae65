/*
 * Loads gear templates that are stored as encoded JSON in the Gears table and keeps each decoded
 * one in a static cache keyed by id. AddEncodedRecord writes rows through RC4.encode.
 * GetGearTemplateByID reverses that with RC4.decode and LitJson before caching, and CleanTable
 * deletes every row.
 */
using System;
using System.Collections.Generic;


public class GearDao
{
    /// <summary>
    /// Shared by all callers for the life of the process. Nothing here removes entries, not even
    /// CleanTable, so templates already read keep being served from memory.
    /// </summary>
    static Dictionary<int, GearTemplate> cache = new Dictionary<int, GearTemplate>();

    public static void CleanTable()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "Delete  from Gears";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static void AddEncodedRecord(int id, string content)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "insert into Gears (GID, Content) values  (" + id + ", '" + RC4.encode(content, "YOUR_GAME_DATA_KEY") + "')";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static GearTemplate GetGearTemplateByID(int id)
    {
        if (cache.ContainsKey(id))
        {
            return cache[id];
        }

        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "select Content from Gears  WHERE GID =" + id;
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        GearTemplate re = null;

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    re = LitJson.JsonMapper.ToObject<GearTemplate>(RC4.decode(reader.GetString(0), "YOUR_GAME_DATA_KEY"));
                    // A decoded template whose gear_id differs from the requested id comes back as
                    // null and is not cached; the finally block still calls Finish.
                    if (re.gear_id != id)
                    {
                        return null;
                    }
                    cache.Add(re.gear_id, re);
                    reader.Close();
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions from decoding or mapping are logged and swallowed, and whatever re holds
            // is returned, which is null unless mapping had already succeeded.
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

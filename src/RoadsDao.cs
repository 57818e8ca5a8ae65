/*
 * Stores road data as RC4-encoded JSON in the Roads table under the main and sub numbers taken
 * from that JSON, and reads it back by main and sub. Unlike the other table readers, it caches
 * nothing, so each getRoads call runs a query and decodes again.
 */
using System;

public class RoadsDao 
{
    public static void AddEncodedRecord(LitJson.JsonData r)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // main and sub must hold integer text, since int.Parse throws on anything else before the
        // insert runs.
        int main = int.Parse(r["main"].ToString());
        int sub = int.Parse(r["sub"].ToString());
        // The whole JSON, main and sub included, goes into content; the two columns repeat those
        // numbers for lookup.
        string query = "insert into Roads (main, sub, content) values  (" + main + "," + sub + ", '" + RC4.encode(r.ToJson(), "YOUR_GAME_DATA_KEY") + "')";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static void CleanTable()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "Delete from Roads";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static Roads getRoads(int main, int sub)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "select content from Roads  WHERE main =" + main + " and sub = " + sub;
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        // Null when no row matches or decoding fails; failures are logged and Finish still runs.
        Roads re = null;

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    re = LitJson.JsonMapper.ToObject<Roads>(RC4.decode(reader.GetString(0), "YOUR_GAME_DATA_KEY"));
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
            dbHelper.Finish();
        }

        return re;
    }

    public static Roads getRoads(int main)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // Shortcut that always reads sub 1 of the given main.
        string query = "select content from Roads  WHERE main =" + main + " and sub = 1";
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        Roads re = null;

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    re = LitJson.JsonMapper.ToObject<Roads>(RC4.decode(reader.GetString(0), "YOUR_GAME_DATA_KEY"));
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
            dbHelper.Finish();
        }

        return re;
    }
}

/*
 * Stores and reads key/value settings in the config table, with typed wrappers that turn ints,
 * bools and JSON into stored text and back. Every setter ends in setValue and every getter in
 * getValue. Each of those takes a helper from DBManager, runs one statement and calls Finish
 * before returning, so the calls need no setup and can come in any order.
 */
using System;
using LitJson;

public class ConfigDao
{
    public static void setValue(string key, string value)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // Key and value are both trimmed and their single quotes doubled so they fit inside the
        // quoted SQL literals. REPLACE INTO lets the same call handle a new key or an existing
        // one.
        string query = "replace into config (`KEY`, `VALUE`) VALUES ('" + key.Trim().Replace("'", "''") + "', '" + value.Trim().Replace("'", "''") + "')";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static void setIntValue(string key, int value)
    {
        setValue(key, value.ToString());
    }

    public static void setBoolValue(string key, bool value)
    {
        if (value)
        {
            setValue(key, "true");
        }
        else
        {
            setValue(key, "false");
        }
    }

    public static void setStringValue(string key, string value)
    {
        setValue(key, value);
    }

    public static int getIntValue(string key)
    {
        // A missing key, an empty stored value or text that int.TryParse rejects, such as "12a",
        // all give 0.
        string result = getValue(key);
        if (string.IsNullOrEmpty(result))
        {
            return 0;
        }
        int re;
        if (int.TryParse(result, out re))
        {
            return re;
        }
        return 0;
    }

    public static bool getBoolValue(string key)
    {
        string result = getValue(key);
        // Only the exact lowercase text "true", as setBoolValue writes it, gives true; "True", "1"
        // or a missing key give false.
        if (!string.IsNullOrEmpty(result) && result.Equals("true"))
        {
            return true;
        }
        return false;
    }

    public static string getStringValue(string key)
    {
        return getValue(key);
    }

    public static JsonData getJsonValue(string key)
    {
        string result = getValue(key);
        if (!string.IsNullOrEmpty(result) && !result.Equals(string.Empty))
        {
            return JsonMapper.ToObject(result);
        }
        return null;
    }

    public static string getValue(string key)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "select VALUE from config where KEY = '" + key.Trim().Replace("'", "''") + "';";
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        // A missing key returns string.Empty rather than null, which is why the typed getters test
        // IsNullOrEmpty.
        string result = string.Empty;
        if(reader.Read())
        {
            result = reader.GetString(0).Trim();
        }
        LoggerHelper.Log("Config ->" + key + " // " +result);
        reader.Dispose();
        dbHelper.Finish();

        return result;
    }

    public static void remove(string key)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "DELETE FROM config WHERE KEY = '" + key.Trim().Replace("'", "''") + "';";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }
}

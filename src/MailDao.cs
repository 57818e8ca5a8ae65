/*
 * Keeps the player's mail in the local mail table. add stores a JSON message, the readers rebuild
 * Mail objects by column position, and the status updates mark mail. Most queries are scoped to
 * the "Uid#LAST_SERVER" string in FROM_UID, a column that updateSql adds once and backfills, so
 * updateSql has to run before the scoped reads. The overloads that take a DBHelper let a caller
 * reuse one helper across several calls and leave Finish to that caller.
 */
using System;
using System.Collections.Generic;

using LitJson;

public class MailDao
{
    public static void updateSql()
    {
        // Runs once only, because the "mailUpdate" config flag is set at the end and later calls
        // skip the block.
        if(!ConfigDao.getBoolValue("mailUpdate"))
        {
            DBHelper dbHelper = DBManager.getDBHelper();
            // If ALTER TABLE throws, for example because the column already exists, the error is
            // logged and the backfill and the flag still go ahead.
            try
            {
                dbHelper.Excute("ALTER TABLE mail ADD COLUMN FROM_UID text");
            }
            catch(Exception ex)
            {
                LoggerHelper.LogException(ex);
            }
            // With LAST_SERVER at 0, existing rows get no FROM_UID value and so fall outside every
            // per-player query.
            if(Global.LAST_SERVER != 0)
                dbHelper.Excute("update mail set FROM_UID = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "'");
            dbHelper.Finish();
            ConfigDao.setBoolValue("mailUpdate", true);
        }
    }

    public static void removeExpired()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // Deletes every row, for any FROM_UID, whose MAIL_SEND is more than 2592000 below
        // Global.getTimestamp().
        dbHelper.Excute("delete from mail where MAIL_SEND < " + (Global.getTimestamp() - 2592000));
        dbHelper.Finish();
    }

    public static void delete(int id)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        dbHelper.Excute("delete from mail where MAIL_ID = " + id);
        dbHelper.Finish();
    }

    public static int getMailCount()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("select count(*) from mail where FROM_UID = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "'");
        try
        {
            // The finally block disposes the reader and calls Finish on both return paths.
            if (reader.Read())
            {
                return reader.GetInt32(0);
            }
            else
            {
                return 0;
            }
        }
        finally
        {
            reader.Dispose();
            dbHelper.Finish();
        }
    }

    public static Dictionary<string, Mail> getList()
    {
        Dictionary<string, Mail> list = new Dictionary<string, Mail>();
        DBHelper dbHelper = DBManager.getDBHelper();
        // Ordered by status ascending, then newest first, and keyed by id as a string. Columns are
        // read by position: 0 id, 1 from, 2 title, 3 icon, 4 content, 5 send, 6 attachment, 7 gift
        // and 8 status.
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("select * from mail where FROM_UID = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "' order by MAIL_STATUS ASC, MAIL_SEND DESC");
        while (reader.Read())
        {
            Mail mail = new Mail();
            mail.id = reader.GetInt32(0);
            mail.from = reader.GetString(1);
            mail.title = reader.GetString(2);
            mail.icon = reader.GetString(3);
            mail.content = reader.GetString(4);
            mail.send = reader.GetInt32(5);
            mail.attachment = reader.GetString(6);
            mail.gift = reader.GetString(7);
            mail.status = reader.GetInt32(8);
            list.Add(mail.id.ToString(), mail);
        }
        reader.Dispose();
        dbHelper.Finish();

        return list;
    }

    public static Mail getInfo(int id)
    {
        Mail mail = new Mail();
        DBHelper dbHelper = DBManager.getDBHelper();
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("select * from mail where MAIL_ID = " + id);
        if (reader.Read())
        {
            mail.id = reader.GetInt32(0);
            mail.from = reader.GetString(1);
            mail.title = reader.GetString(2);
            mail.icon = reader.GetString(3);
            mail.content = reader.GetString(4);
            mail.send = reader.GetInt32(5);
            mail.attachment = reader.GetString(6);
            mail.gift = reader.GetString(7);
            mail.status = reader.GetInt32(8);
        }
        else
        {
            // With no matching MAIL_ID the method returns null rather than an empty Mail.
            mail = null;
        }
        reader.Dispose();
        dbHelper.Finish();
        return mail;
    }

    public static int getIdByGift(string gift)
    {
        // Stays 0 when no mail carries this gift; when several do, the first row read wins.
        int id = 0;
        DBHelper dbHelper = DBManager.getDBHelper();
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("select * from mail where MAIL_GIFT = '" + (gift ?? string.Empty).Replace("'", "''") + "'");
        if (reader.Read())
        {
            id = reader.GetInt32(0);
        }
        reader.Dispose();
        dbHelper.Finish();

        return id;
    }

    public static string[] getGiftInfo(string gift)
    {
        string[] info = {string.Empty, string.Empty};

        DBHelper dbHelper = DBManager.getDBHelper();
        // Opens and finishes its own helper, while the overload below leaves that to the caller.
        info = getGiftInfo(gift, dbHelper);
        dbHelper.Finish();

        return info;
    }

    public static string[] getGiftInfo(string gift, DBHelper dbHelper)
    {
        // Returns the id as text and column 6, the attachment, from the first match, or two empty
        // strings when nothing matches.
        string[] info = { string.Empty, string.Empty };

        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("select * from mail where MAIL_GIFT = '" + (gift ?? string.Empty).Replace("'", "''") + "'");
        if (reader.Read())
        {
            info[0] = reader.GetInt32(0).ToString();
            info[1] = reader.GetString(6);
        }
        reader.Dispose();

        return info;
    }

    public static List<string> getAllGift()
    {
        List<string> list = new List<string>();
        DBHelper dbHelper = DBManager.getDBHelper();
        // Returns each non-empty gift whose status is not 2, for every FROM_UID value;
        // getAllGiftContent, by contrast, is limited to the current player.
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("select MAIL_GIFT from mail where MAIL_STATUS <> 2 and MAIL_GIFT <> ''");
        while (reader.Read())
        {
            list.Add(reader.GetString(0));
        }
        reader.Dispose();
        dbHelper.Finish();

        return list;
    }

    public static List<string> getAllGiftContent()
    {
        List<string> list = new List<string>();
        DBHelper dbHelper = DBManager.getDBHelper();
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("select MAIL_ATTACHMENT from mail where MAIL_STATUS <> 2 and MAIL_GIFT <> '' and FROM_UID = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "'");
        while (reader.Read())
        {
            list.Add(reader.GetString(0));
        }
        reader.Dispose();
        dbHelper.Finish();

        return list;
    }

    public static void setStatus(int id, int status)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        setStatus(id, status, dbHelper);
        dbHelper.Finish();
    }

    /// <summary>
    /// Uses the caller's helper and does not call Finish.
    /// </summary>
    public static void setStatus(int id, int status, DBHelper dbHelper)
    {
        dbHelper.Excute("update mail set MAIL_STATUS = " + status + " where MAIL_ID = " + id);
    }

    public static void setAllReaded()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // Status 2 is the value that getAllGift and getAllGiftContent exclude.
        dbHelper.Excute("update mail set MAIL_STATUS = 2 where FROM_UID = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "'");
        dbHelper.Finish();
    }

    public static void add(JsonData info)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string[] values = new string[8];
        // JSON keys f, t, a, c and i fill the first five columns, in the order of the column list
        // below, as their ToString text; g is stored as serialized JSON.
        values[0] = info["f"].ToString();
        values[1] = info["t"].ToString();
        values[2] = info["a"].ToString();
        values[3] = info["c"].ToString();
        values[4] = info["i"].ToString();
        values[5] = info["g"].ToJson();

        // giftId is optional; without it MAIL_GIFT is empty, which keeps the mail out of both gift
        // lists.
        if (!Global.JsonDataContainsKey(info, "giftId"))
        {
            values[6] = string.Empty;
        }
        else
        {
            values[6] = info["giftId"].ToString();
        }
        values[7] = Swordman.Instance.Uid + "#" + Global.LAST_SERVER;
        dbHelper.InsertIntoPrepare("mail", new string[]{"MAIL_FROM", "MAIL_TITLE", "MAIL_ICON", "MAIL_CONTENT", "MAIL_SEND", "MAIL_ATTACHMENT", "MAIL_GIFT","FROM_UID"}, values);
        dbHelper.Finish();
    }
}

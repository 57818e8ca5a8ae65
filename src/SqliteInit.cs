using System.Collections.Generic;
using Mono.Data.Sqlite;

/// <summary>
/// Opens or creates Swordman.sqlite with every table the DAOs use (Treasure is made by
/// TreasureDao.CreateTable when the treasures are imported) and the config rows the code reads. Column order matters where a DAO reads "select *" by index (server, mail).
/// </summary>
public class SqliteInit
{
    private static readonly string[] Tables = {
        "config (KEY text PRIMARY KEY, VALUE text)",
        "server (SERVER_ID integer, SERVER_NAME text, SERVER_IP text, SERVER_PORT integer, SERVER_STATUS integer)",
        "mail (MAIL_ID integer PRIMARY KEY AUTOINCREMENT, MAIL_FROM text DEFAULT '', MAIL_TITLE text DEFAULT '', MAIL_ICON text DEFAULT '', MAIL_CONTENT text DEFAULT '', MAIL_SEND integer DEFAULT 0, MAIL_ATTACHMENT text DEFAULT '', MAIL_GIFT text DEFAULT '', MAIL_STATUS integer DEFAULT 0, FROM_UID text DEFAULT '')",
        "iap (IAP_ID integer PRIMARY KEY AUTOINCREMENT, IAP_INFO text)",
        "product (PRODUCT_ID integer PRIMARY KEY, PRODUCT_NAME text, PRODUCT_TITLE text, PRODUCT_COMMENT text, PRODUCT_COIN integer DEFAULT 0, PRODUCT_CASH integer DEFAULT 0, PRODUCT_PRICE integer DEFAULT 0, PRODUCT_ICON text DEFAULT '', CHANNEL integer DEFAULT 0, USEABLE integer DEFAULT 1, PRODUCT_SORT integer DEFAULT 0)",
        "Goods (lid integer PRIMARY KEY, id integer, store integer, school integer, \"trigger\" integer, lv integer, content text)",
        "GoodsSelling (lid integer, rid integer, bought integer, day integer, store integer, discount integer, uid text)",
        "Stage (ID integer PRIMARY KEY, Content text)",
        "Skills (ID integer PRIMARY KEY, Content text, Level integer, School integer)",
        "Gears (GID integer PRIMARY KEY, Content text)",
        "GearSuit (SuitID integer PRIMARY KEY, Content text)",
        "Meridian (ID integer PRIMARY KEY, Content text)",
        "Roads (main integer, sub integer, content text, PRIMARY KEY (main, sub))"
    };

    private static readonly string[,] Configs = {
        { "default_ip", "127.0.0.1" },
        { "default_port", "4103" },
        { "update_server_address", "http://127.0.0.1:8080/update" },
        { "update_mojo", "data" },
        // The file that OnlineUpdate downloads into persistentDataPath.
        { "online_update_address", "http://127.0.0.1:8080/update/data/products.json" },
        { "chatAppKey", "YOUR_CHAT_APP_KEY" },
        { "chatMode", "true" },
        // Cultivation (Xiulian), each [power, coin, cash, exp]: wBase are the draw weights (power
        // and coin shift by 25 per level above 25), sBase/dBase the amounts per draw in single and
        // double mode (coin and exp also get a level term and 0-10 random).
        { "wBase", "[2000,2000,120,4000]" },
        { "sBase", "[20,100,2,40]" },
        { "dBase", "[30,150,3,60]" },
        { "resource_version", "0" },
        { "a2", "100" },
        { "a4", "100" },
        { "a5", "100" },
        { "a6", "100" },
        // The mail table above already has FROM_UID, so MailDao.updateSql has nothing to do.
        { "mailUpdate", "true" }
    };

    public static void Init()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        foreach (string table in Tables)
        {
            dbHelper.Excute("CREATE TABLE IF NOT EXISTS " + table);
        }

        HashSet<string> keys = new HashSet<string>();
        SqliteDataReader reader = dbHelper.ExecuteQuery("SELECT KEY FROM config");
        while (reader.Read())
        {
            keys.Add(reader.GetString(0));
        }
        reader.Close();
        for (int i = 0; i < Configs.GetLength(0); i++)
        {
            if (!keys.Contains(Configs[i, 0]))
            {
                dbHelper.InsertIntoPrepare("config", new string[] { "KEY", "VALUE" }, new string[] { Configs[i, 0], Configs[i, 1] });
            }
        }
        dbHelper.Finish();
    }
}

/*
 * Keeps pending in-app purchase receipts in the iap table and reads the product catalogue from the
 * product table. Receipts are added as raw text, listed with their local IAP_ID and removed by
 * that id. Products are read only where USEABLE is 1, either all of them in PRODUCT_SORT order,
 * highest first, or one by PRODUCT_ID.
 */
using System;
using System.Collections.Generic;
using LitJson;


public class PaymentDao
{
    public static void addTradeInfo(string iapReceipt)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // The receipt sits in a double-quoted literal, so any embedded double quotes are doubled,
        // and a null receipt is stored as empty text. The statement goes through ExecuteQuery and
        // its reader is closed straight away.
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("insert into iap (IAP_INFO) values (\"" + (iapReceipt ?? string.Empty).Replace("\"", "\"\"") + "\")");
        reader.Close();
    }

    public static void removeTradeRecord(string tradeID)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // tradeID is compared as quoted text against IAP_ID; a null id becomes empty text and
        // matches only an empty IAP_ID.
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("DELETE FROM iap where IAP_ID = '" + (tradeID ?? string.Empty).Replace("'", "''") + "'");
        reader.Close();
    }

    public static List<TradeRecord> getAllTradeRecords()
    {
        List<TradeRecord> list = new List<TradeRecord>();
        DBHelper dbHelper = DBManager.getDBHelper();
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("select IAP_ID, IAP_INFO from iap");
		// Each TradeRecord pairs the local IAP_ID, the key that removeTradeRecord expects, with
		// the stored receipt text.
		while (reader != null && reader.Read())
		{
			TradeRecord tr = new TradeRecord();
			tr.TradeLocalID = reader.GetInt32 (0);
			tr.TradeReceipt = reader.GetString (1);
			list.Add (tr);
		}
        return list;
    }

    public static List<TradeProduct> getAllProducts()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("select PRODUCT_NAME, PRODUCT_TITLE, PRODUCT_COMMENT," +
                                                                               "PRODUCT_COIN , PRODUCT_CASH , PRODUCT_PRICE, PRODUCT_ICON , PRODUCT_ID, CHANNEL from product where USEABLE = 1 order by PRODUCT_SORT desc");

        List<TradeProduct> list = new List<TradeProduct>();

        // Columns are read by position in the order the SELECT lists them, and an empty catalogue
        // gives an empty list.
        while (reader != null && reader.Read())
        {
            TradeProduct tp = new TradeProduct();
            tp.ProductName = reader.GetString(0);
            tp.Title = reader.GetString(1);
            tp.Comment = reader.GetString(2);
            tp.Coin = reader.GetInt32(3);
            tp.Cash = reader.GetInt32(4);
            tp.Price = reader.GetInt32(5);
            tp.ProductIcon = reader.GetString(6);
            tp.ProductID = reader.GetInt32(7);
            tp.Channel = reader.GetInt32(8);
            list.Add(tp);
        }
        reader.Close();

        return list;
    }

    public static TradeProduct getProduct(int productID)
    {
        // Turns the int id into text and matches it through the string overload.
        return getProduct(productID.ToString());
    }

    public static TradeProduct getProduct(string productID)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery("select PRODUCT_NAME, PRODUCT_TITLE, PRODUCT_COMMENT," +
                                                                               "PRODUCT_COIN , PRODUCT_CASH , PRODUCT_PRICE, PRODUCT_ICON , PRODUCT_ID, CHANNEL from product where USEABLE = 1 and PRODUCT_ID = '" + (productID ?? string.Empty).Replace("'", "''") + "'");

        // Stays null when no usable product has that id.
        TradeProduct tp = null;

        if (reader != null && reader.Read())
        {
            tp = new TradeProduct();
            tp.ProductName = reader.GetString(0);
            tp.Title = reader.GetString(1);
            tp.Comment = reader.GetString(2);
            tp.Coin = reader.GetInt32(3);
            tp.Cash = reader.GetInt32(4);
            tp.Price = reader.GetInt32(5);
            tp.ProductIcon = reader.GetString(6);
            tp.ProductID = reader.GetInt32(7);
            tp.Channel = reader.GetInt32(8);
        }
        reader.Close();

        return tp;
    }

}

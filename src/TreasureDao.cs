/*
 * Stores Treasure records keyed by id and lv in a Treasure table that CreateTable can make, with
 * the whole JSON record encoded by RC4.encode in the content column.
 */
using System;
using LitJson;
using Mono.Data.Sqlite;

public class TreasureDao
{	
	public static void AddEncodedRecord (JsonData r)
	{
		
		DBHelper dbHelper = DBManager.getDBHelper ();
		// id and lv are copied into plain text columns for lookup, while the full record,
		// including both, is encoded into content.
		dbHelper.InsertIntoPrepare ("Treasure", new String[]{"id", "lv", "content"}, new String[]{r ["id"].ToString(), r ["lv"].ToString(), RC4.encode (r.ToJson (), UpdateHandler.GCK)});
		dbHelper.Finish ();
	}
	
	public static void CleanTable()
	{
		
		DBHelper dbHelper = DBManager.getDBHelper ();
		string sql = "Delete from Treasure";
		dbHelper.Excute (sql);
		dbHelper.Finish();
	}

    public static void CreateTable(){

        DBHelper dbHelper = DBManager.getDBHelper();
        string sql = "create table if not exists Treasure (id integer,lv integer,content text) ";
        dbHelper.Excute(sql);
        dbHelper.Finish();
    }

	public static Treasure getTreasure(int id, int lv){
		
		
		DBHelper dbHelper = DBManager.getDBHelper();
		string sql = "select content from Treasure  WHERE id =" + id + " and lv = " + lv;
		
		Mono.Data.Sqlite.SqliteDataReader sqlResult = dbHelper.ExecuteQuery (sql);
		Treasure ret = null;
		// Any decode or mapping error is logged and null is returned; the finally block releases
		// the DBHelper on every path.
		try {
			if (sqlResult!= null && sqlResult.Read ()) {
				ret = LitJson.JsonMapper.ToObject<Treasure> (RC4.decode (sqlResult.GetString (0), UpdateHandler.GCK));
				sqlResult.Close ();
			}
		} catch(Exception e){
			LoggerHelper.LogException(e);
		}finally {
			dbHelper.Finish ();
		}
		return ret;
	}
}
